/*
 * Shows one article's statistics as two charts, by day and by month, which can be switched between
 * sales amount, weight and units. Initialize builds the model, subscribes to OnDatosLoaded and
 * starts LoadAsync. Every filter change (type buttons, month, document types, training check)
 * follows the same three steps: change Model.Filtro, disable the filters and clear the charts,
 * then call LoadAsync. When OnDatosLoaded fires, the filters come back on and the charts are bound
 * to the model's series. Closing detaches the model and raises OnClosed.
 */
#region Using derectives

#region Using System

using System;

#endregion

#region Using DRADEVO

using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Model.Estadistica;
#endregion
#region Using DRADEVO.Controls
using DRADEVO.Controls;
#endregion
#region Using entidades

using DRADEVO.Entities;

#endregion

#region Using recursos

using DRADEVO.Recursos;


#endregion

#endregion

namespace DRADEVO.Modules.Estadistica
{
    public partial class FrameEstadisticaArticulo: System.Windows.Controls.UserControl, IFrameEstadisticaArticulo
    {
        #region Atributos
        /// <summary>
        /// Selection state for the three type buttons. RefreshControlesTipoEstadistica keeps
        /// exactly one of them with IsSelected true, matching Model.Filtro.Tipo.
        /// </summary>
        private Comando cmdPorImporte = null;
        private Comando cmdPorPeso = null;
        private Comando cmdPorUnidades = null;

        #endregion

        #region Constructores
        public FrameEstadisticaArticulo()
        {
            InitializeComponent();            

            //Control botonera principal
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            //Inicializamos botones para navegar por tipo de estadistica
            this.cmdPorImporte = new Comando(1, Strings.Get("sVentas"), "Img_Importe");
            // Importe starts selected. Initialize then calls RefreshControlesTipoEstadistica,
            // which resets the selection to whatever type the new model's filter holds.
            this.cmdPorImporte.IsSelected = true;
            this.cmdPorPeso = new Comando(2, Strings.Get("sPeso"), "Img_Peso");
            this.cmdPorPeso.IsSelected = false;
            this.cmdPorUnidades = new Comando(3, Strings.Get("sUnidades"), "Img_Unidades");
            this.cmdPorUnidades.IsSelected = false;

            //Eventos controles
            this.MonthViewer.MonthSelected += new EventHandler<MonthSelectedEventArgs>(MonthViewer_MonthSelected);
            this.FrameSelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(FrameSelectorTipoDocumento_OnTiposDocumentoSeleccionados);
            this.CheckModoTraining.Click += new System.Windows.RoutedEventHandler(CheckModoTraining_Click);
            // The training check is only shown when the configuration enables training mode, but
            // its handler is still wired either way.
            this.CheckModoTraining.Visibility = DRADEVO.Base.HelperConfigManager.UseTrainingMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            //Eventos Diseño
            this.Loaded += new System.Windows.RoutedEventHandler(FrameEstadisticaArticulo_Loaded);

            //Literales
            this.BarraTitulo.Titulo = Strings.Get("sEstadisticaArticulo");
            this.CheckModoTraining.Content = Strings.Get("sModoTraining");
        }
        
        /// <summary>
        /// Binds each type button to its Comando once the control is loaded, so each button's
        /// bindings read its caption, image and IsSelected from that object.
        /// </summary>
        private void FrameEstadisticaArticulo_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.btPorPeso.DataContext = this.cmdPorPeso;
            this.btPorUnidades.DataContext = this.cmdPorUnidades;
            this.btPorImporte.DataContext = this.cmdPorImporte;
        }
        #endregion

        #region Propiedades
        /// <summary>
        /// Null until Initialize and again after the title bar is closed. Every handler except
        /// Model_OnDatosLoaded checks it, and the filter, before use.
        /// </summary>
        public IModelEstadisticaArticulo Model
        {
            get;
            private set;
        }
        #endregion

