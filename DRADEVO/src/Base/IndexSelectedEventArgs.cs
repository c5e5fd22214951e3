/*
 * Event arguments that carry one integer index, fixed once the object is constructed.
 */
using System;

namespace DRADEVO.Base
{
    public class IndexSelectedEventArgs : EventArgs
    {
        public int Index { get; private set; }
        public IndexSelectedEventArgs(int index)
        {
            this.Index = index;
        }
    }
}
