using System;
using System.Collections.Generic;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Filter criteria for document searches; starts with an empty list of document types.
    /// </summary>
    public class FiltroDocumento : IFiltro
    {
        public FiltroDocumento()
        {
            this.TiposDocumento = new List<int>();
        }

        /// <summary>
        /// Tipos de documento a filtar.
        /// </summary>
        public IList<int> TiposDocumento { get; set; }
        /// <summary>
        /// Fecha de inicio para filtrar documentos
        /// </summary>
        public DateTime FechaInicio { get; set; }
        /// <summary>
        /// Fecha de fin para filtrar documentos
        /// </summary>
        public DateTime FechaFin { get; set; }
        /// <summary>
        /// Ubicacion de los documentos a filtrar.
        /// </summary>
        public UbicacionDocumento Ubicacion { get; set; }
        /// <summary>
        /// En caso de filtrar por número de documento
        /// </summary>
        public int Numero { get; set; }
        /// <summary>
        /// Incluir los documentos de train
        /// </summary>
        public bool ModoTraining { get; set; }
    }
}
