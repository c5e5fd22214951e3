/*
 * Four WPF value converters that turn a bool into a Visibility. Two show the element on true and
 * two on false. For the hidden state, Collapsed frees the layout space and Hidden keeps it. Null
 * maps to each converter's hidden state, and a non-bool value throws on the cast.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace DRADEVO.Base.Informes
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            if (o == null)
            {
                return Visibility.Collapsed;
            }
            bool vis = (bool)o;

            if (vis)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            // Only Visible converts back to true; Collapsed and Hidden both give false.
            return o.Equals(Visibility.Visible);
        }

        #endregion
    }
    public class BoolToNoVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            // Inverted: true collapses and false shows, yet null still collapses.
            if (o == null)
            {
                return Visibility.Collapsed;
            }
            bool vis = (bool)o;

            if (vis)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
    public class BoolToHiddenConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            if (o == null)
            {
                // Like BoolToVisibilityConverter, but false and null give Hidden, so the element
                // keeps its space.
                return Visibility.Hidden;
            }
            bool vis = (bool)o;

            if (vis)
            {
                return Visibility.Visible;
            }
            return Visibility.Hidden;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
    public class BoolToNoHiddenConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            if (o == null)
            {
                return Visibility.Hidden;
            }
            bool vis = (bool)o;

            // Inverted Hidden variant: false shows the element, while true or null hides it.
            if (!vis)
            {
                return Visibility.Visible;
            }
            return Visibility.Hidden;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
