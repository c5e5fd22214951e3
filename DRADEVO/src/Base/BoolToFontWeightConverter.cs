using System;

namespace DRADEVO.Base
{
    using System.Windows;
    using System.Windows.Data;

    public class BoolToFontWeightConverter : IValueConverter
    {
        /// <summary>
        /// The value must be a bool: true gives bold, false normal.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? FontWeights.Bold : FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
