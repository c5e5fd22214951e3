/*
 * Loads a price list for a filter and keeps it as the in-memory cache that the view reads and
 * sorts. Load clones the filter and stamps its Id as the current query, then calls Filtrar, and
 * ExecuteFiltro receives that filter as its state. ExecuteFiltro fetches the prices, sets the
 * system currency on each one and formats them. It then posts every result, error and flag change
 * through Dispatcher.BeginInvoke. Each posted step first checks that the filter's Id still equals
 * IdConsulta and that IsCancelled is false, so a newer Load or a cancel makes older results be
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model.Estadistica
{
    public class SourceListadoPrecios
        : FilteredVirtualSource<Precio, FiltroListadoPrecios>
    {
        /// <summary>
        /// System currency, fetched once by the first Load and reused by ExecuteFiltro for every
        /// row.
        /// </summary>
        private Moneda monedaSistema;
        /// <summary>
        /// Id of the most recent Load; results from any other filter Id are ignored.
        /// </summary>
        private Guid IdConsulta { get; set; }
        public bool IsCancelled { get; set; }
        public bool IsExecutingConsulta { get; protected set; }

        protected override void ExecuteFiltro(object state)
        {
            FiltroListadoPrecios filtro = state as FiltroListadoPrecios;
            // A stale or cancelled query still calls FinConsulta, but FinConsulta only clears the
            // busy flag when the Id matches, so a newer query stays marked as running.
            if (filtro == null || filtro.Id != IdConsulta || IsCancelled)
            {
                FinConsulta(filtro);
                return;
            }
            IList<Precio> precios = null;
            try
            {
                IDataServiceEstadistica dataService = Container.Instance.Get<IDataServiceEstadistica>();
                precios = dataService.GetListadoPrecio(filtro, ControlConexion.Instance.IsOnLine);
                foreach (Precio item in precios)
                {
                    item.Moneda = monedaSistema;
                    item.AplicarCambioPrecio();
                }
                Precio.FormatearPrecios(precios);
            }
            catch (Exception ex)
            {
                // An empty list replaces any partial result, so the grid is cleared rather than
                // left showing a half-processed list.
                precios = new List<Precio>();
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    if (filtro == null || filtro.Id != IdConsulta || IsCancelled)
                    {
                        return;
                    }
                    // A connection failure switches the app to offline instead of showing a
                    // message box; any other error is shown to the user.
                    if (SqlExceptionHelper.IsConnectionException(ex))
                    {
                        ControlConexion.Instance.IsOnLine = false;
                    }
                    else
                    {
                        IViewManager manager = Container.Instance.Get<IViewManager>();
                        manager.ShowMessageBox(MessageType.Error, ex.Message);
                    }
                }));
            }
            finally
            {
                // precios is null here only if something before the catch block assigned it failed
                // and left it unset, so the dispatched step below always gets a list.
                precios = precios ?? new List<Precio>();
                FinConsulta(filtro);
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    if (filtro == null || filtro.Id != IdConsulta || IsCancelled)
                    {
                        return;
                    }
                    // A new List is built from the results so the cache is a separate list from
                    // the one the data service returned.
                    cache = new List<Precio>(precios);
                    SendSourceChanged();
                }));
            }
        }

        private void FinConsulta(FiltroListadoPrecios filtro)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                if (filtro != null && filtro.Id == IdConsulta)
                {
                    IsExecutingConsulta = false;
                }
            }));
        }

        /// <summary>
        /// The system currency is loaded lazily; if that fails, an empty Moneda is used and not
        /// retried, because monedaSistema is then no longer null.
        /// </summary>
        public void Load(FiltroListadoPrecios filtro)
        {
            if (monedaSistema == null)
            {
                try
                {
                    IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
                    monedaSistema = dataService.GetMonedaSistema();
                }
                catch (Exception exModeda)
                {
                    monedaSistema = new Moneda();
                    IViewManager manager = Container.Instance.Get<IViewManager>();
                    manager.ShowMessageBox(MessageType.Error, exModeda.Message);
                }
            }
            // The clone keeps later edits to the caller's filter from changing the running query,
            // and its Id becomes the token that ExecuteFiltro and FinConsulta compare against.
            FiltroListadoPrecios filtroClone = filtro.Clone();
            IdConsulta = filtroClone.Id;
            Filtro = filtroClone;
            IsExecutingConsulta = true;
            IsCancelled = false;
            Filtrar();
        }

        public enum SortType
        {
            porCodigoArticulo,
            porDescripcionArticulo,
            porPrecioDefecto,
            porPrecioOferta,
            porFechaOferta,
        }

        public void Sort(SortType sortType)
        {
            if (cache == null || cache.Count == 0)
            {
                return;
            }
            switch (sortType)
            {
                case SortType.porCodigoArticulo:
                    cache = cache.Cast<Precio>().OrderBy(item => item.CodigoArticulo).ToList();
                    SendSourceChanged();
                    break;
                case SortType.porDescripcionArticulo:
                    cache = cache.Cast<Precio>().OrderBy(item => item.DescripcionArticulo).ToList();
                    SendSourceChanged();
                    break;
                case SortType.porPrecioDefecto:
                    cache = GetPreciosOrdenados(orderbyPrecioDefecto: true);
                    SendSourceChanged();
                    break;
                case SortType.porPrecioOferta:
                    cache = GetPreciosOrdenados(orderbyPrecioDefecto: false);
                    SendSourceChanged();
                    break;
                case SortType.porFechaOferta:
                    // Rows with a start date come first in ascending date order; rows whose
                    // FechaInicioOferta is DateTime.MinValue are appended after them in their
                    // current order.
                    List<Precio> ordenColeccion = cache.Cast<Precio>().Where(item => item.FechaInicioOferta != DateTime.MinValue).OrderBy(item => item.FechaInicioOferta).ToList();
                    List<Precio> errores = cache.Cast<Precio>().Where(item => item.FechaInicioOferta == DateTime.MinValue).ToList();
                    ordenColeccion.AddRange(errores);
                    cache = ordenColeccion;
                    SendSourceChanged();
                    break;
            }
        }

        /// <summary>
        /// Sorts whole articles rather than single rows. Rows are grouped by IdArticulo, each row
        /// flagged IsPrimerPrecioTarifa sets its article's position by its price, and every row of
        /// that article is emitted at that position. Example: article A has two rows with a flagged
        /// price of 5, and article B has one row with a flagged price of 3; the result is B's row,
        /// then A's two rows. The result holds only rows of articles that have a flagged row, once
        /// for each flagged row.
        /// </summary>
        private IList<Precio> GetPreciosOrdenados(bool orderbyPrecioDefecto)
        {
            List<Precio> preciosOrdenados = new List<Precio>();
            Dictionary<int,List<Precio>> precios = new Dictionary<int,List<Precio>>();
            foreach (Precio item in cache)
            {
                if (!precios.ContainsKey(item.IdArticulo))
                {
                    precios.Add(item.IdArticulo, new List<Precio>());
                }
                precios[item.IdArticulo].Add(item);
            }

            List<int> sortedIds;
            if (orderbyPrecioDefecto)
            {
                sortedIds = cache.Cast<Precio>()
                              .Where(item => item.IsPrimerPrecioTarifa)
                              .OrderBy(item => item.PrecioDefecto)
                              .Select(item => item.IdArticulo)
                              .ToList();
            }
            else
            {
                sortedIds = cache.Cast<Precio>()
                              .Where(item => item.IsPrimerPrecioTarifa)
                              .OrderBy(item => item.PrecioOferta)
                              .Select(item => item.IdArticulo)
                              .ToList();
            }

            foreach (int idArticulo in sortedIds)
            {
                preciosOrdenados.AddRange(precios[idArticulo]);
            }
            return preciosOrdenados;
        }

        /// <summary>
        /// Returns null for an index outside the cache, or when there is no cache, instead of
        /// throwing.
        /// </summary>
        public Precio GetPrecio(int index)
        {
            Precio precio = null;
            if (cache != null && index >= 0 && index < cache.Count)
            {
                precio = cache[index];
            }
            return precio;
        }
    }
}
