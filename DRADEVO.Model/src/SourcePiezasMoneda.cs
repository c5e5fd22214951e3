using System.Collections.Generic;
using System.Linq;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class SourcePiezasMoneda : GenericVirtualSource<PiezaMoneda>
    {
        /// <summary>
        /// Sin piezas: el cobro las carga con Load al cambiar de moneda.
        /// </summary>
        public SourcePiezasMoneda()
        {
        }

        public SourcePiezasMoneda(IList<PiezaMoneda> piezas)
        {
            SetValues(piezas);
        }

        /// <summary>
        /// Moneda cuyas piezas se muestran; 0 hasta la primera carga.
        /// </summary>
        public int CurrentMoneda { get; set; }

        public void Load(int idMoneda)
        {
            Moneda moneda = Container.Instance.Get<IDataServiceMoneda>().GetMoneda(idMoneda, true);
            SetValues(moneda != null && moneda.Piezas != null ? new List<PiezaMoneda>(moneda.Piezas) : new List<PiezaMoneda>());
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
