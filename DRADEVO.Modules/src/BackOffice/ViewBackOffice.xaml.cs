/*
 * A WPF user control that shows one back-office screen at a time in its host area: the menu, the
 * store search, store editing, configuration or the store wizard. Each screen is created the first
 * time it is shown, and its event is wired only then. On every display it receives the controller
 * from this control's DataContext and, where it has one, its initialization call. The region event
 * handlers read the model state and call ShowRegion again, so navigation is a loop driven by those
 * events. Menu options that launch another module first run an asynchronous connection test and
 * close the controller only when the test succeeds.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.BackOffice
{
    public partial class ViewBackOffice : System.Windows.Controls.UserControl, IViewBackOffice
    {
        /// <summary>
        /// Holds the menu option that started the connection test, because the asynchronous
        /// completion handler has no other way to know which option to pass to Controller.Close.
        /// </summary>
        private OpcionMenuBackupOffice ultimaOpcionSeleccionada;

        public ViewBackOffice() 
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read from DataContext on every access with an as-cast, so it is null while no
        /// DataContext is set or when the value does not implement IControllerBackOffice; the event
        /// handlers check for this before using it.
        /// </summary>
        private IControllerBackOffice Controller
        {
            get
            {
                return this.DataContext as IControllerBackOffice;
            }
        }

        #region IViewBackOffice

        public System.Windows.Controls.UIElementCollection Children
        {
            get
            {
                return root.Children;
            }
        }

        /// <summary>
        /// Each region property stays null until ShowRegion first displays that region; the private
        /// setter means only ShowRegion creates the instance, which is then reused on every later
        /// visit.
        /// </summary>
        public IRegionBusquedaTienda RegionBusquedaTienda
        {
            get;
            private set;
        }

        public IRegionTienda RegionTienda
        {
            get;
            private set;
        }

        public IRegionMenuBackOffice RegionMenu
        {
            get;
            private set;
        }

        public IRegionConfiguracionBackOffice RegionConfiguracion
        {
            get;
            private set;
        }

        public IRegionAsistenteTienda RegionAsistenteTienda
        {
            get;
            private set;
        }

        /// <summary>
        /// Subscribing inside each null check wires a region's event once, so returning to a region
        /// many times does not stack duplicate handlers. A value not listed leaves the host content
        /// unchanged.
        /// </summary>
        public void ShowRegion(TipoRegionBackOffice region)
        {
            switch (region)
            {
                case TipoRegionBackOffice.Menu:
                    if (this.RegionMenu == null)
                    {
                        this.RegionMenu = new RegionMenuBackOffice();
                        this.RegionMenu.OnOpcionSeleccionada += new EventHandler<OpcionMenuBackOfficeSeleccionadaEventArgs>(RegionMenu_OnOpcionMenuBackOfficeSeleccionada);
                    }

                    // Content is swapped before the controller is assigned, so the region is shown
                    // first and then bound.
                    host.Content = this.RegionMenu;
                    this.RegionMenu.DataContext = Controller;
                    break;
                case TipoRegionBackOffice.Tienda:
                    if (this.RegionTienda == null)
                    {
                        this.RegionTienda = new RegionTienda();
                        this.RegionTienda.OnClosed += new EventHandler<EventArgs>(RegionTienda_OnClosed);
                    }

                    host.Content = this.RegionTienda;
                    this.RegionTienda.DataContext = Controller;                    
                    // Initialize runs on every display, not only at creation, so the editing
                    // screen is refreshed from the controller each time it is opened.
                    this.RegionTienda.Initialize();
                    break;
                case TipoRegionBackOffice.BusquedaTienda:
                    if (this.RegionBusquedaTienda == null)
                    {
                        this.RegionBusquedaTienda = new RegionBusquedaTienda();
                        this.RegionBusquedaTienda.OnTiendaSeleccionada += new EventHandler<TiendaSeleccionadaEventArgs>(RegionBusquedaTienda_OnTiendaSeleccionada);
                    }

                    host.Content = this.RegionBusquedaTienda;
                    // The search region gets no DataContext or initialization call here, so it
                    // keeps whatever state it had on its previous visit.
                    break;
                case TipoRegionBackOffice.Configuracion:
                    if (this.RegionConfiguracion == null)
                    {
                        this.RegionConfiguracion = new RegionConfiguracionBackOffice();
                        this.RegionConfiguracion.OnClosed += new EventHandler<EventArgs>(RegionConfiguracion_OnClosed);
                    }

                    host.Content = this.RegionConfiguracion;
                    this.RegionConfiguracion.DataContext = Controller;
                    // Configuration receives the controller's configuration model rather than the
                    // main model, unlike the wizard below.
                    this.RegionConfiguracion.Initilize(Controller.ModelConfiguracionBackOffice);
                    break;
                case TipoRegionBackOffice.AsistenteTienda:
                    if (this.RegionAsistenteTienda == null)
                    {
                        this.RegionAsistenteTienda = new RegionAsistenteTienda();
                        this.RegionAsistenteTienda.OnClosed += new EventHandler<EventArgs>(RegionAsistenteTienda_OnClosed);
                    }

                    host.Content = this.RegionAsistenteTienda;
                    this.RegionAsistenteTienda.DataContext = Controller;
                    this.RegionAsistenteTienda.Initialize(Controller.Model);
                    break;
            }
        }

        #endregion

        #region PantallaMenu
        /// <summary>
        /// Selections are ignored while a connection test is running, so a second click cannot
        /// start another test or subscribe the completion handler twice.
        /// </summary>
        private void RegionMenu_OnOpcionMenuBackOfficeSeleccionada(object sender, OpcionMenuBackOfficeSeleccionadaEventArgs e)
        {
            if(this.Controller == null || this.Controller.Model == null || this.Controller.Model.IsTesteandoConexion)
            {
                return;
            }
            
            // Saved for every option, though only the module-launch options read it later in
            // Model_OnTestConexionCompleted.
            this.ultimaOpcionSeleccionada = e.Opcion;

            switch (e.Opcion)
            {                
                case OpcionMenuBackupOffice.SeleccionarTienda:
                    this.ShowRegion(TipoRegionBackOffice.BusquedaTienda);
                    break;
                case OpcionMenuBackupOffice.EditarTienda:
                    this.ShowRegion(TipoRegionBackOffice.Tienda);
                    break;
                case OpcionMenuBackupOffice.EjecutarModuloConfiguracion:
                case OpcionMenuBackupOffice.EjecutarModuloEstadistica:
                case OpcionMenuBackupOffice.EjecutarModuloConsultaVentas:

                    // The spinner is shown, and the handler is subscribed before the asynchronous
                    // call, so a completion raised quickly is not missed.
                    this.ShowProgresoTestConexion(true);

                    this.Controller.Model.OnTestConexionCompleted += new EventHandler<IsOkEventArgs>(Model_OnTestConexionCompleted);
                    this.Controller.Model.TestearConexionTiendaAsync();

                    break;
                case OpcionMenuBackupOffice.SalirAplicacion:
                    this.Controller.Close(OpcionMenuBackupOffice.SalirAplicacion);
                    break;
            }
        }

        private void Model_OnTestConexionCompleted(object sender, IsOkEventArgs e)
        {
            // Unsubscribing first means each test notifies this control once, and the next launch
            // subscribes afresh. Removal works with a new delegate because delegates compare equal
            // by target and method.
            this.Controller.Model.OnTestConexionCompleted -= new EventHandler<IsOkEventArgs>(Model_OnTestConexionCompleted);

            this.ShowProgresoTestConexion(false);

            // When the test fails, the spinner is hidden and the menu stays in place, so the user
            // can pick an option again.
            if (e.IsOk)
            {
                this.Controller.Close(this.ultimaOpcionSeleccionada);
            }
        }

        #endregion

        #region PantallaBusquedaTienda

        /// <summary>
        /// e.Ok false means the search was cancelled. An existing store becomes the current one and
        /// the menu returns, while a store marked new starts a blank store in the model and opens
        /// the wizard.
        /// </summary>
        private void RegionBusquedaTienda_OnTiendaSeleccionada(object sender, TiendaSeleccionadaEventArgs e)
        {
            if(this.Controller == null || this.Controller.Model == null)
            {
                return;
            }

            if (e.Ok)
            {
                if (!e.Tienda.IsNew)
                {
                    this.Controller.Model.ChangeCurrentTienda(e.Tienda.Id);
                    this.ShowRegion(TipoRegionBackOffice.Menu);
                }
                else
                {
                    this.Controller.Model.Nueva();
                    this.ShowRegion(TipoRegionBackOffice.AsistenteTienda);
                }
            }
            else
            {
                /*Si la tienda actual es nueva, la desechamos, y dejamos la tienda por defecto*/
                if(this.Controller.Model.Tienda.IsNew)
                {
                    this.Controller.Model.LoadDefaultTienda();
                }

                this.ShowRegion(TipoRegionBackOffice.Menu);
            }
        }

        #endregion

        #region PantallaTienda

        void RegionTienda_OnClosed(object sender, EventArgs e)
        {
            this.ShowRegion(TipoRegionBackOffice.Menu);
        }

        #endregion

        #region PantallaConfiguracion

        /// <summary>
        /// Closing configuration without a configured back office ends the application. Otherwise a
        /// store that is still new forces the wizard, and an existing store goes to the menu.
        /// </summary>
        void RegionConfiguracion_OnClosed(object sender, EventArgs e)
        {
            if (this.Controller == null || this.Controller.Model == null)
            {
                return;
            }
            
            if(this.Controller.ModelConfiguracionBackOffice.IsBackOfficeConfigurado())
            {
                if (this.Controller.Model.Tienda.IsNew)
                {
                    /*Ha configurado el BackOffice pero no ha dado de alta la tienda (primera ejecucion del BackOffice)*/
                    this.ShowRegion(TipoRegionBackOffice.AsistenteTienda);
                }
                else
                {
                    /*Su tienda actual tiene información (esta da de alta)*/
                    this.ShowRegion(TipoRegionBackOffice.Menu);
                }
            }
            else
            {
                // Shuts down the whole WPF application, not just this view.
                System.Windows.Application.Current.Shutdown();
            }
        }
        
        #endregion

        #region PantallaAsistenteTienda

        void RegionAsistenteTienda_OnClosed(object sender, EventArgs e)
        {
            if (this.Controller == null || this.Controller.Model == null)
            {
                return;
            }

            // A store still marked new after the wizard closes means it was not registered. If
            // other stores exist, the user picks one in the search screen; otherwise nothing can
            // be shown and the application exits.
            if(this.Controller.Model.Tienda.IsNew)
            {
                if (this.Controller.Model.GestorData.Tiendas.Count > 0) //La primera vez que se ejecuta la aplicacion, no tiene tiendas por lo que fuerza abrir el asistente
                {
                    this.ShowRegion(TipoRegionBackOffice.BusquedaTienda);
                }
                else
                {
                    System.Windows.Application.Current.Shutdown();
                }
            }
            else
            {
                this.ShowRegion(TipoRegionBackOffice.Menu);
            }            
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Toggles the busy panel and spinner together. The wait text is set only when showing, and
        /// hiding leaves the old text in the collapsed panel.
        /// </summary>
        private void ShowProgresoTestConexion(bool mostrar)
        {
            this.panelSpin.Visibility = mostrar ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.spin.IsActive = mostrar;

            if (mostrar)
            {
                this.tbAction.Text = Strings.Get("sEspere") + " ...";
            }
        }
        #endregion

        #region IRegion Members

        /// <summary>
        /// Implemented explicitly so that code holding the view as IRegion reads and writes the
        /// same DataContext that the Controller property casts from.
        /// </summary>
        object DRADEVO.Base.IRegion.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        #endregion
    }
}
