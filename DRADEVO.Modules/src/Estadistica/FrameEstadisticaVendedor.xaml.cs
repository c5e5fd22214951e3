/*
 * Shows a salesperson's statistics as two charts, one by day and one by month, with a choice of
 * measure (sales amount, weight or units) and filters for month, document types and training mode.
 * Initialize creates the model for the given id, subscribes to its data-loaded event and starts
 * the first asynchronous load. Every filter or measure change follows the same order: update the
 * model's filter, disable the filter controls and clear both chart series, then call LoadAsync.
 * Model_OnDatosLoaded then re-enables the controls and binds the new series. Closing detaches from
 * the model, drops it and raises OnClosed.
 */
namespace DRADEVO.Modules.Estadistica
{
    using DRADEVO.Base;
    using DRADEVO.Entities;
    using DRADEVO.Model.Estadistica;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using DRADEVO.Controls;
    using DRADEVO.Recursos;

    /// <summary>
    /// Interaction logic for FrameEstadisticaVendedor.xaml
    /// </summary>
    public partial class FrameEstadisticaVendedor : UserControl, IFrameEstadisticaVendedor
    {
        #region Propiedades
        /// <summary>
        /// These three commands become the DataContext of the measure buttons on Loaded. Their
        /// IsSelected flags mark the active measure, and RefreshControlesTipoEstadistica sets
        /// exactly one of them for each known Tipo.
        /// </summary>
        DRADEVO.Base.Comando cmdPorImporte;
        DRADEVO.Base.Comando cmdPorPeso;
        DRADEVO.Base.Comando cmdPorUnidades;

        //Model que expone la información de Estadística de Vendedor
        public IModelEstadisticaVendedor Model
        {
            // Only Initialize (a new model) and BarraTitulo_OnClose (null) set this. Every handler
            // therefore checks for null, which covers the time before Initialize and after
            // closing.
            get;
            private set;
        }

        #endregion

        public FrameEstadisticaVendedor()
        {
            InitializeComponent();

            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            // Amount starts selected. Once Initialize runs, RefreshControlesTipoEstadistica resets
            // these flags from the filter's Tipo.
            cmdPorImporte = new DRADEVO.Base.Comando(1, Strings.Get("sVentas"), "Img_Importe");
            cmdPorImporte.IsSelected = true;

            cmdPorPeso = new DRADEVO.Base.Comando(2, Strings.Get("sPeso"), "Img_Peso");
            cmdPorPeso.IsSelected = false;

            cmdPorUnidades = new DRADEVO.Base.Comando(3, Strings.Get("sUnidades"), "Img_Unidades");
            cmdPorUnidades.IsSelected = false;
           
            this.MonthViewer.MonthSelected += new EventHandler<DRADEVO.Controls.MonthSelectedEventArgs>(MonthViewer_MonthSelected);
            this.FrameSelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(FrameSelectorTipoDocumento_OnTiposDocumentoSeleccionados);
            this.CheckModoTraining.Click += new RoutedEventHandler(CheckModoTraining_Click);

            // The training checkbox is shown only when the configuration enables training mode.
            this.CheckModoTraining.Visibility = HelperConfigManager.UseTrainingMode ? Visibility.Visible : Visibility.Collapsed;

            this.Loaded += new RoutedEventHandler(FrameEstadisticaArticulo_Loaded);

            this.BarraTitulo.Titulo = Strings.Get("sEstadisticaVendedor");

            this.CheckModoTraining.Content = Strings.Get("sModoTraining");
        }

        private void FrameEstadisticaArticulo_Loaded(object sender, RoutedEventArgs e)
        {
            btPorPeso.DataContext = cmdPorPeso;
            btPorUnidades.DataContext = cmdPorUnidades;
            btPorImporte.DataContext = cmdPorImporte;
        }

        /// <summary>
        /// Must be called after construction with the salesperson id. Each call creates a fresh
        /// model.
        /// </summary>
        public void Initialize(int idVendedor)
        {
            this.Model = new ModelEstadisticaVendedor();
            this.Model.Initialize(idVendedor);
            // The handler is attached before LoadAsync, so the end of the first load re-enables
            // the controls and fills the charts.
            this.Model.OnDatosLoaded += new EventHandler<EventArgs>(Model_OnDatosLoaded);

            RefreshControlesTipoEstadistica();
            // The controls stay disabled and the charts stay empty until OnDatosLoaded fires.
            DeshabilitarControlesPorNuevaConsulta();

            // This reads Vendedor right after Model.Initialize, so it relies on that call having
            // filled it.
            tbDescripcionVendedor.Text = this.Model.Vendedor.Nombre;

            // The checkbox takes the filter's training flag, so the model decides the initial
            // state.
            CheckModoTraining.IsChecked = this.Model.Filtro.ModoTraining;

            this.Model.LoadAsync();
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (this.Model != null)
            {
                // After detaching, a load that finishes later no longer reaches
                // Model_OnDatosLoaded on this closed frame.
                this.Model.OnDatosLoaded -= new EventHandler<EventArgs>(Model_OnDatosLoaded);
                this.Model = null;
            }

            SendOnClosed();
        }

        #region DETALLE DE GRÁFICAS

