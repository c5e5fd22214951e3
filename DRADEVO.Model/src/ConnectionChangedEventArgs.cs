/*
 * Holds the previous and new online state of one connection change; the constructor sets both once
 * and handlers can only read them.
 */
using System;

namespace DRADEVO.Model
{
    public class ConnectionChangedEventArgs : EventArgs
    {        
        #region Constructor

        public ConnectionChangedEventArgs(bool oldValue, bool newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        #endregion

        #region Propiedades

        public bool OldValue { get; private set; }
        public bool NewValue { get; private set; }

        #endregion

    }
}
