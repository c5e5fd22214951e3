/*
 * Two WPF value converters turn a date into a Visibility and treat DateTime.MinValue as an unset
 * date. One shows the element only for set dates and the other only for unset ones, and both
 * collapse it on null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace DRADEVO.Base
{
    /// <summary>
    /// Converter de datetime a visibilidad
    /// </summary>
    public class DateToVisibilityConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType,
                              Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // A non-null value that is not a DateTime throws InvalidCastException here.
                var date = (DateTime)value;
                if (date == DateTime.MinValue)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// ConvertBack always returns null, so these converters suit one-way bindings only.
        /// </summary>
        public Object ConvertBack(Object value, Type targetType,
                                  Object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class DateToNoVisibilityConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType,
                              Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                var date = (DateTime)value;
                if (date == DateTime.MinValue)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            // Null collapses here as well, unlike the MinValue case, so a missing date and an
            // unset date are shown differently.
            return Visibility.Collapsed;
        }

        public Object ConvertBack(Object value, Type targetType,
                                  Object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
