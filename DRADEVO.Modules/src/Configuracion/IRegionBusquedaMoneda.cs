/*
 * Describes a currency search region with its search control and a flag that allows new
 * currencies. It raises selection and close events.
 */
using System;
using DRADEVO.Controls;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionBusquedaMoneda
    {
        IBusquedaMoneda BusquedaMoneda { get; }

        Boolean CanCreateMoneda { get; set; }

        event EventHandler OnClosed;
        event EventHandler<MonedaSeleccionadaEventArgs> OnMonedaSeleccionada;
        
    }
}
