/*
 * One-way WPF converter that maps a legend position to the Dock side where the legend sits.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;

namespace DRADEVO.Base
{
    public class PosicionLeyendaToDockConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value fails to unbox with NullReferenceException, and a boxed value of
            // another type throws InvalidCastException.
            switch ((enumPosicionLeyenda)value)
            {
                case enumPosicionLeyenda.None:
                    // None yields the integer -1, not a Dock value;
                    // PositionLeyendaToVisibilityConverter collapses the legend in this same case.
                    return -1;
                case enumPosicionLeyenda.Top:
                    return Dock.Top;
                case enumPosicionLeyenda.Bottom:
                    return Dock.Bottom;
                case enumPosicionLeyenda.Left:
                    return Dock.Left;
                case enumPosicionLeyenda.Right:
                    return Dock.Right;
                default:
                    // Values outside the named members fall back to Left.
                    return Dock.Left;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings using this converter must be one-way, because converting back always
            // throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