        #region Métodos Publicos
        /// <summary>
        /// Model.Initialize must run before Articulo is read. OnDatosLoaded is subscribed before
        /// LoadAsync so the completion of the first load is not missed.
        /// </summary>
        public void Initialize(int idArticulo)
        {
            //Inicializamos modelo
            this.Model = new ModelEstadisticaArticulo();
            this.Model.Initialize(idArticulo);
            this.Model.OnDatosLoaded += new EventHandler<EventArgs>(Model_OnDatosLoaded);

            //Refrescamos controles
            this.RefreshControlesTipoEstadistica();
            // Locks the filters while the query runs; Model_OnDatosLoaded unlocks them when the
            // data arrives.
            this.DeshabilitarControlesPorNuevaConsulta();
            this.tbDescripcionArticulo.Text = this.Model.Articulo.Descripcion;

            //Cargamos datos del modelo para el articulo
            this.Model.LoadAsync();
        }
        #endregion

        #region Eventos controles
        /// <summary>
        /// Unsubscribing with a new delegate works because delegate equality compares target and
        /// method. Setting Model to null then makes every later click or selection a no-op.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            //Finalizamos modelo
            if (this.Model != null)
            {
                this.Model.OnDatosLoaded -= new EventHandler<EventArgs>(Model_OnDatosLoaded);
                this.Model = null;
            }

