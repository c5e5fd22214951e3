/*
 * Hosts the estadística screens in one content area and swaps between them by
 * TipoRegionEstadistica. Regions are created lazily on first request and cached in a dictionary,
 * so each type is built at most once and keeps its state between visits. Closing any region
 * returns the view to the esquema region. Regions that implement IRegionEstadisticaFecha can ask
 * for a period selector. The selector temporarily replaces the host content and, once a period is
 * chosen, hands the dates back to the region that was visible.
 */
namespace DRADEVO.Modules.Estadistica
{
    using DRADEVO.Base;
    using Recursos;
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;

    /// <summary>
    /// View que muestra las distintas opciones del módulo estadística.
    /// </summary>
    public partial class ViewEstadistica : UserControl, IViewEstadistica
    {
        /// <summary>
        /// Type whose region is in the host. It is not changed while the period selector is shown,
        /// so it still names the date region to return to.
        /// </summary>
        private TipoRegionEstadistica tipoRegionVisible;
        /// <summary>
        /// Cache of created regions keyed by type; this class only adds entries and never removes
        /// them.
        /// </summary>
        private Dictionary<TipoRegionEstadistica, IRegionEstadistica> regiones;
        /// <summary>
        /// Non-null only while a period selector is open; it is cleared when a period is selected
        /// or cancelled.
        /// </summary>
        private IRegionSelectorPeriodo regionSelectorPeriodo;

        public ViewEstadistica()
        {
            InitializeComponent();
            this.regiones = new Dictionary<TipoRegionEstadistica, IRegionEstadistica>();
        }

        public IControllerEstadistica Controller
        {
            // Cast of the DataContext; null if no DataContext is set.
            get { return (IControllerEstadistica)this.DataContext; }
        }

        public IRegionEstadistica GetRegion(TipoRegionEstadistica tipoRegion)
        {
            // Cached regions are returned as they are, without rewiring handlers, so each region
            // is subscribed only once.
            if (this.regiones.ContainsKey(tipoRegion))
            {
                ;//nada
            }
            else
            {
                // One concrete region class per type. A type not listed here adds no entry, and
                // the dictionary lookup that follows then throws KeyNotFoundException.
                switch (tipoRegion)
                {
                    case TipoRegionEstadistica.RegionEsquemaEstadistica:
                        this.regiones.Add(tipoRegion, new RegionEsquemaEstadistica());
                        break;

                    case TipoRegionEstadistica.RegionVentasPorArticulo:
                        this.regiones.Add(tipoRegion, new RegionVentasPorArticulo());
                        break;

                    case TipoRegionEstadistica.RegionVentasPorFamilia:
                        this.regiones.Add(tipoRegion, new RegionVentasPorFamilia());
                        break;

                    case TipoRegionEstadistica.RegionVentasPorVendedor:
                        this.regiones.Add(tipoRegion, new RegionVentasPorVendedor());
                        break;

                    case TipoRegionEstadistica.RegionVentasPorFecha:
                        this.regiones.Add(tipoRegion, new RegionVentasPorFecha());
                        break;

                    case TipoRegionEstadistica.RegionVentasPorCliente:
                        this.regiones.Add(tipoRegion, new RegionVentasPorCliente());
                        break;

                    case TipoRegionEstadistica.RegionListadoCliente:
                        this.regiones.Add(tipoRegion, new RegionListadoCliente());
                        break;

                    case TipoRegionEstadistica.RegionListadoVendedor:
                        this.regiones.Add(tipoRegion, new RegionListadoVendedor());
                        break;

                    case TipoRegionEstadistica.RegionListadoArticulos:
                        this.regiones.Add(tipoRegion, new RegionListadoArticulos());
                        break;

                    case TipoRegionEstadistica.RegionListadoPrecios:
                        this.regiones.Add(tipoRegion, new RegionListadoPrecios());
                        break;

                    case TipoRegionEstadistica.RegionVentasPorSeccion:
                        this.regiones.Add(tipoRegion, new RegionVentasPorSeccion());
                        break;

                    case TipoRegionEstadistica.RegionVentasPorBalanza:
                        this.regiones.Add(tipoRegion, new RegionVentasPorBalanza());
                        break;

                    case TipoRegionEstadistica.RegionVentasTotales:
                        this.regiones.Add(tipoRegion, new RegionVentasTotales());
                        break;

                    case TipoRegionEstadistica.RegionVentasPorMedioPago:
                        this.regiones.Add(tipoRegion, new RegionVentasMedioPago());
                        break;

                    case TipoRegionEstadistica.RegionResumenImpuestos:
                        this.regiones.Add(tipoRegion, new RegionResumenImpuestos());
                        break;

                    case TipoRegionEstadistica.RegionVentasPorHora:
                        this.regiones.Add(tipoRegion, new RegionVentasPorHora());
                        break;

                    case TipoRegionEstadistica.RegionEstadisticaArticulo:
                        this.regiones.Add(tipoRegion, new RegionEstadisticaArticulo());
                        break;

                    case TipoRegionEstadistica.RegionEstadisticaCliente:
                        this.regiones.Add(tipoRegion, new RegionEstadisticaCliente());
                        break;

                    case TipoRegionEstadistica.RegionEstadisticaVendedor:
                        this.regiones.Add(tipoRegion, new RegionEstadisticaVendedor());
                        break;

                    case TipoRegionEstadistica.RegionEstadisticaControlPresencia:
                        this.regiones.Add(tipoRegion, new RegionEstadisticaControlPresencia());
                        break;

                    case TipoRegionEstadistica.RegionTrazabilidadArticulo:
                        this.regiones.Add(tipoRegion, new RegionTrazabilidadArticulo());
                        break;

                    case TipoRegionEstadistica.RegionAbonosArticulo:
                        this.regiones.Add(tipoRegion, new RegionAbonosArticulo());
                        break;

                    case TipoRegionEstadistica.RegionDescuentosArticulo:
                        this.regiones.Add(tipoRegion, new RegionDescuentosArticulo());
                        break;

                    case TipoRegionEstadistica.RegionSistema:
                        this.regiones.Add(tipoRegion, new RegionEstadisticaSistema());
                        break;

                    case TipoRegionEstadistica.RegionListadoArqueoZ:
                        this.regiones.Add(tipoRegion, new RegionListadoArqueoZ());
                        break;

                    case TipoRegionEstadistica.RegionListadoTiquets:
                        this.regiones.Add(tipoRegion, new RegionListadoTiquets());
                        break;

                    case TipoRegionEstadistica.RegionListadoInventario:
                        this.regiones.Add(tipoRegion, new RegionListadoInventario());
                        break;
                }
                // Each newly built region reports its closing to RegionClosed, which sends the
                // view back to the esquema.
                this.regiones[tipoRegion].OnClosed += RegionClosed;
                // Only date-based regions get their SelectorFecha wired to open the period
                // selector.
                if (this.regiones[tipoRegion] is IRegionEstadisticaFecha)
                {
                    (this.regiones[tipoRegion] as IRegionEstadisticaFecha).SelectorFecha.OnShowSelectorPeriodo += SelectorFecha_OnSelectorPeriodoRequiered;
                }
            }
            return this.regiones[tipoRegion];
        }

