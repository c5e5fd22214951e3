/*
 * Declares periodic connection checking: Start takes an interval, Stop ends it, and two events
 * report availability.
 */
using System;

namespace DRADEVO.Model
{
    public interface IModelTestConnection
    {
        string ConnectionString { get; }

        string IPServer { get; set; }

        void Start(int testInterval);
        void Stop();
        event EventHandler OnConnectionAvailable;
        event EventHandler OnConnectionNotAvailable;
    }
}
