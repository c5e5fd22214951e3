/*
 * Criteria for a sales query: a date range and a list of document type ids. It also holds optional
 * currency, scale, family, section, traceability record and seller references, plus a
 * training-mode flag that both constructors set to false.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class FiltroVentasPorEntidad : IFiltro
    {
        public FiltroVentasPorEntidad()
        {
            TiposDocumento = new List<int>();
            ModoTraining = false;
        }

        public FiltroVentasPorEntidad(DateTime fechaInicio, DateTime fechaFin)
        {
            TiposDocumento = new List<int>();
            FechaInicio = fechaInicio;
            FechaFin = fechaFin;
            ModoTraining = false;
        }

        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }
        /// <summary>
        /// Both constructors create this list empty and it can't be replaced from outside, so
        /// callers add ids to the existing list.
        /// </summary>
        public List<int> TiposDocumento { get; private set; }

        public Moneda Moneda { get; set; }
        public Balanza Balanza { get; set; }
        public Familia Familia { get; set; }
        public Seccion Seccion { get; set; }
        public FichaTrazabilidad FichaTrazabilidad { get; set; }
        public Usuario Vendedor { get; set; }
        public bool ModoTraining { get; set; }
    }
}
