using System;

namespace DRADEVO.Base
{
    /// <summary>
    /// Contract that collects virtual sources, saves them and signals when a save is required.
    /// </summary>
    public interface IChangeManager
    {
        void AddSource(IVirtualSource source);
        void Save();
        void Dispose();

        event EventHandler<SaveRequieredEventArgs> OnSaveRequiered;
    }
}
