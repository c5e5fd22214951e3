using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    /// <summary>
    /// Permisos de estadística de cliente: raíz 90 con los hijos 91 y 92.
    /// </summary>
    public class TreeSourceEstadCliente : TreeSourceConfigBase
    {
        public TreeSourceEstadCliente()
        {
            root = new ItemConfiguracion(90, Strings.Get("sCliente"), "", "Img_BClientes", true);

            root.Children.Add(new ItemConfiguracion(91, Strings.Get("sListadoClientes"), "", "Img_BotClientes", true));
            root.Children.Add(new ItemConfiguracion(92, Strings.Get("sVentasPorCliente"), "", "Img_BVentasTotales", true));
        }
    }
}