        private void RegionClosed(object sender, EventArgs e)
        {
            // Any region closing leads back to the esquema, whichever region raised the event.
            ShowRegion(TipoRegionEstadistica.RegionEsquemaEstadistica);
        }

        public void ShowRegion(TipoRegionEstadistica tipoRegion)
        {
            // Showing the type that is already visible does nothing, so the host content is not
            // reassigned.
            if (this.tipoRegionVisible != tipoRegion)
            {
                // GetRegion creates and wires the region on first use; later calls reuse the
                // cached instance.
                host.Content = GetRegion(tipoRegion);
                this.tipoRegionVisible = tipoRegion;
            }
        }

        private void SelectorFecha_OnSelectorPeriodoRequiered(object sender, EventArgs e)
        {
            // Reuses a selector that is still open. After a selection the field has been set to
            // null, so a new selector is built the next time.
            if (this.regionSelectorPeriodo == null)
            {
                this.regionSelectorPeriodo = new RegionSelectorPeriodo();
            }
            // Subscribed here and removed in the selection handler, so this view handles each
            // selection once.
            this.regionSelectorPeriodo.OnPeriodoSelected += regionSelectorPeriodo_OnPeriodoSelected;
            this.regionSelectorPeriodo.Show(true);
            // The selector takes over the host without changing tipoRegionVisible.
            this.host.Content = this.regionSelectorPeriodo;
        }

        private void regionSelectorPeriodo_OnPeriodoSelected(object sender, PeriodoSelectedEventArgs e)
        {
            // Unsubscribes and drops the selector first, so the next request starts with a new
            // one.
            this.regionSelectorPeriodo.OnPeriodoSelected -= this.regionSelectorPeriodo_OnPeriodoSelected;
            this.regionSelectorPeriodo = null;
            // tipoRegionVisible still names the region that asked for the period, so this returns
            // that cached region; the cast gives null for a region that has no dates.
            IRegionEstadisticaFecha regionFecha = GetRegion(this.tipoRegionVisible) as IRegionEstadisticaFecha;
            this.host.Content = regionFecha;
            // A cancelled choice still restores the region but leaves its period unchanged.
            if (!e.Cancelled && regionFecha != null)
            {
                regionFecha.SelectorFecha.SetPeriodo(e.FechaInicio, e.FechaFin);
            }
        }

        public System.Windows.Controls.UIElementCollection Children
        {
            // Exposes the root panel's child collection directly, so callers can add or remove
            // elements in it.
            get { return this.root.Children; }
        }
    }
}
