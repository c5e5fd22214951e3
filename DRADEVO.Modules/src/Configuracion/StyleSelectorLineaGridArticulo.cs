/*
 * Picks a row style for article grid items: a selected Articulo gets the StyleEdicionArticulo
 * application resource, and an unselected one gets StyleGridArticulo. Any other item gets null,
 * which leaves WPF's default style in place.
 */
using DRADEVO.Entities;
using System.Windows.Controls;
using System.Windows;

namespace DRADEVO.Modules.Configuracion
{
    public class StyleSelectorLineaGridArticulo: StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style style = null;
            Articulo articulo = item as Articulo;
            if (articulo != null)
            {
                if (articulo.IsSelected)
                {
                    style = (Style)Application.Current.Resources["StyleEdicionArticulo"];
                }
                else
                {
                    style = (Style)Application.Current.Resources["StyleGridArticulo"];
                }
            }

            return style;
        }
    }
}
