/*
 * Event data carrying one boolean result, fixed at construction because IsOk has a private setter.
 */
using System;

namespace DRADEVO.Base
{
    public class IsOkEventArgs : EventArgs
    {
        public IsOkEventArgs(bool isOk)
        {
            this.IsOk = isOk;
        } 
        
        public bool IsOk { get; private set; }
    }

}
