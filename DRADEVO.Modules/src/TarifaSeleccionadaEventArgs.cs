/*
 * Carries the Tarifa chosen when a tariff is selected, exposed read-only to event handlers.
 */
using DRADEVO.Entities;
using System;
namespace DRADEVO.Modules
{
    public class TarifaSeleccionadaEventArgs : EventArgs
    {
        public Tarifa Tarifa { get; private set; }
        public TarifaSeleccionadaEventArgs(Tarifa tarifa)
        {
            Tarifa = tarifa;
        }
    }
}
