/*
 * One-way WPF converter that builds a FontFamily from the ToString text of the bound value and
 * returns null for a null value. ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace DRADEVO.Base
{
    public class TextToFontFamilyConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // The text goes to FontFamily exactly as ToString produced it.
                FontFamily familia = new FontFamily(value.ToString());
                return familia;
            }
            else
                return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
