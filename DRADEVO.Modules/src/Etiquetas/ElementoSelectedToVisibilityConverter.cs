/*
 * Turns a label element into Visible or Collapsed for a binding. The converter parameter names an
 * element type, and the element is shown when its type matches that name. The fixed item-image
 * parameter also accepts item, centred item and family images.
 */
using System;
using System.Windows;
using System.Windows.Data;

using DRADEVO.Entities;

namespace DRADEVO.Modules.Etiquetas
{
    public class ElementoSelectedToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This is a direct cast, so a non-null value of another type throws
            // InvalidCastException instead of collapsing.
            IElementoEtiqueta elemento = (IElementoEtiqueta)value;

            if (elemento == null || parameter == null)
                return Visibility.Collapsed;

            // Enum.Parse throws when the parameter text is not a name or number of
            // TipoElementoEtiqueta. For example, "ImagenFamilia" parses, but a misspelt name
            // fails.
            TipoElementoEtiqueta tipoParametro = (TipoElementoEtiqueta)Enum.Parse(typeof(TipoElementoEtiqueta), parameter.ToString());

            //El elemento es de tipo ImagenArticulo pero puede provenir de imagenFamilia o de imagenArticulo.
            if (tipoParametro == TipoElementoEtiqueta.ImagenArticuloFijo)
            {
                if (elemento.Tipo == TipoElementoEtiqueta.ImagenArticulo || elemento.Tipo == TipoElementoEtiqueta.ImagenArticuloCentrado || elemento.Tipo == TipoElementoEtiqueta.ImagenFamilia)
                {
                    return Visibility.Visible;
                }
            }

            return elemento.Tipo == tipoParametro ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack always throws, so any binding using this converter must not write back
            // to its source.
            throw new NotImplementedException();
        }

    }

}
