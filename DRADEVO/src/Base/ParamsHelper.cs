/*
 * Turns optional values into DBNull for database parameters, treating an empty string, an empty
 * byte array, a missing int, DateTime.MinValue and Guid.Empty as absent. The other types are WPF
 * value converters: four map a bool to Visibility (shown or collapsed, inverted, and the Hidden
 * variants), and one inverts a Visibility. Only BoolToVisibilityConverter converts back; the
 * others return null or Binding.DoNothing.
 */
namespace DRADEVO.Base
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;
    using System.Globalization;
    using System.Windows.Data;

    public static class ParamsHelper
    {
        /// <summary>
        /// Both null and "" become DBNull; strings made only of whitespace pass through unchanged.
        /// </summary>
        public static object GetStringOrDBNull(string value)
        {
            if (String.IsNullOrEmpty(value))
                return DBNull.Value;
            return value;
        }

        public static object GetImageOrDBNull(byte[] value)
        {
            if (value == null || value.Length == 0)
                return DBNull.Value;
            return value;
        }

        public static object GetIntOrDBNull(int? value)
        {
            if (!value.HasValue)
                return DBNull.Value;
            // A nullable that has a value boxes as a plain int: 5 gives a boxed 5, and null gives
            // DBNull.
            return value;
        }
        public static object GetDateOrDBNull(DateTime value)
        {
            // MinValue is also the default DateTime, so a date that was never set is stored as
            // NULL.
            if (value == DateTime.MinValue)
                return DBNull.Value;
            return value;
        }
        public static object GetGuidOrDBNull(Guid value)
        {
            if (value == Guid.Empty)
                return DBNull.Value;
            return value;
        }
    }

    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            // Null gives Collapsed; a value that is not a bool throws on the cast.
            if (o == null)
                return Visibility.Collapsed;
            bool b = (bool)o;
            return b ? Visibility.Visible : Visibility.Collapsed; ;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            // Visible gives true, and Collapsed or Hidden gives false; a null value throws.
            return o.Equals(Visibility.Visible);
        }
    }

    public class BoolToNoVisibilityConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            if (o == null)
                return Visibility.Collapsed;
            bool b = (bool)o;
            return b ? Visibility.Collapsed : Visibility.Visible; ;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class BoolToHiddenConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            // Hidden keeps the element's layout space, unlike Collapsed.
            if (o == null)
                return Visibility.Hidden;
            bool b = (bool)o;
            return b ? Visibility.Visible : Visibility.Hidden; ;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class BoolToNoHiddenConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            // Inverted mapping, yet a null value still gives Hidden rather than Visible.
            if (o == null)
                return Visibility.Hidden;
            bool b = (bool)o;
            return b ? Visibility.Hidden : Visibility.Visible; ;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class NotVisibilityConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            // Null gives Collapsed, Visible gives Collapsed, and both Collapsed and Hidden give
            // Visible.
            Visibility visibility = Visibility.Collapsed;
            if (o != null)
            {
                if ((Visibility)o == Visibility.Collapsed || (Visibility)o == Visibility.Hidden)
                    visibility = Visibility.Visible;
                else
                    visibility = Visibility.Collapsed;
            }
            return visibility;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            // DoNothing leaves the source property unchanged.
            return Binding.DoNothing;
        }
    }
}
