/*
 * Shows a bound int as itself, except that 0 and 255 are shown as an empty string. Converting back
 * always returns null, so edits made in the target never reach the source.
 */
using System;
using System.Windows.Data;

namespace DRADEVO.Modules.Configuracion
{
    public class IntToEmptyConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int. Unboxing null throws a NullReferenceException, and
            // any other type throws an InvalidCastException.
            int val=(int)value;
            if (val == 255 || val == 0)
            {
                return "";
            }
            return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
