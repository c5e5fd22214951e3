/*
 * Negates a bool for WPF bindings in both directions; null converts to false.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace DRADEVO.Base
{
    public class NotConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            if (o == null)
            {
                return false;
            }
            // A value that is not a bool throws on the cast.
            return !(bool)(o);
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            return !(bool)(o);
        }

        #endregion
    }
}
