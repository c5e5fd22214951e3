namespace DRADEVO.Modules.Venta
{
    using DRADEVO.Base;
    using DRADEVO.Controls;
    using DRADEVO.Model;
    using DRADEVO.Recursos;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for ViewVenta.xaml
    /// </summary>
    public partial class ViewVenta : UserControl, IViewVenta
    {
        #region Members

        private bool isUnLockingBotonesAutoServicio;

        private BalloonEntradaNumerica balloonEntradaPassword;
        private RegionConfiguracionSeleccionArticuloVenta regionConfiguracionSeleccionArticuloVenta;

        #endregion

        #region Constructors

        /// <summary>
        /// The layout and the display controller are built before the handlers that use them are
        /// attached.
        /// </summary>
        public ViewVenta()
        {
            this.InitializeComponent();

            this.LayoutVenta = new LayoutVenta(this);
            this.ControllerDisplay = new ControllerDisplay(this.root);

            this.ControllerDisplay.OnDisplayValuesChanged += new EventHandler<DisplayEventArgs>(ControllerDisplay_OnDisplayValuesChanged);

            this.RegionTeclado.OnNotificacionTeclado += new NotificacionTecladoEventHandler(regionTeclado_OnNotificacionTeclado);
            this.regionTeclado.panelTeclasVenta.Visibility = Visibility.Visible;
            this.RegionSeleccionUsuario.OnVendedorSeleccionado += new EventHandler<UsuarioSeleccionadoEventArgs>(regionSeleccionUsuario_OnVendedorSeleccionado);
            this.RegionSeleccionArticulo.OnArticuloSeleccionado += new ItemSelectedEventHandler(RegionSeleccionArticulo_OnArticuloSeleccionado);
            this.RegionSeleccionFavorito.OnArticuloSeleccionado += new EventHandler<ArticuloSeleccionadoEventArgs>(RegionSeleccionFavorito_OnArticuloSeleccionado);

            this.RegionPopupBusquedaPLU.OnArticuloSeleccionado += new EventHandler<ArticuloSeleccionadoEventArgs>(RegionPopupBusquedaPLU_OnArticuloSeleccionado);
            this.RegionPanelInfo.OnPanelInfoClick += new EventHandler(RegionPanelInfo_OnPanelInfoClick);


            // Eventos para fabrica
            this.BarraTitulo.MouseUp += new MouseButtonEventHandler(BarraTitulo_MouseUp);
            this.Loaded += new RoutedEventHandler(ViewVenta_Loaded);
            this.btMenuPrincipal.Content = Strings.Get("sOpciones");
            this.tbServidorRed.Text = Strings.Get("sServidorRed");
            this.tbClienteRed.Text = Strings.Get("sClienteRed");
        }

        /// <summary>
        /// Indica el nmero del servidor de red
        /// </summary>
        void ViewVenta_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var model = new ModelTerminal();
                var terminal = model.GetTerminal();
                if (terminal != null && terminal.Numero != 0 )
                {
                    this.tbServidorRed.Text = string.Format("{0} ({1})", Strings.Get("sServidorRed"), terminal.Numero);
                    this.tbClienteRed.Text = string.Format("{0} ({1})", Strings.Get("sClienteRed"), terminal.Numero);
                }
                else
                {
                    this.tbServidorRed.Text = Strings.Get("sServidorRed");
                    this.tbClienteRed.Text = Strings.Get("sClienteRed");
                }
            }
            catch 
            {
                
            }
            finally
            {
                this.LayoutVenta.Refresh();
                this.LayoutVenta.RefreshLayout();
            }
        }

        /// <summary>
        /// En modo Mock al hacer click en barra titulo se modifica en peso para simular pesadas por cantidad
        /// </summary>
        void BarraTitulo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Solo haremos la modificacion del peso en caso de estar utilizando un servicio mock
            if (this.Controller.ModelVenta.ModelScale.Scale is IMockScale)
            {
                Random r = new Random();
                var value = r.Next(100, 3999);
                (this.Controller.ModelVenta.ModelScale.Scale as IMockScale).SetPeso(value);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Indica la instancia que contiene las propiedades 
        /// de de visibilidad establecidas al layout de venta
        /// </summary>
        public LayoutVenta LayoutVenta
        {
            get;
            private set;
        }

        /// <summary>
        /// Indica la instancia que contiene el controlador 
        /// de este view
        /// </summary>
        public IControllerVenta Controller
        {
            get { return (IControllerVenta)this.DataContext; }
        }

        /// <summary>
        /// Indica la instancia que utilizan los diferentes 
        /// controles para manipular los valores de los displays
        /// </summary>
        public IControllerDisplay ControllerDisplay
        {
            get;
            private set;
        }

        /// <summary>
        /// Indica la coleccion de controles 
        /// visuales contenidos en este view
        /// </summary>
        public UIElementCollection Children
        {
            get { return this.root.Children; }
        }

        /// <summary>
        /// /// Indica la region de seleccion de usuarios
        /// </summary>
        public IRegionSeleccionUsuario RegionSeleccionUsuario
        {
            get { return this.regionSeleccionUsuario; }
        }

        /// <summary>
        /// Indica la region de seleccion de favoritos
        /// </summary>
        public IRegionSeleccionFavorito RegionSeleccionFavorito
        {
            get { return this.regionSeleccionFavorito; }
        }

        /// <summary>
        /// Indica la region de barra de botones de venta
        /// </summary>
        public IRegionToolBarVenta RegionToolBarVenta
        {
            get { return this.regionToolBarVenta; }
        }
        /// <summary>
        /// /// Indica la region de menu principal
        /// </summary>
        public IRegionMenuPrincipal RegionMenuPrincipal
        {
            get { return this.regionMenuPrincipal; }
        }

        /// <summary>
        /// Indica la region de seleccion de articulos
        /// </summary>
        public IRegionSeleccionArticuloVenta RegionSeleccionArticulo
        {
            get { return this.regionSeleccionArticulo; }
        }

        /// <summary>
        /// Indica la region de popup taras
        /// </summary>
        public IRegionPopupTaraNumerica RegionPopupTaraNumerica
        {
            get { return this.regionPopupTaraNumerica; }
        }

        /// <summary>
        /// Indica la region de popup entrar numero
        /// </summary>
        public IRegionPopupEntrarNumero RegionPopupEntrarNumero
        {
            get { return this.regionPopupEntrarNumero; }
        }

        /// <summary>
        /// Indica la region de popup teclado
        /// </summary>
        public IRegionTeclado RegionTeclado
        {
            get { return this.regionTeclado; }
        }

        /// <summary>
        /// Indica la region de envasado
        /// </summary>
        public IRegionEnvasado RegionEnvasado
        {
            get { return this.regionEnvasado; }
        }

        /// <summary>
        /// Indica la region del navegador de envasado
        /// </summary>
        public IRegionNavegadorEnvasado RegionNavegadorEnvasado
        {
            get { return this.regionNavegadorEnvasado; }
        }

        /// <summary>
        /// Indica la region de message box
        /// </summary>
        public IRegionMessageBox RegionMessageBox
        {
            get { return this.regionMessageBox; }
        }
        /// <summary>
        /// Indica la region del panel de informacion
        /// </summary>
        public IRegionPanelInfo RegionPanelInfo
        {
            get { return this.regionPanelInfo; }
        }
        /// <summary>
        /// Indica la region del tiquet de venta
        /// </summary>
        public IRegionTiquetVentaTPV RegionTiquetVenta
        {
            get { return this.regionTiquetVentaTPV; }
        }

        /// <summary>
        /// Indica la region del popup de busqueda por PLU
        /// </summary>
        public IRegionPopupBusquedaPLU RegionPopupBusquedaPLU
        {
            get { return this.regionPopupBusquedaPLU; }
        }

        /// <summary>
        /// /// <summary>
        /// Indica la region de seleccion de impresoras
        /// </summary>
        /// </summary>
        public IRegionPopupImpresoras RegionPopupImpresoras
        {
            get { return this.regionPopupImpresoras; }
        }

        /// <summary>
        /// Indica la region del popup de seleccion de lote y orden
        /// </summary>
        public IRegionPopupLoteOrden RegionPopupLoteOrden
        {
            get { return this.regionPopupLoteOrden; }
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Gestiona los eventos de notificacion de input del teclado asociados
        /// a la edicion de importe, unidades, PLU o codigos. 
        /// Realiza la siguiente gestion:
        /// Importes: Permite editar importes en cualquier caso.
        /// Funcion linea libre con los siguientes casos:
        /// - Permite editar importes si visible
        /// - En caso contrario:
        /// - Abre popup de busqueda por PLU en caso de ser enabled
        /// - Abre popup de busqueda por codigo en caso de ser enabled
        /// </summary>
        void regionTeclado_OnNotificacionTeclado(object sender, NotificacionTecladoEventArgs e)
        {
            // Si hay cualquier popup visible ignoramos los eventos
            if (this.LayoutVenta.IsAnyPopupVisible())
                return;

            // Este codigo es para prevenir la visualizacion del precio en caso de estar desabilitado por seguridad
            // Se estaba haciendo el cambio en el mismo evento de RegionToolBar y no estaba actualizado el ultimo valor
            if (Controller.ModelVenta.ModelScale.Scale.CurrentItem.IsAssigned)
                this.ControllerDisplay.IsCambioPrecioEnabled = this.RegionToolBarVenta.IsCambioPrecioArticulosDisponible;
            else
                this.ControllerDisplay.IsCambioPrecioEnabled = this.RegionToolBarVenta.IsCambioPrecioVariosDisponible;

            // Con el botón en PLU o código, la tecla numérica (fuera de la edición de unidades) es la referencia a buscar
            if (e.TipoNotificacion == TipoNotificacionTeclado.TextoCambiado && this.ControllerDisplay.TipoEdicion != DisplayEditType.Units
                && (this.RegionToolBarVenta.IsPLUEnabled || this.RegionToolBarVenta.IsCodigoEnabled))
                e = new NotificacionTecladoEventArgs(TipoNotificacionTeclado.Referencia, e.Text);

            // Si es un evento de entrada de numero o si estamos en modo edicion de precio gestionamos la entrada por los valores del display
            // Si es la edicin de unidades disponibles gestionaremos la entrada por el display
            if (e.TipoNotificacion == TipoNotificacionTeclado.TextoCambiado ||
                e.TipoNotificacion == TipoNotificacionTeclado.Precio ||
                e.TipoNotificacion == TipoNotificacionTeclado.Fix ||
                e.TipoNotificacion == TipoNotificacionTeclado.Intro ||
                this.ControllerDisplay.TipoEdicion == DisplayEditType.Units)
            {
                this.ControllerDisplay.HandleKeyboardInput(e);
                return;
            }
            // En caso de estar habilitada la edicin del precio, intentamos tratar el valor como importe.
            else if (this.RegionToolBarVenta.IsPrecioEnabled)
            {
                this.ControllerDisplay.HandleKeyboardInput(e);
                return;
            }            
            else if (this.RegionToolBarVenta.IsPLUEnabled && e.TipoNotificacion == TipoNotificacionTeclado.Referencia)
            {
                this.RegionPopupBusquedaPLU.SetBusquedaPLU(e.Text);
                this.LayoutVenta.ShowRegion(TipoRegionVenta.RegionPopupBusquedaPLU);
            }
            else if (this.RegionToolBarVenta.IsCodigoEnabled && e.TipoNotificacion == TipoNotificacionTeclado.Referencia)
            {
                this.RegionPopupBusquedaPLU.SetBusquedaCodigo(e.Text);
                this.LayoutVenta.ShowRegion(TipoRegionVenta.RegionPopupBusquedaPLU);
            }
        }

        /// <summary>
        /// Gestiona los eventos de seleccion de usuarios indicando en el modelo venta
        /// el usuario selecionado
        /// </summary>
        void regionSeleccionUsuario_OnVendedorSeleccionado(object sender, UsuarioSeleccionadoEventArgs e)
        {
            Controller.ModelVenta.VendedorSeleccionado(e.Usuario);
        }

        /// <summary>
        /// Gestiona los eventos de seleccion de articulos indicando en el modelo venta
        /// el articulo de interes a fin de realizar la venta del mismo
        /// </summary>
        void RegionSeleccionArticulo_OnArticuloSeleccionado(object sender, ItemSelectedEventArgs e)
        {
            // Values that are not Articulo are ignored. Selecting an item clears the favourite
            // selection, and the favourite handler clears the item selection, so only one stays
            // highlighted.
            var articulo = e.Value as DRADEVO.Entities.Articulo;
            if (articulo != null)
            {
                Controller.ModelVenta.ArticuloSeleccionado(articulo.IdArticulo);
                this.RegionSeleccionFavorito.DeseleccionarFavorito();
            }
        }

        void RegionBusquedaPorDescripcion_OnArticuloSeleccionado(object sender, ItemSelectedEventArgs e)
        {
            var articulo = e.Value as DRADEVO.Entities.ArticuloDescripcion;
            if (articulo != null)
            {
                Controller.ModelVenta.ArticuloSeleccionado(articulo.IdArticulo);
            }
        }

        /// <summary>
        /// Gestiona los eventos de seleccin de articulos mediante el popup de 
        /// busqueda por PLU cerrando el popup y realizando la venta del artculo seleccionado.
        /// </summary>
        void RegionPopupBusquedaPLU_OnArticuloSeleccionado(object sender, ArticuloSeleccionadoEventArgs e)
        {
            this.LayoutVenta.HideRegion(TipoRegionVenta.RegionPopupBusquedaPLU);
            Controller.ModelVenta.ArticuloSeleccionado(e.IdArticulo);
        }

        /// <summary>
        /// Gestiona los eventos de seleccion de articulos favoritos
        /// indicando en el modelo venta el articulo de interes a fin
        /// de realizar la venta del mismo.
        /// </summary>
        void RegionSeleccionFavorito_OnArticuloSeleccionado(object sender, ArticuloSeleccionadoEventArgs e)
        {
            // Unlike the other selection handlers, this one checks for a null controller or model.
            if (Controller != null && Controller.ModelVenta != null)
            {
                Controller.ModelVenta.ArticuloSeleccionado(e.IdArticulo);
                this.RegionSeleccionArticulo.DeseleccionarArticulo();
            }
        }

        /// <summary>
        /// Realiza la apertura del popup asociado al mensaje indicado
        /// indicando el mensaje a visualizar
        /// </summary>
        public void ShowMessagePopup(string message)
        {
            this.MessagePopup.Show(message, 3);
        }

        /// <summary>
        /// Realiza el cierre del popup asociado a los mensajes.
        /// </summary>
        public void HideMessagePopup()
        {
            this.MessagePopup.Hide();
        }

        /// <summary>
        /// Realiza el asiognamiento del valor correspondiente a las cantidades y
        /// precios en base a la entrada notificada por la region de seleccion de 
        /// articulos
        /// </summary>
        void ControllerDisplay_OnDisplayValuesChanged(object sender, DisplayEventArgs e)
        {
            // Maps each display change to the matching sale model call. Unlisted change types are
            // ignored.
            switch (e.ChangeType)
            {
                case DisplayEventArgs.DisplayChangeType.price:
                    Controller.ModelVenta.PrecioSeleccionado(e.Value);
                    break;
                case DisplayEventArgs.DisplayChangeType.units:
                    Controller.ModelVenta.UnidadesSeleccionadas(e.Value);
                    break;
                case DisplayEventArgs.DisplayChangeType.unitsSign:
                    Controller.ModelVenta.SignoCambiado();
                    break;
                case DisplayEventArgs.DisplayChangeType.fix:
                    Controller.ModelVenta.ArticuloFijado();
                    break;
                case DisplayEventArgs.DisplayChangeType.clear:
                    Controller.ModelVenta.ClearSeleccionado();
                    break;
            }
        }

        /// <summary>
        /// Indica la instancia de la region de configuracion del 
        /// selector de articulos de venta.
        /// </summary>
        public IRegionConfiguracionSeleccionArticuloVenta RegionConfiguracionSeleccionArticuloVenta
        {
            // Created on first access and added to the canvas at a fixed position. The closed
            // handler removes it and sets the field to null, so the next access builds a new
            // instance.
            get
            {
                if (this.regionConfiguracionSeleccionArticuloVenta == null)
                {
                    this.regionConfiguracionSeleccionArticuloVenta = new RegionConfiguracionSeleccionArticuloVenta();
                    this.Children.Add(this.regionConfiguracionSeleccionArticuloVenta);
                    Canvas.SetTop(this.regionConfiguracionSeleccionArticuloVenta, 565);
                    Canvas.SetLeft(this.regionConfiguracionSeleccionArticuloVenta, 426.0);

                    this.regionConfiguracionSeleccionArticuloVenta.OnConfiguracionChanged += new ConfiguracionSeleccionArticuloVentaChangedEventHandler(regionConfiguracionSeleccionArticuloVenta_OnConfiguracionChanged);
                    this.regionConfiguracionSeleccionArticuloVenta.OnClosed += new EventHandler(regionConfiguracionSeleccionArticuloVenta_OnClosed);
                }
                return this.regionConfiguracionSeleccionArticuloVenta;
            }
        }

        private void AlternarVisibilidadConfiguradorSelectorArticuloVenta()
        {
        }

        /// <summary>
        /// The handlers are detached and the item selector leaves configuration mode before the
        /// region is removed from the canvas.
        /// </summary>
        void regionConfiguracionSeleccionArticuloVenta_OnClosed(object sender, EventArgs e)
        {
            if (this.regionConfiguracionSeleccionArticuloVenta == null)
                return;

            this.regionConfiguracionSeleccionArticuloVenta.OnConfiguracionChanged -= new ConfiguracionSeleccionArticuloVentaChangedEventHandler(regionConfiguracionSeleccionArticuloVenta_OnConfiguracionChanged);
            this.regionConfiguracionSeleccionArticuloVenta.OnClosed -= new EventHandler(regionConfiguracionSeleccionArticuloVenta_OnClosed);

            this.regionSeleccionArticulo.IsModoConfiguracionActivo = false;
            this.regionSeleccionArticulo.HideBorderViewerArticulos();

            this.Children.Remove(this.regionConfiguracionSeleccionArticuloVenta);
            this.regionConfiguracionSeleccionArticuloVenta.DataContext = null;
            this.regionConfiguracionSeleccionArticuloVenta = null;
        }

        void regionConfiguracionSeleccionArticuloVenta_OnConfiguracionChanged(object sender, ConfiguracionSeleccionArticuloVentaChangedEvent e)
        {
            this.regionSeleccionArticulo.Configuracion = e.Configuracion;
        }

        /// <summary>
        /// Sale type 7 requires a password before the options menu opens. The flag routes the
        /// password entry to the menu rather than the panel unlock.
        /// </summary>
        private void btMenuPrincipal_Click(object sender, RoutedEventArgs e)
        {
            if (this.Controller.ModelVenta.TipoVenta.IdTipoVenta == 7)
            {
                // Se ha pulsado el botn de opciones
                this.isUnLockingBotonesAutoServicio = false;
                this.LayoutVenta.ShowRegion(TipoRegionVenta.RegionPopupEntradaPassword);
            }
            else
                    this.LayoutVenta.ShowRegion(TipoRegionVenta.RegionMenuPrincipal);
        }

        /// <summary>
        /// A click on the info panel asks for a password to unlock its buttons.
        /// </summary>
        private void RegionPanelInfo_OnPanelInfoClick(object sender, EventArgs e)
        {
            // Se ha pulsado el panel de info.
            this.isUnLockingBotonesAutoServicio = true;
            this.LayoutVenta.ShowRegion(TipoRegionVenta.RegionPopupEntradaPassword);
        }

        /// <summary>
        /// Created lazily on first use and added once to the root canvas. It is then kept for the
        /// life of the view.
        /// </summary>
        public BalloonEntradaNumerica BalloonEntradaPassword
        {
            get
            {
                if (this.balloonEntradaPassword == null)
                {
                    this.balloonEntradaPassword = new BalloonEntradaNumerica();
                    this.balloonEntradaPassword.PosicionFlecha = PosicionFlecha.Arriba;
                    this.balloonEntradaPassword.TipoContenido = enumTipoContenidoLabeledTextBox.Password;
                    this.balloonEntradaPassword.ShowBotonCerrar = true;
                    this.balloonEntradaPassword.Caption = Strings.Get("sIntroduzcaPassword");
                    this.balloonEntradaPassword.NumeroSeleccionado += new NumeroSeleccionadoEventHandler(balloonEntradaPassword_NumeroSeleccionado);
                    this.balloonEntradaPassword.OnClosed += new EventHandler(balloonEntradaPassword_OnClosed);
                    Canvas.SetLeft(this.balloonEntradaPassword, 750);
                    Canvas.SetTop(this.balloonEntradaPassword, 25);
                    this.root.Children.Add(this.balloonEntradaPassword);
                }
                return this.balloonEntradaPassword;
            }
        }

        private void balloonEntradaPassword_OnClosed(object sender, EventArgs e)
        {
            this.LayoutVenta.HideRegion(TipoRegionVenta.RegionPopupEntradaPassword);
        }

        /// <summary>
        /// int.MinValue is treated as no number entered. An unlock attempt with a wrong or empty
        /// password does nothing.
        /// </summary>
        private void balloonEntradaPassword_NumeroSeleccionado(object sender, NumeroSeleccionadoEventArgs e)
        {
            this.LayoutVenta.HideRegion(TipoRegionVenta.RegionPopupEntradaPassword);
            string password = e.Value.ToString();
            if (isUnLockingBotonesAutoServicio)
            {
                if (!string.IsNullOrEmpty(password) && e.Value != int.MinValue)
                {
                    // Hay que comprobar el password si existe o no para desbloquear los botonos de auto servicio
                    var permisosService = Container.Instance.Get<IPermisosService>();
                    if (permisosService.LoadPermisos(password))
                    {
                        this.RegionPanelInfo.IsUnLocked = true;
                        return;
                    }
                }
            }
            else
            {
                // A valid password opens the menu and passes the password to it. With no entry,
                // the menu opens only when no security is configured.
                if (!string.IsNullOrEmpty(password) && e.Value != int.MinValue)
                {
                    // Hay que comprobar el password si existe o no para mostrar el menu principal
                    var permisosService = Container.Instance.Get<IPermisosService>();
                    if (permisosService.LoadPermisos(password))
                    {
                        this.RegionMenuPrincipal.SetPassword(password);
                        this.LayoutVenta.ShowRegion(TipoRegionVenta.RegionMenuPrincipal);
                    }
                }
                else
                {
                    // La tienda no tiene password
                    var svrSeguridad = Container.Instance.Get<IDataServiceSeguridad>();
                    if (!svrSeguridad.IsSeguridadConfigurada())
                    {
                        this.LayoutVenta.ShowRegion(TipoRegionVenta.RegionMenuPrincipal);
                    }
                }
            }
        }



        #endregion

        #region IRegion Members

        object IRegion.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }



        #endregion
    }
}
