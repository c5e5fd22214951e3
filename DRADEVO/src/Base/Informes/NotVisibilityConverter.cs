/*
 * Inverts a Visibility for bindings: Collapsed or Hidden become Visible, and Visible becomes
 * Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace DRADEVO.Base.Informes
{
    public class NotVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            // Null input keeps this default and yields Collapsed.
            Visibility vis = Visibility.Collapsed;
            if(o!=null)
            {
                if ((Visibility)o == Visibility.Collapsed || (Visibility)o == Visibility.Hidden)
                {
                    vis = Visibility.Visible;
                }
                else
                {
                    vis = Visibility.Collapsed;
                }
            }
            return vis;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the source unchanged, so the converter works one way only.
            return Binding.DoNothing;
        }

        #endregion
    }
}
