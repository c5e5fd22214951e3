/*
 * Exposes a store search model and raises OnTiendaSeleccionada; unlike its siblings it does not
 * extend Base.IRegion.
 */
using System;

namespace DRADEVO.Modules.BackOffice
{
    public interface IRegionBusquedaTienda
    {
        Model.IBusquedaTienda BusquedaTienda { get; }

        event EventHandler<TiendaSeleccionadaEventArgs> OnTiendaSeleccionada;
    }
}
