/*
 * Describes the rate region, which is initialized with one Tarifa. It contains regions for article
 * search, family search, period selection, price-range editing and price changes. Its close event
 * is named OnClose, not OnClosed.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionTarifa : IRegion
    {
        IRegionBusquedaArticulo RegionBusquedaArticulo { get; }
        IRegionBusquedaFamilia RegionBusquedaFamilia { get; }
        IRegionSelectorPeriodo RegionSelectorPeriodo { get; }
        IRegionEdicionRangosPrecio RegionEdicionRangosPrecio { get; }
        IRegionCambioPrecios RegionCambioPrecios { get; }

        void Initialize(Tarifa tarifa);

        event EventHandler<EventArgs> OnClose;

    }
}
