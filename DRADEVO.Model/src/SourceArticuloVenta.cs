/*
 * Supplies the article list for sales by family, keeping one cached list per family. Each cached
 * list is stored with the filter that produced it and the data-service anchor taken when it was
 * queried. LoadArticulosFamilia reuses a cached list when the section and style match and the
 * service reports no changes since the anchor. Otherwise it calls Filtrar, whose ExecuteFiltro
 * queries the service and applies the result on the dispatcher.
 */
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;

namespace DRADEVO.Model
{
    public class SourceArticuloVenta : FilteredVirtualSource<Articulo, FiltroArticuloVenta>, ISourceArticuloVenta
    {
        /// <summary>
        /// A family id used only as a marker: this value sends queries and dirty checks to the
        /// self-service article calls instead of the per-family ones.
        /// </summary>
        private const int ID_FAMILIA_AUTOSERVICIO = -10000;
        /// <summary>
        /// The three dictionaries share the family id as key. A family has a usable cache entry
        /// only when all three hold it.
        /// </summary>
        private Dictionary<int, IList<Articulo>> cacheFamilias = new Dictionary<int, IList<Articulo>>();
        private Dictionary<int, long> anchorFamilias = new Dictionary<int, long>();
        private Dictionary<int, FiltroArticuloVenta> filtroFamilias = new Dictionary<int, FiltroArticuloVenta>();


        protected override void ExecuteFiltro(object state)
        {
            FiltroArticuloVenta filtro = state as FiltroArticuloVenta;
            IDataServiceArticulo dataService = Container.Instance.Get<IDataServiceArticulo>();
            // The anchor is taken before the query runs, so changes made while the query runs are
            // reported as dirty on the next load.
            long newAnchor = dataService.GetNewAnchor();
            IList<Articulo> articulos = filtro.IdFamilia == ID_FAMILIA_AUTOSERVICIO ? dataService.GetArticulosAutoservicio(filtro.IdSeccionFamilia)
                                                                                    : dataService.GetArticulosVenta(filtro);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                // Filtro is replaced on every load. If a newer load started after this query
                // began, these results are dropped.
                if (Filtro.Id != filtro.Id)
                    return;

                cache = articulos;
                if (!cacheFamilias.ContainsKey(filtro.IdFamilia))
                    cacheFamilias.Add(filtro.IdFamilia, cache);
                else
                    cacheFamilias[filtro.IdFamilia] = cache;
                filtroFamilias[filtro.IdFamilia] = filtro;

                if (!anchorFamilias.ContainsKey(filtro.IdFamilia))
                    anchorFamilias.Add(filtro.IdFamilia, newAnchor);
                else
                    anchorFamilias[filtro.IdFamilia] = newAnchor;

                current = null;
                SendSourceChanged();
            }));
        }

        /// <summary>
        /// Uses the cached list for the family, section and style unless the data service reports changes since that
        /// family's anchor; otherwise it runs the query again.
        /// </summary>
        public void LoadArticulosFamilia(int idSeccion, int idFamilia, short? idEstilo)
        {
            Filtro = new FiltroArticuloVenta();
            Filtro.IdSeccionFamilia = idSeccion;
            Filtro.IdFamilia = idFamilia;
            Filtro.IdEstilo = idEstilo;

            // The cache is keyed by family alone, so loading family 5 for section 1 and then for
            // section 2 misses, queries again and overwrites the entry for family 5.
            if (cacheFamilias.ContainsKey(idFamilia) && filtroFamilias.ContainsKey(idFamilia)
                && filtroFamilias[idFamilia].IdSeccionFamilia == idSeccion && filtroFamilias[idFamilia].IdEstilo == idEstilo)
            {
                if (IsDirty(idFamilia, anchorFamilias[idFamilia]))
                {
                    // Si los datos de la cache no están actualizados
                    Filtrar();
                }
                else
                {
                    // Si los datos de la cache están actualizados
                    cache = cacheFamilias[idFamilia];
                    SendSourceChanged();
                }
            }
            else
                Filtrar();  // Si no esta en cache
        }

        public void LoadArticulosAutoservicio(int idSeccion)
        {
            LoadArticulosFamilia(idSeccion, ID_FAMILIA_AUTOSERVICIO, null);
        }

        private bool IsDirty(int idFamilia, long oldAnchor)
        {
            bool isDirty = false;
            IDataServiceArticulo dataService = Container.Instance.Get<IDataServiceArticulo>();

            switch (idFamilia)
            {
                case ID_FAMILIA_AUTOSERVICIO:
                    isDirty = dataService.IsArticulosAutoservicioDirty(oldAnchor);
                    break;
                default:
                    isDirty = dataService.IsCacheFamiliaDirty(idFamilia, oldAnchor);
                    break;
            }
            return isDirty;
        }

        /// <summary>
        /// Clearing cacheFamilias alone is enough to force new queries, because the cache-hit check
        /// requires an entry there.
        /// </summary>
        public void Clear()
        {
            Filtro = new FiltroArticuloVenta();
            if (cache != null)
                cache = null;
            Current = null;
            if (cacheFamilias != null)
                cacheFamilias.Clear();
            SendSourceChanged();
        }
    }
}
