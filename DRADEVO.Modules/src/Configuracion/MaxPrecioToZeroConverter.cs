/*
 * Converts a decimal price for display, showing the value 999999 as 0. ConvertBack parses text
 * after swapping "." for the current culture's decimal separator, and returns 0 for non-string
 * input or text that fails to parse.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public class MaxPrecioToZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal val = 0.0m;

            if (value != null && (decimal)value != 999999m)
            {
                val = (decimal)value;
            }
            return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal val = 0.0m;

            if (value is string)
            {
                // Under a comma-separator culture "12.5" becomes "12,5", which TryParse reads with
                // the current culture; on failure TryParse leaves val at 0.
                string valor = (value as string).Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

                decimal.TryParse(valor, out val);
            }

            return val;
        }
    }
}
