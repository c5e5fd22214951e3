/*
 * Statistics view of returns per article, filtered by date range, document types, an optional
 * seller and training mode. Initialize creates a new source and filter and starts the first load.
 * Each change to the period, document types or seller clears the source, disables the date and
 * type selectors, and reloads. The source's SourceChanged event enables the selectors again, so
 * the user cannot change these filters while a load is running. The seller is picked in a search
 * region that is created when needed and dropped when it closes. GenerarInforme builds a printable
 * report from the same source.
 */
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Entities;
using DRADEVO.Model.Estadistica;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Estadistica
{
    public partial class RegionAbonosArticulo : RegionVentasBase
    {
        public RegionAbonosArticulo()
        {
            InitializeComponent();

            this.SelectorFecha.OnPeriodoChanged += new EventHandler<PeriodoSelectedEventArgs>(this.SelectorFecha_OnPeriodoChanged);
            this.SelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(this.SelectorTipoDocumento_OnTiposDocumentoSeleccionados);
            this.BarraTitulo.OnClose += new EventHandler(this.BarraTitulo_OnClose);
            this.CheckVerVentasModoTraining.Click += new RoutedEventHandler(this.CheckVerVentasModoTraining_Click);

            this.BarraTitulo.Titulo = Recursos.Strings.Get("sAbonos");
            this.tbFiltroVendedor.Text = Recursos.Strings.Get("sVendedor");
        }

        /// <summary>
        /// Exposes the control's root canvas to the base region.
        /// </summary>
        public override Canvas Root
        {
            get { return this.root; }
        }

        private SourceAbonosArticulo Source { get; set; }

        private FiltroVentasPorEntidad Filtro { get; set; }

        /// <summary>
        /// The list panel is created on first access and cached, so every caller gets the same
        /// instance.
        /// </summary>
        protected override IPanelListBox PanelListBox
        {
            get
            {
                if (this.panelListBox == null)
                    this.panelListBox = new PanelListBoxAbonosArticulo();
                return this.panelListBox;
            }
        }
      
        private RegionBusquedaUsuario RegionBusquedaUsuario { get; set; }

        /// <summary>
        /// Replaces the source on every call. The old source's handler is detached first, so an old
        /// load can no longer enable the selectors.
        /// </summary>
        public override void Initialize()
        {
            if (this.Source != null)
                this.Source.SourceChanged -= new EventHandler<SourceChangedEventArgs>(this.Source_SourceChanged);
            this.Source = new SourceAbonosArticulo();
            this.Source.SourceChanged += new EventHandler<SourceChangedEventArgs>(this.Source_SourceChanged);
            this.PanelListBox.SetDataSource((IVirtualSource)this.Source);

            // The filter starts at today to today, with training mode off and document types 0 to
            // 3 included.
            this.Filtro = new FiltroVentasPorEntidad(DateTime.Today, DateTime.Today);
            this.Filtro.ModoTraining = false;
            this.Filtro.TiposDocumento.Add(0);
            this.Filtro.TiposDocumento.Add(1);
            this.Filtro.TiposDocumento.Add(2);
            this.Filtro.TiposDocumento.Add(3);

            this.SelectorFecha.Initialize();
            this.SelectorTipoDocumento.SeleccionarTipoDocumento(true);

            // The selectors stay disabled until the first load raises SourceChanged.
            this.SelectorFecha.SetEnabled(false);
            this.SelectorTipoDocumento.SetEnabled(false);

            this.RefreshLookUpVendedor();
            this.CheckVerVentasModoTraining.IsChecked = new bool?(this.Filtro.ModoTraining);

            this.Source.Load(this.Filtro);
        }

        /// <summary>
        /// Closing only flags a running query as cancelled; if no query is running, nothing
        /// happens.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (this.Source != null && this.Source.IsExecutingConsulta)
                this.Source.IsCancelled = true;
        }

        /// <summary>
        /// Only one search region exists at a time; a click while it is open is ignored.
        /// </summary>
        private void lookUpVendedor_Click(object sender, EventArgs e)
        {
            if (this.RegionBusquedaUsuario != null)
                return;
            this.RegionBusquedaUsuario = new RegionBusquedaUsuario();
            // The search only lets the user pick an existing user.
            this.RegionBusquedaUsuario.CanCreateUsuario = false;
            this.RegionBusquedaUsuario.OnClosed += new EventHandler<EventArgs>(this.RegionBusquedaUsuario_OnClosed);
            this.RegionBusquedaUsuario.OnUsuarioSeleccionado += new EventHandler<UsuarioSeleccionadoEventArgs>(this.RegionBusquedaUsuario_OnUsuarioSeleccionado);
            this.ShowRegion((UserControl)this.RegionBusquedaUsuario);
        }

        /// <summary>
        /// The region is hidden first, so it closes even when the filter or source is missing.
        /// </summary>
        private void RegionBusquedaUsuario_OnUsuarioSeleccionado(object sender, UsuarioSeleccionadoEventArgs e)
        {
            this.HideRegionBusquedaUsuario();
            if (this.Filtro == null || this.Source == null)
                return;
            this.Filtro.Vendedor = e.Usuario;
            this.RefreshLookUpVendedor();
            ((FilteredVirtualSource<VentasPorEntidad, FiltroVentasPorEntidad>)this.Source).Clear();
            this.SelectorFecha.SetEnabled(false);
            this.SelectorTipoDocumento.SetEnabled(false);
            this.Source.Load(this.Filtro);
        }

        private void RegionBusquedaUsuario_OnClosed(object sender, EventArgs e)
        {
            this.HideRegionBusquedaUsuario();
        }

        /// <summary>
        /// Safe to call more than once. It detaches both handlers and clears the reference, so the
        /// next click builds a new region.
        /// </summary>
        private void HideRegionBusquedaUsuario()
        {
            if (this.RegionBusquedaUsuario == null)
                return;
            this.HideRegion((UserControl)this.RegionBusquedaUsuario);
            this.RegionBusquedaUsuario.OnClosed -= new EventHandler<EventArgs>(this.RegionBusquedaUsuario_OnClosed);
            this.RegionBusquedaUsuario.OnUsuarioSeleccionado -= new EventHandler<UsuarioSeleccionadoEventArgs>(this.RegionBusquedaUsuario_OnUsuarioSeleccionado);
            this.RegionBusquedaUsuario = (RegionBusquedaUsuario)null;
        }

        /// <summary>
        /// Removing the seller filter reloads the data for all sellers.
        /// </summary>
        private void btQuitarFiltroVendedor_Click(object sender, RoutedEventArgs e)
        {
            if (this.Filtro == null || this.Source == null)
                return;
            this.Filtro.Vendedor = (Usuario)null;
            this.RefreshLookUpVendedor();
            ((FilteredVirtualSource<VentasPorEntidad, FiltroVentasPorEntidad>)this.Source).Clear();
            this.SelectorFecha.SetEnabled(false);
            this.SelectorTipoDocumento.SetEnabled(false);
            this.Source.Load(this.Filtro);
        }

        /// <summary>
        /// The caption shows the seller's name, an empty string if the name is null, or the "all"
        /// text when no seller is set.
        /// </summary>
        private void RefreshLookUpVendedor()
        {
            if (this.Filtro.Vendedor != null)
                this.lookUpVendedor.Caption = this.Filtro.Vendedor.Nombre == null ? "" : this.Filtro.Vendedor.Nombre;
            else
                this.lookUpVendedor.Caption = DRADEVO.Recursos.Strings.Get("sTodos");
        }

        private void SelectorFecha_OnPeriodoChanged(object sender, PeriodoSelectedEventArgs e)
        {
            if (this.Filtro == null || this.Source == null)
                return;
            this.Filtro.FechaInicio = e.FechaInicio;
            this.Filtro.FechaFin = e.FechaFin;
            ((FilteredVirtualSource<VentasPorEntidad, FiltroVentasPorEntidad>)this.Source).Clear();
            this.SelectorFecha.SetEnabled(false);
            this.SelectorTipoDocumento.SetEnabled(false);
            this.Source.Load(this.Filtro);
        }

        /// <summary>
        /// The selected types replace the previous list instead of being added to it.
        /// </summary>
        private void SelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
        {
            if (this.Filtro == null || this.Source == null)
                return;
            this.Filtro.TiposDocumento.Clear();
            this.Filtro.TiposDocumento.AddRange((System.Collections.Generic.IEnumerable<int>)e.TiposDocumento);
            ((FilteredVirtualSource<VentasPorEntidad, FiltroVentasPorEntidad>)this.Source).Clear();
            this.SelectorFecha.SetEnabled(false);
            this.SelectorTipoDocumento.SetEnabled(false);
            this.Source.Load(this.Filtro);
        }

        /// <summary>
        /// Requires Initialize to have run. Unlike the other filter changes, this reloads without
        /// clearing the source or disabling the selectors.
        /// </summary>
        private void CheckVerVentasModoTraining_Click(object sender, RoutedEventArgs e)
        {
            this.Filtro.ModoTraining = this.CheckVerVentasModoTraining.IsChecked.Value;
            this.Source.Load(this.Filtro);
        }

        /// <summary>
        /// Any change in the source enables both selectors again.
        /// </summary>
        private void Source_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            this.SelectorFecha.SetEnabled(true);
            this.SelectorTipoDocumento.SetEnabled(true);
        }

        /// <summary>
        /// The title is returned through the out parameter; the report reads the current source, in
        /// whatever state its filter left it.
        /// </summary>
        public override IInformeEstadistica GenerarInforme(out string tituloInforme)
        {
            tituloInforme = Recursos.Strings.Get("sAbonos");
            return (IInformeEstadistica)new DRADEVO.Model.Estadistica.InformeAbonosArticulo(this.Source, 1000, ExternalPrinterConfiguration.IsDefaultReportPrinter);
        }
    }
}
