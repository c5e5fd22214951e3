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
        public FiltroEstadisticaEntidad()
        {
            TiposDocumento = new List<int>();
        }

        public Guid IdFiltro { get; set; }

        public int IdArticulo { get; set; }

        public int IdCliente { get; set; }

        public int IdVendedor { get; set; }

        public DateTime FechaInicio { get; set; }

        public DateTime FechaFin { get; set; }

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
