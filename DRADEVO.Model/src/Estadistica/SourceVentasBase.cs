/*
 * Provides a shared sales-statistics source for a WPF list view. Load resolves the currency and
 * stores the filter, then calls Filtrar. ExecuteFiltro receives that filter as its state, asks the
 * subclass's GetVentas for rows, computes totals and bar widths, and stamps the currency on every
 * row. It posts the cache swap and SourceChanged notification through the Dispatcher. IsCancelled
 * suppresses error messages and change notifications without stopping the query. Sort and
 * GetElementAt work on the cached list that this cycle leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Entities;
using DRADEVO.Base;
using DRADEVO.Recursos;
using System.Threading;
using System.Windows.Threading;
using System.Windows;
using System.Collections;

namespace DRADEVO.Model.Estadistica
{
    public abstract class SourceVentasBase : FilteredVirtualSource<VentasPorEntidad, FiltroVentasPorEntidad>
    {        
        /// <summary>
        /// Holds the summary row rebuilt by each CalcularTotales call and reset by Clear. Setting
        /// it to a new instance raises PropertyChanged("Total").
        /// </summary>
        private VentasPorEntidad total;
        public VentasPorEntidad Total
        {
            get
            {
                return this.total;
            }
            private set
            {
                if (this.total != value)
                {
                    this.total = value;
                    this.SendPropertyChanged("Total");
                }
            }
        }
        /// <summary>
        /// This flag is only checked inside the dispatched callbacks. Setting it hides error
        /// messages and SourceChanged, but the cache is still replaced when the query finishes.
        /// </summary>
        public bool IsCancelled { get; set; }
        public bool IsExecutingConsulta { get; protected set; }
        protected Moneda Moneda { get; set; }
        
        /// <summary>
        /// When GetVentas throws, the error path posts the UI work through Dispatcher.BeginInvoke
        /// and continues with an empty list. The finally block therefore always runs with a
        /// non-null list.
        /// </summary>
        protected override void ExecuteFiltro(Object state)
        {
            IList<VentasPorEntidad> lista = null;
            try
            {
                FiltroVentasPorEntidad filtro = state as FiltroVentasPorEntidad;
                lista = this.GetVentas(filtro);
            }
            catch (Exception ex)
            {
                lista = new List<VentasPorEntidad>();
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate()
                {
                    if (!this.IsCancelled)
                    {
                        // A connection failure switches the application to offline mode instead of
                        // showing a message. Any other error is shown to the user.
                        if (SqlExceptionHelper.IsConnectionException(ex))
                        {
                            ControlConexion.Instance.IsOnLine = false;
                        }
                        else
                        {
                            IViewManager viewManager = Container.Instance.Get<IViewManager>();
                            viewManager.ShowMessageBox(MessageType.Error, ex.Message);
                        }
                    }
                });
            }
            finally
            {
                // The finally block runs on both success and failure, so totals are computed even
                // for an empty result. In that case Total holds zeros with Porcentaje 100.
                lista = lista ?? new List<VentasPorEntidad>();
                this.CalcularTotales(lista);
                foreach (VentasPorEntidad ventaPorEntidad in lista)
                {
                    ventaPorEntidad.Moneda = this.Moneda;
                }
                
                // The cache is replaced and IsExecutingConsulta is cleared inside the dispatcher
                // callback. Sort and GetElementAt therefore see the new rows only after this
                // callback runs.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate()
                {
                    this.cache = new List<VentasPorEntidad>(lista);
                    this.IsExecutingConsulta = false;
                    if (!this.IsCancelled)
                    {
                        this.SendSourceChanged();
                    }
                });
            }
        }

        protected abstract IList<VentasPorEntidad> GetVentas(FiltroVentasPorEntidad filtro);

        /// <summary>
        /// Builds a fresh Total and fills each row's display values. For Importe values 30 and 70,
        /// totalVentas is 100 and maximo is 70. Porcentaje becomes 30 and 70, and WidthBarra
        /// becomes 30*85/70 ≈ 36.43 and 85, so the largest row gets a bar width of 85.
        /// </summary>
        protected virtual void CalcularTotales(IList<VentasPorEntidad> lista)
        {
            decimal maximo = lista.Count > 0 ? lista.Max(i=>i.Importe) : 0.0M;

            decimal totalVentas = lista.Count > 0 ? lista.Sum(i => i.Importe) : 0.0M;
            this.Total = new VentasPorEntidad();
            this.Total.Moneda = this.Moneda;
            this.Total.Descripcion = Strings.Get("sTotales");
            this.Total.Importe = totalVentas;
            this.Total.Porcentaje = 100;
            foreach (VentasPorEntidad ventaPorEntidad in lista)
            {
                // Rows with a zero or negative Importe keep whatever Porcentaje they arrived with.
                if (ventaPorEntidad.Importe > 0)
                {
                    ventaPorEntidad.Porcentaje = (this.Total.Importe != 0 ? Math.Round(ventaPorEntidad.Importe * 100 / totalVentas, 2) : 0);
                }
                ventaPorEntidad.WidthBarra = maximo > 0 ? (double)((ventaPorEntidad.Importe * 85) / (maximo)) : 0;

                // Every other numeric column of Total is a plain sum over the rows, while
                // Total.Porcentaje is fixed at 100.
                this.Total.Operaciones += ventaPorEntidad.Operaciones;
                this.Total.Peso += ventaPorEntidad.Peso;
                this.Total.Unidades += ventaPorEntidad.Unidades;
                this.Total.TiempoVenta += ventaPorEntidad.TiempoVenta;
                total.BaseImponible += ventaPorEntidad.BaseImponible;
                this.Total.Descuento += ventaPorEntidad.Descuento;                
            }
        }

        /// <summary>
        /// The system currency is fetched only while Moneda is null. If that fetch fails, an empty
        /// Moneda is used and the error is shown, and the query still starts with the given filter.
        /// </summary>
        public virtual void Load(FiltroVentasPorEntidad filtro)
        {
            IsExecutingConsulta = true;
            IsCancelled = false;
            if (this.Moneda == null)
            {
                try
                {
                    IDataServiceSistema dataServiceSis = Container.Instance.Get<IDataServiceSistema>();
                    this.Moneda = dataServiceSis.GetMonedaSistema();
                }
                catch (Exception ex)
                {
                    this.Moneda = new Moneda();
                    IViewManager viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
            this.Filtro = filtro;
            this.Filtrar();
        }

        /// <summary>
        /// Does nothing on a null or empty cache. Each handled case replaces the cache with a newly
        /// ordered list and raises SourceChanged. Numeric measures sort descending except
        /// Descuento, which sorts ascending, and the text, date and time columns sort ascending.
        /// Unlisted values change nothing and raise no notification.
        /// </summary>
        public void Sort(SortType tipoOrdenacion)
        {
            if (cache == null || cache.Count == 0)
            {
                return;
            }
            switch (tipoOrdenacion)
            {
                case SortType.porCodigo:
                    this.cache = OrdenarPorCodigo();
                    this.SendSourceChanged();
                    break;
                case SortType.porDescripcion:
                    this.cache = this.cache.OrderBy(t => t.Descripcion).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porOperaciones:
                    this.cache = this.cache.Cast<VentasPorEntidad>().OrderByDescending(item => item.Operaciones).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porImporte:
                    this.cache = this.cache.Cast<VentasPorEntidad>().OrderByDescending(item => item.Importe).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porUnidades:
                    this.cache = this.cache.Cast<VentasPorEntidad>().OrderByDescending(item => item.Unidades).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porPeso:
                    this.cache = this.cache.Cast<VentasPorEntidad>().OrderByDescending(item => item.Peso).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porFecha:
                    this.cache = this.cache.Cast<VentasPorEntidad>().OrderBy(item => item.Fecha).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porHora:
                    this.cache = this.cache.Cast<VentasPorEntidad>().OrderBy(item => item.Hora).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porPorcentaje:
                    this.cache = this.cache.Cast<VentasPorEntidad>().OrderByDescending(item => item.Porcentaje).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porTiempoVenta:
                    this.cache = this.cache.Cast<VentasPorEntidad>().OrderByDescending(item => item.TiempoVenta).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porVentasPorHora:
                    this.cache = this.cache.Cast<VentasPorEntidad>().OrderByDescending(item => item.ImportePorHora).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porBaseImponible:
                    this.cache = this.cache.Cast<VentasPorEntidad>().OrderByDescending(item => item.BaseImponible).ToList();
                    this.SendSourceChanged();
                    break;                
                case SortType.porDescuento:
                     this.cache = this.cache.Cast<VentasPorEntidad>().OrderBy(item => item.Descuento).ToList();
                    this.SendSourceChanged();
                    break;                
                default:
                    break;
            }
        }

        /// <summary>
        /// Places numeric codes first in numeric order, then every other code in string order. For
        /// codes "10", "2" and "A1" the result is "2", "10", "A1". A null Codigo fails TryParse and
        /// falls into the second group.
        /// </summary>
        private IList<VentasPorEntidad> OrdenarPorCodigo()
        {
            long aux = 0;
            List<VentasPorEntidad> ventaList = this.cache.Cast<VentasPorEntidad>().Where(item => long.TryParse(item.Codigo, out aux)).ToList();
            ventaList = ventaList.Cast<VentasPorEntidad>().OrderBy(item => long.Parse(item.Codigo)).ToList();
            List<VentasPorEntidad> aux2 = this.cache.Cast<VentasPorEntidad>().Where(item => !long.TryParse(item.Codigo, out aux)).ToList();
            aux2 = aux2.Cast<VentasPorEntidad>().OrderBy(item => item.Codigo).ToList();
            ventaList.AddRange(aux2);
            return ventaList;
        }
           
        /// <summary>
        /// Returns null instead of throwing when there is no cache or the position is outside
        /// 0..Count-1.
        /// </summary>
        public VentasPorEntidad GetElementAt(int position)
        {
            VentasPorEntidad vpe = null;
            if (this.cache != null && position >= 0 && position < this.cache.Count)
            {
                vpe = this.cache[position];                         
            }
            return vpe;
        }

        /// <summary>
        /// Total is reset to an empty row that keeps the current currency, so the summary stays
        /// bound to a valid object after clearing.
        /// </summary>
        public override void Clear()
        {
            this.Total = new VentasPorEntidad();
            this.Total.Moneda = this.Moneda;
            base.Clear();
        }

    }
    
}
