/*
 * Picks an application resource style for each family item. Items that are not a Familia get the
 * empty style, and families get one of two styles depending on whether Imagen is null.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Modules.Venta;
using DRADEVO.Recursos;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Venta
{
    public class StyleSelectorFamilia : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style style = null;

            //*********************************************
            // Si la familia es nula se retorna un estilo
            // transparente u otro
            //*********************************************
            Familia familia = item as Familia;
            // This branch also covers null items and any item that is not a Familia, because of
            // the "as" cast.
            if (familia == null)
            {
                // The style keys are looked up in the application's resources. A missing key
                // yields a null style.
                style = (Style)Application.Current.Resources["StyleEmptyFamilia"];
            }
            else
            {
                if (familia.Imagen != null)
                    style = (Style)Application.Current.Resources["StyleFamiliaConImagen"];
                else
                    style = (Style)Application.Current.Resources["StyleFamiliaSinImagen"];
            }

            return style;
        }
    }
}
