/*
 * Loads the barcode configurations that match a filter into the source's cache. The data query
 * runs on the thread that calls ExecuteFiltro. Replacing the cache and raising SendSourceChanged
 * are queued on the Dispatcher, so both happen on the dispatcher's thread.
 */
using System.Collections.Generic;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class SourceCodigoBarras : FilteredVirtualSource<ConfigCodigoBarras, FiltroConfigCodigoBarras>
    {
        protected override void ExecuteFiltro(object state)
        {
            FiltroConfigCodigoBarras filtro = state as FiltroConfigCodigoBarras;
            
            IDataServiceCodigoBarras dataService = Container.Instance.Get<IDataServiceCodigoBarras>();
            IList<ConfigCodigoBarras> codigosBarra = dataService.GetCodigosBarras(filtro);

            System.Threading.ThreadStart ts = null;
            ts = delegate
            {
                // The results are copied into a new list that replaces the cache rather than being
                // changed in place.
                this.cache = new List<ConfigCodigoBarras>(codigosBarra);
                SendSourceChanged();
            };
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, ts);
        }
    }
}
