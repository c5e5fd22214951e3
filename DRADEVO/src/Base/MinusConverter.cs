/*
 * Binding converter that subtracts the parameter from a double value, unless the value is NaN, the
 * parameter is null or the value is smaller than the parameter. ConvertBack returns its input
 * unchanged.
 */
using System;
using System.Windows.Data;

namespace DRADEVO.Base
{
    public class MinusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!Double.IsNaN((double)value) && parameter != null)
            {
                double doubleValue = System.Convert.ToDouble(value);
                double doubleParameter = System.Convert.ToDouble(parameter);
                // For example, 100 with parameter 30 gives 70, while 20 stays 20 rather than
                // becoming -10.
                if (doubleValue < doubleParameter)
                    return value;
                return doubleValue - doubleParameter;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
