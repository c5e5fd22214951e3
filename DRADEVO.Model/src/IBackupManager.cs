using System;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    /// <summary>
    /// Both operations return void. Their results arrive through OnBackupCompleted and
    /// OnDatabaseRestored.
    /// </summary>
    public interface IBackupManager
    {
        IZipManager ZipManager { get; }
        void BackupAsync(string connectionString, string directory);
        void RestoreAsync(string connectionString, string backupFilePath, string databaseName, string defaultUser, string defaultPassword);
        bool IsBackupFile(string fileName);
        event EventHandler<BackupCompletedEventArgs> OnBackupCompleted;
        event EventHandler<DatabaseRestoredEventArgs> OnDatabaseRestored;
    }
}
