/*
 * Connects this terminal to a central replication server using background threads, while all UI
 * work stays on the thread that created the model. LoadTargetDataBasesCentral queues a lookup of
 * the central's target databases and reports the result through OnTargetDatabasesCaptured. The two
 * initialization entry points queue a copy from central to local or from local to central, and
 * each ends by raising OnInicializacionFinalizada. Worker code never touches the view or the
 * terminal directly. The wait cursor, messages, terminal updates and events are posted through the
 * Dispatcher captured in the constructor, so they run later on that thread in the order they were
 * posted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using DRADEVO.Replicacion;
using DRADEVO.Base;
using DRADEVO.Recursos;
using DRADEVO.Entities;
using System.Threading;
using System.ServiceModel;

namespace DRADEVO.Model
{
    #region Clases auxiliares

    /// <summary>
    /// Carries the result of a target-database lookup. The constructor copies the list, so later
    /// changes to the caller's list do not reach handlers.
    /// </summary>
    public class TargetDatabasesCapturedEventArgs : EventArgs
    {
        public TargetDatabasesCapturedEventArgs(bool isOk, List<string> targetDatabases)
        {
            IsOk = isOk;
            TargetDatabases = new List<string>(targetDatabases);
        }

        public bool IsOk { get; set; }
        public List<string> TargetDatabases { get; set; }
    }
    /// <summary>
    /// Bundles the three arguments of an initialization request into the single state object that
    /// ThreadPool.QueueUserWorkItem passes to the worker method.
    /// </summary>
    public class InfoInicializacion
    {
        public string IPCentral { get; set; }
        public string TargetDatabase { get; set; }
        public Terminal Terminal { get; set; }
    }

    #endregion

    public class ModelConexionCentral : NotifyPropertyClass
    {
        /// <summary>
        /// Dispatcher of the thread that constructed the model. Every UI-facing step is posted to
        /// it from the pool threads.
        /// </summary>
        private Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// The model must be constructed on the UI thread, because CurrentDispatcher returns the
        /// dispatcher of whichever thread runs this constructor.
        /// </summary>
        public ModelConexionCentral()
        {
            this.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }

        #region Peticiones a los clientes

        /// <summary>
        /// Returns at once. The lookup runs on a pool thread, and its outcome arrives only through
        /// OnTargetDatabasesCaptured.
        /// </summary>
        public void LoadTargetDataBasesCentral(string ipCentral)
        {
            ThreadPool.QueueUserWorkItem(DoLoadTargetDabases, ipCentral);
        }

        private void DoLoadTargetDabases(object state)
        {
            string ipCentral = state as string;
            // A null or empty address does nothing at all: no cursor, no event and no message.
            if (!string.IsNullOrEmpty(ipCentral))
            {
                List<string> databases = new List<string>();
                try
                {
                    this.ShowCursorEspera(Strings.Get("sConexionConCentral"), true);

                    IReplicationService replicationService = new ServiceFactoryRemote().GetService(ipCentral);
                    // When no service is returned, the list stays empty and the lookup is still
                    // reported as successful.
                    if (replicationService != null)
                    {
                        databases = replicationService.GetTargetDatabases();
                    }

                    // The event is queued before the cursor is hidden, so handlers run while the
                    // wait cursor is still shown.
                    this.SendOnTargetDatabasesCaptured(true, databases);
                    this.ShowCursorEspera("", false);
                }
                catch (Exception ex)
                {
                    // On failure the order is reversed: the cursor is hidden first, then the event
                    // carries false with whatever list was obtained, then the message box appears.
                    this.ShowCursorEspera("", false);
                    this.SendOnTargetDatabasesCaptured(false, databases);

                    string errorMessage = ex.Message;
                    // Unreachable-endpoint errors are replaced with a localized text followed by
                    // the service address built from the IP. Any other error shows its own
                    // message.
                    if (this.IsConnectionException(ex))
                    {
                        errorMessage = Strings.Get("sNoSeHaPodidoConectarConLaCentral") + Environment.NewLine +
                            String.Format("http://{0}:8021/ReplicationService", ipCentral);
                    }

                    this.ShowMessage(errorMessage);
                }
            }
        }

        #endregion

        #region Eventos

        public event EventHandler<TargetDatabasesCapturedEventArgs> OnTargetDatabasesCaptured;
        /// <summary>
        /// Handlers are invoked on the dispatcher thread. If no handler is attached at the time of
        /// the call, nothing is queued.
        /// </summary>
        private void SendOnTargetDatabasesCaptured(bool isOk, List<string> databases)
        {
            if (this.OnTargetDatabasesCaptured != null)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(
                    delegate()
                    {
                        this.OnTargetDatabasesCaptured(this, new TargetDatabasesCapturedEventArgs(isOk, databases));
                    }));
            }
        }

        /// <summary>
        /// Returns immediately. OnInicializacionFinalizada later reports true only when the
        /// replication step returned 0 and no exception was thrown.
        /// </summary>
        public void InicializarLocalFromCentral(string ipCentral, string targetDataBase, Terminal currentTerminal)
        {
            // inicializar la base de datos local desde la central en background
            InfoInicializacion info = new InfoInicializacion()
            {
                IPCentral = ipCentral,
                TargetDatabase = targetDataBase,
                Terminal = currentTerminal
            };

            ThreadPool.QueueUserWorkItem(DoInicializarLocalFromCentral, info);
        }

        /// <summary>
        /// Runs on a pool thread in four steps. It stops replication on the other scales in the
        /// network, copies the central database into the local one, updates the terminal, and then
        /// asks the other scales to reinitialize their data and waits for them.
        /// </summary>
        private void DoInicializarLocalFromCentral(object state)
        {
            ShowCursorEspera(Strings.Get("sInicializandoDesdeCentral"), true);

            var info = state as InfoInicializacion;

            int successCode = 0;

            try
            {
                IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();

                // This terminal's own scale is skipped in both loops, so the commands are never
                // sent to this machine.
                var idBalanza = dataService.GetTerminal().IdBalanza;
                var listBalanzas = dataService.GetBalanzasRed();

                // Replication on the other scales is stopped before the local copy starts.
                // DetenerReplicacionCliente swallows its errors, so one unreachable scale does not
                // abort the run.
                foreach (var b in listBalanzas)
                {
                    if (b.IdBalanza != idBalanza)
                    {
                        DetenerReplicacionCliente(b);
                    }
                }

                successCode = Replication.Instance.InitializeLocalFromCentral(info.IPCentral, info.TargetDatabase);

                // Any nonzero code skips the terminal update and the client requests, and the
                // finally block then reports failure.
                if (successCode == 0)
                {
                    // This is only queued to the UI thread here; it runs after this worker has
                    // moved on.
                    this.ActualizarTerminal(info.Terminal, info.IPCentral, info.TargetDatabase);

                    var dicClientes = new Dictionary<Balanza, bool>();

                    // One identifier is shared by every client request. It is used later to ask
                    // each scale whether this operation has finished.
                    var idOperacion = System.Guid.NewGuid();

                    foreach (var b in listBalanzas)
                    {
                        if (b.IdBalanza != idBalanza)
                        {
                            var result = InicializarDatosCliente(b, idOperacion);

                            // Only scales that accepted the request are tracked, and each starts
                            // as not finished.
                            if (result)
                            {
                                dicClientes.Add(b, false);
                            }
                        }
                    }

                    //Esperar 2 minutos o a que terminen todas las peticiones
                    var areAllTrue = false;
                    var dtm = System.DateTime.Now;
                    var startTime = dtm.Ticks;

                    // Polls every 5 seconds until all tracked scales report finished or more than
                    // 2 minutes have passed since the start. The time check happens before each
                    // sleep, so a pass starting just under 2 minutes still sleeps and polls once
                    // more, giving about 2 minutes 5 seconds at worst. With no tracked scales the
                    // loop still runs once: it sleeps 5 seconds and then finds nothing pending.
                    while (!areAllTrue && ((System.TimeSpan.FromTicks(System.DateTime.Now.Ticks - startTime)).TotalMinutes <= 2))
                    {
                        System.Threading.Thread.Sleep(5000);

                        //Comprobar respuesta de clientes
                        var listClientes = new System.Collections.Generic.List<Balanza>(dicClientes.Keys);

                        foreach (var c in listClientes)
                        {
                            if (!dicClientes[c])
                            {
                                var cliente = new RemoteControlClient(c.DireccionIP);

                                // A failed query leaves that scale pending, so it is asked again
                                // on the next pass. The client is closed after every attempt.
                                try
                                {
                                    //Preguntar por respuesta (id operación, True o False), actualizar diccionario en caso de true
                                    var result = cliente.Service.IsOperacionFinalizada(idOperacion);

                                    if (result)
                                    {
                                        dicClientes[c] = true;
                                    }
                                }
                                catch
                                {
                                }
                                finally
                                {
                                    cliente.CloseService();
                                }
                            }
                        }

                        areAllTrue = true;

                        // areAllTrue stays true only if every tracked scale has reported finished.
                        foreach (var b in dicClientes.Values)
                        {
                            if (!b)
                            {
                                areAllTrue = false;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including those from the data service lookups, turns the result
                // into failure and shows its message.
                successCode = -1;
                this.ShowMessage(ex.Message);
            }
            finally
            {
                // Runs in every case, so the cursor is always removed and the completion event is
                // always queued. The reported result comes only from successCode, not from whether
                // the scales answered in time.
                this.ShowCursorEspera("", false);
                SendInicializacionFinalizada(successCode == 0);
            }
        }

        /// <summary>
        /// Best effort: any error is ignored, so the caller continues with the remaining scales.
        /// </summary>
        private void DetenerReplicacionCliente(Balanza balanza)
        {
            var cliente = new RemoteControlClient(balanza.DireccionIP);

            try
            {
                cliente.Service.DetenerReplicacionCliente();
            }
            catch 
            {
            }
            finally
            {
                if (cliente != null)
                {
                    cliente.CloseService();
                }
            }
        }

        /// <summary>
        /// Returns the scale's own answer, or false when the call throws. A false result keeps that
        /// scale out of the wait loop.
        /// </summary>
        private bool InicializarDatosCliente(Balanza balanza, Guid idOperacion)
        {
            var cliente = new RemoteControlClient(balanza.DireccionIP);

            try
            {
                return cliente.Service.InicializarDatosCliente(idOperacion);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (cliente != null)
                {
                    cliente.CloseService();
                }
            }
        }

        /// <summary>
        /// Follows the same flow as InicializarLocalFromCentral, but copies local data to the
        /// central and sends no requests to other scales.
        /// </summary>
        public void InicializarCentralFromLocal(string ipCentral, string targetDataBase, Terminal currentTerminal)
        {
            // inicializar la base de datos central desde la local en background
            InfoInicializacion info = new InfoInicializacion()
            {
                IPCentral = ipCentral,
                TargetDatabase = targetDataBase,
                Terminal = currentTerminal
            };

            ThreadPool.QueueUserWorkItem(DoInicializarCentralFromLocal, info);
        }

        private void DoInicializarCentralFromLocal(object state)
        {
            ShowCursorEspera(Strings.Get("sInicializandoCentral"), true);

            var info = state as InfoInicializacion;

            int successCode = 0;

            try
            {
                successCode = Replication.Instance.InitializeCentralFromLocal(info.IPCentral, info.TargetDatabase);

                if (successCode == 0)
                {
                    // Actualizar el terminal indicando que es cliente
                    this.ActualizarTerminal(info.Terminal, info.IPCentral, info.TargetDatabase);
                }
            }
            catch (Exception ex)
            {
                successCode = -1;
                this.ShowMessage(ex.Message);
            }
            finally
            {
                this.ShowCursorEspera("", false);
                SendInicializacionFinalizada(successCode == 0);
            }
        }
        /// <summary>
        /// Unlike ActualizarTerminal, this saves synchronously on the calling thread after clearing
        /// the central address and database name.
        /// </summary>
        public void DesconectarCentral(Terminal terminal)
        {
            terminal.IsConectadoCentral = false;
            terminal.DireccionIPCentral = "";
            terminal.NombreDatabaseCentral = "";

            IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
            dataService.UpdateTerminal(terminal);
        }
        /// <summary>
        /// The handler check happens inside the delegate, so a handler attached before the
        /// dispatcher runs it still receives the result.
        /// </summary>
        private void SendInicializacionFinalizada(bool value)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(
                    delegate() 
                    {
                        if (this.OnInicializacionFinalizada != null)
                        {
                            this.OnInicializacionFinalizada(this, new IsOkEventArgs(value));
                        }
                    }));
        }

        public event IsOkEventHandler OnInicializacionFinalizada;

        /// <summary>
        /// Runs on the dispatcher thread. A terminal with section 0 is given the first section from
        /// the article service before it is saved. The completion event is posted later from the
        /// same worker, so this update runs before OnInicializacionFinalizada handlers.
        /// </summary>
        private void ActualizarTerminal(Terminal terminal, string ipCentral, string targetDatabase)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(
                delegate()
                {
                    terminal.IsConectadoCentral = true;
                    terminal.DireccionIPCentral = ipCentral;
                    terminal.NombreDatabaseCentral = targetDatabase;
                    terminal.IsDataBaseInicializada = true;

                    if (terminal.IdSeccion == 0)
                    {
                        var svcArticulo = Container.Instance.Get<IDataServiceArticulo>();
                        terminal.IdSeccion = svcArticulo.GetIdPrimeraSeccion();
                    }

                    IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
                    dataService.UpdateTerminal(terminal);
                }));
        }

        /// <summary>
        /// With show true, the wait cursor is activated with the caption and a localized
        /// please-wait text. With false, the cursor is cleared and the caption is ignored.
        /// </summary>
        private void ShowCursorEspera(string caption, bool show)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(
                    delegate()
                    {
                        IViewManager viewManager = Container.Instance.Get<IViewManager>();
                        if (show)
                        {
                            viewManager.ActivarCursorEspera(caption, Strings.Get("sEsperePorFavor") + "...");
                        }
                        else
                        {
                            viewManager.DesactivarCursorEspera();
                        }
                    }));
        }

        private void ShowMessage(string message)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(
                delegate()
                {
                    IViewManager viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessageBox(MessageType.Information, message);
                }));
        }

        /// <summary>
        /// Only the exception's own type is checked, not its inner exceptions. These three WCF
        /// types count as connection failures.
        /// </summary>
        private bool IsConnectionException(Exception ex)
        {
            if (ex is EndpointNotFoundException || ex is AddressAccessDeniedException || ex is ChannelTerminatedException)
                return true;

            return false;
        }

        #endregion
    }
}
