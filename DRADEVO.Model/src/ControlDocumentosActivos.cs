/*
 * Polls the database every three seconds on a worker thread and raises change events for active
 * documents, sellers and item families on the dispatcher of the thread that created the instance.
 * Change detection saves anchors after each successful check, and the data services report whether
 * their data changed since a given anchor. Connection loss can come from the network change event,
 * a failed ping or a SQL connection error, and each one sets ControlConexion.Instance.IsOnLine to
 * false through the same dispatcher. Initialize must run before polling is useful: it resets the
 * anchors, starts the timer and loads the presence-control flag and counter id used by each check.
 */
using DRADEVO.Base;
using System.Data.SqlClient;
using System.Threading;
using System;
using System.Windows.Threading;
using System.Net.NetworkInformation;

namespace DRADEVO.Model
{
    public class ControlDocumentosActivos : NotifyPropertyClass
    {
        #region Miembros

        /// <summary>
        /// The timer and dispatcher captured in the constructor belong to whichever thread runs
        /// this initializer, so events raised by this instance are delivered on that thread.
        /// </summary>
        public static readonly ControlDocumentosActivos Instance = new ControlDocumentosActivos();

        private Dispatcher dispatcher = null;
        private DispatcherTimer timer;
        /// <summary>
        /// Set by the timer tick and cleared through the dispatcher, so it is only read and written
        /// on the dispatcher thread; it keeps at most one check running at a time.
        /// </summary>
        private bool isTesting = false;
        private bool isControlPresenciaEnabled = false;
        private int idMostrador = 0;
        /// <summary>
        /// Anchors from the last successful check: anchorServer for active documents and entry
        /// records, anchorLocal for system, sellers and families. Both are zero after Initialize.
        /// </summary>
        private long anchorServer = 0;
        private long anchorLocal = 0;

        private IDataServiceDocumento dataServiceDoc = null;
        private IDataServiceRegistroEntrada dataServiceRegistroEntrada = null;
        private IDataServiceUsuario dataServiceUsuario = null;
        private IDataServiceSistema dataServiceSistema = null;
        private IDataServiceArticulo dataServiceArticulo = null;

        #endregion

        #region Eventos

        public event System.EventHandler OnDocumentoActivoChanged;
        public event System.EventHandler OnVendedoresChanged;
        public event System.EventHandler OnArticulosChanged;

        #endregion

        #region Constructor

        public ControlDocumentosActivos()
        {
            timer = new DispatcherTimer();
            // A tick that finds a check still running or the connection offline does nothing.
            timer.Interval = new TimeSpan(0, 0, 3);
            timer.Tick += new EventHandler(timer_Comprobacion);

            dispatcher = Dispatcher.CurrentDispatcher;

            dataServiceDoc = Container.Instance.Get<IDataServiceDocumento>();
            dataServiceRegistroEntrada = Container.Instance.Get<IDataServiceRegistroEntrada>();
            dataServiceUsuario = Container.Instance.Get<IDataServiceUsuario>();
            dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
            dataServiceArticulo = Container.Instance.Get<IDataServiceArticulo>();

            //Capturar el evento de cambio en la red
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
        }

        /// <summary>
        /// Raised on a non-UI thread, so the change to IsOnLine is posted at Send priority, ahead
        /// of pending normal work on the dispatcher. Only the loss of the network is handled;
        /// regaining it does not set IsOnLine back to true here, and nothing is done in
        /// no-connection mode.
        /// </summary>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            try
            {
                if (ControlConexion.Instance.IsSinConexion)
                    return;

                 if (!e.IsAvailable && ControlConexion.Instance.IsOnLine)
                    dispatcher.BeginInvoke(DispatcherPriority.Send, new ThreadStart(() =>
                    {
                        ControlConexion.Instance.IsOnLine = false;
                    }));
            }
            catch
            { }
        }

        #endregion

        #region Métodos

        public void Initialize()
        {
            // Zero anchors make the first check ask every service for changes since anchor 0.
            anchorServer = 0;
            anchorLocal = 0;

            timer.Stop();

            // In no-connection mode the timer stays stopped, so no events are raised until
            // Initialize is called again.
            if (!ControlConexion.Instance.IsSinConexion)
                timer.Start();

            isControlPresenciaEnabled = dataServiceSistema.GetSistema().UsarControlPresencia;
            idMostrador = dataServiceSistema.GetTerminal().IdSeccion;
        }

        /// <summary>
        /// Detiene el timer. 
        /// </summary>
        public void Stop()
        {
            timer.Stop();
        }

