/*
 * Customer statistics frame: Initialize creates the model for one customer, shows the customer's
 * name and starts the first asynchronous load. Every filter change (the weight, units or sales
 * buttons, a month picked in the month viewer, the selected document types or the training
 * checkbox) writes into Model.Filtro, disables the filter controls, clears both charts and calls
 * LoadAsync again. When the model raises OnDatosLoaded, the controls are re-enabled and the day
 * and month charts are bound to the new series. Three Comando objects hold which statistic type is
 * selected and serve as the type buttons' DataContext.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model.Estadistica;
using DRADEVO.Recursos;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Estadistica
{
    public partial class FrameEstadisticaCliente : UserControl, IFrameEstadisticaCliente
    {
        /// <summary>
        /// Exactly one of these three has IsSelected true; RefreshControlesTipoEstadistica keeps
        /// that in step with Filtro.Tipo.
        /// </summary>
        private Comando cmdPorImporte;
        private Comando cmdPorPeso;
        private Comando cmdPorUnidades;
        public event EventHandler<EventArgs> OnClosed;

        public IModelEstadisticaCliente Model { get; private set; }

        public FrameEstadisticaCliente()
        {
            InitializeComponent();
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            //inicializamos los comandos.
            cmdPorImporte = new Comando(1, Strings.Get("sVentas"), "Img_Importe");
            // Sales is marked selected until a model's filter type is read.
            cmdPorImporte.IsSelected = true;
            cmdPorPeso = new Comando(2, Strings.Get("sPeso"), "Img_Peso");
            cmdPorPeso.IsSelected = false;
            cmdPorUnidades = new Comando(3, Strings.Get("sUnidades"), "Img_Unidades");
            cmdPorUnidades.IsSelected = false;

            MonthViewer.MonthSelected += new EventHandler<MonthSelectedEventArgs>(MonthViewer_MonthSelected);
            this.FrameSelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(FrameSelectorTipoDocumento_OnTiposDocumentoSeleccionados);
            CheckModoTraining.Click += new RoutedEventHandler(CheckModoTraining_Click);
            // The training checkbox only appears when HelperConfigManager.UseTrainingMode is set.
            CheckModoTraining.Visibility = HelperConfigManager.UseTrainingMode ? Visibility.Visible : Visibility.Collapsed;

            this.Loaded += new RoutedEventHandler(FrameEstadisticaArticulo_Loaded);

            this.BarraTitulo.Titulo = Strings.Get("sEstadisticaCliente");
            this.CheckModoTraining.Content = Strings.Get("sModoTraining");
        }

        /// <summary>
        /// Each type button gets its matching command as DataContext once the control has loaded.
        /// </summary>
        void FrameEstadisticaArticulo_Loaded(object sender, RoutedEventArgs e)
        {
            this.btPorPeso.DataContext = this.cmdPorPeso;
            this.btPorUnidades.DataContext = this.cmdPorUnidades;
            this.btPorImporte.DataContext = this.cmdPorImporte;
        }

        /// <summary>
        /// The handler is attached after the model is initialized but before LoadAsync, so the
        /// completion of this first load reaches Model_OnDatosLoaded; Model.Cliente is read only
        /// after Initialize has been given the customer id.
        /// </summary>
        public void Initialize(int idCliente)
        {
            this.Model = new ModelEstadisticaCliente();
            this.Model.Initialize(idCliente);
            this.Model.OnDatosLoaded += new EventHandler<EventArgs>(Model_OnDatosLoaded);

            RefreshControlesTipoEstadistica();
            DeshabilitarControlesPorNuevaConsulta();

            this.tbDescripcionCliente.Text = this.Model.Cliente.Nombre;

            this.Model.LoadAsync();
        }

        /// <summary>
        /// Dropping the model makes every handler that checks Model for null stop starting new
        /// loads.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {            
            if (this.Model != null)
            {
                this.Model.OnDatosLoaded -= new EventHandler<EventArgs>(Model_OnDatosLoaded);
                this.Model = null;
            }

            SendOnClosed();
        }

        private void SendOnClosed()
        {
            if (this.OnClosed != null)
            {
                this.OnClosed(this, new EventArgs());
            }
        }

        #region Eventos Pulsación Controles

        /// <summary>
        /// Each type button sets the filter type, updates captions and selection flags, then
        /// reloads; without a model and filter the click does nothing.
        /// </summary>
        private void btPorPeso_Click(object sender, RoutedEventArgs e)
        {
            if (this.Model != null && this.Model.Filtro != null)
            {
                this.Model.Filtro.Tipo = TipoEstadisticaEntidad.Kilos;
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

        /// <summary>
        /// Chooses the month and day chart captions and the selected command from Filtro.Tipo; any
        /// type other than the three listed leaves captions and flags unchanged.
        /// </summary>
        private void RefreshControlesTipoEstadistica()
        {
            if (this.Model == null || this.Model.Filtro == null)
            {
                return;
            }

            switch (this.Model.Filtro.Tipo)
            {
                case TipoEstadisticaEntidad.Kilos:

                    this.tbMeses.Text = Strings.Get("sPesoPorMes");
                    this.tbDias.Text = Strings.Get("sPesoPorDia");
                    cmdPorPeso.IsSelected = true;
                    cmdPorUnidades.IsSelected = false;
                    cmdPorImporte.IsSelected = false;
                    break;

                case TipoEstadisticaEntidad.Unidades:
                    this.tbMeses.Text = Strings.Get("sUnidadesPorMes");
                    this.tbDias.Text = Strings.Get("sUnidadesPorDia");
                    cmdPorPeso.IsSelected = false;
                    cmdPorUnidades.IsSelected = true;
                    cmdPorImporte.IsSelected = false;
                    break;

                case TipoEstadisticaEntidad.Importe:
                    this.tbMeses.Text = Strings.Get("sVentasPorMes");
                    this.tbDias.Text = Strings.Get("sVentasPorDia");
                    cmdPorPeso.IsSelected = false;
                    cmdPorUnidades.IsSelected = false;
                    cmdPorImporte.IsSelected = true;
                    break;
            }
        }

        private void MonthViewer_MonthSelected(object sender, MonthSelectedEventArgs e)
        {
            if (this.Model != null && this.Model.Filtro != null)
            {
                // Only the month changes, so captions and command flags stay as they are.
                this.Model.Filtro.Mes = e.MonthSelected;
                DeshabilitarControlesPorNuevaConsulta();
                this.Model.LoadAsync();
            }
        }

        private void FrameSelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
        {
            if (this.Model != null && this.Model.Filtro != null)
            {
                // The document types are replaced rather than merged: the list is cleared, then
                // filled with the event's selection.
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
                // Reads IsChecked.Value, which requires IsChecked to be non-null.
                this.Model.Filtro.ModoTraining = CheckModoTraining.IsChecked.Value;
                DeshabilitarControlesPorNuevaConsulta();
                this.Model.LoadAsync();
            }
        }
        #endregion

        #region Eventos Modelo

        private void Model_OnDatosLoaded(object sender, System.EventArgs e)
        {
            this.FrameSelectorTipoDocumento.SetEnabled(true);
            HelperView.SetEnabled(this.PanelFiltros, true);
            HelperView.SetEnabled(this.CheckModoTraining, true);

            // Only the first series of each chart is fed: days from SerieVentasDias, months from
            // SerieVentasMeses.
            this.graficaDias.Series[0].Source = this.Model.SerieVentasDias;
            this.graficaMeses.Series[0].Source = this.Model.SerieVentasMeses;
        }

        #endregion

        /// <summary>
        /// Called before every LoadAsync so the document-type selector, filter panel and training
        /// checkbox stay disabled and both charts stay empty while a load is pending, until
        /// Model_OnDatosLoaded re-enables and refills them.
        /// </summary>
        private void DeshabilitarControlesPorNuevaConsulta()
        {
            this.FrameSelectorTipoDocumento.SetEnabled(false);
            HelperView.SetEnabled(this.PanelFiltros, false);
            HelperView.SetEnabled(this.CheckModoTraining, false);

            this.graficaDias.Series[0].Source = null;
            this.graficaMeses.Series[0].Source = null;
        }
    }
}
