/*
 * Identity value converter: Convert and ConvertBack both return the input unchanged, ignoring
 * target type, parameter and culture.
 */
using System;
using System.Windows.Data;

namespace DRADEVO.Base.Informes
{
    public class NoneConverter : IValueConverter
    {
        public object Convert(object o, Type type,
          object parameter, System.Globalization.CultureInfo culture)
        {
            return o;
        }

        public object ConvertBack(object o, Type type,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return o;
        }
    }
}
