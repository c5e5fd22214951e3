/*
 * Immutable event data for a chosen date range, with a flag telling whether the choice was
 * cancelled.
 */
using System;

namespace DRADEVO.Modules
{
    public class PeriodoSelectedEventArgs : EventArgs
    {
        public PeriodoSelectedEventArgs(Boolean cancelled, DateTime fechaInicio, DateTime fechaFin)
        {
            Cancelled = cancelled;
            FechaInicio = fechaInicio;
            FechaFin = fechaFin;
        }

        public Boolean Cancelled {get;private set;}
        public DateTime FechaInicio { get; private set; }
        public DateTime FechaFin { get;  private set; }
    }
}
