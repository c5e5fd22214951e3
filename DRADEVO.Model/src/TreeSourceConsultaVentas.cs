using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    /// <summary>
    /// Lista de ítems de configuración de la UI de consulta de ventas
    /// </summary>
    public class TreeSourceConsultaVentas : TreeSourceConfigBase
    {
        /// <summary>
        /// Builds a fixed tree: root 40 for the sales lookup with children 41, 42 and 43 for its
        /// actions; labels come from the string resources.
        /// </summary>
        public TreeSourceConsultaVentas()
        {
            root = new ItemConfiguracion(40, Strings.Get("sConsultaVentas"), "", "Img_BConsultaVentas", true);
            root.Children.Add(new ItemConfiguracion(41, Strings.Get("sAbonarVenta"), "", "Img_BDeshacer", true));
            root.Children.Add(new ItemConfiguracion(42, Strings.Get("sRecargarVenta"), "", "Img_BModificar", true));
            root.Children.Add(new ItemConfiguracion(43, Strings.Get("sReimprimirVenta"), "", "Img_BDispositivos", true));
        }
    }
}
