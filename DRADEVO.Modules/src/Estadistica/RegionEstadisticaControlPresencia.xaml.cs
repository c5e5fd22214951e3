/*
 * Shows presence-control statistics whose rows come from a SourceControlPresencia bound to a list
 * panel that is created on first use, filtered by a FiltroVentasPorEntidad holding the period,
 * document types, an optional section and a training flag. Initialize builds a fresh source and a
 * filter for today only, then loads it. After that, each period, type or section change rewrites
 * the shared filter, clears the source and calls Load again. On most of these paths the date and
 * type selectors are disabled first, and the source's SourceChanged event turns them back on.
 * Initialize must run before any selector, section or training event, because those handlers use
 * filtro and source without null checks.
 */
namespace DRADEVO.Modules.Estadistica {
    using DRADEVO.Model.Estadistica;
    using System;
    using System.Windows.Controls;
    using DRADEVO.Entities;
    using System.Windows;
    using DRADEVO.Base;
    using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
    using DRADEVO.Utils;

    public partial class RegionEstadisticaControlPresencia : RegionVentasBase {
        /// <summary>
        /// Shared by every handler and rebuilt on each Initialize. Setting Seccion to null is how
        /// the section restriction is removed.
        /// </summary>
        private FiltroVentasPorEntidad filtro;
        /// <summary>
        /// Replaced on each Initialize. The old instance's SourceChanged handler is detached first,
        /// so a replaced source can no longer re-enable the selectors.
        /// </summary>
        private SourceControlPresencia source;

        public RegionEstadisticaControlPresencia() {
            InitializeComponent();
            // suscribimos al evento de seleccion del periodo
            SelectorFecha.OnPeriodoChanged += SelectorFecha_OnPeriodoChanged;
            // suscribimos al evento de seleccion del tipo de los tikets
            SelectorTipoDocumento.OnTiposDocumentoSeleccionados += SelectorTipoDocumento_OnTiposDocumentoSeleccionados;
            // Closing the region cancels a running query instead of letting it finish.
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            CheckVerVentasModoTraining.Click += CheckVerVentasModoTraining_Click;
            // seteamos los textos del control
            BarraTitulo.Titulo = DRADEVO.Recursos.Strings.Get("sControlPresencia");
            tbFiltroSeccion.Text = DRADEVO.Recursos.Strings.Get("sMostrador");
        }

        /// <summary>
        /// Hands the XAML canvas named root to the base class.
        /// </summary>
        public override System.Windows.Controls.Canvas Root {
            get {
                return root;
            }
        }

        protected override IPanelListBox PanelListBox {
            get {
                // Created on first access and then reused, so SetDataSource in Initialize and the
                // base class work with the same panel instance.
                if (panelListBox == null) {
                    panelListBox = new PanelListBoxEstadisticaControlPresencia();
                }
                return panelListBox;
            }
        }

        /// <summary>
        /// Non-null only while the section search region is open. lookUpSeccion_Click relies on
        /// this so it never opens a second one.
        /// </summary>
        private IRegionBusquedaSeccion RegionBusquedaSeccion {
            get;
            set;
        }

        #region Inicializacion

        public override void Initialize() {
            // clear del source para liberar recursos
            if (source != null) {
                // Detaches from the previous source before it is dropped, so Initialize can be
                // called again without leaving stale handlers.
                source.SourceChanged -= new EventHandler<SourceChangedEventArgs>(source_SourceChanged);
            }
            // The panel is given this new instance right after, so the panel and the filter
            // handlers always share one source.
            source = new SourceControlPresencia();
            source.SourceChanged += new EventHandler<SourceChangedEventArgs>(source_SourceChanged);
            // le pasamos los datos al panel
            this.PanelListBox.SetDataSource(source);
            // creamos el filtro
            filtro = new FiltroVentasPorEntidad(DateTime.Today, DateTime.Today);
            // The first load uses these four document types over a range from DateTime.Today to
            // DateTime.Today, which covers only the current day.
            filtro.TiposDocumento.Add((int)TipoDocumento.Factura);
            filtro.TiposDocumento.Add((int)TipoDocumento.Tiquet);
            filtro.TiposDocumento.Add((int)TipoDocumento.Envasado);
            filtro.TiposDocumento.Add((int)TipoDocumento.AutoServicio);
            SelectorTipoDocumento.SeleccionarTipoDocumento(true);
            // seteamos el periodo y el punto de venta
            SelectorFecha.Initialize();
            // refrescamos el look up de la seccion
            RefreshLookUpSeccion();
            // bloqueamos los filtros 
            SelectorFecha.SetEnabled(false);
            // The selectors stay disabled until source_SourceChanged runs, so the filter cannot be
            // edited while a load is in progress.
            SelectorTipoDocumento.SetEnabled(false);
            // cargamos el source
            source.Load(filtro);
        }
        #endregion

        #region Eventos

        private void BarraTitulo_OnClose(object sender, EventArgs e) {
            // Sets the source's cancel flag only while a query is executing. Closing while idle
            // changes nothing here.
            if (source != null && source.IsExecutingConsulta) {
                source.IsCancelled = true;
            }
        }

        /// <summary>
        /// Replaces the whole type list with the event's ids rather than merging them. If the event
        /// carries no ids, the filter is left with no types.
        /// </summary>
        private void SelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e) {
            // reseteamos el filtro
            filtro.TiposDocumento.Clear();
            foreach (var id in e.TiposDocumento) {
                filtro.TiposDocumento.Add(id);
            }
            // limpiamos el source
            source.Clear();
            // bloqueamos los filtros 
            SelectorFecha.SetEnabled(false);
            SelectorTipoDocumento.SetEnabled(false);
            // cargamos el source
            source.Load(filtro);
        }

