/*
 * Statistics region that lists discounts by article. The list is filtered by date range, document
 * types, seller and training mode. Initialize creates a new source and filter. Every filter change
 * then updates Filtro, clears the source, disables the date and document-type selectors and
 * reloads. Source_SourceChanged enables those selectors again. The seller comes from a
 * RegionBusquedaUsuario opened on demand and dropped when it closes. GenerarInforme builds a
 * report from the same source.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DRADEVO.Base;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model.Estadistica;
using DRADEVO.Recursos;
using DRADEVO.Base.Dispositivos;

namespace DRADEVO.Modules.Estadistica
{
    public partial class RegionDescuentosArticulo: RegionVentasBase
    {
        /// <summary>
        /// Handlers are hooked once here, while Initialize can run many times.
        /// </summary>
        public RegionDescuentosArticulo(): base()
        {           
            InitializeComponent();

            this.SelectorFecha.OnPeriodoChanged += new EventHandler<PeriodoSelectedEventArgs>(SelectorFecha_OnPeriodoChanged);
            this.SelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(SelectorTipoDocumento_OnTiposDocumentoSeleccionados);
            this.BarraTitulo.OnClose +=new EventHandler(BarraTitulo_OnClose);

            this.CheckVerVentasModoTraining.Click += new RoutedEventHandler(CheckVerVentasModoTraining_Click);
           
            this.BarraTitulo.Titulo = Strings.Get("sDescuentos");
            this.tbFiltroVendedor.Text = Strings.Get("sVendedor"); 

        }

        public override Canvas Root
        {
            get { return this.root; }
        }

       
        private SourceDescuentosArticulo Source { get; set; } 

        private FiltroVentasPorEntidad Filtro { get; set; }

        /// <summary>
        /// Created on first use and reused, so each Initialize binds this one instance to the new
        /// source.
        /// </summary>
        protected override IPanelListBox PanelListBox
        {
            get
            {
                if (this.panelListBox == null)
                {
                    this.panelListBox = new PanelListBoxDescuentosArticulo();
                }
                return this.panelListBox;
            }
        }

        private RegionBusquedaUsuario RegionBusquedaUsuario { get; set; }

        public override void Initialize()
        {            
            // Detaches from the previous source so that source can no longer re-enable the
            // selectors.
            if (this.Source != null)
            {
                this.Source.SourceChanged -= new EventHandler<SourceChangedEventArgs>(Source_SourceChanged);
            }

            this.Source = new SourceDescuentosArticulo();
            this.Source.SourceChanged += new EventHandler<SourceChangedEventArgs>(Source_SourceChanged);                                  

            this.PanelListBox.SetDataSource(this.Source);

            // The filter starts at today for both dates, with training off and document types 0
            // through 3.
            this.Filtro = new FiltroVentasPorEntidad(DateTime.Today, DateTime.Today);
            this.Filtro.ModoTraining = false;
            this.Filtro.TiposDocumento.Add(0);
            this.Filtro.TiposDocumento.Add(1);
            this.Filtro.TiposDocumento.Add(2);
            this.Filtro.TiposDocumento.Add(3);
            
           
            // Resets the selectors so they show the filter just built, with all document types
            // selected.
            this.SelectorFecha.Initialize();
            this.SelectorTipoDocumento.SeleccionarTipoDocumento(true);
                     
            // Stays disabled until the load raises SourceChanged.
            this.SelectorFecha.SetEnabled(false);
            this.SelectorTipoDocumento.SetEnabled(false);

            this.RefreshLookUpVendedor();          
            this.CheckVerVentasModoTraining.IsChecked = this.Filtro.ModoTraining;
            // Loads with the new filter; Source_SourceChanged runs when the source reports a
            // change.
            this.Source.Load(this.Filtro);
        }

        /// <summary>
        /// Closing only cancels a query that is still running; otherwise nothing happens.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (this.Source != null && this.Source.IsExecutingConsulta)
            {
                this.Source.IsCancelled = true;
            }
        }

        #region Vendedor

        /// <summary>
        /// Only one search region exists at a time, so a click while it is open does nothing.
        /// </summary>
        private void lookUpVendedor_Click(object sender, EventArgs e)
        {
            if (this.RegionBusquedaUsuario == null)
            {
                this.RegionBusquedaUsuario = new RegionBusquedaUsuario();
                this.RegionBusquedaUsuario.CanCreateUsuario = false;
                this.RegionBusquedaUsuario.OnClosed += new EventHandler<EventArgs>(RegionBusquedaUsuario_OnClosed);
                this.RegionBusquedaUsuario.OnUsuarioSeleccionado += new EventHandler<UsuarioSeleccionadoEventArgs>(RegionBusquedaUsuario_OnUsuarioSeleccionado);

                this.ShowRegion(this.RegionBusquedaUsuario);
            }
        }

        private void RegionBusquedaUsuario_OnUsuarioSeleccionado(object sender, UsuarioSeleccionadoEventArgs e)
        {
            // The search region is hidden first; the filter is then set to the chosen user and the
            // list reloaded.
            this.HideRegionBusquedaUsuario();

            if (this.Filtro != null && this.Source != null)
            {
                this.Filtro.Vendedor = e.Usuario;
                this.RefreshLookUpVendedor();
                this.Source.Clear();
                this.SelectorFecha.SetEnabled(false);
                this.SelectorTipoDocumento.SetEnabled(false);
                this.Source.Load(this.Filtro);
            }
        }

        private void RegionBusquedaUsuario_OnClosed(object sender, EventArgs e)
        {
            this.HideRegionBusquedaUsuario();
        }

        /// <summary>
        /// Unsubscribes and clears the field, so the next click builds a new search region.
        /// </summary>
        private void HideRegionBusquedaUsuario()
        {
            if (this.RegionBusquedaUsuario != null)
            {
                this.HideRegion(this.RegionBusquedaUsuario);
                this.RegionBusquedaUsuario.OnClosed -= new EventHandler<EventArgs>(RegionBusquedaUsuario_OnClosed);
                this.RegionBusquedaUsuario.OnUsuarioSeleccionado -= new EventHandler<UsuarioSeleccionadoEventArgs>(RegionBusquedaUsuario_OnUsuarioSeleccionado);
                this.RegionBusquedaUsuario = null;
            }
        }

        private void btQuitarFiltroVendedor_Click(object sender, RoutedEventArgs e)
        {
            if (this.Filtro != null && this.Source != null)
            {
                // A null seller means all sellers, as RefreshLookUpVendedor shows with sTodos.
                this.Filtro.Vendedor = null;
                this.RefreshLookUpVendedor();
                this.Source.Clear();
                this.SelectorFecha.SetEnabled(false);
                this.SelectorTipoDocumento.SetEnabled(false);
                this.Source.Load(this.Filtro);
            }
        }

        private void RefreshLookUpVendedor()
        {
            if (this.Filtro.Vendedor != null)
            {
                // A seller with a null Nombre shows an empty caption instead of null.
                this.lookUpVendedor.Caption = (this.Filtro.Vendedor.Nombre == null) ? "": this.Filtro.Vendedor.Nombre;
            }
            else
            {
                this.lookUpVendedor.Caption = Strings.Get("sTodos");
            }
        }
        #endregion

        private void SelectorFecha_OnPeriodoChanged(object sender, PeriodoSelectedEventArgs e)
        {
            if (this.Filtro != null && this.Source != null)
            {
                // Each reload follows the same order: update the filter, clear, disable the
                // selectors, load.
                this.Filtro.FechaInicio = e.FechaInicio;
                this.Filtro.FechaFin = e.FechaFin;
                this.Source.Clear();
                this.SelectorFecha.SetEnabled(false);
                this.SelectorTipoDocumento.SetEnabled(false);
                this.Source.Load(this.Filtro);
            }
        }

        private void SelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
        {
            if (this.Filtro != null && this.Source != null)
            {
                // The type list is replaced as a whole, so an empty selection leaves it empty.
                this.Filtro.TiposDocumento.Clear();
                this.Filtro.TiposDocumento.AddRange(e.TiposDocumento);
                this.Source.Clear();
                this.SelectorFecha.SetEnabled(false);
                this.SelectorTipoDocumento.SetEnabled(false);
                this.Source.Load(this.Filtro);
            }
        }

        private void CheckVerVentasModoTraining_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is cast to bool, and the list reloads with the new training flag.
            this.Filtro.ModoTraining = (bool)this.CheckVerVentasModoTraining.IsChecked;
            this.Source.Load(this.Filtro);
        }

        /// <summary>
        /// Runs when the source reports a change and re-enables the selectors disabled before each
        /// load.
        /// </summary>
        private void Source_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            this.SelectorFecha.SetEnabled(true);
            this.SelectorTipoDocumento.SetEnabled(true);
        }

        public override IInformeEstadistica GenerarInforme(out string tituloInforme)
        {
            tituloInforme = Strings.Get("sDescuentos");
            // Uses the current Source, so the report shows what the last filter loaded.
            InformeDescuentosArticulo informe = new InformeDescuentosArticulo(this.Source, 1000, ExternalPrinterConfiguration.IsDefaultReportPrinter);
            return informe;
        }
    }
}
