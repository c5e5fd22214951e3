/*
 * Event data that carries the selected object as an untyped Value, fixed when the arguments are
 * created.
 */
using System;

namespace DRADEVO.Base
{
    public class ObjectSelectedEventArgs : EventArgs
    {
        #region - Main methods -

        public ObjectSelectedEventArgs(object value)
        {
            this.Value = value;
        }

        #endregion

        #region - Properties -

        public object Value { get; private set; }

        #endregion

    }
}
