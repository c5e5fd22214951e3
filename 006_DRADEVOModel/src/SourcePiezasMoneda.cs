using System.Collections.Generic;
using System.Linq;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class SourcePiezasMoneda : GenericVirtualSource<PiezaMoneda>
    {
        public SourcePiezasMoneda(IList<PiezaMoneda> piezas)
        {
            SetValues(piezas);
        }

        /// <summary>
        /// Sorts the cached pieces by Posicion before each block is served, so row indexes follow
        /// position order whatever order SetValues received.
        /// </summary>
        public override void GetBloqueDatos(int registroInicial, int registroFinal, long idPeticion)
        {
            if (cache != null)
                cache = cache.OrderBy(f => f.Posicion).ToList();
            base.GetBloqueDatos(registroInicial, registroFinal, idPeticion);
        }
    }
}
