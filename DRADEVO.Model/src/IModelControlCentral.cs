/*
 * Contract with a bool connection check, a test for a new local-server Guid, and two initializers.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;

namespace DRADEVO.Model
{
    public interface IModelControlCentral
    {
		bool IsConnectionOK();
		bool IsChangingLocalServer(Guid newServer);
        void InitializeLocalServer();
        void InitializeCentral();
    }
}
