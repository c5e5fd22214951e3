using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    /// <summary>
    /// Source para TreeConfigSistema, contiene el código para inicializar los nodos del árbol de la configuración de sistema
    /// </summary>
    public class TreeSourceConfigSistema : TreeSourceConfigBase
    {
        /// <summary>
        /// Construye el source del TreeView
        /// </summary>
        public TreeSourceConfigSistema()
        {
            //nodo root, siempre es el mismo.
            root = new ItemConfiguracion(0, Strings.Get("sEmpresa"), "", "Img_BEmpresa", true);

            //configuración de la red
            ItemConfiguracion itemConfigRed = new ItemConfiguracion(1, Strings.Get("sConfiguracionRed"), "", "Img_BConfigRed", true);
            root.Children.Add(itemConfigRed);
            itemConfigRed.Children.Add(new ItemConfiguracion(2, Strings.Get("sDispositivos"), "", "Img_BDispositivos", true));
            itemConfigRed.Children.Add(new ItemConfiguracion(3, Strings.Get("sCopiasSeguridad"), "", "Img_BCopiaSeguridad", true));
            itemConfigRed.Children.Add(new ItemConfiguracion(4, Strings.Get("sBorradoVentas"), "", "Img_BImportacionExportacion", true));
            itemConfigRed.Children.Add(new ItemConfiguracion(11, Strings.Get("sPresentaciones"), "", "Img_BPresentacion", true));

            //clientes
            root.Children.Add(new ItemConfiguracion(5, Strings.Get("sClientes"), "", "Img_BClientes", true));

            //vendedores
            root.Children.Add(new ItemConfiguracion(6, Strings.Get("sVendedores"), "", "Img_BVendedores", true));

            //medios de pago
            ItemConfiguracion itemConfigMediosPago = new ItemConfiguracion(7, Strings.Get("sMediosPago"), "", "Img_BMediosPago", true);
            root.Children.Add(itemConfigMediosPago);
            itemConfigMediosPago.Children.Add(new ItemConfiguracion(34, Strings.Get("sCobroElectronico"), "", "Img_BTef", true));

            //configuración de venta
            ItemConfiguracion itemConfigVenta = new ItemConfiguracion(8, Strings.Get("sConfiguracionVenta"), "", "Img_BConfigVenta", true);
            root.Children.Add(itemConfigVenta);
            itemConfigVenta.Children.Add(new ItemConfiguracion(9, Strings.Get("sTiposVenta"), "", "Img_BCalculadora", true));

            //permisos
            root.Children.Add(new ItemConfiguracion(10, Strings.Get("sPermisos"), "", "Img_BPermisos", true));
        }
    }
}
