/*
 * Filter for fetching the latest documents. It holds a document count and a list of document type
 * ids that starts empty, together with the IFiltro members NumeroBalanza, Ubicacion and
 * ModoTraining.
 */
using System.Collections.Generic;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class FiltroUltimosDocumentos : IFiltro
    {
        public FiltroUltimosDocumentos()
        {
            TiposDocumento = new List<int>();
        }

        public int NumeroDocumentos { get; set; }
        
        public IList<int> TiposDocumento { get; set; }
        
        #region IFiltro Members

        public int NumeroBalanza { get; set; }

        public UbicacionDocumento Ubicacion { get; set; }

        public bool ModoTraining { get; set; }
        #endregion
    }
}
