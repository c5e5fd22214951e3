/*
 * Builds the configuration tree for system statistics: a "sSistema" root with id 80 and seven
 * children, ids 81 to 87. The children are total sales, sales by counter, by scale and by payment
 * method, tax summary, Z cash count and ticket list, each with its own image key.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
	public class TreeSourceEstadSistema : TreeSourceConfigBase
	{
		public TreeSourceEstadSistema()
		{
			// The ids are assigned in sequence under the root, so adding an entry means choosing
			// the next free id.
			root = new ItemConfiguracion(80, Strings.Get("sSistema"), "", "Img_MainConfigurar", true);
			root.Children.Add(new ItemConfiguracion(81, Strings.Get("sVentasTotales"), "", "Img_BVentasTotales", true));
			root.Children.Add(new ItemConfiguracion(82, Strings.Get("sVentasPorMostrador"), "", "Img_BMostrador", true));
			root.Children.Add(new ItemConfiguracion(83, Strings.Get("sVentasPorBalanza"), "", "Img_BCalculadora", true));
			root.Children.Add(new ItemConfiguracion(84, Strings.Get("sVentasPorMedioPago"), "", "Img_BMediosPago", true));
			root.Children.Add(new ItemConfiguracion(85, Strings.Get("sResumenImpuestos"), "", "Img_BImpuesto", true));
			root.Children.Add(new ItemConfiguracion(86, Strings.Get("sArqueoZ"), "", "Img_BArqueoZ", true));
			root.Children.Add(new ItemConfiguracion(87, Strings.Get("sListadoTiquets"), "", "Img_BListadoTiquets", true));
		}
	}
}
