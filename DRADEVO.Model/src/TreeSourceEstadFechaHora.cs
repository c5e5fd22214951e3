/*
 * Builds the configuration tree for date and time statistics: one root node with two children,
 * sales by date and sales by hour, each with a localized caption and an image key.
 */
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    public class TreeSourceEstadFechaHora: TreeSourceConfigBase
    {
        public TreeSourceEstadFechaHora()
        {
            root = new ItemConfiguracion(70, Strings.Get("sFechaHora"), "", "Img_BDataTime", true);
            root.Children.Add(new ItemConfiguracion(71, Strings.Get("sVentasPorFecha"), "", "Img_BCalendar", true));
            root.Children.Add(new ItemConfiguracion(72, Strings.Get("sVentasPorHora"), "", "Img_BClock", true));
        }

    }
}
