/*
 * One-way WPF converter that shows a decimal or double as text with two decimals and a trailing "
 * %".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DRADEVO.Base
{
    public class PorcentajeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other input, null or an int included, stays 0 and shows as "0.00 %".
            double num = 0.0;
            if (value is decimal)
            {
                num = System.Convert.ToDouble(value);
            }
            else if (value is double)
            {
                num = (double)value;
            }

            // The value is not scaled: 0.25 gives "0.25 %" and 12.5 gives "12.50 %"; the decimal
            // separator comes from the current thread culture, not the culture argument.
            return num.ToString("#0.00") + " %";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
