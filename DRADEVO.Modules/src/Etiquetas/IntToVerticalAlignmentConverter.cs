/*
 * Two-way converter between the VerticalAlignment names Top, Center and Bottom and the numbers 0,
 * 1 and 2, giving null for null or any other value.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace DRADEVO.Modules.Etiquetas
{
    public class IntToVerticalAlignmentConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // The match uses ToString, so both the enum value and the plain string "Top" give 0,
            // while Stretch gives null.
            switch (value.ToString())
            {
                case "Top": return 0;
                case "Center": return 1;
                case "Bottom": return 2;
                default: return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // The match also uses ToString here, so the integer 1 and the string "1" both give
            // Center.
            switch (value.ToString())
            {
                case "0": return System.Windows.VerticalAlignment.Top;
                case "1": return System.Windows.VerticalAlignment.Center;
                case "2": return System.Windows.VerticalAlignment.Bottom;
                default: return null;
            }
        }

        #endregion
    }
}
