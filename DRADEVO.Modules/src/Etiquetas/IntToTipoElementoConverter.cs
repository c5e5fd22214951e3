/*
 * Converts between TipoElementoEtiqueta names and ComboBox indexes 0 to 4 for WPF bindings.
 * Convert matches on value.ToString(), so it accepts the enum value or a string holding the same
 * name, and returns null for null.
 */
using DRADEVO.Entities;
using System;
using System.Globalization;
using System.Windows.Data;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    /// Clase que hereda de IValueConverter para convertir los valores TipoElementosEtiqueta y los valores del ComboBox
    /// </summary>
    public class IntToTipoElementoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) { return null; }
            switch (value.ToString())
            {
                case "Campo": return 0;
                case "Label": return 1;
                case "CodigoBarras": return 2;
                case "LineaSeparacion": return 3;
                case "Elipse": return 4;
            }
            return "Label";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed int for this cast; an int outside 0 to 4 falls back to Label.
            switch ((int)value)
            {
                case 0: return TipoElementoEtiqueta.Campo;
                case 1: return TipoElementoEtiqueta.Label;
                case 2: return TipoElementoEtiqueta.CodigoBarras;
                case 3: return TipoElementoEtiqueta.LineaSeparacion;
                case 4: return TipoElementoEtiqueta.Elipse;
            }
            return TipoElementoEtiqueta.Label;
        }
    }
}
