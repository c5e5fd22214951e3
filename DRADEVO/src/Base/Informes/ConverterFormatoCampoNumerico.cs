using System;
using System.Windows.Data;

namespace DRADEVO.Base.Informes
{
    /// <summary>
    /// Converter por defecto de los campos numéricos: el parámetro es el FormatoCampoNumerico que
    /// decide el formato (FormatearValor).
    /// </summary>
    public class ConverterFormatoCampoNumerico : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return FormatoCampoNumerico.FormatearValor((FormatoCampoNumerico)parameter, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
