/*
 * Tracks whether the terminal can reach its database server and tells the rest of the program when
 * that changes. Initialize reads the terminal's connection type. Only a network client really
 * probes the server, through a network check, a ping and a SQL open; server and standalone
 * terminals are treated as online. Every change goes through the IsOnLine setter. When the state
 * drops from true to false, the setter shows one warning, starts a ModelTestConnection retry and
 * raises OnConnectionChanged and PropertyChanged. When the retry reports the server available, its
 * handler sets IsOnLine back to true and closes any warning still open. Until Initialize runs,
 * IsOnLine reads false, and no warning appears unless UIDispatcher has been set.
 */
using System;
using System.Net.NetworkInformation;
using System.Data.SqlClient;
using System.Data;
using DRADEVO.Base;
using DRADEVO.Recursos;
using DRADEVO.Entities;


namespace DRADEVO.Model
{
    public class ControlConexion : NotifyPropertyClass
    {
        bool isOnLine;
        bool isClienteRed;
        bool isSinConexion;
        bool isServidorRed;

        string ipServidor;

        /// <summary>
        /// Retry probe. Initialize sets it only for network clients, and CreateTestConnection
        /// builds it lazily if IsOnLine drops while it is still null.
        /// </summary>
        IModelTestConnection testConnection;

        /// <summary>
        /// Count of disconnection warnings currently open. ShowMessageDesconexion opens one only
        /// while this is 0, and vm_OnMessageBoxClosed lowers it again, so repeated drops do not
        /// stack warnings.
        /// </summary>
        int numAvisos;
        
        #region singleton

        public static readonly ControlConexion Instance = new ControlConexion();
        
        #region evento OnConnectionChanged

        public event EventHandler<ConnectionChangedEventArgs> OnConnectionChanged;
        
        #endregion

        /// <summary>
        /// Dispatcher del hilo gráfico. Esta propiedad tiene que valerse en el método initialize del main.
        /// Para que se puedan lanzar mensajes sobre las pantallas desde el hilo secundario.
        /// </summary>
        public System.Windows.Threading.Dispatcher UIDispatcher { get; set; }

        #endregion
        #region constructor

        public ControlConexion()
        {
        }

        #endregion

        public void Initialize()
        {
            // Resets the counter so a new initialization starts with no warning counted as open.
            this.numAvisos = 0;
            Terminal terminal = null;

            // Any failure here, including GetTerminal returning null, is swallowed and handled as
            // having no terminal, which leads to the standalone branch below.
            try
            {
                IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
                terminal = dataService.GetTerminal();
                ipServidor = terminal.DireccionIPServidor;
            }
            catch 
            { 
                terminal = null; 
            }

            if (terminal != null && terminal.TipoConexion == Terminal.CLIENTE_RED) 
            {
                // The role flags are cleared before IsOnLine is assigned because the setter
                // returns without doing anything while IsServidorRed or IsSinConexion is true.
                this.IsClienteRed = true;
                this.IsServidorRed = false;
                this.IsSinConexion = false;

                string connectionString = Container.Instance.Get<ISharedConnectionFactory>().GetSharedConnectionString();
                // On a first call isOnLine starts false. A false result therefore shows no warning
                // and fires no OnConnectionChanged, only PropertyChanged, while a true result
                // fires OnConnectionChanged with (false, true).
                this.IsOnLine = GetEstadoConexion(connectionString);

                //construye el objeto para comprobar de forma automática hasta que la conexión se restablezca                
                this.testConnection = new ModelTestConnection(connectionString, terminal.DireccionIPServidor);
                // The retry is started here only when the first check failed, because the setter
                // starts it only on a true-to-false change.
                this.testConnection.OnConnectionAvailable += new EventHandler(testConnection_OnConnectionAvailable);

                if (!this.IsOnLine)
                    this.testConnection.Start(5);
            }
            else
            {
                // This runs before the role flags below are updated, so the setter's early-return
                // test sees the flags left over from before this call; on a first call all are
                // false and the value is stored.
                this.IsOnLine = true;
                this.IsClienteRed = false;
                // Example: a failed terminal read gives IsOnLine true, IsClienteRed false,
                // IsServidorRed false and IsSinConexion true.
                this.IsServidorRed = (terminal != null && terminal.TipoConexion == Terminal.SERVIDOR_RED);
                this.IsSinConexion = (terminal == null || terminal.TipoConexion == Terminal.SIN_CONEXION);
                this.testConnection = null;
            }
        }

        /// <summary>
        /// Runs three checks in order (network interface, ping, SQL open) and returns false at the
        /// first that fails. It returns true only if the connection reaches the Open state. An
        /// empty ipServidor skips the ping, so the result then rests on the SQL open alone.
        /// </summary>
        bool GetEstadoConexion(string connectionString)
        {
            //Comprueba que el ordenador tenga tarjeta de red y esté conectado:
            bool isNetAvailable = NetworkInterface.GetIsNetworkAvailable();
            
            if (!isNetAvailable) 
            {
                return false;
            }
            // Comprueba si a través del ping anda bien el servidor        
            if (!string.IsNullOrEmpty(ipServidor))
            {
                Ping ping = new Ping();
                // Uses the Ping class's default timeout; any status other than Success counts as
                // offline.
                PingReply respuesta = ping.Send(ipServidor);

                if (respuesta.Status != IPStatus.Success)
                    return false;
            }
            // Comprueba si a través de una conexión de Base de Datos tiene conexión con el servidor
            using (SqlConnection sqlConnection = new SqlConnection(connectionString))
            {
                try
                {
                    // Any exception from Open is treated as offline, and the using block disposes
                    // the connection afterwards.
                    sqlConnection.Open();
                    return sqlConnection.State == ConnectionState.Open;
                }
                catch 
                {
                    return false;
                }
            }
        }
     
