/*
 * Rate search region with a switch that allows creating rates, reporting a selected rate or its
 * closing.
 */
using System;

using DRADEVO.Base;

namespace DRADEVO.Modules
{
    public interface IRegionBusquedaTarifa : IRegion
    {
        bool CanCreateTarifa { get; set; }

        event EventHandler OnClosed;
        event EventHandler<TarifaSeleccionadaEventArgs> OnTarifaSeleccionada;
    }
}
