/*
 * Loads sales totals for a filter and derives each row's share of the total plus the grand-total
 * row. ExecuteFiltro fetches the rows, then CalcularTotales fills in percentages, bar widths and
 * Total, and AsignarMonedaSistemaToVentas sets the currency on the rows and on Total. The new
 * cache and the cleared busy flag are posted through Dispatcher.BeginInvoke. Here only IsCancelled
 * is checked, and that check gates the change notification and the error messages, not the cache
 * replacement.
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
    public class SourceVentasTotales
        : FilteredVirtualSource<AcumuladoVenta, FiltroVentasTotales>
    {
        private Moneda MonedaSistema { get; set; }
        /// <summary>
        /// Aggregate row built by CalcularTotales; its Importe is the sum, its Porcentaje is fixed
        /// at 100 and its counters are summed row by row.
        /// </summary>
        public AcumuladoVenta Total { get; private set; }
        public bool IsCancelled { get; set; }
        public bool IsExecutingConsulta { get; protected set; }

        protected override void ExecuteFiltro(object state)
        {
            IList<AcumuladoVenta> ventasTotales = null;
            try
            {
                FiltroVentasTotales filtro = state as FiltroVentasTotales;
                IDataServiceEstadistica dataService = Container.Instance.Get<IDataServiceEstadistica>();
                ventasTotales =  dataService.GetVentasTotales(filtro, ControlConexion.Instance.IsOnLine);
            }
            catch (Exception ex)
            {
                ventasTotales = new List<AcumuladoVenta>();
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    if (!IsCancelled)
                    {
                        if (SqlExceptionHelper.IsConnectionException(ex))
                        {
                            ControlConexion.Instance.IsOnLine = false;
                        }
                        else
                        {
                            IViewManager manager = Container.Instance.Get<IViewManager>();
                            manager.ShowMessageBox(MessageType.Error, ex.Message);
                        }
                    }
                }));
            }
            finally
            {
                ventasTotales = ventasTotales ?? new List<AcumuladoVenta>();
                // Totals are computed even for an empty list, which gives a Total with zero
                // importe.
                CalcularTotales(ventasTotales);
                AsignarMonedaSistemaToVentas(ventasTotales);
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    // The cache is replaced and the busy flag cleared even when cancelled; only
                    // SendSourceChanged is skipped in that case.
                    cache = new List<AcumuladoVenta>(ventasTotales);
                    IsExecutingConsulta = false;
                    if (!IsCancelled)
                    {
                        SendSourceChanged();
                    }
                }));
            }
        }

        /// <summary>
        /// Porcentaje is the row's share of the summed Importe, rounded to 2 decimals. WidthBarra
        /// scales Importe so that the largest row gets 130. Example: importes 50 and 150 give a
        /// total of 200 and a max of 150, so the percentages are 25 and 75 and the widths are about
        /// 43.33 and 130. The zero checks avoid dividing by zero when all importes are zero or the
        /// list is empty.
        /// </summary>
        private void CalcularTotales(IList<AcumuladoVenta> ventasTotales)
        {
            decimal maxImporte = ventasTotales.Count > 0 ? ventasTotales.Max(i => i.Importe) : 0.0m;
            decimal importeTotal = ventasTotales.Count > 0 ? ventasTotales.Sum(i => i.Importe) : 0.0m;
            Total = new AcumuladoVenta();
            Total.Porcentaje = 100m;
            Total.Importe = importeTotal;
            foreach (AcumuladoVenta venta in ventasTotales)
            {
                Total.Operaciones += venta.Operaciones;
                Total.Peso += venta.Peso;
                Total.Unidades += venta.Unidades;
                if (importeTotal == 0 || venta.Importe == 0)
                {
                    venta.Porcentaje = 0;
                }
                else
                {
                    venta.Porcentaje = Math.Round(venta.Importe * 100 / importeTotal, 2);
                }
                venta.WidthBarra = maxImporte == 0 ? 0 : (double)(venta.Importe * 130 / maxImporte);
            }
        }

        /// <summary>
        /// The currency is fetched on first use only. A failure quietly falls back to an empty
        /// Moneda, and that fallback stays for later calls.
        /// </summary>
        private void AsignarMonedaSistemaToVentas(IList<AcumuladoVenta> ventasTotales)
        {
            if (MonedaSistema == null)
            {
                try
                {
                    IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
                    MonedaSistema = dataService.GetMonedaSistema();
                }
                catch
                {
                    MonedaSistema = new Moneda();
                }
            }
            foreach (AcumuladoVenta venta in ventasTotales)
            {
                venta.Moneda = MonedaSistema;
            }
            if (Total != null)
            {
                Total.Moneda = MonedaSistema;
            }
        }

        public void Filtrar(FiltroVentasTotales filtro)
        {
            IsCancelled = false;
            IsExecutingConsulta = true;
            Filtro = filtro;
            Filtrar();
        }

        public enum SortType
        {
            porNumeroBalanza,
            porUnidades,
            porImporte,
            porPeso,
            porOperaciones,
            porPorcentaje
        }

        /// <summary>
        /// Every key except porNumeroBalanza sorts in descending order, so the largest values come
        /// first; balance number sorts in ascending order.
        /// </summary>
        public void Sort(SortType sortType)
        {
            if (cache == null || cache.Count == 0)
            {
                return;
            }
            switch (sortType)
            {
                case SortType.porImporte:
                    cache = cache.Cast<AcumuladoVenta>().OrderByDescending(item => item.Importe).ToList();
                    SendSourceChanged();
                    break;
                case SortType.porNumeroBalanza:
                    cache = cache.Cast<AcumuladoVenta>().OrderBy(item => item.NumeroBalanza).ToList();
                    SendSourceChanged();
                    break;
                case SortType.porOperaciones:
                    cache = cache.Cast<AcumuladoVenta>().OrderByDescending(item => item.Operaciones).ToList();
                    SendSourceChanged();
                    break;
                case SortType.porPeso:
                    cache = cache.Cast<AcumuladoVenta>().OrderByDescending(item => item.Peso).ToList();
                    SendSourceChanged();
                    break;
                case SortType.porPorcentaje:
                    cache = cache.Cast<AcumuladoVenta>().OrderByDescending(item => item.Porcentaje).ToList();
                    SendSourceChanged();
                    break;
                case SortType.porUnidades:
                    cache = cache.Cast<AcumuladoVenta>().OrderByDescending(item => item.Unidades).ToList();
                    SendSourceChanged();
                    break;
            }
        }

        /// <summary>
        /// Returns null for an out-of-range index or a missing cache.
        /// </summary>
        public AcumuladoVenta GetElementAt(int index)
        {
            AcumuladoVenta elemento = null;
            if (cache != null)
            {
                if (index >= 0 && index < cache.Count)
                {
                    elemento = cache[index];
                }
            }
            return elemento;
        }

        /// <summary>
        /// Total is reset before the base class clears the rows; the existing currency is kept, so
        /// a cleared view still shows the same unit.
        /// </summary>
        public override void Clear()
        {
            Total = new AcumuladoVenta();
            Total.Moneda = MonedaSistema;
            base.Clear();
        }
    }
}