        /// <summary>
        /// Raised by the retry probe. The warning is closed only when numAvisos shows one is still
        /// open.
        /// </summary>
        void testConnection_OnConnectionAvailable(object sender, EventArgs e)
        {
            this.IsOnLine = true;

            if (numAvisos > 0)
            {
                IViewManager vm = Container.Instance.Get<IViewManager>();
                vm.CloseMessageBox();
            }
        }

        #region propiedades

        public string IPServidor
        {
            get { return ipServidor; }
        }

        public bool IsOnLine
        {
            get
            {
                return this.isOnLine;
            }
            set
            {
                try
                {
                    // Server and standalone terminals ignore every assignment, so their value
                    // stays as it was when these flags were set.
                    if (this.IsServidorRed || this.IsSinConexion)
                        return;

                    bool oldValue = this.isOnLine;
                    this.isOnLine = value;

                    // Each of the two steps has its own catch, so a failing warning does not stop
                    // the retry from starting.
                    if (oldValue && !this.isOnLine)
                    {
                        try
                        {
                            this.ShowMessageDesconexion();
                        }
                        catch
                        {
                        }

                        try
                        {
                            // The probe is built lazily, rereading the server IP and the shared
                            // connection string.
                            if (testConnection == null)
                                CreateTestConnection();

                            this.testConnection.Start(5);
                        }
                        catch
                        {
                        }
                    }

                    // OnConnectionChanged fires only on a real change. PropertyChanged for
                    // IsOnLine is raised on every assignment that passes the role check, even when
                    // the value is unchanged.
                    if (oldValue != this.isOnLine)
                        this.SendConnectionChanged(oldValue, this.isOnLine);

                    this.SendPropertyChanged("IsOnLine");
                }
                catch 
                {
                }
            }
        }

        /// <summary>
        /// Has no error handling of its own; an exception here reaches the catch around Start in
        /// the IsOnLine setter and leaves the probe unstarted.
        /// </summary>
        void CreateTestConnection()
        {
            IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
            this.ipServidor = dataService.GetTerminal().DireccionIPServidor;
            string connectionString = Container.Instance.Get<ISharedConnectionFactory>().GetSharedConnectionString();
            this.testConnection = new ModelTestConnection(connectionString, this.ipServidor);
            this.testConnection.OnConnectionAvailable += new EventHandler(testConnection_OnConnectionAvailable);
        }

        public bool IsClienteRed
        {
            get
            {
                return isClienteRed;
            }
            set
            {
                isClienteRed = value;
                this.SendPropertyChanged("IsClienteRed");
                this.SendPropertyChanged("IsServidorRed");
            }
        }

        public bool IsServidorRed
        {
            get
            {
                return isServidorRed;
            }
            set
            {
                isServidorRed = value;
                this.SendPropertyChanged("IsServidorRed");
                this.SendPropertyChanged("IsClienteRed");
            }
        }

        public bool IsSinConexion
        {
            get
            {
                return isSinConexion;
            }
            set
            {
                isSinConexion = value;
                this.SendPropertyChanged("IsSinConexion");
            }
        }
        #endregion

        void ShowMessageDesconexion()
        {
            // The warning is shown only when called on the UI thread; from any other thread
            // nothing is shown and the counter stays as it is. A null UIDispatcher throws here,
            // and the caller's catch swallows it.
            if (UIDispatcher.CheckAccess())
            {
                if (this.numAvisos == 0)
                {
                    this.numAvisos += 1;

                    IViewManager vm = Container.Instance.Get<IViewManager>();
                    // The close handler is subscribed once per shown warning and removed when that
                    // warning closes, so each warning is counted down once.
                    vm.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(vm_OnMessageBoxClosed);
                    vm.ShowMessageBox(MessageType.Warning, Strings.Get("sSeHaPerdidoConexionServ"), Strings.Get("sSeHaPasadoAModoLocal"));
                }
            }
        }

        void vm_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            this.numAvisos -= 1;

            IViewManager vm = Container.Instance.Get<IViewManager>();
            // A new delegate for the same instance method compares equal, so this removes the
            // subscription added in ShowMessageDesconexion.
            vm.OnMessageBoxClosed -= new EventHandler<MessageBoxClosedEventArgs>(vm_OnMessageBoxClosed);
        }

        #region OnConnectionChanged

        void SendConnectionChanged(bool oldValue, bool newValue)
        {
            if (OnConnectionChanged != null)
                this.OnConnectionChanged(this, new ConnectionChangedEventArgs(oldValue, newValue));
        }

        #endregion


    }
}
