using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    /// <summary>
    /// Permisos de estadística de artículo: raíz 50 con los hijos 51 a 58, los ids que
    /// RegionEsquemaEstadistica traduce a cada informe.
    /// </summary>
    public class TreeSourceEstadArticulo : TreeSourceConfigBase
    {
        public TreeSourceEstadArticulo()
        {
            root = new ItemConfiguracion(50, Strings.Get("sArticulo"), "", "Img_BArticulos", true);

            root.Children.Add(new ItemConfiguracion(51, Strings.Get("sListadoArticulo"), "", "Img_BArticulos", true));
            root.Children.Add(new ItemConfiguracion(52, Strings.Get("sListadoPrecios"), "", "Img_BTarifas", true));
            root.Children.Add(new ItemConfiguracion(53, Strings.Get("sVentasPorArticulo"), "", "Img_BVentasTotales", true));
            root.Children.Add(new ItemConfiguracion(54, Strings.Get("sVentasPorFamilia"), "", "Img_BFamilias", true));
            root.Children.Add(new ItemConfiguracion(55, Strings.Get("sTrazabilidad"), "", "Img_BFichaTrazabilidad", true));
            root.Children.Add(new ItemConfiguracion(56, Strings.Get("sAbonos"), "", "Img_BotAbonarRojo", true));
            root.Children.Add(new ItemConfiguracion(57, Strings.Get("sDescuentos"), "", "Img_BotDescuento", true));
            root.Children.Add(new ItemConfiguracion(58, Strings.Get("sInventario"), "", "Img_BInventario", true));
        }
    }
}
