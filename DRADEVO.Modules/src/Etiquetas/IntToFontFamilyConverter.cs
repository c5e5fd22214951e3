/*
 * Maps a font family name to its position in a fixed list of eight fonts for a selector, and maps
 * a position back to a WPF FontFamily, with Arial at index 0 as the fallback in both directions.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    /// Convert integer para el FontFamily del texto etiqueta
    /// 0 -> Arial
    /// 1 -> Segoe UI
    /// 2 -> Tahoma
    /// 3 -> Courier
    /// 4 -> Times New Roman
    /// 5 -> Tunga
    /// 6 -> Mistral
    /// 7 -> IDAutomationHC39M
    /// </summary>
    public class IntToFontFamilyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return 0;

            // The value's ToString must match a listed name exactly, case included; null or any
            // other name gives 0, so an unlisted font shows as Arial.
            switch (value.ToString())
            {
                case "Arial": return 0;
                case "Segoe UI": return 1;
                case "Tahoma": return 2;
                case "Courier": return 3;
                case "Times New Roman": return 4;
                case "Tunga": return 5;
                case "Mistral": return 6;
                case "IDAutomationHC39M": return 7;
                default: return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FontFamilyConverter ff = new FontFamilyConverter();

            // Expects a boxed int such as a SelectedIndex; index 3 becomes a FontFamily for
            // "Courier", and any index outside 0 to 7, -1 included, gives Arial.
            switch ((int)value)
            {
                case 0: return ff.ConvertFromString("Arial");
                case 1: return ff.ConvertFromString("Segoe UI");
                case 2: return ff.ConvertFromString("Tahoma");
                case 3: return ff.ConvertFromString("Courier");
                case 4: return ff.ConvertFromString("Times New Roman");
                case 5: return ff.ConvertFromString("Tunga");
                case 6: return ff.ConvertFromString("Mistral");
                case 7: return ff.ConvertFromString("IDAutomationHC39M");
                default: return ff.ConvertFromString("Arial");
            }
        }
    }
}
