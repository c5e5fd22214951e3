using System;
using System.Collections.Generic;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Filtro de las estadísticas de un artículo, cliente o vendedor. IdFiltro marca la última
    /// consulta pedida; Clone copia también la lista de tipos de documento.
    /// </summary>
    public class FiltroEstadisticaEntidad : IFiltro
    {
        /// <summary>
        /// El mes detallado por días es el actual; el periodo sigue al mes (ver FechaInicio).
        /// </summary>
        public FiltroEstadisticaEntidad()
        {
            TiposDocumento = new List<int>();
            Mes = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        }

        public Guid IdFiltro { get; set; }

        public int IdArticulo { get; set; }

        public int IdCliente { get; set; }

        public int IdVendedor { get; set; }

        /// <summary>
        /// El periodo son el mes elegido y los 15 anteriores, del día 1 al último día del mes.
        /// </summary>
        public DateTime FechaInicio { get { return Mes.AddMonths(-15); } }

        public DateTime FechaFin { get { return Mes.AddMonths(1).AddDays(-1); } }

        /// <summary>
        /// Primer día del mes que se detalla por días.
        /// </summary>
        public DateTime Mes { get; set; }

        public TipoEstadisticaEntidad Tipo { get; set; }

        public List<int> TiposDocumento { get; private set; }

        public bool ModoTraining { get; set; }

        public FiltroEstadisticaEntidad Clone()
        {
            FiltroEstadisticaEntidad clone = (FiltroEstadisticaEntidad)this.MemberwiseClone();
            clone.TiposDocumento = new List<int>(this.TiposDocumento);
            return clone;
        }
    }
}