            //Informamos del evento
            this.SendOnClosed();
        }

        /// <summary>
        /// The three type handlers differ only in the Tipo they set. Changing the type also
        /// refreshes the labels and the button selection before the reload.
        /// </summary>
        private void btPorPeso_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Model != null && this.Model.Filtro != null)
            {
                this.Model.Filtro.Tipo = TipoEstadisticaEntidad.Peso;
                this.RefreshControlesTipoEstadistica();
                this.DeshabilitarControlesPorNuevaConsulta();
                this.Model.LoadAsync();
            }
        }        
        private void btPorUnidades_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Model != null && this.Model.Filtro != null)
            {
                this.Model.Filtro.Tipo = TipoEstadisticaEntidad.Unidad;
                this.RefreshControlesTipoEstadistica();
                this.DeshabilitarControlesPorNuevaConsulta();
                this.Model.LoadAsync();
            }
        }
        private void btPorImporte_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Model != null && this.Model.Filtro != null)
            {
                this.Model.Filtro.Tipo = TipoEstadisticaEntidad.Importe;
                this.RefreshControlesTipoEstadistica();
                this.DeshabilitarControlesPorNuevaConsulta();
                this.Model.LoadAsync();
            }
        }
        
        /// <summary>
        /// Example: with Filtro.Tipo equal to Peso, the labels become sPesoPorMes and sPesoPorDia
        /// and only cmdPorPeso stays selected. A Tipo not listed in the switch leaves the labels
        /// and selection as they were.
        /// </summary>
        private void RefreshControlesTipoEstadistica()
        {
            if (this.Model == null || this.Model.Filtro == null)
            {
                return;
            }

            switch (this.Model.Filtro.Tipo)
            {
                case TipoEstadisticaEntidad.Peso:
                    this.tbMeses.Text = Strings.Get("sPesoPorMes");
                    this.tbDias.Text = Strings.Get("sPesoPorDia");
                    this.cmdPorPeso.IsSelected = true;
                    this.cmdPorUnidades.IsSelected = false;
                    this.cmdPorImporte.IsSelected = false;
                    break;

                case TipoEstadisticaEntidad.Unidad:                    
                    this.tbMeses.Text = Strings.Get("sUnidadesPorMes");
                    this.tbDias.Text = Strings.Get("sUnidadesPorDia");
                    this.cmdPorPeso.IsSelected = false;
                    this.cmdPorUnidades.IsSelected = true;
                    this.cmdPorImporte.IsSelected = false;
                    break;

                case TipoEstadisticaEntidad.Importe:
                    this.tbMeses.Text = Strings.Get("sVentasPorMes");
                    this.tbDias.Text = Strings.Get("sVentasPorDia");
                    this.cmdPorPeso.IsSelected = false;
                    this.cmdPorUnidades.IsSelected = false;
                    this.cmdPorImporte.IsSelected = true;
                    break;
            }
        }
        
        /// <summary>
        /// Only the month changes, so the type labels are not refreshed; the load uses the type and
        /// document types already in the filter.
        /// </summary>
        private void MonthViewer_MonthSelected(object sender, MonthSelectedEventArgs e)
        {
            //Carga el detalle por el mes que se ha seleccionado
            if (this.Model != null && this.Model.Filtro != null)
            {
                this.Model.Filtro.Mes = e.MonthSelected;
                this.DeshabilitarControlesPorNuevaConsulta();
                this.Model.LoadAsync();
            }
        }        
        private void FrameSelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
        {
            //Carga el detaller por los nuevos tipos de documento
            if (this.Model != null && this.Model.Filtro != null)
            {
                // Replaces the contents of the existing list in place rather than assigning a new
                // one, so the filter keeps the same list object.
                this.Model.Filtro.TiposDocumento.Clear();
                this.Model.Filtro.TiposDocumento.AddRange(e.TiposDocumento);
                this.DeshabilitarControlesPorNuevaConsulta();
                this.Model.LoadAsync();
            }
        }

        private void CheckModoTraining_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Model != null && this.Model.Filtro != null)
            {
                // IsChecked is a nullable bool; Value is read directly, so the checkbox is
                // expected to be only checked or unchecked.
                this.Model.Filtro.ModoTraining = this.CheckModoTraining.IsChecked.Value;
                this.DeshabilitarControlesPorNuevaConsulta();
                this.Model.LoadAsync();
            }
        }
        /// <summary>
        /// Called when a LoadAsync finishes. It undoes DeshabilitarControlesPorNuevaConsulta and
        /// binds the first series of each chart to the model's day and month series.
        /// </summary>
        private void Model_OnDatosLoaded(object sender, EventArgs e)
        {
            //Habilitamos controles de filtro
            this.FrameSelectorTipoDocumento.SetEnabled(true);
            HelperView.SetEnabled(this.PanelFiltros, true);
            HelperView.SetEnabled(this.CheckModoTraining, true);

            //Muestras graficas
            this.graficaDias.Series[0].Source = this.Model.SerieVentasDias;
            this.graficaMeses.Series[0].Source = this.Model.SerieVentasMeses;
        }

        /// <summary>
        /// Desavilita controles para un nueva consulta
        /// </summary>
        private void DeshabilitarControlesPorNuevaConsulta()
        {
            //Desactiva filtros
            this.FrameSelectorTipoDocumento.SetEnabled(false);
            HelperView.SetEnabled(this.PanelFiltros, false);
            HelperView.SetEnabled(this.CheckModoTraining, false);
            
            //Limpiar graficas
            this.graficaDias.Series[0].Source = null;
            this.graficaMeses.Series[0].Source = null;
        }

        #region Generacion de evento Closed al sistema
        /// <summary>
        /// Private backing delegate for OnClosed. The public accessors are Synchronized, which for
        /// instance methods locks on this during subscribe and unsubscribe.
        /// </summary>
        private event EventHandler<EventArgs> OnClosedListeners;
        public event EventHandler<EventArgs> OnClosed
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.OnClosedListeners += value;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.OnClosedListeners -= value;
            }
        }
        /// <summary>
        /// Raises OnClosed with this control as sender; it does nothing when no one is subscribed.
        /// </summary>
        private void SendOnClosed()
        {
            if (this.OnClosedListeners != null)
            {
                this.OnClosedListeners(this, new EventArgs());
            }
        }
        #endregion
        #endregion             
    }
}