        /// <summary>
        /// Runs on a thread-pool thread queued by timer_Comprobacion; the state argument is unused.
        /// </summary>
        protected void ComprobarDocumentos(object state)
        {
            try
            {
                if (!ControlConexion.Instance.IsOnLine)
                    return;

                //Ping rápido al servidor.
                if (!string.IsNullOrEmpty(ControlConexion.Instance.IPServidor))
                {
                    Ping pingSender = new Ping();
                    // Ping.Send blocks this worker thread until a reply or timeout. A non-success
                    // status ends the check without touching the anchors, and the return still
                    // runs the finally block, so isTesting is cleared.
                    PingReply reply = pingSender.Send(ControlConexion.Instance.IPServidor);
                    if (reply.Status != IPStatus.Success && ControlConexion.Instance.IsOnLine)
                    {
                        dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            ControlConexion.Instance.IsOnLine = false;
                        }));
                        return;
                    }

                }

                // The new anchors are read before any dirty check, so a change made while the
                // checks run falls after both anchors: it may be reported in this pass and again
                // in the next, but it is not missed.
                long localAnchorServer = dataServiceDoc.GetNewAnchor(true);
                long localAnchorLocal = dataServiceUsuario.GetNewAnchor();
                bool isSistemaDirty = dataServiceSistema.IsSistemaDirty(anchorLocal);
                // A system change can switch presence control on or off, so the flag is reloaded
                // here before it picks which seller check runs below.
                if (isSistemaDirty)
                {
                    isControlPresenciaEnabled = dataServiceSistema.GetSistema().UsarControlPresencia;
                    SendVendedoresChanged();
                }

                bool documentosResult = dataServiceDoc.IsDocumentoActivoDirty(anchorServer);
                if (documentosResult)
                    SendDocumentosChanged();

                // With presence control, sellers count as changed when active entry records
                // changed since anchorServer; otherwise the seller list is checked against
                // anchorLocal. OnVendedoresChanged can be raised twice in one pass if the system
                // was also dirty.
                if (isControlPresenciaEnabled)
                {
                    bool isRegistrosDirty = dataServiceRegistroEntrada.IsRegistroEntradaActivosDirty(anchorServer, true);
                    if (isRegistrosDirty)
                        SendVendedoresChanged();
                }
                else
                {
                    bool isVendedoresDirty = dataServiceUsuario.IsListaVendedoresDirty(anchorLocal);
                    if (isVendedoresDirty)
                        SendVendedoresChanged();
                }

                bool isFamiliasDirty = dataServiceArticulo.IsListaFamiliasDirty(idMostrador, anchorLocal);
                if (isFamiliasDirty)
                    SendArticulosChanged();

                // Anchors advance only when every check above completed; after an exception they
                // keep their old values and the next pass rechecks the same span.
                anchorServer = localAnchorServer;
                anchorLocal = localAnchorLocal;
            }
            catch (Exception ex)
            {
                // Only connection errors change IsOnLine; any other exception is dropped and
                // polling goes on at the next tick.
                if (ControlConexion.Instance.IsOnLine && SqlExceptionHelper.IsConnectionException(ex))
                {
                    dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        ControlConexion.Instance.IsOnLine = false;
                    }));
                }
            }
            finally
            {
                // Posted at Normal priority after any change events queued in this pass, so those
                // handlers run before the timer, at its lower priority, can start another check.
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    isTesting = false;
                }));
            }
        }

        /// <summary>
        /// Marshals the event to the dispatcher thread, where the handler list is read; an
        /// exception from a handler is swallowed and stops the later handlers of the same event.
        /// Public, so other code can force a refresh.
        /// </summary>
        public void SendDocumentosChanged()
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                try
                {
                    if (OnDocumentoActivoChanged != null)
                        OnDocumentoActivoChanged(this, new EventArgs());
                }
                catch { }
            }));
        }

        /// <summary>
        /// Same marshalling and exception handling as SendDocumentosChanged.
        /// </summary>
        public void SendVendedoresChanged()
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                try
                {
                    if (OnVendedoresChanged != null)
                        OnVendedoresChanged(this, new EventArgs());
                }
                catch { }
            }));
        }

        /// <summary>
        /// Private counterpart of the two above, raised only from ComprobarDocumentos.
        /// </summary>
        private void SendArticulosChanged()
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                try
                {
                    if (OnArticulosChanged != null)
                        OnArticulosChanged(this, new EventArgs());
                }
                catch { }
            }));
        }

        #endregion

        #region Eventos

        /*
         * NOTA IMPORTANTE: 
         * Se debe ejecutar en un Thread separado, fuera del DispatcherTimer, ya que este a su vez
         * puede lanzar otros métodos que vuelvan lanzar el timer de comprobación...
         * 
         */
        private void timer_Comprobacion(object sender, EventArgs e)
        {
            // isTesting is set on the dispatcher thread before the work is queued, so later ticks
            // skip while the worker runs; the worker clears it through the dispatcher when done.
            if (!isTesting && ControlConexion.Instance.IsOnLine)
            {
                isTesting = true;
                ThreadPool.QueueUserWorkItem(new WaitCallback(ComprobarDocumentos));
            }
        }

        #endregion
    }
}
