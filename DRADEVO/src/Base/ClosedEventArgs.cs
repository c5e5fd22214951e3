/*
 * Event data that carries one result object, fixed when the arguments are created.
 */
using System;

namespace DRADEVO.Base
{
    public class ClosedEventArgs : EventArgs
    {
        public ClosedEventArgs(object result)
            : base()
        {
            this.Result = result;
        }

        public object Result { get; private set; }
    }
}
