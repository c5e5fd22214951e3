/*
 * Immutable event data for one network progress step: an Id, a message type, a text and a success
 * flag.
 */
using System;

namespace DRADEVO.Model
{
    public class NetworkProgressEventArgs
        : EventArgs
    {
        public NetworkProgressEventArgs(int id, NetworkMessageType messageType, string message, bool isOk)
        {
            Id = id;
            MessageType = messageType;
            Message = message;
            IsOk = isOk;
        }

        public int Id { get; private set; }
        public string Message { get; private set; }
        public bool IsOk { get; private set; }
        public NetworkMessageType MessageType { get; private set; }
    }
}
