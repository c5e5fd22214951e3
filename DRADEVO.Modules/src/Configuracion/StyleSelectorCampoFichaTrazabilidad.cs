/*
 * Picks the style for a traceability form field in a list. Fields whose TipoCampo is 2 get the
 * numeric styles and every other value gets the text styles. IsSelected switches each to its
 * editing variant, and all four styles are looked up by key in the application resources.
 */
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    public class StyleSelectorCampoFichaTrazabilidad : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style s = null;
            CampoFichaTrazabilidad campoFicha = item as CampoFichaTrazabilidad;
            if (campoFicha != null)
            {
                switch (campoFicha.TipoCampo)
                {
                    case 2:
                        s = campoFicha.IsSelected ? Application.Current.Resources["StyleEdicionCampoNumericoFichaTrazabilidad"] as Style : Application.Current.Resources["StyleCampoNumericoFichaTrazabilidad"] as Style;
                        break;
                    default:
                        s = campoFicha.IsSelected ? Application.Current.Resources["StyleEdicionCampoTextoFichaTrazabilidad"] as Style : Application.Current.Resources["StyleCampoTextoFichaTrazabilidad"] as Style;
                        break;
                }
            }
            // Stays null when item is not a CampoFichaTrazabilidad, which leaves the default style
            // in place.
            return s;
        }
    }
}