        /// <summary>
        /// Both period bounds come from the event, then the same clear, disable and load sequence
        /// runs.
        /// </summary>
        private void SelectorFecha_OnPeriodoChanged(object sender, PeriodoSelectedEventArgs e) {
            // seteamos el filtro
            filtro.FechaInicio = e.FechaInicio;
            filtro.FechaFin = e.FechaFin;
            // limpiamos el source
            source.Clear();
            // bloqueamos los filtros 
            SelectorFecha.SetEnabled(false);
            SelectorTipoDocumento.SetEnabled(false);
            // cargamos el source
            source.Load(filtro);
        }

        /// <summary>
        /// Reloads with the new training flag without clearing the source or disabling the
        /// selectors first.
        /// </summary>
        void CheckVerVentasModoTraining_Click(object sender, RoutedEventArgs e) {
            // seteamos el parametro
            filtro.ModoTraining = CheckVerVentasModoTraining.IsChecked.Value;
            // cargamos el source
            source.Load(filtro);
        }

        /// <summary>
        /// Opens the search region only when none is open, and hooks its close and selection
        /// events.
        /// </summary>
        private void lookUpSeccion_Click(object sender, System.EventArgs e) {
            if (RegionBusquedaSeccion == null) {
                RegionBusquedaSeccion = new RegionBusquedaSeccion();
                RegionBusquedaSeccion.OnClosed += new EventHandler(RegionBusquedaSeccion_OnClosed);
                RegionBusquedaSeccion.OnSeccionSeleccionada += new EventHandler<SeccionSeleccionadaEventArgs>(RegionBusquedaSeccion_OnSeccionSeleccionada);
                ShowRegion(RegionBusquedaSeccion as UIElement);
            }
        }

        void RegionBusquedaSeccion_OnSeccionSeleccionada(object sender, SeccionSeleccionadaEventArgs e) {
            if (RegionBusquedaSeccion != null) {
                // Both handlers are detached before the region is hidden and the property is
                // nulled. A late event from that instance then reaches nothing here, and the next
                // click builds a fresh region.
                RegionBusquedaSeccion.OnClosed -= new EventHandler(RegionBusquedaSeccion_OnClosed);
                RegionBusquedaSeccion.OnSeccionSeleccionada -= new EventHandler<SeccionSeleccionadaEventArgs>(RegionBusquedaSeccion_OnSeccionSeleccionada);
                HideRegion(RegionBusquedaSeccion as UIElement);
                RegionBusquedaSeccion = null;
                // actualizamos el filtro
                if (filtro != null) {
                    // The chosen section goes into the shared filter, and the lookup caption is
                    // refreshed from it before reloading.
                    filtro.Seccion = e.Seccion;
                    RefreshLookUpSeccion();
                    // limpiamos el source
                    source.Clear();
                    // desbloqueamos los filtros 
                    SelectorFecha.SetEnabled(true);
                    SelectorTipoDocumento.SetEnabled(true);
                    // cargamos el source
                    source.Load(filtro);
                }
            }
        }

        /// <summary>
        /// The cancel path performs the same teardown as a selection, but leaves the filter
        /// untouched and does not reload.
        /// </summary>
        void RegionBusquedaSeccion_OnClosed(object sender, EventArgs e) {
            if (RegionBusquedaSeccion != null) {
                RegionBusquedaSeccion.OnClosed -= new EventHandler(RegionBusquedaSeccion_OnClosed);
                RegionBusquedaSeccion.OnSeccionSeleccionada -= new EventHandler<SeccionSeleccionadaEventArgs>(RegionBusquedaSeccion_OnSeccionSeleccionada);
                HideRegion(RegionBusquedaSeccion as UIElement);
                RegionBusquedaSeccion = null;
            }
        }

        private void btQuitarFiltroSeccion_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Acts only when a section is set, so clicking with no section selected neither clears
            // nor reloads.
            if (filtro != null && filtro.Seccion != null) {
                filtro.Seccion = null;
                RefreshLookUpSeccion();
                // limpiamos el source
                source.Clear();
                // bloqueamos los filtros 
                SelectorFecha.SetEnabled(false);
                SelectorTipoDocumento.SetEnabled(false);
                // cargamos el source
                source.Load(filtro);
            }
        }

        /// <summary>
        /// Runs when the source reports new content and reopens the selectors locked before Load.
        /// </summary>
        void source_SourceChanged(object sender, SourceChangedEventArgs e) {
            // desbloqueamos los filtros 
            SelectorFecha.SetEnabled(true);
            SelectorTipoDocumento.SetEnabled(true);
        }
        #endregion

        #region Auxiliares

        /// <summary>
        /// The caption is empty when there is no filter, no section, or a section whose Descripcion
        /// is null.
        /// </summary>
        private void RefreshLookUpSeccion() {
            if (filtro != null && filtro.Seccion != null) {
                lookUpSeccion.Caption = filtro.Seccion.Descripcion ?? "";
            }
            else {
                lookUpSeccion.Caption = "";
            }
        }
        #endregion

        /// <summary>
        /// Builds the report over the current source with a localized title returned through the
        /// out parameter. The value 1000 and the printer flag are passed through unchanged.
        /// </summary>
        public override DRADEVO.Model.Estadistica.IInformeEstadistica GenerarInforme(out string tituloInforme) {
            tituloInforme = DRADEVO.Recursos.Strings.Get("sControlPresencia");
            InformeControlPresencia informe = new InformeControlPresencia(source,
                                                        1000, 
                                                        DRADEVO.Base.Dispositivos.ExternalPrinterConfiguration.IsDefaultReportPrinter);
            return informe;
        }
    }
}
