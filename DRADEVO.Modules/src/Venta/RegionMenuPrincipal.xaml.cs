/*
 * Main options menu overlay of the sales screen, where the numeric entry pad serves as the
 * password field. Circular toolbar commands, the Z-count button, check-in/check-out and the
 * sale-type button each ask IPermisosService for permission. They use the typed password, or the
 * default permissions when the pad is empty. When access is denied, the requested action id is
 * kept in currentAccion and a password popup opens. Confirming a number on the pad then reruns
 * that pending action with the new entry. Granted toolbar actions close the sales controller with
 * a MotivoCierreVenta. Check-in/out and sale-type changes stay in sales and raise OnClosed. Each
 * Loaded event resets the pad, popups and pending action, and refreshes the presence-control
 * buttons and logo images.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;


namespace DRADEVO.Modules.Venta
{
    public partial class RegionMenuPrincipal : UserControl, IRegionMenuPrincipal
    {
        // Definido en DRADEVO.Model.MotorVenta.Venta.Entities.Accion
        private const int ID_ACCION_ARQUEOZ = 400;

        /// <summary>
        /// Ids for actions that are not circular menu commands; they are kept in currentAccion so a
        /// confirmed password resumes the right action.
        /// </summary>
        private const int ID_ACCION_REGISTRAR_ENTRADA = 500;
        private const int ID_ACCION_REGISTRAR_SALIDA = 501;
        /// <summary>
        /// Marks a pending sale-type change; NumeroSeleccionado routes it to
        /// EjecutarCambioTipoVenta instead of EjecutarAccion.
        /// </summary>
        private const int ID_ACCION_CAMBIAR_TIPO_VENTA = 999;

        // Identificadores de los botones del menú circular
        private const int IdBotonConfiguracion = 0;
        /// <summary>
        /// Circular menu ids share the switches in EjecutarAccion and ComprobarCurrentPassword with
        /// ID_ACCION_ARQUEOZ, so all these values must stay distinct.
        /// </summary>
        private const int IdBotonConsultaVenta = 1;
        private const int IdBotonSalir = 2;
        private const int IdBotonEstadistica = 3;
        private const int IdBotonControlPresencia = 4;

        /// <summary>
        /// Loaded in the constructor and bound to PanelTipoVenta; it is reloaded each time the
        /// sale-type popup opens, so the current type id stays current.
        /// </summary>
        private ModelFichaTerminal modelFichaTerminal;
        /// <summary>
        /// Created on the first sale-type change and reused afterwards; it stays null until then,
        /// so callers check it before hiding.
        /// </summary>
        PopupSeleccionTipoVenta popupSeleccionTipoVenta;

        /// <summary>
        /// Mirrors Visibility so the IsRegionVisible setter can skip assignments that change
        /// nothing.
        /// </summary>
        bool isRegionVisible = false;
        ComandosMenuCircular comandosMenuCircular;
        /// <summary>
        /// -1 means no pending action; any other value is the action that asked for a password and
        /// will be retried when a number is confirmed.
        /// </summary>
        int currentAccion = -1;
        /// <summary>
        /// Sale type in force when the popup opened; choosing that same type again changes nothing.
        /// </summary>
        int currentIdTipoVenta;

        /// <summary>
        /// Last circular option that was granted; RefreshEstadoOpcionesControlPresencia reloads the
        /// setting only at startup (-1) or after returning from configuration.
        /// </summary>
        int ultimaOpcionMenuCircularEjecutada = -1;

        public RegionMenuPrincipal()
        {
            // Must run first, because the wiring below uses the named XAML controls.
            InitializeComponent();

            btCerrar.Click += btCerrar_Click;

            comandosMenuCircular = new ComandosMenuCircular();
            // The same collection instance is kept so SetComandoEnabled can later enable or
            // disable the presence-control command.
            toolBarCircular.ItemsSource = comandosMenuCircular;
            toolBarCircular.ComandoSelected += toolBarCircular_ComandoSelected;

            btRegistroEntrada.Click += RegistrarEntradaClick;
            btRegistroSalida.Click += RegistrarSalidaClick;
            btArqueoZ.Click += btHacerZ_Click;

            btRegistroEntrada.Content = Strings.Get("sRegistrarEntrada");
            btRegistroSalida.Content = Strings.Get("sRegistrarSalida");
            btArqueoZ.Content = Strings.Get("sArqueoZ");
            btCerrar.Content = Strings.Get("sCerrar");
            tbOpciones.Text = Strings.Get("sOpciones");
            tbTituloPopup.Text = Strings.Get("sAccesoNoPermitido");
            tbIntroduzcaPass.Text = Strings.Get("sIntroduzcaPassword");

            modelFichaTerminal = new ModelFichaTerminal();
            // The current terminal is loaded before PanelTipoVenta is bound, so the panel shows
            // real values on first display.
            modelFichaTerminal.LoadCurrent();
            PanelTipoVenta.DataContext = modelFichaTerminal;

            btTiposVenta.Click += btTiposVenta_Click;

            EntradaNumerica.OnEntradaChanged += EntradaNumerica_OnEntradaChanged;
            EntradaNumerica.NumeroSeleccionado += EntradaNumerica_NumeroSeleccionado;

            // The reset work runs in Loaded, which fires each time the control enters the visual
            // tree, not only once as the constructor does.
            this.Loaded += RegionMenuPrincipal_Loaded;
        }

        IControllerVenta Controller
        {
            get {
                // Returns null when the DataContext is not an IControllerVenta; the handlers below
                // dereference it without checking.
                return this.DataContext as IControllerVenta;
            }
        }

        public bool IsRegionVisible
        {
            get { return isRegionVisible; }
            set
            {
                // The guard skips the Visibility assignment when the value does not change.
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;
                    this.Visibility = (isRegionVisible) ? Visibility.Visible : Visibility.Collapsed;                    
                }
            }
        }

        void RegionMenuPrincipal_Loaded(object sender, RoutedEventArgs e)
        {
            // Each reload starts with an empty pad, no password popup and no sale-type popup.
            EntradaNumerica.Clear();
            PopupMensajePassword.Visibility = Visibility.Collapsed;

            if (popupSeleccionTipoVenta != null)
                popupSeleccionTipoVenta.Hide();
            
            RefreshEstadoOpcionesControlPresencia();
            RefreshLogoEpelsa();

            // Any action still waiting for a password is dropped, so a stale entry cannot trigger
            // it later.
            currentAccion = -1;
        }

        void toolBarCircular_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            // The pad contents serve as the password; an empty value makes the check fall back to
            // the default permissions.
            string password = EntradaNumerica.GetCurrentValorEntrada();
            EjecutarAccion(e.Comando.Id, password);
        }

        // Entrada numerica
        void EntradaNumerica_NumeroSeleccionado(object sender, NumeroSeleccionadoEventArgs e)
        {
            // Confirming a number does something only when an earlier attempt left a pending
            // action; sale-type, entry and exit have their own handlers, and every other id goes
            // back through the permission check.
            if (currentAccion != -1)
            {
                if (currentAccion == ID_ACCION_CAMBIAR_TIPO_VENTA)
                    EjecutarCambioTipoVenta(EntradaNumerica.GetCurrentValorEntrada());
                else if (currentAccion == ID_ACCION_REGISTRAR_ENTRADA)
                    RegistrarEntrada(EntradaNumerica.GetCurrentValorEntrada());
                else if (currentAccion == ID_ACCION_REGISTRAR_SALIDA)
                    RegistrarSalida(EntradaNumerica.GetCurrentValorEntrada());
                else              
                    EjecutarAccion(currentAccion, EntradaNumerica.GetCurrentValorEntrada());                         
            }
        }

        void EjecutarAccion(int tipoAccion, string password)
        {
            // Permissions are checked before anything else; the pad is cleared at the end
            // whichever branch runs.
            TipoResultTestPassword resultTest = ComprobarCurrentPassword(password, tipoAccion);

            if (resultTest == TipoResultTestPassword.ConPermiso)
            {
                // The pending action is reset before closing, so a later confirmed number cannot
                // run it a second time.
                currentAccion = -1;

                PopupMensajePassword.Visibility = Visibility.Collapsed;
                ultimaOpcionMenuCircularEjecutada = tipoAccion;
                // Every id here also has a case in ComprobarCurrentPassword; any other id never
                // gets permission there, so it cannot reach this switch.
                switch (tipoAccion)
                {
                    case IdBotonConfiguracion:
                        Controller.Close(MotivoCierreVenta.IrConfiguracion);
                        break;
                    case IdBotonConsultaVenta:
                        Controller.Close(MotivoCierreVenta.IrConsultaVentas);
                        break;
                    case IdBotonEstadistica:
                        Controller.Close(MotivoCierreVenta.IrEstadistica);
                        break;
                    case IdBotonControlPresencia:
                        Controller.Close(MotivoCierreVenta.IrControlPresencia);
                        break;
                    case IdBotonSalir:
                        Controller.Close(MotivoCierreVenta.SalirPrograma);
                        break;
                    case ID_ACCION_ARQUEOZ:
                        Controller.Close(MotivoCierreVenta.IrArqueo);
                        break;
                }
                
            }
            else
            {
                // Keeps the denied action so that entering a password and confirming it reruns
                // EjecutarAccion with the same id.
                currentAccion = tipoAccion;
                PedirEntradaPassword(GetTituloPopup(resultTest));             
            }

            EntradaNumerica.Clear();
        }

        private void RegistrarEntradaClick(object sender, RoutedEventArgs e)
        {
            string valorEntrada = EntradaNumerica.GetCurrentValorEntrada();
            // With an empty pad, the entry action becomes pending and the popup asks for a
            // password; NumeroSeleccionado completes it later.
            if (string.IsNullOrEmpty(valorEntrada))
            {
                currentAccion = ID_ACCION_REGISTRAR_ENTRADA;
                PedirEntradaPassword(Strings.Get("sRegistrarEntrada"));
                return;
            }

            RegistrarEntrada(valorEntrada);
        }

        private void RegistrarEntrada(string password)
        {
            // The pad is cleared before calling the model, so the password is gone whether
            // registration succeeds or fails.
            EntradaNumerica.Clear();

            ModelRegistroEntradaSalida model = new ModelRegistroEntradaSalida();
            // The current online state from ControlConexion is passed with the password to the
            // registration model.
            ResultRegistroEntrada result = model.RegistrarEntrada(password, ControlConexion.Instance.IsOnLine);
            if (result.IsOk)
            {
                PopupMensajePassword.Visibility = Visibility.Collapsed;

                // Reajuste de botones y configuraciones que dependen de los permisos

                Controller.ViewVenta.LayoutVenta.ChangeTipoVenta(Controller.CurrentTipoVenta);
                // After a user checks in, the layout is reapplied and the sellers reloaded,
                // because buttons and settings depend on permissions.
                Controller.ModelVenta.LoadVendedores();

                // Closes the menu overlay and leaves the sales screen open, unlike the toolbar
                // actions, which close the controller.
                SendClosed();
            }
            else
                ShowErrorRegistroEntradaSalida(result);

        }

        private void RegistrarSalidaClick(object sender, RoutedEventArgs e)
        {
            string valorEntrada = EntradaNumerica.GetCurrentValorEntrada();
            if (string.IsNullOrEmpty(valorEntrada))
            {
                // Same deferral as for entry: an empty pad makes the exit pending until a number
                // is confirmed.
                currentAccion = ID_ACCION_REGISTRAR_SALIDA;
                PedirEntradaPassword(Strings.Get("sRegistrarSalida"));
                return;
            }

            RegistrarSalida(valorEntrada);
        }

        private void RegistrarSalida(string password)
        {
            EntradaNumerica.Clear();

            ModelRegistroEntradaSalida model = new ModelRegistroEntradaSalida();
            ResultRegistroEntrada result = model.RegistrarSalida(password, ControlConexion.Instance.IsOnLine);
            if (result.IsOk)
            {
                PopupMensajePassword.Visibility = Visibility.Collapsed;

                // Reajuste de botones y configuraciones que dependen de los permisos
                Controller.ViewVenta.LayoutVenta.ChangeTipoVenta(Controller.CurrentTipoVenta);
                // As with entry, the sales layout and seller list are refreshed after a successful
                // exit.
                Controller.ModelVenta.LoadVendedores();

                SendClosed();
            }
            else
                ShowErrorRegistroEntradaSalida(result);
        }

        private void ShowErrorRegistroEntradaSalida(ResultRegistroEntrada resultRegistro)
        {
            // Each known error reopens the password popup with its own title so the user can
            // retry; an error type not listed leaves the popup as it is.
            switch (resultRegistro.TipoError)
            {
                case TipoErrorRegistro.PasswordNoValido:
                    PedirEntradaPassword(Strings.Get("sPasswordIncorrecto"));
                    break;

                case TipoErrorRegistro.UsuarioNoRegistrado:
                    PedirEntradaPassword(Strings.Get("sUsuarioNoRegistrado"));
                    break;

                case TipoErrorRegistro.UsuarioYaRegistrado:
                    PedirEntradaPassword(Strings.Get("sUsuarioYaRegistrado"));
                    break;

                case TipoErrorRegistro.UsuarioSinAccesoMostrador:
                    PedirEntradaPassword(Strings.Get("sVendedorSinAccesoMostrador"));
                    break;                
            }
        }

        private void btHacerZ_Click(object sender, RoutedEventArgs e)
        {
            string password = EntradaNumerica.GetCurrentValorEntrada();

            // The Z-count goes through the same permission path as the toolbar commands and closes
            // the controller with IrArqueo when granted.
            EjecutarAccion(ID_ACCION_ARQUEOZ, password);
            
        }

        public void SetPassword(string pass)
        {   
            // Lets outside code fill the pad, so the next action reads this value as the password.
            EntradaNumerica.SetValorPassword(pass);
        }

        void PedirEntradaPassword(string titulo)
        {
            tbTituloPopup.Text = titulo;
            // Showing the popup does not clear currentAccion, so the pending action survives until
            // a number is confirmed or the region reloads.
            PopupMensajePassword.Visibility = Visibility.Visible;
        }

        TipoResultTestPassword ComprobarCurrentPassword(string password, int tipo)
        {
            IPermisosService perService = Container.Instance.Get<IPermisosService>();
            // An empty or null entry means "no password", which switches the check to the default
            // permissions.
            bool isPasswordValido = !string.IsNullOrEmpty(password);

            if (!isPasswordValido)
            {
                // Comprobar si los permisos por defecto pueden realizar esta acción
                // Activo temporalmente los permisos por defecto para que pueda comprobar con los permisos por defecto si estos se pueden establecer
                bool resultTest = perService.LoadPermisosDefecto();
                if (!resultTest)
                    return TipoResultTestPassword.SinPermisoPorDefecto;                
            }
            else
            {
                // Loads the permissions tied to the password; false means the password was not
                // accepted at all.
                bool resultTestPass = perService.LoadPermisos(password);
                if (!resultTestPass)
                    return TipoResultTestPassword.SinPermiso;                                
            }

            // An id with no case leaves permiso false, so unknown actions are always denied.
            bool permiso = false;
            switch (tipo)
            {
                case IdBotonConfiguracion:
                    permiso = perService.HayPermisosConfiguracion();
                    break;
                case IdBotonConsultaVenta:
                    permiso = perService.HayPermisosConsultaVenta();
                    break;
                case IdBotonEstadistica:
                    permiso = perService.HayPermisosEstadistica();
                    break;
                case IdBotonControlPresencia:
                    permiso = perService.HayPermisoControlPresencia();
                    break;
                case IdBotonSalir:
                    permiso = perService.HayPermisoSalirPrograma();
                    break;
                case ID_ACCION_ARQUEOZ:
                    permiso = perService.HayPermisoHacerZ();
                    break;

            }

            // Comprobamos que los permisos por defecto no tienen permisos
            if (!permiso && !isPasswordValido)
                return TipoResultTestPassword.SinPermisoPorDefecto;
            else if (!permiso)
                return TipoResultTestPassword.SinPermiso;            
            
            return TipoResultTestPassword.ConPermiso;
        }

        enum TipoResultTestPassword
        {
            ConPermiso,
            SinPermiso,
            SinPermisoPorDefecto
        }

        string GetTituloPopup(TipoResultTestPassword tipoResult)
        {
            // ConPermiso maps to an empty title; this is only called after a denial, so that case
            // is never shown.
            string titulo = "";
            switch (tipoResult)
            {               
                case TipoResultTestPassword.SinPermisoPorDefecto:                    
                    titulo = Strings.Get("sNecesitaAutorizacion");
                    break;
                case TipoResultTestPassword.SinPermiso:
                    titulo = Strings.Get("sAccesoNoPermitido");
                    break;
            }

            return titulo;
        }


        void btTiposVenta_Click(object sender, RoutedEventArgs e)
        {
            // Any earlier password popup is hidden before the new attempt.
            PopupMensajePassword.Visibility = Visibility.Collapsed;
            string password = EntradaNumerica.GetCurrentValorEntrada();
            EjecutarCambioTipoVenta(password);
        }

        void EjecutarCambioTipoVenta(string password)
        {
            IPermisosService perService = Container.Instance.Get<IPermisosService>();
            bool isPasswordValido = !string.IsNullOrEmpty(password);
            // The action is set to pending before checking, so a denial retries the sale-type
            // change when the next number is confirmed; on success it stays pending until a
            // different type is chosen.
            currentAccion = ID_ACCION_CAMBIAR_TIPO_VENTA;

            if (!isPasswordValido)
            {
                // Comprobar si los permisos por defecto pueden realizar esta acción
                // Activo temporalmente los permisos por defecto para que pueda comprobar con los permisos por defecto si estos se pueden establecer
                bool resultTest = perService.LoadPermisosDefecto();
                if (!resultTest)
                    PedirEntradaPassword(GetTituloPopup(TipoResultTestPassword.SinPermisoPorDefecto));
                else
                {
                    if (perService.LoadPermisosDefecto() && perService.HayPermisoCambiarTipoVenta())
                        ShowPopupSeleccionTipoVenta();
                    else
                        PedirEntradaPassword(GetTituloPopup(TipoResultTestPassword.SinPermiso));
                }
            }
            else
            {
                // The typed password follows the same rule as ComprobarCurrentPassword: an
                // unaccepted password and a missing permission both show the "sAccesoNoPermitido"
                // title.
                bool resultTestPass = perService.LoadPermisos(password);
                if (!resultTestPass)
                    PedirEntradaPassword(GetTituloPopup(TipoResultTestPassword.SinPermiso));
                else
                {
                    if (perService.HayPermisoCambiarTipoVenta())
                        ShowPopupSeleccionTipoVenta();
                    else
                        PedirEntradaPassword(GetTituloPopup(TipoResultTestPassword.SinPermiso));
                }
            }

            // The pad is cleared in every branch, so the password is not reused by a later action.
            EntradaNumerica.Clear();
        }

        void ShowPopupSeleccionTipoVenta()
        {
            // The terminal is reloaded so the stored current type reflects any earlier change.
            modelFichaTerminal.LoadCurrent();
            currentIdTipoVenta = modelFichaTerminal.Terminal.IdTipoVenta;
            // The popup is built and added to root only once; later calls only show it again.
            if (popupSeleccionTipoVenta == null)
            {
                popupSeleccionTipoVenta = new PopupSeleccionTipoVenta();
                popupSeleccionTipoVenta.OnTipoVentaSelected += popupSeleccionTipoVenta_OnTipoVentaSelected;
                Canvas.SetTop(popupSeleccionTipoVenta, 75);
                Canvas.SetLeft(popupSeleccionTipoVenta, -12);
                root.Children.Add(popupSeleccionTipoVenta);
                
            }

            popupSeleccionTipoVenta.Show();
        }

        void popupSeleccionTipoVenta_OnTipoVentaSelected(object sender, ItemSelectedEventArgs e)
        {
            try
            {
                TipoVenta tipoVenta = e.Value as TipoVenta;
                // A null value or the same type id changes nothing, yet the finally block below
                // still hides the popup and closes the menu.
                if (tipoVenta != null && currentIdTipoVenta != tipoVenta.IdTipoVenta)
                {
                    modelFichaTerminal.ChangeTipoVenta(tipoVenta);
                    // The terminal record is updated first, then the controller applies the new
                    // sale type to the sales screen.
                    Controller.ChangeTipoVenta(tipoVenta);

                    currentAccion = -1;
                }
            }
            catch (Exception exc)
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(MessageType.Error, exc.Message, exc.StackTrace);
            }
            finally
            {
                // The finally block hides the popup and closes the menu both after success and
                // after a failure reported above.
                popupSeleccionTipoVenta.Hide();
                SendClosed();
            }
        }

        void EntradaNumerica_OnEntradaChanged(object sender, EventArgs e)
        {
            // Any keystroke on the pad hides the password popup, so the message does not stay up
            // while the user types.
            PopupMensajePassword.Visibility = Visibility.Collapsed;
        }


        void RefreshEstadoOpcionesControlPresencia()
        {
            // The presence-control setting is read only at startup or after returning from
            // configuration, where it may have changed.
            if (ultimaOpcionMenuCircularEjecutada == -1 || ultimaOpcionMenuCircularEjecutada == IdBotonConfiguracion)
            {
                bool usarControlPresencia = false;

                // A veces salta una Excepción al Abrir la base de datos (TypeInitializationException).
                // Con este try-catch intentamos mostrar un mensaje y saber cuando ocurre.
                try
                {
                    IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
                    Sistema sistema = dataService.GetSistema();
                    if (sistema != null)
                        usarControlPresencia = sistema.UsarControlPresencia;
                }
                catch (Exception exc)
                {
                    IViewManager viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessageBox(MessageType.Error, exc.Message);
                }

                // If reading the system record fails or returns null, the flag stays false and
                // both buttons plus the toolbar command are disabled.
                btRegistroEntrada.IsEnabled = usarControlPresencia;
                btRegistroSalida.IsEnabled = usarControlPresencia;
                comandosMenuCircular.SetComandoEnabled(IdBotonControlPresencia, usarControlPresencia);                
                
            }

        }

        void RefreshLogoEpelsa()
        {
            try
            {
                ModelIdioma modelIdioma = new ModelIdioma();
                Idioma idioma = modelIdioma.GetCurrentIdioma();
                // Only cultures starting with "fr-" count as French: "fr-FR" and "fr-CA" show the
                // second logo, while "es-ES" shows the first.
                bool isFrances = idioma.Cultura.ToLower().StartsWith("fr-");
                imgLogoEpelsa.Visibility = (isFrances) ? Visibility.Collapsed : Visibility.Visible;
                imgLogoEXA.Visibility = (isFrances) ? Visibility.Visible : Visibility.Collapsed;                           
            }
            catch
            {
                // Any failure, such as a missing language, falls back to showing the first logo.
                imgLogoEpelsa.Visibility = Visibility.Visible;
                imgLogoEXA.Visibility = Visibility.Collapsed; 
            }            
        }

        void btCerrar_Click(object sender, RoutedEventArgs e)
        {
            // Both popups are hidden before closing, so they are not shown again on the next
            // display.
            PopupMensajePassword.Visibility = Visibility.Collapsed;
            if (popupSeleccionTipoVenta != null)
                popupSeleccionTipoVenta.Hide();
            SendClosed();
        }

        void SendClosed()
        {
            // OnClosed is raised only when it has subscribers; it comes from successful
            // check-in/out, a sale-type selection or the close button.
            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }

        public event EventHandler OnClosed;
    }
}
