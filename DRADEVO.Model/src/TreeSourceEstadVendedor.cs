/*
 * Builds the seller statistics option tree: a root item with id 60 and three children with ids 61,
 * 62 and 63, each with a localized caption and an image key. The base class reads and writes
 * permissions by these ids.
 */
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    public class TreeSourceEstadVendedor : TreeSourceConfigBase
    {
        public TreeSourceEstadVendedor()
        {
            root = new ItemConfiguracion(60, Strings.Get("sVendedor"), "", "Img_BVendedores", true);

            root.Children.Add(new ItemConfiguracion(61, Strings.Get("sListadoVendedores"), "", "Img_BVentasVendedor", true));
            root.Children.Add(new ItemConfiguracion(62, Strings.Get("sVentasPorVendedor"), "", "Img_BListaVendedores", true));
            root.Children.Add(new ItemConfiguracion(63, Strings.Get("sControlPresencia"), "", "Img_BEntradaVendedor", true));
        }
    }
}
