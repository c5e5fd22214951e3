/*
 * Carries the outcome of a backup run to event handlers: whether it succeeded, the exception if it
 * failed, and the path of the backup file.
 */
using System;

namespace DRADEVO.Model
{
    public class BackupCompletedEventArgs : EventArgs
    {
        public BackupCompletedEventArgs(bool ok, Exception exception, string pathFicheroBackup)
        {
            this.Ok = ok;
            this.Exception = exception;
            this.PathFicheroBackup = pathFicheroBackup;
        }

        public bool Ok { get; private set; }
        public Exception Exception { get; private set; }
        public string PathFicheroBackup { get; private set; }
    }
}
