/*
 * Chooses the row style for a quote: editable quotes get "StyleEdicionCotizacion" and the others
 * get "StyleCotizacion". Both are looked up from the enclosing FrameEdicionCotizacionMoneda.
 * Outside such a frame, or for items that are not a Cotizacion, it returns null.
 */
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    public class StyleSelectorCotizacion : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Resources are resolved from the enclosing frame, so the two style keys must be
            // reachable from it. TryFindResource returns null when a key is missing.
            FrameworkElement control = DRADEVO.Base.HelperView.GetParent(container as FrameworkElement, typeof(FrameEdicionCotizacionMoneda), false) as FrameworkElement;

            Cotizacion cotizacion = item as Cotizacion;
            
            if (control != null && cotizacion != null)
            {
                if (cotizacion.IsEditable)
                    return (Style)control.TryFindResource("StyleEdicionCotizacion");
                else
                    return (Style)control.TryFindResource("StyleCotizacion");
            }

            return null;
        }
    }
}
