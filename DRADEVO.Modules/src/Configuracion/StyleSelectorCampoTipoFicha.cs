/*
 * Chooses the campo row style from its IsSelected flag, editable when selected and non-editable
 * otherwise; any other item gets null, so no style is applied by this selector.
 */
using System.Windows.Controls;
using System.Windows;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion {
    public class StyleSelectorCampoTipoFicha : StyleSelector {
        public override Style SelectStyle(object item, DependencyObject container) {
            Style style = null;
            if (item is CampoTipoFichaTrazabilidad) {
                CampoTipoFichaTrazabilidad unidad = item as CampoTipoFichaTrazabilidad;
                if (unidad.IsSelected) {
                    style = (Application.Current.Resources["StyleCampoTipoFicha"] as Style);
                } else {
                    style = (Application.Current.Resources["StyleNoEditableCampoTipoFicha"] as Style);
                }
            }
            return style;
        }
    }
}
