/*
 * Event data that reports which message box closed, identified by its Guid, and whether it was
 * cancelled. Both values are fixed at construction.
 */
using System;

namespace DRADEVO.Base
{
    public class MessageBoxClosedEventArgs : System.EventArgs
    {
        public MessageBoxClosedEventArgs(System.Guid idMessageBox, bool isCancelled)
            : base()
        {
            this.IdMessageBox = idMessageBox;
            this.IsCancelled = isCancelled;
        }

        public System.Guid IdMessageBox { get; private set; }

        public bool IsCancelled { get; private set; }
    }
}
