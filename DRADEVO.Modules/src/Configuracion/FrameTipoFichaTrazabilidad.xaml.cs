/*
 * Edits one trazabilidad ficha type and its campos through a ModelEdicionTipoFichaTrazabilidad,
 * which is also the DataContext for the bindings. Initialize must be called before the frame can
 * do anything, since every handler does nothing while Model is null. Toolbar commands, the field
 * navigator and the new-campo button all forward to the model. Closing goes through the model: the
 * title bar calls Finalizar, the model raises OnEdicionFinalizada, and the frame then drops the
 * model and raises OnClosed. A value-table editor can be opened over this frame and hides the
 * editing region while it is shown.
 */
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Controls;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Recursos;

using DRADEVO.Entities;
using System;
namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Interaction logic for FrameTipoFichaTrazabilidad.xaml
    /// </summary>
    public partial class FrameTipoFichaTrazabilidad : UserControl, IFrameTipoFichaTrazabilidad
    {
        /// <summary>
        /// Toolbar command id for deleting the type, compared against e.Comando.Id in
        /// ToolBarTipoFichaTrazabilidad_ComandoSelected.
        /// </summary>
        private const int BORRAR_TIPO_FICHA_TRAZABILIDAD = 1;

	    public IModelEdicionTipoFichaTrazabilidad Model { get; private set; }

        /// <summary>
        /// Navigator for the campo list in viewerCampos; its button and new-record events are
        /// forwarded to the model.
        /// </summary>
        private FieldNavigatorCamposTipoFicha fieldNavigator;
        
        public FrameTipoFichaTrazabilidad()
        {
            InitializeComponent();
            BarraTitulo.Titulo = Strings.Get("sConfigurarFicha");
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            ToolBarTipoFichaTrazabilidad.Comandos = new ComandosTipoFichaTrazabilidad();
            ToolBarTipoFichaTrazabilidad.ComandoSelected += new ComandoSelectedEventHandler(ToolBarTipoFichaTrazabilidad_ComandoSelected);
            fieldNavigator = new FieldNavigatorCamposTipoFicha();
            viewerCampos.FieldNavigator = fieldNavigator;
            fieldNavigator.OnButtonClick += new System.EventHandler<DRADEVO.Controls.FieldClickedEventArgs>(FieldNavigator_OnButtonClick);
            fieldNavigator.OnNewRecord += new System.EventHandler<DRADEVO.Controls.CreateNewRecordRequieredEventArgs>(FieldNavigator_OnNewRecord);

            
            //traducción:
            btNuevoCampo.Content = Strings.Get( "sNuevoCampo" );
            tbDescripcion.Text = Strings.Get( "sDescripcion" );
            btIrEdicionLookUp.Content = Strings.Get( "sEditarTablasValores" );
            tbTituloDescripcion.Text = Strings.Get( "sDescripcion" );
            tbTipoCampo.Text = Strings.Get( "sTipoCampo" );
            tbTablaValores.Text = Strings.Get( "sTablaValores" );
        }

        /// <summary>
        /// Each call creates a fresh model, makes it the DataContext and only then calls Editar, so
        /// the bindings follow the model that holds the ficha being edited.
        /// </summary>
        public void Initialize(TipoFichaTrazabilidad tipoFicha) {
            HelperView.SetFocus(tBoxDescripcion, true);
            Model = new ModelEdicionTipoFichaTrazabilidad();
            this.DataContext = Model;

            Model.OnEdicionFinalizada += new EventHandler<EventArgs>(Model_OnEdicionFinalizada);
            Model.Editar(tipoFicha);
        }

        /// <summary>
        /// Does not raise OnClosed directly; it asks the model to finish and waits for
        /// OnEdicionFinalizada.
        /// </summary>
        void BarraTitulo_OnClose(object sender, EventArgs e) {
            if (Model != null) {
                Model.Finalizar();
            }
        }

        /// <summary>
        /// Unsubscribing with a new delegate instance works because delegates of the same target
        /// and method compare equal. Clearing Model turns every later handler into a no-op until
        /// Initialize is called again.
        /// </summary>
        void Model_OnEdicionFinalizada(object sender, EventArgs e) {
            if (Model != null) {
                Model.OnEdicionFinalizada -= new EventHandler<EventArgs>(Model_OnEdicionFinalizada);
                Model = null;
            }
            SendOnClosed();
        }

        void ToolBarTipoFichaTrazabilidad_ComandoSelected(object sender, ComandoSelectedEventArgs e) {
            if (Model == null)
                return;
            switch (e.Comando.Id) {
                case BORRAR_TIPO_FICHA_TRAZABILIDAD:
                    Model.Borrar();
                    break;
            }
        }

        /// <summary>
        /// When the model returns no campo, the navigator is told to cancel the new record so no
        /// empty row is added.
        /// </summary>
        void FieldNavigator_OnNewRecord(object sender, DRADEVO.Controls.CreateNewRecordRequieredEventArgs e) {
            if (Model != null) {
                CampoTipoFichaTrazabilidad nuevoCampo = Model.NuevoCampo();
                if (nuevoCampo == null) {
                    e.Cancel = true;
                }
            }
        }
        /// <summary>
        /// Same request as a navigator new record, but the returned campo is ignored here.
        /// </summary>
        private void btNuevoCampo_Click(object sender, RoutedEventArgs e) {
            if (Model != null)
                Model.NuevoCampo();
        }

        /// <summary>
        /// Both field names trigger the same action: deleting the campo bound to the clicked row.
        /// </summary>
        void FieldNavigator_OnButtonClick(object sender, DRADEVO.Controls.FieldClickedEventArgs e) {
            if (Model == null)
                return;
            switch (e.FieldName) {
                case "PanelFieldBorrarCampo":
                case "btBorrarCampo":
                    Model.BorrarCampo(e.Item as CampoTipoFichaTrazabilidad);
                    break;
            }
        }

        #region Lookups
        public IFrameTablasValores FrameEdicionTablasValores { get; private set; }

        /// <summary>
        /// Hides the editing region, then puts a new value-table editor on CanvasRoot. Inicializar
        /// is called after the editor has been added to the tree.
        /// </summary>
        private void btIrEdicionLookUp_Click(object sender, RoutedEventArgs e) {
            RegionEdicionTipoFicha.Visibility = Visibility.Collapsed;
            FrameEdicionTablasValores = new FrameTablasValores();
            FrameEdicionTablasValores.OnClosed += new EventHandler<EventArgs>(FrameEdicionTablasValores_OnClosed);
            CanvasRoot.Children.Add( FrameEdicionTablasValores as UIElement );
            FrameEdicionTablasValores.Inicializar(); 
        }

        /// <summary>
        /// Undoes the opening steps in reverse order, then asks the model to refresh its value
        /// tables, which may have changed in the editor.
        /// </summary>
        void FrameEdicionTablasValores_OnClosed(object sender, EventArgs e)
        {
            if (FrameEdicionTablasValores != null)
            {
                FrameEdicionTablasValores.OnClosed -= new EventHandler<EventArgs>(FrameEdicionTablasValores_OnClosed);
                CanvasRoot.Children.Remove(FrameEdicionTablasValores as UIElement);
                FrameEdicionTablasValores = null;
            }
            RegionEdicionTipoFicha.Visibility = Visibility.Visible;
			if (Model != null)
				Model.RefreshTablaValores();
        }

        #endregion

        #region IFrameTipoFichaTrazabilidad Members

        /// <summary>
        /// Raises OnClosed only when there are subscribers.
        /// </summary>
        public void SendOnClosed()
        {
            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }

        public event EventHandler OnClosed;

        #endregion
    }
}
