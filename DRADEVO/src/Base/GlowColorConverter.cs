/*
 * Maps a string level ("RED", "YELLOW", "ORANGE" or "GREEN") to the application resource named
 * "Glow" plus that level, for one-way WPF bindings. Any other value yields null, and so does a
 * level whose resource cannot be found.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace DRADEVO.Base
{
    public class GlowColorConverter:IValueConverter
    {
        public object Convert(
            object value, 
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            if (value != null)
            {
                // The "as" cast gives null for non-string values, and a null level matches no
                // case, so it falls through to return null.
                string level = value as string;

                switch (level)
                {
                    case "RED":
                        return Application.Current.TryFindResource("GlowRED");

                    case "YELLOW":
                        return Application.Current.TryFindResource("GlowYELLOW");

                    case "ORANGE":
                        return Application.Current.TryFindResource("GlowORANGE");

                    case "GREEN":
                        return Application.Current.TryFindResource("GlowGREEN");
                }
            }
            return null;
        }

        // this converter only supports one-way conversion so
        // ConvertBack is not implemented
        public object ConvertBack(
            object value, 
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            return null;
        }
    }
}
