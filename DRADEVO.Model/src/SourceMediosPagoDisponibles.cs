/*
 * Holds the payment methods that are not discontinued, loaded once from the data service, with
 * lookup by id and a chosen default. Setting AreLoaded to false clears the data, so the next Load
 * fetches it again.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class SourceMediosPagoDisponibles :GenericVirtualSource<MedioPago>
    {
        private bool areLoaded;

        public void Load()
        {
            // Later calls do nothing until AreLoaded is set to false.
            if (!areLoaded)
            {
                IDataServiceMedioPago dataServiceMedioPago = Container.Instance.Get<IDataServiceMedioPago>();
                FiltroMedioPago filtro = new FiltroMedioPago { VerDescatalogados = false };
                SetValues(dataServiceMedioPago.GetMediosPago(filtro));
                // The default is picked from cache right after the values are set.
                MedioPagoDefecto = GetMedioPagoDefecto();
                areLoaded = true;
            }
        }

        public MedioPago MedioPagoDefecto { get; set; }

        public bool AreLoaded { get { return areLoaded; } set { areLoaded = value; if (!value) { this.Clear(); } } }

        public MedioPago GetMedioPago(int idMedioPago)
        {
            // Linear search by IdMedioPago; returns null when the list is empty or no entry
            // matches.
            if (cache != null && cache.Count > 0)
            {
                foreach (var mp in cache)
                {
                    if (mp.IdMedioPago == idMedioPago)
                    {
                        return mp;
                    }
                }
            }

            return null;
        }

        public void SetCurrentById(int idMedioPago)
        {
            // When no entry matches, Current keeps its previous value.
            if (cache != null && cache.Count > 0)
            {
                foreach (var mp in cache)
                {
                    if (mp.IdMedioPago == idMedioPago)
                    {
                        Current = mp;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the first cash method; otherwise the first entry; otherwise null. For example,
        /// card, cash, cheque gives cash, and card, cheque gives card.
        /// </summary>
        private MedioPago GetMedioPagoDefecto()
        {
            foreach (var mp in cache)
            {
                if (mp.IsMetalico)
                {
                    return mp;
                }
            }

            if (cache.Count > 0)
            {
                return cache[0];
            }
            else
            {
                return null;
            }
        }
    }
}
