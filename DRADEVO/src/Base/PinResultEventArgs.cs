/*
 * Event data carrying a Pin string and a key serial number, both freely settable.
 */
using System;

namespace DRADEVO.Base
{
    public class PinResultEventArgs : EventArgs
    {
        public string Pin { get; set; }
        public string KeySerialNumber { get; set; }
    }
}
