/*
 * One-way WPF converter that hides the legend only when its position is None and shows it in every
 * other case.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace DRADEVO.Base
{
    public class PositionLeyendaToVisibilityConverter :IValueConverter 
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // As in the dock converter, the value must be a boxed enumPosicionLeyenda, or the
            // unboxing cast throws.
            switch ((enumPosicionLeyenda)value)
            { 
                case enumPosicionLeyenda.Left:
                case enumPosicionLeyenda.Top:
                case enumPosicionLeyenda.Right:
                case enumPosicionLeyenda.Bottom:
                    return Visibility.Visible;
                case enumPosicionLeyenda.None:
                    // Collapsed rather than Hidden, so the legend frees its layout space.
                    return Visibility.Collapsed;
                default:
                    // Undefined numeric values of the enum still count as visible.
                    return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
