/*
 * Chooses the tree node style from the application resources. A Seccion gets the section style. A
 * Familia gets one of two styles, depending on whether its Imagen is null. A null item or any
 * other type gets no style.
 */
using System.Windows.Controls;
using DRADEVO.Entities;
using System.Windows;

namespace DRADEVO.Modules.Configuracion
{
    public class StyleSelectorTreeFamilias : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style styleRetorna = null;

            if (item != null)
            {
                // Seccion is tested before Familia, so the Familia branch only sees items that are
                // not a Seccion.
                if (item is Seccion)
                {
                    styleRetorna = (Style)Application.Current.Resources["StyleNodoSeccion"];
                }
                else
                {
                    if (item is Familia)
                    {
                        Familia familia = item as Familia;

                        if (familia.Imagen != null)
                        {
                            styleRetorna = (Style)Application.Current.Resources["StyleNodoFamiliaConImagen"];
                        }
                        else
                        {
                            styleRetorna = (Style)Application.Current.Resources["StyleNodoFamiliaSinImagen"];
                        }
                    }
                }
            }

            // Stays null for unmatched items, so no style is chosen by this selector.
            return styleRetorna;
        }
    }
}
