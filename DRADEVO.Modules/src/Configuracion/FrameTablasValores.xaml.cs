/*
 * WPF frame for editing traceability value tables, with one viewer for the tables and one for the
 * values of the selected table. Inicializar creates the model, makes it the DataContext and hooks
 * the model's end-of-edit event and the tables source's CurrentChanged. Until then every handler
 * does nothing, because each one checks Model for null. User actions are passed on to the model.
 * Closing goes through Model.Finalizar, and the model's OnEdicionFinalizada then unhooks the
 * events, drops the model and raises OnClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Controls;
using DRADEVO.Model.Trazabilidad;
using DRADEVO.Recursos;
using DRADEVO.Base;
using System.Windows.Threading;
using DRADEVO.Entities;
using DRADEVO.Model;


namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Control tipo Frame que iniciliza y configura todos los controles 
    /// necesarios para la edición de las tablas de valores de trazabilidad
    /// </summary>
    public partial class FrameTablasValores : UserControl, IFrameTablasValores, IRegion
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public FrameTablasValores()
        {
            InitializeComponent();

            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            this.Loaded += new RoutedEventHandler(FrameTablasValores_Loaded);
            // These field names must match the cases in FieldNavigator_OnButtonClick, which
            // deletes a value when the X field is clicked.
            this.viewerValores.FieldNavigator.AddField("PanelFieldValor", "tBoxValor", TypeControl.TextBox);
            this.viewerValores.FieldNavigator.AddField("PanelFieldComentario", "tBoxComentario", TypeControl.TextBox);
            this.viewerValores.FieldNavigator.AddField("PanelFieldBorrarValor", "btBorrarValor", TypeControl.Button);
            // The row's X reaches viewerTablas_ItemSelelected only as a navigator button: its click
            // is handled by the Button, so the row's MouseUp never sees it.
            this.viewerTablas.FieldNavigator.AddField("PanelBorrarTabla", "btBorrarTabla", TypeControl.Button);

            // The X row button is handled here because it is registered with the navigator. The
            // values navigator also raises OnNewRecord, which asks the model for a new value.
            this.viewerTablas.ItemSelelected += new ItemSelectedEventHandler(viewerTablas_ItemSelelected);
            this.viewerValores.FieldNavigator.OnButtonClick += new EventHandler<FieldClickedEventArgs>(FieldNavigator_OnButtonClick);
            this.viewerValores.FieldNavigator.OnNewRecord += new EventHandler<CreateNewRecordRequieredEventArgs>(FieldNavigator_OnNewRecord);

            this.BarraTitulo.Titulo = DRADEVO.Recursos.Strings.Get("sTablasValores");
            this.btNuevoValor.Content = DRADEVO.Recursos.Strings.Get("sNuevoValor");
            this.tbDescripcionTabla.Text = DRADEVO.Recursos.Strings.Get("sDescripcion");
            this.tbValor.Text = DRADEVO.Recursos.Strings.Get("sValor");
            this.tbDescripcionOpcional.Text = DRADEVO.Recursos.Strings.Get("sDescripcionOpcional");
            this.btNuevaTabla.Content = DRADEVO.Recursos.Strings.Get("sNuevaTabla");
        }


        /// <summary>
        /// Handles the Loaded event of the FrameTablasValores control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        void FrameTablasValores_Loaded(object sender, RoutedEventArgs e)
        {
            // If Loaded fires before Inicializar, RefreshVisibility returns early because Model is
            // still null.
            HelperView.SetFocus(tBoxDescripcion, true);

            RefreshVisibility();
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// Null before Inicializar and again after Model_OnEdicionFinalizada.
        /// </summary>
        public IModelEdicionTablasValores Model { get; private set; }

        /// <summary>
        /// Inicializar los componentes de la pantalla.
        /// </summary>
        public void Inicializar()
        {
            this.Model = new ModelEdicionTablasValores();
            this.DataContext = this.Model;
            this.Model.OnEdicionFinalizada += new EventHandler<EventArgs>(Model_OnEdicionFinalizada);
            // The source is read after the model's own Inicializar. If the model leaves it null,
            // CurrentChanged is never hooked and RefreshVisibility returns early.
            this.Model.Inicializar();

            if (this.Model.SourceTablasValores != null)
            {
                ((VirtualSource)this.Model.SourceTablasValores).CurrentChanged += new EventHandler(SourceTablasValores_CurrentChanged);
            }

            RefreshVisibility();
            HelperView.SetFocus(tBoxDescripcion, true);
        }

        #endregion

        #region Eventos

        void Model_OnEdicionFinalizada(object sender, EventArgs e)
        {
            if (this.Model != null)
            {
                // Removing a new delegate instance works because delegates are equal when their
                // target and method match. Without this step, the discarded model would still hold
                // this frame.
                this.Model.OnEdicionFinalizada -= new EventHandler<EventArgs>(Model_OnEdicionFinalizada);


                if (this.Model.SourceTablasValores != null)
                {
                    ((VirtualSource)this.Model.SourceTablasValores).CurrentChanged -= new EventHandler(SourceTablasValores_CurrentChanged);
                }

                this.Model = null;
            }

            // OnClosed is raised even when Model was already null.
            SendOnClosed();
        }

        /// <summary>
        /// Handles the OnClose event of the BarraTitulo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // With a model present, the frame returns without raising OnClosed. Closing then
            // depends on the model raising OnEdicionFinalizada.
            if (this.Model != null)
            {
                this.Model.Finalizar();
                return;
            }

            SendOnClosed();
        }


        private void RefreshVisibility()
        {
            if (this.Model == null || this.Model.SourceTablasValores == null)
            {
                return;
            }

            // The edit panel is shown only while the current item is a TablaValoresTrazabilidad. A
            // null item or any other type collapses it.
            TablaValoresTrazabilidad tabla = ((VirtualSource)this.Model.SourceTablasValores).Current as TablaValoresTrazabilidad;

            this.PanelEdicionTabla.Visibility = tabla != null ? Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        private void btNuevaTabla_Click(object sender, RoutedEventArgs e)
        {
            if (this.Model != null)
            {
                this.Model.Nuevo();
                HelperView.SetFocus(tBoxDescripcion, true);
            }
        }

        void viewerTablas_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            switch (e.NameSelectedPanel)
            {
                // Both the button name and its panel name are accepted, so a click on either
                // deletes the current table.
                case "btBorrarTabla":
                case "PanelBorrarTabla":
                    if (this.Model != null)
                    {
                        this.Model.Borrar();
                    }
                    break;
            }
        }

        void FieldNavigator_OnNewRecord(object sender, CreateNewRecordRequieredEventArgs e)
        {
            if (this.Model != null)
            {
                ValorTablaValoresTrazabilidad valor = this.Model.NuevoValorTabla();

                // When the model returns no new value, the navigator is told to cancel creating
                // the record.
                e.Cancel = valor == null;
            }
        }

        void FieldNavigator_OnButtonClick(object sender, FieldClickedEventArgs e)
        {
            switch (e.FieldName)
            {
                case "PanelFieldBorrarValor":
                case "btBorrarValor":
                    if (this.Model != null)
                    {
                        this.Model.BorrarValorTabla();
                    }
                    break;                
            }
        }

        private void btNuevoValor_Click(object sender, RoutedEventArgs e)
        {
            if (this.Model != null)
            {
                ValorTablaValoresTrazabilidad valor = this.Model.NuevoValorTabla();

                // When no new value is created, the view scrolls to the current value and puts
                // focus on its value box. When a value is created, nothing more is done here.
                if (valor == null)
                {
                    valor = ((VirtualSource)this.Model.SourceValoresTablaEdicion).Current as ValorTablaValoresTrazabilidad;

                    if (valor != null)
                    {
                        this.viewerValores.ScrollIntoView(valor);
                        this.viewerValores.SetFocusToField("tBoxValor");
                    }
                }
            }
        }


        void SourceTablasValores_CurrentChanged(object sender, EventArgs e)
        {                      
            // Runs on every change of the current table: it shows or hides the edit panel and
            // moves focus back to the description box.
            RefreshVisibility();
            HelperView.SetFocus(tBoxDescripcion, true);
        }

        public event EventHandler<EventArgs> OnClosed;

        private void SendOnClosed()
        {
            // With no subscribers, nothing is raised.
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        #endregion

        #region IRegion

        /// <summary>
        /// Forwards the IRegion DataContext to the control's own DataContext, so both always hold
        /// the same object.
        /// </summary>
        object IRegion.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        #endregion

    }




}
