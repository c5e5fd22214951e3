/*
 * Event data carrying a single flag that tells handlers whether printing succeeded.
 */
using System;

namespace DRADEVO.Model
{
    public class PrintStatusEventArgs : EventArgs
    {
        public PrintStatusEventArgs(bool isOk)
        {
            this.IsOk = isOk;
        }

        public bool IsOk { get; private set; }
    }
}
