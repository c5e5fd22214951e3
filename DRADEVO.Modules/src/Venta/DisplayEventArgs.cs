/*
 * Describes one change to the sales display as a kind of change plus an integer value, both set
 * once by the constructor.
 */
using System.Windows;

namespace DRADEVO.Modules.Venta
{
    public class DisplayEventArgs : System.EventArgs
    {
        public enum DisplayChangeType { price, units, unitsSign, clear, fix };

        public DisplayEventArgs(DisplayChangeType changeType, int value)
        {
            ChangeType = changeType;
            Value = value;
        }

        public DisplayChangeType ChangeType { get; private set; }

        public int Value { get; private set; }
    }
}
