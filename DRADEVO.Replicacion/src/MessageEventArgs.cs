/*
 * Event arguments carrying one text message, settable after construction.
 */
using System;

namespace DRADEVO.Replicacion
{
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(string message)
        {
            Message = message;
        }
        public string Message { get; set; }

    }
}