        /// <summary>
        /// The three measure handlers differ only in the Tipo they set. Each one relabels the
        /// headings and the command selection, then disables the filters and reloads.
        /// </summary>
        private void btPorPeso_Click(object sender, RoutedEventArgs e)
        {
            if (this.Model != null && this.Model.Filtro != null)
            {
                this.Model.Filtro.Tipo = TipoEstadisticaEntidad.Peso;

                RefreshControlesTipoEstadistica();

                DeshabilitarControlesPorNuevaConsulta();

                this.Model.LoadAsync();
            }
        }

        private void btPorUnidades_Click(object sender, RoutedEventArgs e)
        {
            if (this.Model != null && this.Model.Filtro != null)
            {
                this.Model.Filtro.Tipo = TipoEstadisticaEntidad.Unidades;

                RefreshControlesTipoEstadistica();

                DeshabilitarControlesPorNuevaConsulta();

                this.Model.LoadAsync();
            }
        }

        private void btPorImporte_Click(object sender, RoutedEventArgs e)
        {
            if (this.Model != null && this.Model.Filtro != null)
            {
                this.Model.Filtro.Tipo = TipoEstadisticaEntidad.Importe;

                RefreshControlesTipoEstadistica();

                DeshabilitarControlesPorNuevaConsulta();

                this.Model.LoadAsync();
            }
        }

        void RefreshControlesTipoEstadistica()
        {
            // Does nothing when there is no model or filter. A Tipo outside the three cases leaves
            // the labels and the selection unchanged.
            if (this.Model == null || this.Model.Filtro == null) return;

            switch (this.Model.Filtro.Tipo)
            {
                case TipoEstadisticaEntidad.Peso:
                    tbMeses.Text = Strings.Get("sPesoPorMes");
                    tbDias.Text = Strings.Get("sPesoPorDia");
                    cmdPorPeso.IsSelected = true;
                    cmdPorUnidades.IsSelected = false;
                    cmdPorImporte.IsSelected = false;
                    break;
                case TipoEstadisticaEntidad.Unidades:
                    tbMeses.Text = Strings.Get("sUnidadesPorMes");
                    tbDias.Text = Strings.Get("sUnidadesPorDia");
                    cmdPorPeso.IsSelected = false;
                    cmdPorUnidades.IsSelected = true;
                    cmdPorImporte.IsSelected = false;
                    break;
                case TipoEstadisticaEntidad.Importe:
                    tbMeses.Text = Strings.Get("sVentasPorMes");
                    tbDias.Text = Strings.Get("sVentasPorDia");
                    cmdPorPeso.IsSelected = false;
                    cmdPorUnidades.IsSelected = false;
                    cmdPorImporte.IsSelected = true;
                    break;

            }
        }

        #endregion

        #region FILTROS

        private void MonthViewer_MonthSelected(object sender, DRADEVO.Controls.MonthSelectedEventArgs e)
        {
            if (this.Model != null && this.Model.Filtro != null)
            {
                // A month change keeps the current measure, so the headings are not relabelled and
                // only the data is reloaded.
                this.Model.Filtro.Mes = e.MonthSelected;

                DeshabilitarControlesPorNuevaConsulta();

                this.Model.LoadAsync();
            }
        }

        private void FrameSelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
        {
            if (this.Model != null && this.Model.Filtro != null)
            {
                // The selection replaces the filter's list instead of merging with it, so an empty
                // selection leaves no document types.
                this.Model.Filtro.TiposDocumento.Clear();
                this.Model.Filtro.TiposDocumento.AddRange(e.TiposDocumento);

                DeshabilitarControlesPorNuevaConsulta();

                this.Model.LoadAsync();
            }
        }

        private void CheckModoTraining_Click(object sender, RoutedEventArgs e)
        {
            if (this.Model != null && this.Model.Filtro != null)
            {
                this.Model.Filtro.ModoTraining = CheckModoTraining.IsChecked.Value;

                DeshabilitarControlesPorNuevaConsulta();

                this.Model.LoadAsync();
            }
        }

        #endregion

        /// <summary>
        /// Cuando acaba de terminar de cargar la consulta
        /// Se habilitan los controles
        /// Y se añaden las dos series a las gráficas
        /// </summary>
        void Model_OnDatosLoaded(object sender, EventArgs e)
        {
            this.FrameSelectorTipoDocumento.SetEnabled(true);

            HelperView.SetEnabled(this.PanelFiltros, true);
            HelperView.SetEnabled(this.CheckModoTraining, true);

            // Each chart has its series at index 0 replaced, and
            // DeshabilitarControlesPorNuevaConsulta nulls the same index.
            graficaDias.Series[0].Source = this.Model.SerieVentasDias;
            graficaMeses.Series[0].Source = this.Model.SerieVentasMeses;
        }

        /// <summary>
        /// Mirrors Model_OnDatosLoaded step by step, using false and null. While a query runs, the
        /// selector, the filter panel and the training checkbox cannot start another one, and the
        /// charts show no old data.
        /// </summary>
        private void DeshabilitarControlesPorNuevaConsulta()
        {
            this.FrameSelectorTipoDocumento.SetEnabled(false);

            HelperView.SetEnabled(this.PanelFiltros, false);
            HelperView.SetEnabled(this.CheckModoTraining, false);

            graficaDias.Series[0].Source = null;
            graficaMeses.Series[0].Source = null;
        }

        public event EventHandler<EventArgs> OnClosed;
        /// <summary>
        /// Raises OnClosed with this frame as the sender. Nothing happens when no handler is
        /// attached.
        /// </summary>
        private void SendOnClosed()
        {
            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }
    }
}
