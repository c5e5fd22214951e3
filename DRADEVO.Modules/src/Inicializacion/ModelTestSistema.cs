/*
 * Runs the startup system check on a thread-pool thread and reports a single ResultTestSistema
 * through OnTestSistemaFinished, raised on the inherited Dispatcher. The checks run in a fixed
 * order and stop at the first failure: terminal registration, then a back-office shortcut to Ok,
 * then the IsConfigured app setting, then the local database. The database step can retry against
 * local SQL servers and rewrite the LocalConnection entry; it is followed by the SharedConnection
 * entry and the terminal's presence in the database. An unexpected exception shows a warning box
 * instead, and UnknownError is reported only once that box is closed.
 */
using System;
using System.Windows.Threading;
using System.Threading;
using System.Configuration;
using System.Runtime.CompilerServices;
using DRADEVO.Utils;
using DRADEVO.Base;
using System.Data.SqlClient;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Inicializacion
{
    public class ModelTestSistema : ModelBackground, IModelTestSistema
    {
        #region Variables locales
        // Segundos que se reintenta cada prueba de conexión con el servidor SQL
        private const int TIMEOUT_CONEXION = 10;
        // Guardamos el id del mensaje box para
        private Guid idMsgBoxErrorInesperado;
        #endregion

        #region Propiedades
        private IViewManager ViewManager
        {
            get
            {
                // Resolved from the container on every access rather than cached, so both the
                // catch block and the close handler get whatever instance is registered at that
                // moment.
                return Container.Instance.Get<IViewManager>();
            }
        }
        #endregion

        #region Methods
        public void Execute()
        {
            // Returns at once; the outcome arrives only through OnTestSistemaFinished, whose
            // handlers are read when the dispatched call runs.
            ThreadPool.QueueUserWorkItem(new WaitCallback(DoTest));
        }

        private void DoTest(object state)
        {
            try
            {
                RegistroTerminal registro= new RegistroTerminal();
                bool terminalRegistrado = registro.IsTerminalRegistrado();
                // An unregistered terminal ends the test before any configuration file or database
                // is touched.
                if (!terminalRegistrado)
                {
                    SendTestSistemaFinished(ResultTestSistema.LicenseInvalid);
                    return;
                }

                // Si es configuracion gerente del TPV no realizamos el resto de comprobaciones
                if(HelperConfigManager.IsBackOffice)
                {
                    SendTestSistemaFinished(ResultTestSistema.Ok);
                    return; // EXIT
                }

                // Comprobamos si la BD esta configurada
                string strConfigured = ConfigurationManager.AppSettings["IsConfigured"];
                // The comparison ignores case, so "True" or "TRUE" count as configured, while a
                // missing key, "1" or "yes" give DatabaseNotConfigured.
                bool configured = !string.IsNullOrEmpty(strConfigured) && strConfigured.ToLower().Equals("true");
                if (!configured)
                {
                    SendTestSistemaFinished(ResultTestSistema.DatabaseNotConfigured);
                    return; // EXIT
                }

                // Comprobamos la conexion con el servidor SQL
                ResultTestSistema result = ComprobarConexionesBasedatos();
                // The terminal lookup uses the data service, so it only runs once both connection
                // checks have returned Ok.
                if (result == ResultTestSistema.Ok)
                    result = ComprobarTerminal();

                SendTestSistemaFinished(result);
            }
            catch (Exception ex)
            {
                // Mostramos el error inesperado
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    // The handler is attached only when an error box is shown and detached when
                    // that box closes, so it never stays subscribed after that.
                    ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                    idMsgBoxErrorInesperado = ViewManager.ShowMessageBox(MessageType.Warning, ex.Message);
                }));
            }
        }

        void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            // Only the error box detaches the handler and reports UnknownError; other boxes closed
            // first are passed over.
            if (idMsgBoxErrorInesperado == e.IdMessageBox)
            {
                ViewManager.OnMessageBoxClosed -= new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                // Raised from whichever thread fires the close event, and still marshalled through
                // the Dispatcher by SendTestSistemaFinished.
                SendTestSistemaFinished(ResultTestSistema.UnknownError);
            }
        }

        private ResultTestSistema ComprobarConexionesBasedatos()
        {
            // Example: the configured DataSource is a remote host that cannot be reached, giving
            // ErrorServerConnection. It is not a local server, so each local server is tried in
            // turn; the first one that answers Ok is saved and then the shared check runs. If none
            // answers, the result is LocalConnectionInvalid. If the failing DataSource is itself
            // local, ErrorServerConnection is returned without any retry.
            string stringConnection = GetStringConnection(true);
            ResultTestSistema result = ComprobarConexionBasedatos(stringConnection);
            switch (result)
            {
                case ResultTestSistema.ErrorServerConnection:
                    // Si el servidor no es un servidor SQL local probamos con los servidores SQL locales
                    SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder(stringConnection);
                    if (!HelperSqlServer.ExistsLocalSQLServer(scsb.DataSource))
                    {
                        foreach (string sqlServer in HelperSqlServer.GetLocalSQLServers())
                        {
                            scsb.DataSource = sqlServer;
                            // Only DataSource is replaced; the catalog and credentials from the
                            // configured string are kept for every candidate.
                            result = ComprobarConexionBasedatos(scsb.ConnectionString);
                            if (result == ResultTestSistema.Ok)
                            {
                                // Saving before the shared check means a later start connects
                                // straight to the server that worked, whatever the shared check
                                // returns.
                                SaveConnectionString(true, scsb.ConnectionString);
                                result = TestSharedConnection();
                                return result;
                            }
                        }
                        return ResultTestSistema.LocalConnectionInvalid;
                    }
                    else
                        return ResultTestSistema.ErrorServerConnection;
                // DatabaseNotConfigured and LocalConnectionInvalid pass through unchanged and
                // never trigger the local-server retry.
                default:
                    if (result == ResultTestSistema.Ok)
                        result = TestSharedConnection();
                    break;
            }
            return result;
        }

        /// <summary>
        /// Comprobamos si la base de datos de productos es accesible desde el TPV
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        private ResultTestSistema ComprobarConexionBasedatos(string connectionString)
        {
            // An empty or missing LocalConnection string fails without any connection attempt.
            if (!string.IsNullOrEmpty(connectionString))
            {
                ModelTestConexionSQL testModel = new ModelTestConexionSQL();
                SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder(connectionString);
                // Integrated security sends no user or password; otherwise the UserID and Password
                // from the string are passed to both tests.
                TipoErrorSQL resultTest = (scsb.IntegratedSecurity) ?
                    testModel.TestServerConnection(scsb.DataSource, TIMEOUT_CONEXION) :
                    testModel.TestServerConnection(scsb.DataSource, scsb.UserID, scsb.Password, TIMEOUT_CONEXION);

                // Only ErrorConexion becomes ErrorServerConnection, the one result that lets the
                // caller retry other servers; every other server error is LocalConnectionInvalid.
                switch (resultTest)
                {
                    case TipoErrorSQL.SinError:
                        resultTest = (scsb.IntegratedSecurity) ?
                            testModel.TestDatabaseConection(scsb.DataSource, scsb.InitialCatalog, TIMEOUT_CONEXION) :
                            testModel.TestDatabaseConection(scsb.DataSource, scsb.InitialCatalog, scsb.UserID, scsb.Password, TIMEOUT_CONEXION);
                        if (resultTest == TipoErrorSQL.SinError)
                        {
                            try
                            {
                                // Comprobamos si tiene los datos de sistema configurados
                                if (!testModel.IsBasedatosConfigurada(connectionString))
                                    return ResultTestSistema.DatabaseNotConfigured;
                            }
                            catch
                            {
                                return ResultTestSistema.DatabaseNotConfigured;
                            } 
                        }
                        else
                            return ResultTestSistema.LocalConnectionInvalid;
                        // Reached only when the server, the database and its system data all pass,
                        // which falls through to Ok below.
                        break;
                    case TipoErrorSQL.ErrorConexion:
                        return ResultTestSistema.ErrorServerConnection;
                    default:
                        return ResultTestSistema.LocalConnectionInvalid;
                }
            }
            else
                return ResultTestSistema.LocalConnectionInvalid;
            return ResultTestSistema.Ok;
        }

        private ResultTestSistema TestSharedConnection()
        {
            // Only the presence of a SharedConnection entry is checked; no connection to it is
            // attempted here.
            string stringConnection = GetStringConnection(false);
            if (string.IsNullOrEmpty(stringConnection))
                return ResultTestSistema.SharedConnectionInvalid;
            return ResultTestSistema.Ok;
        }

        private string GetStringConnection(bool localConnection)
        {
            string configurationConnectionString = "";
            try
            {
                string nameConfiguration = (localConnection) ? "LocalConnection" : "SharedConnection";
                if (ConfigurationManager.ConnectionStrings[nameConfiguration] != null)
                    configurationConnectionString = ConfigurationManager.ConnectionStrings[nameConfiguration].ConnectionString;
            }
            catch
            {
                configurationConnectionString = "";
            }
            return configurationConnectionString;
        }

        private void SaveConnectionString(bool localConnection, string connectionString)
        {
            // Writes to the executable's own configuration file, adding the named entry if it is
            // absent or overwriting its value if present.
            System.Configuration.Configuration config = System.Configuration. ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            string nameConfiguration = (localConnection) ? "LocalConnection" : "SharedConnection";
            if (config.ConnectionStrings.ConnectionStrings[nameConfiguration] == null)
            {
                ConnectionStringSettings css = new ConnectionStringSettings();
                css.ConnectionString = connectionString;
                css.Name = nameConfiguration;
                config.ConnectionStrings.ConnectionStrings.Add(css);
            }
            else
            {
                config.ConnectionStrings.ConnectionStrings[nameConfiguration].ConnectionString = connectionString;
            }
            config.Save(ConfigurationSaveMode.Modified);
            // Without this refresh, ConfigurationManager.ConnectionStrings would keep returning
            // the cached value until the process restarts.
            System.Configuration.ConfigurationManager.RefreshSection("connectionStrings");
            System.Configuration.ConfigurationManager.RefreshSection("Connection");
        }

        /// <summary>
        /// Comprobamos si el terminal existe en la base de datos
        /// </summary>
        /// <returns>Ok - si existe, NotExistTerminalBD - En caso contrario</returns>
        private ResultTestSistema ComprobarTerminal()
        {
            IDataServiceSistema dss = Container.Instance.Get<IDataServiceSistema>();

            // comprobamos si tenemos el terminal en la base de datos
            bool existsTerminal = dss.ExisteTerminal();
            if (!existsTerminal)
                return ResultTestSistema.TerminalNotFound;   // EXIT
            return ResultTestSistema.Ok;
        }
        private void SendTestSistemaFinished(ResultTestSistema result)
        {
            // Every result is raised on the Dispatcher thread, so subscribers can update the UI
            // directly.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new ThreadStart(() =>
            {
                if (im != null)
                    im(this, new TestSistemaFinishedEventArgs(result));
            }));
        }
        #endregion

        #region IModelTestSistema members
        private TestSistemaFinishedEventHandler im;
        public event TestSistemaFinishedEventHandler OnTestSistemaFinished
        {
            // The Synchronized attribute makes add and remove lock on this instance, so
            // subscriptions from different threads do not overwrite each other.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { im += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { im -= value; }
        }
        #endregion

    }
}
