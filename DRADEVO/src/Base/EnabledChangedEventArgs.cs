/*
 * Event data carrying one enabled flag, which is set by the constructor and cannot be changed by
 * outside code afterwards.
 */
using System;

namespace DRADEVO.Base
{
    public class EnabledChangedEventArgs : EventArgs
    {
        public EnabledChangedEventArgs(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }

        public bool IsEnabled { get; private set; }
    }
}
