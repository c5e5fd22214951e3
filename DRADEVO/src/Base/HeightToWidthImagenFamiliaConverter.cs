/*
 * Converts a height into a width at a fixed 56.499 to 52 ratio, for one-way bindings; ConvertBack
 * returns null.
 */
using System;
using System.Windows.Data;
using System.Globalization;
 

namespace DRADEVO.Base
{
    public class HeightToWidthImagenFamiliaConverter : IValueConverter 
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // value must be a boxed double; for example, a height of 52 gives a width of
                // 56.499.
                double height = (double)value;
                double width = (height * 56.499)/52;


                return width;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return null;
            }
        }
}
