/*
 * Maps binding values to opacities for WPF, dimming a target or showing it fully depending on
 * whether a value is true, null or an empty string. Each class is a one-way IValueConverter:
 * Convert picks the opacity, and ConvertBack returns Binding.DoNothing so the binding source is
 * never written. Only BoolToNoOpacityConverter reads the converter parameter.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace DRADEVO.Base
{
    public class BoolToOpacityConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter,
                              CultureInfo culture)
        {
            // A null value, such as an unset nullable bool, is treated like false.
            if (o == null)
                return 0.17;

            bool b = (bool) o;
            // True gives full opacity; false gives the same 0.17 as null.
            if (b)
                return 1;
            else
                return 0.17;
        }

        public object ConvertBack(object o, Type type, object parameter,
                                  CultureInfo culture)
        {
            return Binding.DoNothing; // Don't need
        }
    }

    public class BoolToNoOpacityConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter,
                              CultureInfo culture)
        {
            // Opacity used for true and for null. A converter parameter overrides it: with "0.5",
            // true shows at 0.5 and false stays at 1.
            double opacidad = 0.3;
            if (parameter != null)
                opacidad = System.Convert.ToDouble(parameter);
            
            if (o == null)
                return opacidad;

            bool b = (bool)o;
            if (b)
                return opacidad;
            else
                return 1;
        }

        public object ConvertBack(object o, Type type, object parameter,
                                  CultureInfo culture)
        {
            return Binding.DoNothing; // Don't need
        }
    }

    public class ObjectToOpacityConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter,
                              CultureInfo culture)
        {
            // Any non-null object counts as present, whatever its value.
            if (o == null)
                return 0.17;
            else
                return 1.0;

        }

        public object ConvertBack(object o, Type type, object parameter,
                                  CultureInfo culture)
        {
            return Binding.DoNothing; // Don't need
        }
    }

    public class ObjectToNoOpacityConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter,
                              CultureInfo culture)
        {
            // This is the inverse of ObjectToOpacityConverter: a present object dims the target.
            if (o != null)
                return 0.17;
            else
                return 1.0;

        }

        public object ConvertBack(object o, Type type, object parameter,
                                  CultureInfo culture)
        {
            return Binding.DoNothing; // Don't need
        }
    }

    public class StringToOpacityConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter,
                              CultureInfo culture)
        {
            // The as cast turns any non-string into null, so a non-string value dims like an empty
            // one.
            if (string.IsNullOrEmpty(o as string))
                return 0.17;
            else
                return 1.0;
        }

        public object ConvertBack(object o, Type type, object parameter,
                                  CultureInfo culture)
        {
            return Binding.DoNothing; // Don't need
        }
    }
}
