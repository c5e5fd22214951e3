/*
 * Turns a boolean binding value into a WPF font style: true gives Italic, false gives Normal, and
 * ConvertBack returns null. A null or non-bool value throws at the cast.
 */
using System;

namespace DRADEVO.Base
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class BoolToFontStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;            
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
