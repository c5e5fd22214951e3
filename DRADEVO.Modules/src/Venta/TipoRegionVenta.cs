/*
 * Identifies each sale-screen region, with None as 0 and the following members numbered implicitly
 * from 1.
 */
using DRADEVO.Entities;

namespace DRADEVO.Modules.Venta
{
    public enum TipoRegionVenta
    {
        None,
        RegionFamilias,
        RegionArticulos,
        RegionUsuarios,
        RegionDisplay,
        RegionTecladoNumerico,
        RegionTecladoAlfabetico,
        RegionPanelToolBarVenta,
        RegionToolBarVenta,
        RegionBotonesVentaYTotal,
        RegionPanelInfo,
        RegionTiquetVentaTPV,
        RegionEnvasado,
        RegionMenuPrincipal,
        RegionPopupBusquedaPLU,
        RegionPopupTaraNumerica,
        RegionPopupEntradaPassword,
        /// <summary>
        /// The explicit value 18 skips 17, and RegionMessageBox = 20 skips 19; the members after it
        /// continue from 20, so RegionFavoritos is 24.
        /// </summary>
        RegionPopupImpresoras = 18,
        RegionMessageBox = 20,
        RegionNavegadorEnvasado,
        RegionPopupLoteOrden,
        RegionPopupEntrarNumero,
        RegionFavoritos
    }
}
