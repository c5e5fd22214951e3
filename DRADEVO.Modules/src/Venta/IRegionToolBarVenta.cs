/*
 * Sale toolbar contract with settable visibility for the region, the toolbar and the sale and
 * total buttons. Read-only flags report which entry modes (price, PLU, units, code) are enabled
 * and whether price changes are available. It also offers a price-button state setter,
 * RefreshPermisos and a command event.
 */
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionToolBarVenta : IRegion
    {
        bool IsRegionVisible { get; set; }
        bool IsToolBarVisible { get; set; }
        bool AreBotonesVentaYTotalVisibles { get; set; }
        bool IsPrecioEnabled { get; }
        bool IsPLUEnabled { get; }
        bool IsUnidadesEnabled { get; }
        bool IsCodigoEnabled { get; }
        bool IsAllDisabled { get; }
        void SetEstadoBotonPrecio(ComandosMenuTecladoBalanza.EstadoBotonPrecio estado);
        void RefreshPermisos();

        bool IsCambioPrecioArticulosDisponible { get; }

        bool IsCambioPrecioVariosDisponible { get; }

        event ComandoSelectedEventHandler ComandoSelected;

    }
}
