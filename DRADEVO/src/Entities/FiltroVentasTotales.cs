/*
 * Lists the document type codes to include and a training-mode flag. Both constructors set the
 * flag false and leave the list non-null.
 */
using DRADEVO.Base;
using System;
using System.Collections.Generic;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Dice los tipos de documentos que hay que incluir
    /// </summary>
    public class FiltroVentasTotales : IFiltro
    {
        public FiltroVentasTotales()
        {
            this.TiposDocumento = new List<Int32>();
            this.ModoTraining = false;
        }

        public FiltroVentasTotales(IList<Int32> tiposDocumento)
        {
            ModoTraining = false;
            this.TiposDocumento = new List<int>();
            // A null argument leaves the list empty. The codes are copied, so later changes to the
            // caller's list do not affect this filter.
            if (tiposDocumento != null)
                this.TiposDocumento.AddRange(tiposDocumento);
        }

        public List<Int32> TiposDocumento { get; private set; }
        public Boolean ModoTraining { get; set; }

    }
    
}
