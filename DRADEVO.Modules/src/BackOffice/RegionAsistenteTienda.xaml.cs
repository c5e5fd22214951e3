/*
 * Runs the new-store wizard as three frames shown in turn inside the host control: store details,
 * then country or region selection, then store creation. Each step's completion event detaches its
 * handler and drops the frame, and then shows the next frame, so returning to a step builds a new
 * instance. Initialize must run first, because it stores the model that the frames and the close
 * button read. OnClosed is raised only when creation reports success or when the user closes after
 * at least one store exists.
 */
namespace DRADEVO.Modules.BackOffice
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using DRADEVO.Base;
    using DRADEVO.Entities;
    using DRADEVO.Model;
    using DRADEVO.Recursos;

    /// <summary>
    /// Interaction logic for RegionAsistenteTienda.xaml
    /// </summary>
    public partial class RegionAsistenteTienda : UserControl, IRegionAsistenteTienda
    {
        #region Members

        private IModelTienda model;

        #endregion

        #region Constructor

        /// <summary>
        /// The title is set in Loaded rather than here, so the localized text is applied once the
        /// control is in the visual tree.
        /// </summary>
        public RegionAsistenteTienda()
        {
            InitializeComponent();

            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            this.Loaded += new RoutedEventHandler(RegionAsistenteTienda_Loaded);
        }

        void RegionAsistenteTienda_Loaded(object sender, RoutedEventArgs e)
        {
            this.BarraTitulo.Titulo = Strings.Get("sNuevaTienda");
        }

        #endregion

        #region Properties

        public IFrameCreacionTienda FrameCreacionTienda { get; private set; }

        public IFrameSeleccionPais FrameSeleccionPais { get; private set; }

        public IFrameNuevaTienda FrameNuevaTienda { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Starts the wizard at its first step; calling it again restarts from the store details
        /// frame.
        /// </summary>
        public void Initialize(IModelTienda model)
        {
            this.model = model;
            this.ShowFrameNuevaTienda();
        }

        /// <summary>
        /// Close does one of three things: it refuses while a store is being created, asks for
        /// confirmation on first-time setup when the store list is empty, or otherwise raises
        /// OnClosed.
        /// </summary>
        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            var viewManager = Container.Instance.Get<IViewManager>();

            // Si estamos creando la tienda nos avisamos
            if (model.IsCreandoTienda)
            {
                viewManager.ShowMessagePopup(Strings.Get("sEspereAQueFinaliceProceso"));
                return;
            }

            // Si es la configuracion inicial mostramos un mensaje conforme el asitente no ha finalizado
            if (model.GestorData.Tiendas.Count == 0)
            {
                // Subscribing just before showing the box makes the handler a one-shot listener,
                // because it removes itself when the box closes.
                viewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(viewManager_OnMessageBoxCancelacionAsistenteClosed);
                viewManager.ShowMessageBox(MessageType.Question, Strings.Get("sSalir"), MessageBoxColorButton.Red,
                    Strings.Get("sAsistenteNoHaFinalizado"),
                    Strings.Get("sProximaEjecucionEmpezaraInstalacion"));
                return;
            }

            // En caso contrario salimos normalmente
            this.SendOnClosed();
        }

        /// <summary>
        /// Unsubscribes first so later message boxes don't trigger a shutdown. A non-cancelled
        /// answer ends the whole application rather than only closing this region.
        /// </summary>
        void viewManager_OnMessageBoxCancelacionAsistenteClosed(object sender, MessageBoxClosedEventArgs e)
        {
            (sender as IViewManager).OnMessageBoxClosed -= viewManager_OnMessageBoxCancelacionAsistenteClosed;

            // Si hemos pulsado en salir de la aplicacion cerramos
            if (e.IsCancelled == false)
                Application.Current.Shutdown();
        }

        /// <summary>
        /// Reuses the existing frame if present, otherwise creates one and wires its finish event.
        /// Initialize is called on every display so the frame reflects the current model.
        /// </summary>
        private void ShowFrameNuevaTienda()
        {
            if (this.FrameNuevaTienda == null)
            {
                this.FrameNuevaTienda = new FrameNuevaTienda();
                this.FrameNuevaTienda.OnEdicionFinalizada += new EventHandler<EventArgs>(FrameNuevaTienda_OnEdicionFinalizada);
            }

            this.host.Content = this.FrameNuevaTienda;
            this.FrameNuevaTienda.Initialize(model);
        }

        /// <summary>
        /// Clearing the field here means a later return to this step, after a cancel or a failed
        /// creation, builds a fresh frame.
        /// </summary>
        void FrameNuevaTienda_OnEdicionFinalizada(object sender, EventArgs e)
        {
            if (this.FrameNuevaTienda != null)
            {
                this.FrameNuevaTienda.OnEdicionFinalizada -= new EventHandler<EventArgs>(FrameNuevaTienda_OnEdicionFinalizada);
                this.FrameNuevaTienda = null;
            }

            ShowFrameSeleccionPais();
        }

        private void ShowFrameSeleccionPais()
        {
            if (this.FrameSeleccionPais == null)
            {
                this.FrameSeleccionPais = new FrameSeleccionPais();
                this.FrameSeleccionPais.OnRegionSeleccionada += new EventHandler<RegionSeleccionadaEventArgs>(FrameSeleccionPais_OnRegionSeleccionada);
            }

            this.host.Content = this.FrameSeleccionPais;
            this.FrameSeleccionPais.Initialize();
        }

        /// <summary>
        /// A cancelled selection goes back to store details. Otherwise the chosen region is passed
        /// straight to creation.
        /// </summary>
        void FrameSeleccionPais_OnRegionSeleccionada(object sender, RegionSeleccionadaEventArgs e)
        {
            if (this.FrameSeleccionPais != null)
            {
                this.FrameSeleccionPais.OnRegionSeleccionada -= new EventHandler<RegionSeleccionadaEventArgs>(FrameSeleccionPais_OnRegionSeleccionada);
                this.FrameSeleccionPais = null;
            }

            // Si se ha cancelado volvemos a la nueva tienda
            if (e.IsCancelled)
            { 
                ShowFrameNuevaTienda();
                return;
            }
            
            ShowFrameCreacionTienda(e.Region);
        }

        /// <summary>
        /// Showing the creation frame also starts creation with the model and region, so it runs as
        /// soon as the frame is displayed.
        /// </summary>
        private void ShowFrameCreacionTienda(Region region)
        {
            if (this.FrameCreacionTienda == null)
            {
                this.FrameCreacionTienda = new FrameCreacionTienda();
                this.FrameCreacionTienda.OnCreacionTiendaCompleted += new EventHandler<CreacionTiendaCompletedEventArgs>(FrameCreacionTienda_OnCreacionTiendaCompleted);
            }

            this.host.Content = this.FrameCreacionTienda;
            this.FrameCreacionTienda.CrearTienda(model, region);
        }

        /// <summary>
        /// On success the wizard closes. On failure it loops back to the first step, not to region
        /// selection.
        /// </summary>
        void FrameCreacionTienda_OnCreacionTiendaCompleted(object sender, CreacionTiendaCompletedEventArgs e)
        {
            if (this.FrameCreacionTienda != null)
            {
                this.FrameCreacionTienda.OnCreacionTiendaCompleted -= new EventHandler<CreacionTiendaCompletedEventArgs>(FrameCreacionTienda_OnCreacionTiendaCompleted);
                this.FrameCreacionTienda = null;
            }

            if (e.Ok)
                SendOnClosed();
            else
                ShowFrameNuevaTienda();
        }

        #endregion

        #region Events

        public event EventHandler<EventArgs> OnClosed;
        /// <summary>
        /// Raises the event only when there are subscribers; with none, closing has no effect.
        /// </summary>
        private void SendOnClosed()
        {
            // Lanzamos el evento
            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }

        #endregion
        #region IRegion Members

        /// <summary>
        /// Explicit IRegion implementation that forwards to the control's own DataContext, so
        /// bindings see the same value.
        /// </summary>
        object IRegion.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }

        #endregion
    }
}
