/*
 * Manages this terminal's network role (standalone, network server or network client) and a few
 * related settings. Initialize loads or creates the system record and the terminal row, then keeps
 * CurrentTerminal as the edited configuration and OldTerminal as the last applied baseline. The
 * mode-change methods compare the two to tell the updater which mode is being left. Mode changes
 * are handed to the Updater and completed in Updater_OnFinished, while progress and configuration
 * status go out through OnStartProgress, OnEndProgress and IsConfiguredOkChanged. When leaving
 * server mode with other terminals registered, a confirmation dialog is shown and the change
 * resumes in the OnMessageBoxClosed handler.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    public class ModelNetwork : NotifyPropertyClass, IModelNetwork
    {
        private Terminal currentTerminal;
        
        public ModelNetwork()
        {
            // The OnFinished handler is attached only to the updater created here.
            Updater = new ModelNetworkUpdater();
            Updater.OnFinished += new IsOkEventHandler(Updater_OnFinished);
            IsWorking = false;
        }

        public IModelNetworkUpdater Updater 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Baseline taken from CurrentTerminal.Clone(). Its TipoConexion and DireccionIPServidor
        /// identify the mode being left, and it is refreshed only after a successful update or a
        /// number change.
        /// </summary>
        public Terminal OldTerminal
        {
            get;
            set;
        }

        /// <summary>
        /// The setter always raises PropertyChanged, even when the same terminal is assigned again.
        /// </summary>
        public Terminal CurrentTerminal
        {
            get { return currentTerminal; }
            set
            {
                currentTerminal = value;
                this.SendPropertyChanged("CurrentTerminal");
            }
        }

        /// <summary>
        /// Resolved from the container on every access.
        /// </summary>
        public IViewManager ViewManager
        {
            get 
            { 
                return Container.Instance.Get<IViewManager>(); 
            }
        }

        /// <summary>
        /// Set true by SendOnStartProgress and false by both SendOnEndProgress overloads.
        /// </summary>
        public bool IsWorking
        {
            get;
            set;
        }

        /// <summary>
        /// Must run before the other members, because they use CurrentTerminal and OldTerminal
        /// without null checks. A missing system record or terminal row is created with defaults.
        /// </summary>
        public void Initialize()
        {
            IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();

            Sistema sistema = dataService.GetSistema();
            if (sistema == null)
                InsertRegistroSistema();

            CurrentTerminal = dataService.GetTerminal();
            if (CurrentTerminal == null)
                CurrentTerminal = InsertTerminal();

            OldTerminal = CurrentTerminal.Clone();
        }

        /// <summary>
        /// No-op when the number is unchanged. Standalone mode updates the local row directly.
        /// Client mode asks the server through RemoteControlClient and updates locally only if the
        /// server accepts; any exception is reported as a missing server connection. Server mode
        /// checks its own database for a duplicate. OldTerminal.Numero is updated too, so the new
        /// number is not treated as a pending change.
        /// </summary>
        public void ChangeNumeroBalanza(int numero)
        {
            if (CurrentTerminal.Numero != numero)
            {
                IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
                switch((TipoConexionRed)CurrentTerminal.TipoConexion)
                {
                    case TipoConexionRed.NoConectado:
                        dataService.UpdateNumeroBalanza(CurrentTerminal.IdBalanza, numero, true);
                        CurrentTerminal.Numero = numero;
                        OldTerminal.Numero = numero;
                        break;
                    case TipoConexionRed.ClienteRed:
                        RemoteControlClient remoteControlClient = new RemoteControlClient(CurrentTerminal.DireccionIPServidor);
                        try
                        {
                            Balanza balanza = new Balanza();
                            balanza.AssignFromTerminal(CurrentTerminal);
                            bool isOk = remoteControlClient.Service.CambiarNumeroBalanza(CurrentTerminal.IdBalanza, numero);
                            if (isOk)
                            {
                                dataService.UpdateNumeroBalanza(CurrentTerminal.IdBalanza, numero, true);
                                CurrentTerminal.Numero = numero;
                                OldTerminal.Numero = numero;
                            }
                            else
                            {
                                ViewManager.ShowMessageBox(MessageType.Error, Strings.Get("sAceptar"), MessageBoxColorButton.Red, Strings.Get("sYaExisteOtraBalanzaConEseNumero"));
                            }
                        }
                        catch(Exception)
                        {
                            ViewManager.ShowMessageBox(MessageType.Error, Strings.Get("sAceptar"), MessageBoxColorButton.Red, Strings.Get("sNoPuedeCambiarElNumeroSinConexionServidor"));
                        }
                        break;
                    case TipoConexionRed.ServidorRed:
                        if (dataService.ExisteOtraBalanzaConMismoNumero(CurrentTerminal.IdBalanza, numero))
                        {
                            ViewManager.ShowMessageBox(MessageType.Error, Strings.Get("sAceptar"), MessageBoxColorButton.Red, Strings.Get("sYaExisteOtraBalanzaConEseNumero"));
                            return;
                        }
                        dataService.UpdateNumeroBalanza(CurrentTerminal.IdBalanza, numero, true);
                        CurrentTerminal.Numero = numero;
                        OldTerminal.Numero = numero;
                        break;
                }        
            }
        }

        /// <summary>
        /// Carries the updater's HayNuevoServidor answer from ChangeTipoConexionToNotConnected into
        /// OnConfirmacionDesconexion across the dialog.
        /// </summary>
        bool hayCambioDeServidor;

        /// <summary>
        /// Leaving server mode while other terminals are registered asks for confirmation first,
        /// with a message chosen by whether the updater reports a new server. All other cases
        /// switch immediately and pass false as the server-change flag.
        /// </summary>
        public void ChangeTipoConexionToNotConnected()
        {
            TipoConexionRed conexionAntigua = (TipoConexionRed)OldTerminal.TipoConexion;
            if (conexionAntigua == TipoConexionRed.ServidorRed && HayClientesRegistrados())
            {
                hayCambioDeServidor = Updater.HayNuevoServidor(CurrentTerminal);
                string message = hayCambioDeServidor
                    ? Strings.Get("sSePasaraAModoDesconexion")
                    : Strings.Get("sSeVanADesconectarClientesRegistrados");

                // Subscribed just before the dialog and unsubscribed inside the handler, so each
                // confirmation is handled once.
                ViewManager.OnMessageBoxClosed += OnConfirmacionDesconexion;
                ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sContinuar"), MessageBoxColorButton.Green, Strings.Get("sCancelar"), MessageBoxColorButton.Red, message);

                return;
            }
    
            SendIsConfiguredOkChanged(false);

            SendOnStartProgress();
            CurrentTerminal.TipoConexion = (short)TipoConexionRed.NoConectado;
            Updater.ChangeTipoConexionToNotConnected(conexionAntigua, CurrentTerminal, false);
        }

        /// <summary>
        /// IsConfiguredOkChanged(false) and the progress start are raised whether or not the user
        /// cancels. A cancel restores server mode and ends progress with false instead of calling
        /// the updater.
        /// </summary>
        private void OnConfirmacionDesconexion(object sender, MessageBoxClosedEventArgs e)
        {
            ViewManager.OnMessageBoxClosed -= OnConfirmacionDesconexion;

            SendIsConfiguredOkChanged(false);
            SendOnStartProgress();
            if (!e.IsCancelled)
            {
                CurrentTerminal.TipoConexion = (short)TipoConexionRed.NoConectado;
                Updater.ChangeTipoConexionToNotConnected(TipoConexionRed.ServidorRed, CurrentTerminal, hayCambioDeServidor);
            }
            else
            {
                CurrentTerminal.TipoConexion = (short)TipoConexionRed.ServidorRed;                
                SendOnEndProgress(false);                
            }            
        }

        /// <summary>
        /// CurrentTerminal.TipoConexion is set to server only after
        /// Updater.ChangeTipoConexionToServer returns, and the previous mode is taken from
        /// OldTerminal.
        /// </summary>
        public void ChangeTipoConexionToServer()
        {
            SendIsConfiguredOkChanged(false);

            SendOnStartProgress();
            TipoConexionRed conexionAntigua = (TipoConexionRed)OldTerminal.TipoConexion;
            Updater.ChangeTipoConexionToServer(conexionAntigua, CurrentTerminal);
            CurrentTerminal.TipoConexion = (short)TipoConexionRed.ServidorRed;
        }

        /// <summary>
        /// Requires a server address; when it is empty, only IsConfiguredOkChanged(false) is
        /// raised.
        /// </summary>
        public void ChangeTipoConexionToClient()
        {
            SendIsConfiguredOkChanged(false); 
            if (!String.IsNullOrEmpty(CurrentTerminal.DireccionIPServidor))
            {
                TipoConexionRed conexionAntigua = (TipoConexionRed)OldTerminal.TipoConexion;               
                // Set before the confirmation; a cancelled dialog puts the terminal back in
                // server mode.
                CurrentTerminal.TipoConexion = (short)TipoConexionRed.ClienteRed;

                if (conexionAntigua == TipoConexionRed.ServidorRed && HayClientesRegistrados())
                {
                    ViewManager.OnMessageBoxClosed += OnConfirmacionCambioServidor;
                    ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sContinuar"), MessageBoxColorButton.Green, Strings.Get("sCancelar"), MessageBoxColorButton.Red, 
                        Strings.Get("sSeVaAInicializarClientes") + Environment.NewLine +  Strings.Get("sDuranteProcesoBloqueo"));
                    return;
                }
                // Already a client of the same server: it returns without progress events or
                // updater work, leaving the status as not configured from the first line.
                if (conexionAntigua == TipoConexionRed.ClienteRed && CurrentTerminal.DireccionIPServidor == OldTerminal.DireccionIPServidor)
                    return;
                SendOnStartProgress();
                Updater.ChangeTipoConexionToClient(conexionAntigua, CurrentTerminal, OldTerminal);                
            }
            else
            {
                SendIsConfiguredOkChanged(false);            
            }
            
        }
            
        /// <summary>
        /// Confirmation path for a server becoming a client: the updater is told the old mode was
        /// server; a cancel only restores server mode.
        /// </summary>
        private void OnConfirmacionCambioServidor(object sender, MessageBoxClosedEventArgs e)
        {
            ViewManager.OnMessageBoxClosed -= OnConfirmacionCambioServidor;
            if (!e.IsCancelled)
            {
                SendOnStartProgress();
                Updater.ChangeTipoConexionToClient(TipoConexionRed.ServidorRed, CurrentTerminal, OldTerminal);
            }
            else
            {
                CurrentTerminal.TipoConexion = (short)TipoConexionRed.ServidorRed;
            }
        }

        /// <summary>
        /// Enabling records the last document id as the backup starting point before the flag is
        /// set. If that fails, it shows the error (or a no-connection text when SqlExceptionHelper
        /// flags a connection error) and returns false without touching the flag. Disabling goes
        /// straight to setting it.
        /// </summary>
        public bool ChangeIsBalanzaBackUp(bool value)
        {
            if (value)
            {
                try
                {
                    IDataServiceDocumento dataServiceDocumento = Container.Instance.Get<IDataServiceDocumento>();
                    int idUltimoDocumento = dataServiceDocumento.GetLastIdDocumento();
                    dataServiceDocumento.SetUltimoDocumentoBackup(idUltimoDocumento);
                }
                catch (Exception e)
                {
                    string error = e.Message;
                    if (SqlExceptionHelper.IsConnectionException(e))                    
                        error = Strings.Get("sAccionNoPermitidaSinConexion");
                    IViewManager viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessageBox(MessageType.Error, error);
                    return false;
                }
            }
            IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
            dataService.SetIsBalanzaBackup(value);
            return true;
        }

        /// <summary>
        /// Always marks the database as initialized. Disconnecting stores empty strings for the
        /// central IP and database name. The terminal row is saved immediately.
        /// </summary>
        public void ChangeIsConectadoCentral(bool value, string ipCentral, string targetDatabase)
        {
            CurrentTerminal.IsDataBaseInicializada = true;
            CurrentTerminal.IsConectadoCentral = value;
            CurrentTerminal.DireccionIPCentral = value ? ipCentral : "";
            CurrentTerminal.NombreDatabaseCentral = value ? targetDatabase : "";
            IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
            dataService.UpdateTerminal(CurrentTerminal);
        }

        public void StartReplication()
        {
            // Configure must precede Start on the shared Replication instance.
            DRADEVO.Replicacion.Replication.Instance.Configure();
            DRADEVO.Replicacion.Replication.Instance.Start();
        }

        public void StopReplication()
        {
            DRADEVO.Replicacion.Replication.Instance.Stop();
        }

        /// <summary>
        /// On success it validates the terminal's section, clears the new/modified flags and takes
        /// a fresh OldTerminal baseline. On failure OldTerminal keeps the last good configuration.
        /// OnEndProgress always reports true here; the real outcome goes through
        /// IsConfiguredOkChanged.
        /// </summary>
        private void Updater_OnFinished(object sender, IsOkEventArgs e)
        {
            if (e.IsOk)
            {
                AsignarMostradorDefecto(CurrentTerminal);

                CurrentTerminal.IsModified = false;
                CurrentTerminal.IsNew = false;
                if (OldTerminal != null)
                    OldTerminal = CurrentTerminal.Clone();
            }

            SendOnEndProgress();
            SendIsConfiguredOkChanged(e.IsOk);
        }

        /// <summary>
        /// Creates the default system row with taxes included; both permission strings are built by
        /// the same FillTextWithCharacter call.
        /// </summary>
        private void InsertRegistroSistema()
        {
            IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
            Sistema sistema = new Sistema();
            sistema.IsNew = true;
            sistema.IdSistema = Guid.NewGuid();
            sistema.ImpuestosIncluidos = true;
            sistema.IdMonedaPrincipal = 0;
            sistema.TipoNumeracionTiquets = 0;
            sistema.PermisosVenta = HelperString.FillTextWithCharacter("", "1", 30);
            sistema.PermisosSubTotal = HelperString.FillTextWithCharacter("", "1", 30);
            dataService.InsertSistema(sistema);
        }

        /// <summary>
        /// Insertar nuevo terminal en base de datos local.
        /// </summary>
        private Terminal InsertTerminal()
        {
            IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
            // New terminals start standalone as number 1, named after the machine, with a fresh
            // IdBalanza.
            Terminal terminal = new Terminal();
            terminal.IdBalanza = Guid.NewGuid();
            terminal.NombreTerminal = Environment.MachineName;
            terminal.Numero = 1;
            terminal.IdSeccion = 0;
            terminal.IdTipoVenta = 1;
            terminal.TipoConexion = (short)TipoConexionRed.NoConectado;
            terminal.IsConectadoCentral = false;
            terminal.IncluirVentasEnvasadoEnArqueo = true;
            
            // A failure reading the current culture leaves CulturaTeclado null instead of aborting
            // the insert.
            try
            {
                ModelIdioma modelIdioma = new ModelIdioma();
                terminal.CulturaTeclado = modelIdioma.GetCurrentCulture();
            }
            catch
            {
                terminal.CulturaTeclado = null;
            }

            terminal.IsNew = true;
            terminal.IsModified = true;
            dataService.InsertTerminal(terminal);

            return terminal;

        }


        /// <summary>
        /// True as soon as any network scale has an IdBalanza different from this terminal's.
        /// </summary>
        private bool HayClientesRegistrados()
        {
            IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
            IList<Balanza> balanzas = dataService.GetBalanzasRed();
            foreach (Balanza balanza in balanzas)
            {
                if (balanza.IdBalanza != CurrentTerminal.IdBalanza)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// If the terminal's IdSeccion is not among the sections returned, the first section is
        /// assigned and saved. An empty list leaves it unchanged, and errors are shown in a message
        /// box rather than thrown.
        /// </summary>
        private void AsignarMostradorDefecto(Terminal terminal)
        {
            if (terminal == null)
                return;
            try
            {
                IDataServiceArticulo dataService = Container.Instance.Get<IDataServiceArticulo>();
                IList<Seccion> secciones = dataService.GetSecciones(new FiltroSeccion(false));
                bool esValido = false;
                foreach (Seccion seccion in secciones)
                {
                    if (seccion.IdSeccion == terminal.IdSeccion)
                    {
                        esValido = true;
                        break;
                    }
                }
                if (!esValido && secciones.Count > 0)
                {
                    IDataServiceSistema dataService2 = Container.Instance.Get<IDataServiceSistema>();
                    terminal.IdSeccion = secciones[0].IdSeccion;
                    dataService2.UpdateTerminal(terminal);
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        public event EventHandler OnStartProgress;
        private void SendOnStartProgress()
        {
            IsWorking = true;
            if (OnStartProgress != null)
                OnStartProgress(this, new EventArgs());
        }

        public event IsOkEventHandler OnEndProgress;
        private void SendOnEndProgress()
        {
            IsWorking = false;
            if (OnEndProgress != null)
                OnEndProgress(this, new IsOkEventArgs(true));
        }
        /// <summary>
        /// Variant used when a cancelled confirmation must end progress with an explicit result.
        /// </summary>
        private void SendOnEndProgress(bool isOk)
        {
            IsWorking = false;
            if (OnEndProgress != null)
                OnEndProgress(this, new IsOkEventArgs(isOk));
        }

        public event IsOkEventHandler IsConfiguredOkChanged;
        private void SendIsConfiguredOkChanged(bool isOk)
        {
            if (IsConfiguredOkChanged != null)
                IsConfiguredOkChanged(this, new IsOkEventArgs(isOk));
        }
    }
}
