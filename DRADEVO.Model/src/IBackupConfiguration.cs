using EPELSA;

namespace DRADEVO.Model
{
    /// <summary>
    /// Stores and restores a Configuration, and reports whether one or a backup exists.
    /// </summary>
    public interface IBackupConfiguration
    {
        bool ExistsConfiguration();

        bool ExistsBackup();
        void Backup(Configuration configuration);

        Configuration Restore();

        bool IsDefaultConfiguration(Configuration configuration);
    }
}
