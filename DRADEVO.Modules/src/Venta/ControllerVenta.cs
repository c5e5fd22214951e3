/*
 * Drives the sales screen by tying the sale model, the family and article sources, two views (main
 * sale and auxiliary edition) and the printer and payment devices together. Execute reads the
 * terminal, prepares the model for its sale type, loads families and articles, hooks the keyboard
 * and printer events and shows the main view. Close removes those hooks and hides the current
 * view. Events raised by the model, the connection monitor and the devices come back here and
 * become view switches or messages. The fields currentTipoVenta, currentMostrador, currentView and
 * isModeSubTotalOrTotal hold state between calls, and several branches compare new terminal values
 * against the previous ones.
 */
using System;
using System.ComponentModel;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using DRADEVO.Model;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Modules.Venta;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Implements both controller interfaces, so the views bound to it reach the sale and the
    /// article operations through one object.
    /// </summary>
    public class ControllerVenta : Controller, IControllerVenta, IControllerArticulo
    {
        /// <summary>
        /// Marker returned by the data service when families were last loaded. Zero means no load
        /// has happened yet, which makes LoadFamilias load without asking whether the list is
        /// dirty.
        /// </summary>
        private long anchorFamilias = 0;
        
        #region Propiedades

        public IModelArticulo ModelArticulo { get; set; }
        public IModelVenta ModelVenta { get; set; }

        public IViewVenta ViewVenta { get; set; }
        public IViewEdicionVenta ViewEdicionVenta { get; set; }

        /// <summary>
        /// The view shown at the moment. Message routing, ShowFrameTotal and Close all branch on
        /// it, so every show or hide must keep it current.
        /// </summary>
        private TipoViewVenta currentView;
        /// <summary>
        /// The sale type set by the last Execute or ChangeTipoVenta. It stays null until the first
        /// Execute, and that null is how Execute and ChangeTipoVenta detect a first run.
        /// </summary>
        private TipoVenta currentTipoVenta;
        public TipoVenta CurrentTipoVenta
        {
            get { return currentTipoVenta; }
            private set { currentTipoVenta = value; }
        }

        /// <summary>
        /// Section id of the previous Execute. LoadFamilias compares it with the incoming id before
        /// Execute overwrites it.
        /// </summary>
        private int currentMostrador;

        /// <summary>
        /// True while the subtotal or total frame is open. AssignDocumentoToPresentacion uses it to
        /// decide whether the customer display receives the document for sale types other than 4.
        /// </summary>
        private bool isModeSubTotalOrTotal = false;

        Terminal terminal;

        /// <summary>
        /// Captured in the constructor as the dispatcher of the creating thread. The notification
        /// and exception handlers use it to ignore events raised on any other thread.
        /// </summary>
        Dispatcher Dispatcher;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds both models, resolves both views from the container and sets this controller as
        /// their DataContext so their bindings resolve against it. It also subscribes once to the
        /// model, connection, view manager and payment events. Keyboard and printer events are not
        /// hooked here because Execute hooks them.
        /// </summary>
        public ControllerVenta()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            ModelArticulo = new ModelArticulo();

            ModelVenta = new ModelVenta();

            ModelVenta.OnNotificacion += new NotificacionVentaEventHandler(ModelVenta_OnNotificacion);
            ModelVenta.OnEstadoVentaChanged += new EstadoVentaChangedEventHandler(ModelVenta_OnEstadoVentaChanged);
            ModelVenta.OnException += new EventHandler<ExceptionEventArgs>(ModelVenta_OnException);
            ModelVenta.ModelDocumento.OnDocumentoChanged += new EventHandler(ModelDocumento_OnDocumentoChanged);

            ViewVenta = Base.Container.Instance.Get<IViewVenta>();
            ViewVenta.DataContext = this;

            ViewEdicionVenta = Base.Container.Instance.Get<IViewEdicionVenta>();
            ViewEdicionVenta.DataContext = this;

            ControlConexion.Instance.OnConnectionChanged += new EventHandler<ConnectionChangedEventArgs>(Instance_OnConnectionChanged);
            ViewManager.OnControlRemotoFinished += new EventHandler(ViewManager_OnControlRemotoFinished);

            ModelVenta.ModelEntradaNumeroTarjeta.OnCardCaptured += new EventHandler<EventArgs>(ModelEntradaNumeroTarjeta_OnCardCaptured);
            ModelVenta.ModelCobroElectronico.OnTransactionFinished += new EventHandler<TransactionResultEventArgs>(ModelCobroElectronico_OnTransactionFinished);
        }

        /// <summary>
        /// When the connection drops (NewValue false) while a sale view is open, the main sale view
        /// is forced back, leaving any auxiliary frame.
        /// </summary>
        void Instance_OnConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            if (!e.NewValue && currentView != TipoViewVenta.None)
            {
                ShowViewPrincipal();
            }
        }

        /// <summary>
        /// After remote control ends, the connection monitor is restarted and the model anchors are
        /// reset. If a view is open, the screen is rebuilt without the main menu.
        /// </summary>
        void ViewManager_OnControlRemotoFinished(object sender, EventArgs e)
        {
            ControlConexion.Instance.Initialize();
            ModelVenta.ResetAnclas();

            if (currentView != TipoViewVenta.None)
            {
                // Execute subscribes the keyboard and printer handlers again, so they are removed
                // here first to keep a single subscription of each.
                DeRegistrarEventos();
                
                Execute(false);
            }
        }

        #endregion

        #region Metodos Externos

        /// <summary>
        /// Full (re)load of the sale screen from the terminal's current configuration. Any
        /// exception along the way stops the remaining steps and is shown with its stack trace
        /// instead of being thrown.
        /// </summary>
        public void Execute(bool showMenu)
        {
            
            try
            {
                terminal = new ModelTerminal().GetTerminal();
                TipoVenta tipoVenta = new ModelTipoVenta().GetTipoVenta(terminal.IdTipoVenta);

                ModelVenta.NumeroBalanza = terminal.Numero;

                // The model is fully initialised on the first run or when the type id changes.
                // When the id is the same, ChangeTipoVenta is called on the model with the freshly
                // read type instead.
                if (currentTipoVenta == null || tipoVenta.IdTipoVenta != currentTipoVenta.IdTipoVenta)
                {
                    ModelVenta.Initialize(tipoVenta);
                }
                else
                {
                    ModelVenta.ChangeTipoVenta(tipoVenta);
                }
                
                // The layout is rebuilt only when the visual setup differs, so reloading the same
                // kind of sale keeps the current layout.
                if (currentTipoVenta == null || !tipoVenta.IsSameVisualization(currentTipoVenta))
                {
                    ViewVenta.LayoutVenta.ChangeTipoVenta(tipoVenta);
                }

                ModelVenta.Proceso.NumeroBalanza = terminal.Numero;

                ModelVenta.Proceso.ModelPermisos.Load();

                // Families must load before articles, because LoadArticulos asks the family source
                // for the first family of the section.
                LoadFamilias(tipoVenta.IdTipoVenta, terminal.IdSeccion);
                LoadArticulos(tipoVenta.IdTipoVenta, terminal.IdSeccion);

                ModelVenta.LoadValoresDefectoDocumento();
                ModelVenta.LoadVendedores();
                ModelVenta.LoadTarifaDefecto();
                ModelVenta.LoadMediosPago();
                ModelVenta.ModelArqueo.LoadCurrentArqueo();

                // Updated only after the loads, because LoadFamilias compares currentMostrador
                // with the new section to decide whether to reload.
                currentTipoVenta = tipoVenta;
                currentMostrador = terminal.IdSeccion;

                // Printer hooks depend on which printers exist. DeRegistrarEventos applies the
                // same null checks so that it removes exactly what was added here.
                if (ServidorImpresion.ImpresoraTiquets != null)
                {
                    (ServidorImpresion.ImpresoraTiquets as Dispositivo).OnError += new ErrorDispositivoEventHandler(ImpresoraTiquets_OnError);
                }
                if (ServidorImpresion.ImpresoraEtiquetas != null)
                {
                    (ServidorImpresion.ImpresoraEtiquetas as Dispositivo).OnError += new ErrorDispositivoEventHandler(ImpresoraEtiquetas_OnError);
                    ServidorImpresion.ImpresoraEtiquetas.OnIsImpriendoChanged += new EnabledChangedEventHandler(ImpresoraEtiquetas_OnIsImpriendoChanged);
                }

                //Control de documentos activos
                ControlDocumentosActivos.Instance.Initialize();

                // Text from the keyboard device is treated as a scanned barcode (see
                // ControllerVenta_OnTextReceived), and the device stays active until
                // DeRegistrarEventos.
                Container.Instance.Get<IControlTeclado>().OnTextReceived += new TextInputEventHandler(ControllerVenta_OnTextReceived);
                Container.Instance.Get<IControlTeclado>().IsActive = true;   
                ShowViewPrincipal();

                // When showMenu is false, the main menu region is hidden after the view appears.
                // The remote-control path calls Execute this way.
                if (!showMenu)
                {
                    ViewVenta.LayoutVenta.HideRegion(TipoRegionVenta.RegionMenuPrincipal);
                }

                ViewVenta.RegionToolBarVenta.RefreshPermisos();
            }
            catch (Exception e)
            {
                ViewManager.ShowMessageBox(MessageType.Error, e.Message + Environment.NewLine + e.StackTrace);
            }
        }
        
        /// <summary>
        /// Decides whether to reload families. A different section or a zero anchor always reloads.
        /// With the same section and a stored anchor, the data service is asked whether the list
        /// changed since that anchor. Example: after a first load in section 3 the anchor is
        /// nonzero; a later call for section 3 reloads only if IsListaFamiliasDirty(3, anchor) is
        /// true, while a call for section 5 reloads at once.
        /// </summary>
        private void LoadFamilias(int idTipoVenta, int idMostrador)
        {
            try
            {
                IDataServiceArticulo da = Container.Instance.Get<IDataServiceArticulo>();
                bool load = false;
                if (currentMostrador == idMostrador)
                {
                     if (anchorFamilias != 0){
                         load = da.IsListaFamiliasDirty(idMostrador, anchorFamilias);
                     }
                     else{
                         load = true;
                     }
                }
                else
                {
                    load = true;
                }

                if (load)
                {
                    // The new anchor is taken before loading and is what the next dirty check
                    // compares against.
                    anchorFamilias = da.GetNewAnchor();
                    // Autoservice sales select no family, so the one-shot selection handler is
                    // attached only for other types.
                    if (idTipoVenta != TipoVenta.TIPOVENTA_AUTOSERVICIO)
                    {
                        ModelArticulo.SourceFamilia.BloqueDatosLoaded += new BloqueDatosLoadedEventHandler(SourceFamilia_BloqueDatosLoaded);
                    }

                    ModelArticulo.SourceFamilia.LoadFamilias(idMostrador);
                }
                else if (idTipoVenta != TipoVenta.TIPOVENTA_AUTOSERVICIO)
                {
                    try
                    {
                        int idFamilia = ModelArticulo.SourceFamilia.GetIdPrimeraFamilia(idMostrador);
                        ModelArticulo.SourceFamilia.SeleccionarFamilia(idFamilia);
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
            
        }


        /// <summary>
        /// Forced reload used by the RefreshFamilias notification. It ignores the dirty check,
        /// renews the anchor, reloads, and selects the first family straight away as well as
        /// through the one-shot handler. Autoservice types are skipped.
        /// </summary>
        private void ReLoadFamilias(int idTipoVenta, int idMostrador)
        {
            if (idTipoVenta != TipoVenta.TIPOVENTA_AUTOSERVICIO)
            {
                IDataServiceArticulo da = Container.Instance.Get<IDataServiceArticulo>();
                anchorFamilias = da.GetNewAnchor();
                ModelArticulo.SourceFamilia.BloqueDatosLoaded += new BloqueDatosLoadedEventHandler(SourceFamilia_BloqueDatosLoaded);
                ModelArticulo.SourceFamilia.LoadFamilias(idMostrador);
                int idFamilia = ModelArticulo.SourceFamilia.GetIdPrimeraFamilia(idMostrador);
                ModelArticulo.SourceFamilia.SeleccionarFamilia(idFamilia);
            }
        }


        /// <summary>
        /// One-shot handler: it unsubscribes itself first, so it reacts only to the first data
        /// block after each LoadFamilias call. -= with a new delegate for the same method and
        /// target removes the earlier subscription.
        /// </summary>
        private void SourceFamilia_BloqueDatosLoaded(object sender, BloqueDatosLoadedEventArgs e)
        {
            ModelArticulo.SourceFamilia.BloqueDatosLoaded -= new BloqueDatosLoadedEventHandler(SourceFamilia_BloqueDatosLoaded);

            int idMostrador;
            // The section comes from the source's current filter. With no section set, no family
            // is selected, and any failure while selecting is ignored.
            if (ModelArticulo.SourceFamilia.Filtro.IdSeccion != null)
            {
                try
                {
                    idMostrador = (int)ModelArticulo.SourceFamilia.Filtro.IdSeccion;

                    int idFamilia = ModelArticulo.SourceFamilia.GetIdPrimeraFamilia(idMostrador);
                    ModelArticulo.SourceFamilia.SeleccionarFamilia(idFamilia);
                }
                catch { }
            }
        }

       /// <summary>
       /// Autoservice loads its own article list for the section. Other types load the articles of
       /// the section's first family and reload favourites. These calls are not wrapped in a try,
       /// so an exception reaches the caller.
       /// </summary>
       private void LoadArticulos(int idTipoVenta, int idMostrador)
       {
           switch (idTipoVenta)
           {
               case TipoVenta.TIPOVENTA_AUTOSERVICIO:
                   ModelArticulo.SourceArticulo.LoadArticulosAutoservicio(idMostrador);
                   break;
               default:
                   int idFamilia = ModelArticulo.SourceFamilia.GetIdPrimeraFamilia(idMostrador);
                   ModelArticulo.SourceArticulo.LoadArticulosFamilia(idMostrador, idFamilia, null);
                   
                   // Records whether favourites existed before the reload. The layout is refreshed
                   // only when that yes/no changes. Example: 0 before and 6 after refreshes; 3
                   // before and 5 after does not.
                   bool isSetVisibleManupularDatosFromFavoritos = ModelArticulo.SourceFavorito.NumeroTotalRegistros > 0;
                   
                   ModelArticulo.SourceFavorito.Load(idMostrador);

                   if (isSetVisibleManupularDatosFromFavoritos != ModelArticulo.SourceFavorito.NumeroTotalRegistros > 0)
                   {
                       ViewVenta.LayoutVenta.RefreshLayout();
                   }

                   break;
           }
       }

        /// <summary>
        /// Switches the sale type without re-reading the terminal and does nothing when the id is
        /// unchanged. It relies on the terminal field set by an earlier Execute.
        /// </summary>
        public void ChangeTipoVenta(TipoVenta tipoVenta)
        {
            if (currentTipoVenta == null || tipoVenta.IdTipoVenta != currentTipoVenta.IdTipoVenta)
            {
                // Leaving autoservice reloads families and family articles. Entering autoservice
                // loads only the autoservice article list. Switching between two non-autoservice
                // types keeps the loaded articles.
                if (currentTipoVenta != null && currentTipoVenta.IdTipoVenta == TipoVenta.TIPOVENTA_AUTOSERVICIO)
                {
                    LoadFamilias(tipoVenta.IdTipoVenta, terminal.IdSeccion);
                    LoadArticulos(tipoVenta.IdTipoVenta, terminal.IdSeccion);
                }
                else if (tipoVenta.IdTipoVenta == TipoVenta.TIPOVENTA_AUTOSERVICIO)
                {
                    LoadArticulos(tipoVenta.IdTipoVenta, terminal.IdSeccion);
                }

                ModelVenta.Initialize(tipoVenta);
                ViewVenta.LayoutVenta.ChangeTipoVenta(tipoVenta);

                // Set before LoadVendedores and AssignDocumentoToPresentacion, since the latter
                // branches on currentTipoVenta.
                currentTipoVenta = tipoVenta;

                ModelVenta.LoadVendedores();

                // When the label and ticket printers share one Windows printer name, a paper mark
                // is sent to the label printer to match the new type.
                if (ServidorImpresion.ImpresoraTiquets != null && ServidorImpresion.ImpresoraEtiquetas != null)
                {
                    bool printerEquals = ServidorImpresion.ImpresoraEtiquetas.NombreEnWindows == ServidorImpresion.ImpresoraTiquets.NombreEnWindows;

                    if (printerEquals)
                    {
                        try
                        {
                            // Type 5 and autoservice take the mark from the saved label printer
                            // settings (continuous if that is the default, otherwise ticket).
                            // Every other type gets the continuous mark. Any failure is ignored so
                            // the type change still completes.
                            if (tipoVenta.IdTipoVenta == 5 || tipoVenta.IdTipoVenta == TipoVenta.TIPOVENTA_AUTOSERVICIO)
                            {
                                ApmPrinterSettingsSerializer _settings = ApmPrinterSettingsSerializer.Load();
                                int paper = _settings.LabelPrinter.PrinterData.IsContinuousPaperDefecto ? Constantes.MARCA_CONTINUOS : Constantes.MARCA_TICKET;
                                (ServidorImpresion.ImpresoraEtiquetas.ControlImpresion as ApmPrinter).SendPaper(paper);
                            }
                            else
                            {
                                (ServidorImpresion.ImpresoraEtiquetas.ControlImpresion as ApmPrinter).SendPaper(Constantes.MARCA_CONTINUOS);
                            }
                        }
                        catch { }
                    }
                }

                AssignDocumentoToPresentacion();
            }
        }

        /// <summary>
        /// Reverses the keyboard and printer hooks made in Execute and deactivates the keyboard
        /// device. It is called from Close and before Execute reruns after remote control.
        /// </summary>
        private void DeRegistrarEventos()
        {
            Container.Instance.Get<IControlTeclado>().OnTextReceived -= new TextInputEventHandler(ControllerVenta_OnTextReceived);
            Container.Instance.Get<IControlTeclado>().IsActive = false;

            if (ServidorImpresion.ImpresoraTiquets != null)
            {
                (ServidorImpresion.ImpresoraTiquets as Dispositivo).OnError -= new ErrorDispositivoEventHandler(ImpresoraTiquets_OnError);
            }
            if (ServidorImpresion.ImpresoraEtiquetas != null)
            {
                (ServidorImpresion.ImpresoraEtiquetas as Dispositivo).OnError -= new ErrorDispositivoEventHandler(ImpresoraEtiquetas_OnError);
                ServidorImpresion.ImpresoraEtiquetas.OnIsImpriendoChanged -= new EnabledChangedEventHandler(ImpresoraEtiquetas_OnIsImpriendoChanged);
            }
        }

        /// <summary>
        /// Clears the document and article image on the customer display and resets the subtotal
        /// flag before hiding the view. currentView is set to None so later events treat the screen
        /// as closed.
        /// </summary>
        public override void Close(object args)
        {
            DeRegistrarEventos();

            IControllerPresentacion controllerPres = Container.Instance.Get<IControllerPresentacion>();
            controllerPres.Documento = null;
            controllerPres.ImagenArticulo = null;
            isModeSubTotalOrTotal = false;

            // GetView returns null when currentView is None.
            ViewManager.HideView(GetView(currentView));
            currentView = TipoViewVenta.None;            

            base.Close(args);
           
        }

        /// <summary>
        /// Does nothing if the main view is already shown. The subtotal flag is cleared before the
        /// display update, so for types other than 4 the customer display drops the document when
        /// returning here.
        /// </summary>
        public void ShowViewPrincipal()
        {
            if (currentView != TipoViewVenta.Venta)
            {
                isModeSubTotalOrTotal = false;
                AssignDocumentoToPresentacion();

                ViewManager.HideView(ViewEdicionVenta);
                ViewManager.ShowView(ViewVenta);
                currentView = TipoViewVenta.Venta;
            }
        }

        /// <summary>
        /// Swaps to the edition view. The frame inside it is chosen by the caller before this call.
        /// </summary>
        public void ShowViewAuxiliar()
        {
            if (currentView != TipoViewVenta.EdicionVenta)
            {
                ViewManager.HideView(ViewVenta);
                ViewManager.ShowView(ViewEdicionVenta);
                currentView = TipoViewVenta.EdicionVenta;
            }
        }

        public void ShowFrameBusquedaArticulo()
        {
            ViewEdicionVenta.ShowFrameBusquedaArticulo();
            ShowViewAuxiliar();
        }

        /// <summary>
        /// Opens the subtotal frame only if the model accepts the subtotal. Exceptions are shown
        /// through the same path as model exceptions.
        /// </summary>
        public void ShowFrameSubTotal()
        {
            try
            {
                if (ModelVenta.SubTotalSeleccionado())
                {
                    isModeSubTotalOrTotal = true;
                    AssignDocumentoToPresentacion();
                    ViewEdicionVenta.ShowFrameSubTotal();
                    ShowViewAuxiliar();
                }
            }
            catch (Exception ex)
            {
                ModelVenta_OnException(this, new ExceptionEventArgs(ex));
            }

           
        }
        
        /// <summary>
        /// From the main view the model is asked with false, from the edition view with true. If
        /// the model declines, nothing changes. If the sale type does not collect payment, the main
        /// view stays as it is, while the edition view returns to the main view. With no view open,
        /// nothing happens.
        /// </summary>
        public void ShowFrameTotal()
        {

            try
            {
                if (currentView == TipoViewVenta.Venta)
                {
                    bool mostrarTotal = ModelVenta.TotalSeleccionado(false);
                    if (!mostrarTotal)
                    {
                        return;
                    }
                   
                    if (ModelVenta.TipoVenta.CobrarVenta)
                    {
                        isModeSubTotalOrTotal = true;
                        AssignDocumentoToPresentacion();
                        ViewEdicionVenta.ShowFrameTotal();
                        ShowViewAuxiliar();
                    }
                }
                else if (currentView == TipoViewVenta.EdicionVenta)
                {
                    bool mostrarTotal = ModelVenta.TotalSeleccionado(true);
                    if (!mostrarTotal)
                    {
                        return;
                    }
                    
                    if (ModelVenta.TipoVenta.CobrarVenta)
                    {
                        isModeSubTotalOrTotal = true;
                        AssignDocumentoToPresentacion();
                        ViewEdicionVenta.ShowFrameTotal();
                    }
                    else
                    {
                        ShowViewPrincipal();
                    }
                }
            }
            catch (Exception e)
            {
                ModelVenta_OnException(this, new ExceptionEventArgs(e));
            }
           
        }

        public void ShowFrameCobroElectronico()
        {
            ViewEdicionVenta.ShowFrameCobroElectronico();
        }

        public void ShowFrameFichaTrazabilidad(TipoFichaTrazabilidad tipoFicha)
        {
            ViewEdicionVenta.ShowFrameSeleccionFichaTrazabilidad(tipoFicha);
            ShowViewAuxiliar();
        }

        #endregion

        #region Métodos Auxiliares

        /// <summary>
        /// For type 4 the customer display follows every document change. Other types update it
        /// only on subtotal, total and return to the main view.
        /// </summary>
        private void ModelDocumento_OnDocumentoChanged(object sender, EventArgs e)
        {
            if (currentTipoVenta.IdTipoVenta == 4)
            {
                AssignDocumentoToPresentacion();
            }
        }

        /// <summary>
        /// With no current presentation, nothing is assigned. Type 4 shows the document whenever
        /// MostrarVentaEnModoTPV is set. Other types show it only when MostrarVentaEnSubTotal is
        /// set and the subtotal or total frame is open, and clear it otherwise.
        /// </summary>
        private void AssignDocumentoToPresentacion()
        {
            IControllerPresentacion controllerPres = Container.Instance.Get<IControllerPresentacion>();
            if (controllerPres.Model.CurrentPresentacion == null)
                return;

            switch (currentTipoVenta.IdTipoVenta)
            {
                case 4:
                    if (controllerPres.Model.CurrentPresentacion.MostrarVentaEnModoTPV)
                    {
                        controllerPres.Documento = ModelVenta.ModelDocumento.Documento;
                    }
                    else
                    {
                        controllerPres.Documento = null;
                    }
                    break;
                default:
                    if (controllerPres.Model.CurrentPresentacion.MostrarVentaEnSubTotal)
                    {
                        controllerPres.Documento = isModeSubTotalOrTotal ? ModelVenta.ModelDocumento.Documento : null;
                    }
                    else
                    {
                        controllerPres.Documento = null;
                    }
                    break;
            }
        }

        private IView GetView(TipoViewVenta view)
        {
            switch (view)
            {
                case TipoViewVenta.Venta:
                    return ViewVenta;
            
                case TipoViewVenta.EdicionVenta:
                    return ViewEdicionVenta;

                default:
                    return null;
            }
        }


        /// <summary>
        /// Every text received from the keyboard device is passed to the model as a captured
        /// barcode.
        /// </summary>
        void ControllerVenta_OnTextReceived(object sender, TextInputEventArgs e)
        {
            ModelVenta.CodigoBarrasCapturado(e.Text);
        }

        #region Cobro Electronico

        /// <summary>
        /// With no payment terminal configured, a warning is shown. Mode None sends the transaction
        /// at once. Keyboard and Reader first open the card entry frame, and the transaction is
        /// sent when the card-captured event fires. Any other mode does nothing.
        /// </summary>
        public void IniciarCobroElectronico()
        {
            if (ExternalDevices.Tef == null)
            {
                ViewManager.ShowMessageBox(MessageType.Warning, DRADEVO.Recursos.Strings.Get("sNoHayTefConfigurado"));
                return;
            }

            switch (ExternalDevices.Tef.ReadingCardMode)
            {
                case EnumReadingCardMode.None:
                    SendTransaction();
                    break;
                
                case EnumReadingCardMode.Keyboard:
                case EnumReadingCardMode.Reader:

                    ShowFrameCobroElectronico();
                    break;
            }
            
        }

        void ModelEntradaNumeroTarjeta_OnCardCaptured(object sender, EventArgs e)
        {
            SendTransaction();
        }

        public void SendTransaction()
        {
            //Como no actualizamos el current cuando hacemos un addMedioPago desde ticket restaurante
            //asignamos el documento
            ModelVenta.ModelDocumento.ModelCobro.CurrentLineaMedioPago.Documento = ModelVenta.ModelDocumento.Documento;

            // Sends the current payment line together with whatever card data the entry model
            // holds. The result comes back through ModelCobroElectronico_OnTransactionFinished.
            ModelVenta.ModelCobroElectronico.SendTransaction(ModelVenta.ModelDocumento.ModelCobro.CurrentLineaMedioPago, ModelVenta.ModelEntradaNumeroTarjeta.CardInfo);
        }

        /// <summary>
        /// On capture, the transaction id and reference are stored on the current payment line and
        /// the document is saved using the current online state. Receipts for both customer and
        /// merchant are printed when the terminal can produce them. The line is then deselected and
        /// the current payment method cleared. Otherwise only the result message is shown, and the
        /// line is left as it was.
        /// </summary>
        void ModelCobroElectronico_OnTransactionFinished(object sender, TransactionResultEventArgs e)
        {
            if(e.Result.IsCaptured)
            {
                ModelVenta.ModelDocumento.ModelCobro.CurrentLineaMedioPago.IdTransaccionElectronica = e.Result.TransactionId;
                ModelVenta.ModelDocumento.ModelCobro.CurrentLineaMedioPago.Informacion = e.Result.Reference;

                Container.Instance.Get<IDataServiceDocumento>().UpdateDocumento(ModelVenta.ModelDocumento.Documento, ControlConexion.Instance.IsOnLine);

                if (ExternalDevices.Tef is ITefComprobanteCobro)
                {
                    ITefComprobanteCobro tef = (ITefComprobanteCobro)ExternalDevices.Tef;
                    Empresa empresa = Container.Instance.Get<IDataServiceEmpresa>().GetEmpresa();

                    IInformeComprobanteCobro informe = tef.GetComprobanteCobro(e.Request,
                                                                               e.Result,
                                                                               empresa,
                                                                               ModelVenta.ModelDocumento.ModelCobro.CurrentLineaMedioPago.Moneda);

                    // Called without a null check on the ticket printer.
                    ServidorImpresion.ImpresoraTiquets.Imprimir(informe.GetInformeCliente());
                    ServidorImpresion.ImpresoraTiquets.Imprimir(informe.GetInformeComerciante());
                }
                
                ModelVenta.ModelDocumento.ModelCobro.CurrentLineaMedioPago.IsSelected = false;
                ModelVenta.ModelDocumento.ModelCobro.MediosPagoDisponibles.Current = null;
            }
            else
            {
                ViewManager.ShowMessageBox(MessageType.Warning, e.Result.Message);
            }
        }

        #endregion

        #endregion

        #region Estado Venta y Notificaciones

        /// <summary>
        /// Lets other code push a notification through the same switch as model notifications,
        /// including its thread check.
        /// </summary>
        public void ShowNotificacion(TipoNotificacionVenta tipoNotificacion)
        {
            ModelVenta_OnNotificacion(this, new NotificacionVentaEventArgs(tipoNotificacion));
        }

        private void ModelVenta_OnEstadoVentaChanged(object sender, EstadoVentaChangedEventArgs e)
        {
            if (ViewVenta != null)
            {
                ViewVenta.LayoutVenta.ChangeEstado(e.Estado);
            }
        }

        /// <summary>
        /// Notifications raised on another thread are dropped, not marshalled. Types not listed,
        /// and the three permission types that only break, produce no message.
        /// </summary>
        private void ModelVenta_OnNotificacion(object sender, NotificacionVentaEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                return;
            }
            switch (e.TipoMensaje)
            {
                case TipoNotificacionVenta.SeleccionarFichaTrazabilidad:
                    {
                        ShowFrameFichaTrazabilidad(ModelVenta.TipoFichaTrazabilidad);
                        break;
                    }
                case TipoNotificacionVenta.ErrorDataService_UsuarioBorrado:
                    {
                        ShowErrorMessage(DRADEVO.Recursos.Strings.Get("sErrorAccesoDatos"), DRADEVO.Recursos.Strings.Get("sUsuarioBorrado"));
                        break;
                    }
                case TipoNotificacionVenta.ErrorAccesoDataService:
                    {
                        // Prefers the data service exception's message and falls back to the
                        // notification message when there is no exception.
                        ShowErrorMessage(DRADEVO.Recursos.Strings.Get("sErrorAccesoDatos"), e.DataServiceException?.Message ?? e.Message);
                        break;
                    } 
                case TipoNotificacionVenta.ErrorImpresion:
                    {
                        ShowErrorMessage(DRADEVO.Recursos.Strings.Get("sErrorImpresion"), e.Message);
                        break;
                    } 
                case TipoNotificacionVenta.ErrorCjon:
                    {
                        ShowErrorMessage(DRADEVO.Recursos.Strings.Get("sErrorAperturaCajon"), e.Message);
                        break;
                    } 
                case TipoNotificacionVenta.ErrorInesperadoExceptionsNoGestionadas:
                    {
                        ShowErrorMessage(DRADEVO.Recursos.Strings.Get("sErrorInesperado"), e.Message);
                        break;
                    } 
                case TipoNotificacionVenta.ErrorImpresoraTiquetNoConfigurada:
                    {
                        ShowErrorMessage(DRADEVO.Recursos.Strings.Get("sErrorImpresion"), DRADEVO.Recursos.Strings.Get("sImpresoraNoConfigurada"));
                        break;
                    }
                case TipoNotificacionVenta.ErrorImpresoraTiquetNoEncontrada:
                    {
                        ShowErrorMessage(DRADEVO.Recursos.Strings.Get("sErrorImpresion"), DRADEVO.Recursos.Strings.Get("sTiquetNoConfigurado"));
                        break;
                    }
                case TipoNotificacionVenta.SinPermisoPVP:
                    {
                        ShowErrorMessage(DRADEVO.Recursos.Strings.Get("sAccionNoAutorizada"), e.Message);
                        break;
                    }
                case TipoNotificacionVenta.ErrorImpresoraEtiquetaNoConfigurada:
                    {
                        ShowErrorMessage(DRADEVO.Recursos.Strings.Get("sErrorImpresion"), DRADEVO.Recursos.Strings.Get("sEtiquetaNotConfigured"));
                        break;
                    }
                case TipoNotificacionVenta.DevolucionEfectivoNoAdminitido:
                    {
                        ShowErrorPopup(DRADEVO.Recursos.Strings.Get("sMedioPagoNoAdmiteCambio"));
                        break;
                    }
                // A message supplied with the notification wins. Otherwise the scale model turns
                // the error type into text.
                case TipoNotificacionVenta.LecturaBalanzaIncorrecta:
                    {
                        string cadena;
                        if (!string.IsNullOrEmpty(e.Message))
                        {
                            cadena = e.Message;
                        }
                        else
                        {
                            cadena = ModelVenta.ModelScale.GetExceptionMessage(e.TipoErrorBalanza);
                        }
                        ShowErrorPopup(cadena);
                        break;
                    }
                case TipoNotificacionVenta.ErrorCodigoBarrasNoEncontrado:
                    {
                        ShowErrorPopup(DRADEVO.Recursos.Strings.Get("sCodigoBarrasNoEncontrado") + " " + e.Message);
                        break;
                    } 

                case TipoNotificacionVenta.ErrorArticuloNoEncontradoCodigoBarras:
                    {
                        ShowErrorPopup(DRADEVO.Recursos.Strings.Get("sArticuloNoEncontrado") + " " + e.Message);
                        break;
                    } 
                case TipoNotificacionVenta.ErrorCabeceraSinLineas:
                    {
                        ShowErrorPopup(DRADEVO.Recursos.Strings.Get("sDocumentoSinLineas"));
                        break;
                    }
                case TipoNotificacionVenta.ErrorEstadoTeclado:
                    {
                        ShowErrorMessage(DRADEVO.Recursos.Strings.Get("sErrorAccesoDatos"), e.Message);
                        break;
                    } 
                case TipoNotificacionVenta.SinPermisoOffLine:
                    {
                        ShowErrorMessage(DRADEVO.Recursos.Strings.Get("sAccionNoPermitidaSinConexion"), e.Message);
                        break;
                    }
                case TipoNotificacionVenta.ImporteIncorrecto:
                    {
                        ShowErrorPopup(DRADEVO.Recursos.Strings.Get("sImporteIncorrecto"));
                        break;
                    } 
                case TipoNotificacionVenta.PesoIncorrecto:
                    {
                        ShowErrorPopup(DRADEVO.Recursos.Strings.Get("sPesoIncorrecto"));
                        break;
                    } 
                case TipoNotificacionVenta.NoHayEtiquetasPendientes:
                    {
                        ShowErrorPopup(DRADEVO.Recursos.Strings.Get("sNoHayEtiquetasATotalizar"));
                        break;
                    } 
                case TipoNotificacionVenta.PermisoRestringido:
                    {
                        ShowErrorPopup(DRADEVO.Recursos.Strings.Get("sAccionNoAutorizada"));
                        break;
                    } 
                case TipoNotificacionVenta.SinPermisoOffLineAbono:
                case TipoNotificacionVenta.SinPermisoDescuento:
                case TipoNotificacionVenta.SinPermisoImporte:
                    {
                        break;
                    } 
                case TipoNotificacionVenta.ErrorAddLineAbonoLineaAbonada:
                    {
                        ShowErrorPopup(DRADEVO.Recursos.Strings.Get("sNoPuedeAbonarLineasAbonadas"));
                        break;
                    } 
                case TipoNotificacionVenta.ErrorSerieComoNumeroDocumento:
                    {
                        ShowErrorPopup(DRADEVO.Recursos.Strings.Get("sSerieNumeroDocumentoNoDefinido"));
                        break;
                    } 
                case TipoNotificacionVenta.ErrorPesoDebajoMinimo:
                    {
                        ShowErrorPopup(DRADEVO.Recursos.Strings.Get("sPesoDebajoMinimoRequerido"));
                        break;
                    } 
                // Both drawer cases close the popup on the main view, whichever view is current.
                case TipoNotificacionVenta.CajonNoEncontrado:
                    {
                        ViewVenta.HideMessagePopup();
                        break;
                    }

                case TipoNotificacionVenta.CajonEncontrado:
                    {
                        ViewVenta.HideMessagePopup();
                        break;
                    } 
                // Re-reads the terminal and forces a family reload past the dirty check, then
                // reloads articles. currentTipoVenta and currentMostrador are left unchanged.
                case TipoNotificacionVenta.RefreshFamilias:
                    {
                        Terminal _terminal = new ModelTerminal().GetTerminal();
                        ReLoadFamilias(_terminal.IdTipoVenta, _terminal.IdSeccion);
                        LoadArticulos(_terminal.IdTipoVenta, _terminal.IdSeccion);
                        break;
                    }
            }
        }

        /// <summary>
        /// A message box on the edition view when it is current. In every other case, including no
        /// view open, the message region of the main view is filled and shown.
        /// </summary>
        private void ShowErrorMessage(string titulo, string contenido)
        {
            if (currentView == TipoViewVenta.EdicionVenta)
            {
                ViewEdicionVenta.ShowMessageBox(titulo, contenido);
            }
            else
            {
                ViewVenta.RegionMessageBox.Initialize(titulo, contenido);
                ViewVenta.LayoutVenta.ShowRegion(TipoRegionVenta.RegionMessageBox);
            }
        }
        /// <summary>
        /// Same view choice as ShowErrorMessage, but a transient popup instead of a message box.
        /// </summary>
        private void ShowErrorPopup(string contenido)
        {
            if (currentView == TipoViewVenta.EdicionVenta)
            {
                ViewEdicionVenta.ShowMessagePopup(contenido);
            }
            else
            {
                ViewVenta.ShowMessagePopup(contenido);
            }
        }

        /// <summary>
        /// Ignored off the creating thread. The title falls back to the generic error string when
        /// empty, and the body shows the message followed by the stack trace.
        /// </summary>
        private void ModelVenta_OnException(object sender, ExceptionEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                return;
            }
            string titulo;

            if (string.IsNullOrEmpty(e.Titulo))
            {
                titulo = DRADEVO.Recursos.Strings.Get("sError");
            }
            else
            {
                titulo = e.Titulo;
            }

            string contenido = e.Exception.Message + Environment.NewLine + e.Exception.StackTrace;

            if (currentView == TipoViewVenta.EdicionVenta)
            {
                ViewEdicionVenta.ShowMessageBox(titulo, contenido);
            }
            else
            {
                ViewVenta.RegionMessageBox.Initialize(titulo, contenido);
                ViewVenta.LayoutVenta.ShowRegion(TipoRegionVenta.RegionMessageBox);
            }
            
        }

        /// <summary>
        /// Disables the user selection region while the label printer reports the flag as enabled,
        /// and enables it again when the flag clears.
        /// </summary>
        void ImpresoraEtiquetas_OnIsImpriendoChanged(object sender, EnabledChangedEventArgs e)
        {
            ViewVenta.RegionSeleccionUsuario.IsRegionEnabled = !e.IsEnabled;
        }
        #endregion

        #region Notificación impresoraEtiquetas

        /// <summary>
        /// Label printer errors use the same view choice as ShowErrorMessage, with a fixed label
        /// printer title.
        /// </summary>
        void ImpresoraEtiquetas_OnError(object sender, ErrorDispositivoEventArgs e)
        {
            if (currentView == TipoViewVenta.EdicionVenta)
            {
                ViewEdicionVenta.ShowMessageBox(DRADEVO.Recursos.Strings.Get("sErrorEtiquetadora"), e.Message);
            }
            else
            {
                ViewVenta.RegionMessageBox.Initialize(DRADEVO.Recursos.Strings.Get("sErrorEtiquetadora"), e.Message);
                ViewVenta.LayoutVenta.ShowRegion(TipoRegionVenta.RegionMessageBox);
            }
        }

        #endregion

        #region Notificación impresoraTiquets

        /// <summary>
        /// Ticket printer errors follow the same pattern, with a fixed printer title.
        /// </summary>
        void ImpresoraTiquets_OnError(object sender, ErrorDispositivoEventArgs e)
        {
            if (currentView == TipoViewVenta.EdicionVenta)
            {
                ViewEdicionVenta.ShowMessageBox(DRADEVO.Recursos.Strings.Get("sErrorImpresora"), e.Message);
            }
            else
            {
                ViewVenta.RegionMessageBox.Initialize(DRADEVO.Recursos.Strings.Get("sErrorImpresora"), e.Message);
                ViewVenta.LayoutVenta.ShowRegion(TipoRegionVenta.RegionMessageBox);
            }
        }
        #endregion
    }
}
