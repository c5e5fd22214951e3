/*
 * WPF converter between an integer binding and TipoEtiqueta: Convert unboxes the value as int,
 * while ConvertBack parses its string form, a member name or numeric text, into TipoEtiqueta and
 * passes null through.
 */
using DRADEVO.Entities;
using System;
using System.Globalization;
using System.Windows.Data;

//PROPOSITO: Conversor entre un entero y el tipo de etiqueta.

namespace DRADEVO.Modules.Etiquetas
{
    public class IntToTipoEtiquetaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            return Enum.Parse(typeof(TipoEtiqueta), value.ToString());
        }
    }
}
