using System.Windows;
using EPELSA;
using DRADEVO.Entities;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    /// <summary>
    /// Source para un treeview, contiene el código para inicializar los nodos del árbol del modelo regional
    /// </summary>
    public class TreeSourceConfigRegional : TreeSourceConfigBase
    {
        /// <summary>
        /// Construye el source del TreeView
        /// </summary>
        public TreeSourceConfigRegional()
        {
            // Ids 30 to 33 follow on from the system tree ids so the two trees never share one.
            root = new ItemConfiguracion(30, DRADEVO.Recursos.Strings.Get("sConfiguracionRegional"), "", "Img_BConfigRegional", true);

            ItemConfiguracion itemConfigRegional = new ItemConfiguracion(31, DRADEVO.Recursos.Strings.Get("sMoneda"), "", "Img_BMoneda", true);
            root.Children.Add(itemConfigRegional);
            itemConfigRegional.Children.Add(new ItemConfiguracion(32, DRADEVO.Recursos.Strings.Get("sCotizaciones"), "", "Img_BCotizacion", true));

            root.Children.Add(new ItemConfiguracion(33, DRADEVO.Recursos.Strings.Get("sImpuestos"), "", "Img_BImpuesto", true));
        }
    }
}
