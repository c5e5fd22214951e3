/*
 * Converts "#AARRGGBB" text into a WPF Color. Any other shape gives black, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace DRADEVO.Base.Informes
{
    public class HexToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string hex = value.ToString();
            // Exactly nine characters are required, so "#RRGGBB" also gives black. "#80FF0000"
            // gives alpha 128, red 255, green 0 and blue 0. Non-hex digits throw from Byte.Parse,
            // and a null value throws at ToString.
            if (hex.StartsWith("#") && hex.Length == 9)
            {
                byte a = Byte.Parse(hex.Substring(1, 2), NumberStyles.HexNumber);
                byte r = Byte.Parse(hex.Substring(3, 2), NumberStyles.HexNumber);
                byte g = Byte.Parse(hex.Substring(5, 2), NumberStyles.HexNumber);
                byte b = Byte.Parse(hex.Substring(7, 2), NumberStyles.HexNumber);
                return Color.FromArgb(a, r, g, b);
            }
            return Colors.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
