/*
 * Shows an int binding value as text, with zero shown as an empty string; it is one-way, as
 * ConvertBack returns Binding.DoNothing.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace DRADEVO.Base
{
    public class ZeroToEmptyConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            // The unboxing cast needs a boxed int; null or any other type throws.
            int intValue = (int)value;
            if (intValue == 0)
                return "";
            else return intValue.ToString();
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            return Binding.DoNothing; // don't need to convert back
        }
        #endregion
    }
}
