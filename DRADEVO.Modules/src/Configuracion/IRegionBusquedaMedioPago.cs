/*
 * Describes a payment-method search region that exposes its search control and raises selection
 * and close events.
 */
using System;
using DRADEVO.Controls;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionBusquedaMedioPago
    {
        IBusquedaMedioPago BusquedaMedioPago { get; }

        event EventHandler OnClosed;
        event EventHandler<MedioPagoSeleccionadoEventArgs> OnMedioPagoSeleccionado;

    }
}
