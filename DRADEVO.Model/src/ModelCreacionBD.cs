/*
 * Creates and seeds the application's SQL Server database on a pool thread, and reports progress,
 * errors and completion through the Dispatcher captured in the constructor. CrearAsync and
 * CrearBackOfficeAsync set IsCreatingDatabase and queue Crear or CrearBackOffice. These find the
 * first reachable local server, check its server permissions, choose or clear the target database
 * and run the embedded script batches. They then write LocalConnection and SharedConnection into
 * the exe config and insert system, sale type, traceability, label and ticket data. Failures that
 * abort creation end in a message box; closing it clears IsCreatingDatabase and raises
 * OnCreacionCompleted with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Windows.Threading;
using System.Data;
using System.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Data.Common;
using System.Reflection;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    /// <summary>
    /// One instance runs at most one creation at a time, guarded by IsCreatingDatabase. It must be
    /// built on the thread whose dispatcher should receive its events and message boxes.
    /// </summary>
    public class ModelCreacionBD : IModelCreacionBD
    {
        #region Variables

        /// <summary>
        /// Serves four purposes: the central database's name, the root of back-office names such as
        /// ScalePos01, the assembly name loaded for the script resource, and the catalog written by
        /// ChangeSharedConnection.
        /// </summary>
        public const string DATABASE_NAME = "ScalePos";
        /// <summary>
        /// Passed with DEFAULT_PASSWORD into the script loader, and written into the
        /// SQL-authentication SharedConnection string built by ChangeSharedConnection.
        /// </summary>
        public const string DEFAULT_USER = "BelreBexUser";
        public const string DEFAULT_PASSWORD = "<DEFAULT_PASSWORD>";
        /// <summary>
        /// Resource name looked up inside the assembly that ExecuteScripts loads by the name
        /// DATABASE_NAME.
        /// </summary>
        private const string SCRIPT_FILENAME = "ScalePos.Script.Script.sql";       
        /// <summary>
        /// Every callback that touches the view or raises an event goes through this dispatcher
        /// with BeginInvoke, so the worker thread never calls the view directly.
        /// </summary>
        private Dispatcher dispatcher;

        #endregion

        #region Properties

        /// <summary>
        /// Settable so another loader can be supplied before creation starts; ExecuteScripts reads
        /// it once per run.
        /// </summary>
        public IScriptLoader ScriptLoader { get; set; }

        /// <summary>
        /// Resolved from the Container on every access rather than cached, so each message box uses
        /// whatever view manager is registered at that moment.
        /// </summary>
        private IViewManager ViewManager
        {
            get
            {
                return (IViewManager)Container.Instance.Get<IViewManager>();
            }
        }

        /// <summary>
        /// Set to true by the two async entry points. It is cleared just before a successful
        /// completion event, or when the error message box is closed.
        /// </summary>
        public bool IsCreatingDatabase { get; private set; }

        /// <summary>
        /// Supplies the DataTables that are bulk-copied into the new database, and the ids of the
        /// default label and ticket formats.
        /// </summary>
        public IGestorData GestorData { get; private set; }

        #endregion

        #region Constructor

        public ModelCreacionBD()
        {
            // Dispatcher.CurrentDispatcher belongs to the constructing thread, so later
            // BeginInvoke calls from pool threads run back on that thread.
            dispatcher = Dispatcher.CurrentDispatcher;
            this.ScriptLoader = new ScriptLoader();
            this.GestorData = new GestorData();
        }

        #endregion

        #region Crear BD

        #region Instancia Central

        /// <summary>
        /// Returns at once. A call made while a creation is running is dropped, and no event is
        /// raised for it.
        /// </summary>
        public void CrearAsync()
        {
            // Si el servidor esta creando la base de datos lo ignoramos.
            if (this.IsCreatingDatabase)
                return;

            this.IsCreatingDatabase = true;

            // The whole creation runs on a thread-pool thread. Results come back only through the
            // dispatcher-queued events and message boxes.
            ThreadPool.QueueUserWorkItem(param =>
            {
                this.Crear();
            });
        }

        /// <summary>
        /// The early exits before any database work all go through ShowErrorDatabase, so
        /// IsCreatingDatabase stays true until the user closes the error box.
        /// </summary>
        private void Crear()
        {
            try
            {
                // No local server at all is reported separately from servers that exist but refuse
                // a connection.
                List<string> serversName = HelperSqlServer.GetLocalSQLServers();
                if (serversName.Count == 0)
                {
                    this.ShowErrorDatabase(TipoErrorSQL.ServidorLocalNoEncontrado, null);
                    return;
                }

                string serverName;
                // serverName receives the first server in list order that accepts an
                // integrated-security connection within the 5-second timeout.
                bool isConectado = ValidarConexionServidor(serversName, out serverName);
                if (!isConectado)
                {
                    this.ShowErrorDatabase(TipoErrorSQL.ErrorConexion, null);
                    return;
                }

                // This string has no Initial Catalog. The scripts, the existence check and DROP
                // DATABASE therefore run against the login's default database, or master where the
                // SQL says USE MASTER.
                string connectionString = this.GetConnectionString(serverName);

                // Checked before anything is dropped or created, so a login without both server
                // permissions leaves an existing database untouched.
                if (!this.CanUserCreateDatabase(connectionString))
                {
                    this.ShowErrorDatabase(TipoErrorSQL.NoHayPermisoCreacion, null);
                    return;
                }

                // Delete the database if it exists
                if (this.ExistsDatabase(connectionString, ModelCreacionBD.DATABASE_NAME))
                {
                    // The central instance always reuses the fixed name, so an existing database
                    // of that name is dropped first. If the drop fails, creation stops with its
                    // own message instead of running the scripts over it.
                    try
                    {
                        this.DropDatabase(connectionString, ModelCreacionBD.DATABASE_NAME);
                    }
                    catch
                    {
                        this.ShowErrorDatabase(TipoErrorSQL.NoSeHaPodidoBorrarBasedatos, null);
                        return;
                    }
                }

                try
                {
                    // The connection entries are written and refreshed before the inserts.
                    // InsertRegistroSistema and InsertTiposVenta go through Container data
                    // services and get no server or database name from here.
                    this.ExecuteScripts(connectionString, ModelCreacionBD.DATABASE_NAME);

                    // Guardamos las conexiones
                    this.SaveConnectionString("LocalConnection", serverName, DATABASE_NAME);
                    this.SaveConnectionString("SharedConnection", serverName, DATABASE_NAME);

                    //Registrar los datos basicos del sistema
                    this.InsertRegistroSistema();
                    // This order matters: the Sistema row and the sale types must exist before
                    // InsertEtiquetas and InsertTiquets, which read and update them.
                    this.InsertTiposVenta();

                    // Insert datos fichero
                    ModelIdioma modelIdioma = new ModelIdioma();
                    // The culture code selects which language's data tables GestorData returns for
                    // the three inserts below.
                    string codigoCultura = modelIdioma.GetCurrentCulture();

                    // Each of these three catches its own failure, rolls back its own transaction
                    // and shows a message. Creation continues, so success can still be reported
                    // with some of this data missing.
                    this.InsertFichasTrazabalidad(serverName, ModelCreacionBD.DATABASE_NAME, codigoCultura);
                    this.InsertEtiquetas(serverName, ModelCreacionBD.DATABASE_NAME, codigoCultura);
                    this.InsertTiquets(serverName, ModelCreacionBD.DATABASE_NAME, codigoCultura);

                    // Cleared before the completion event is queued, so a handler of that event
                    // can start a new creation.
                    this.IsCreatingDatabase = false;
                    this.SendOnCreationCompleted(true, serverName, DATABASE_NAME);
                }
                catch (Exception ex)
                {
                    // Si hemos creado la base de datos la borramos.
                    try
                    {
                        // Any failure after the scripts start removes the partial database. A
                        // failure of the drop itself is ignored, so the original exception is the
                        // one reported.
                        this.DropDatabase(connectionString, ModelCreacionBD.DATABASE_NAME);
                    }
                    catch { }

                    this.HandleException(ex);
                }
            }
            catch (Exception ex)
            {
                // Catches failures before the scripts run, such as server discovery, the
                // permission query or the existence query. Nothing is dropped on this path.
                this.HandleException(ex);
            }
        }

        #endregion

        #region Instancia Back Office

        /// <summary>
        /// Same guard and threading as CrearAsync. The region is captured by the queued lambda and
        /// handed to the regional initialisation.
        /// </summary>
        public void CrearBackOfficeAsync(DRADEVO.Entities.Region region)
        {
            // Si el servidor esta creando la base de datos lo ignoramos.
            if (this.IsCreatingDatabase)
                return;

            this.IsCreatingDatabase = true;

            ThreadPool.QueueUserWorkItem(param =>
            {
                this.CrearBackOffice(region);
            });
        }

        /// <summary>
        /// Unlike Crear, it never drops an existing database; it creates a new numbered one. It
        /// also adds a terminal, regional data, a default tariff and counter, and an administrator
        /// profile, and marks the database initialised.
        /// </summary>
        private void CrearBackOffice(DRADEVO.Entities.Region region)
        {
            try
            {
                List<string> serversName = HelperSqlServer.GetLocalSQLServers();
                if (serversName.Count == 0)
                {
                    this.ShowErrorDatabase(TipoErrorSQL.ServidorLocalNoEncontrado, null);
                    return;
                }
                                                          
                // Buscamos el primer SQL server al que podamos conectar
                string serverName;
                bool isConectado = ValidarConexionServidor(serversName, out serverName);                    
                if (!isConectado)
                {
                    this.ShowErrorDatabase(TipoErrorSQL.ErrorConexion, null);
                    return;
                }
               
                string connectionString = this.GetConnectionString(serverName);

                if (!this.CanUserCreateDatabase(connectionString))
                {
                    this.ShowErrorDatabase(TipoErrorSQL.NoHayPermisoCreacion, null);
                    return;
                }

                // Returns the first free name of the form ScalePos01, ScalePos02 and so on,
                // compared without regard to case.
                string databaseName = this.GetBackOfficeDatabaseName(connectionString, ModelCreacionBD.DATABASE_NAME);

                try
                {
                    this.ExecuteScripts(connectionString, databaseName);

                    // Guardamos las conexiones
                    this.SaveConnectionString("LocalConnection", serverName, databaseName);
                    this.SaveConnectionString("SharedConnection", serverName, databaseName);

                    //Registrar los datos basicos del sistema
                    this.InsertRegistroSistema();
                    this.InsertTiposVenta();

                    // Insert terminal
                    this.InsertTerminal();

                    // Insert datos fichero
                    ModelIdioma modelIdioma = new ModelIdioma();
                    string codigoCultura = modelIdioma.GetCurrentCulture();

                    // InsertTerminal has already run at this point, which SetBasedatosInicializada
                    // and modelSistema.UpdateTerminal below depend on, since both work on the
                    // terminal row.
                    this.InsertFichasTrazabalidad(serverName, databaseName, codigoCultura);
                    this.InsertEtiquetas(serverName, databaseName, codigoCultura);
                    this.InsertTiquets(serverName, databaseName, codigoCultura);

                    // Inicializamos el sistema con la tarifa generica y mostrador generico
                    // Se crean en el hilo del pool: avisan en el Dispatcher de la interfaz, el de
                    // este modelo.
                    ModelInicializacionRegional modelRegional = new ModelInicializacionRegional();
                    // Both helpers run synchronously on this pool thread. An exception from them
                    // falls to the catch below and drops the new database.
                    modelRegional.Dispatcher = this.dispatcher;
                    modelRegional.Inicializar(region);

                    ModelInicializacionSistema modelSistema = new ModelInicializacionSistema();
                    modelSistema.Dispatcher = this.dispatcher;
                    // The tariff id is needed to create the default counter, and that counter's id
                    // is then written to the terminal, so these three calls must keep this order.
                    int idTarifaDefecto = modelSistema.InsertTarifaDefecto();
                    int idMostradorDefecto = modelSistema.InsertMostradorDefecto(idTarifaDefecto);
                    modelSistema.UpdateTerminal(idMostradorDefecto, 1);

                    this.InsertPerfilAdministrador();
                    // Only the back-office path marks the terminal initialised here. The central
                    // path leaves that to the public SetBasedatosInicializada.
                    this.SetBasedatosInicializada(true);

                    this.IsCreatingDatabase = false;
                    this.SendOnCreationCompleted(true, serverName, databaseName);
                }
                catch (Exception ex)
                {
                    // Si hemos creado la base de datos la borramos.
                    try
                    {
                        // Drops the freshly numbered database. No other database is touched,
                        // because this path created it from a name that was free.
                        this.DropDatabase(connectionString, databaseName);
                    }
                    catch { }

                    this.HandleException(ex);
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }
        }

        #endregion

        /// <summary>
        /// Resolves the data file path, loads the script batches and runs them in order on one open
        /// connection. A progress event is queued after each batch that succeeds.
        /// </summary>
        private void ExecuteScripts(string connectionString, string databaseName)
        {
            string filename = "";
            
            try
            {
                // Any failure while querying existing file names falls back to a fixed path under
                // Program Files, built from the MSSQL.1 data folder and databaseName plus ".mdf".
                filename = this.GetDatabaseFilename(connectionString, databaseName);
            }
            catch
            {
                filename = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) +
                            "\\Microsoft SQL Server\\MSSQL.1\\MSSQL\\DATA\\" + databaseName + ".mdf";
            }

            // The loader receives the resource, the database name, the chosen data file path and
            // the default credentials. What it does with them is up to IScriptLoader.
            string[] scripts = this.ScriptLoader.LoadScripts(Assembly.Load(ModelCreacionBD.DATABASE_NAME), SCRIPT_FILENAME,
                databaseName, filename, ModelCreacionBD.DEFAULT_USER, ModelCreacionBD.DEFAULT_PASSWORD);

            // Open the connection
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                // One command object is reused. Each batch is sent with its own ExecuteNonQuery,
                // so a batch separator never reaches the server inside one command.
                SqlCommand cmd = new SqlCommand("", conn);
                // The first failing batch throws out of the loop, and the later batches never run.
                // Example: with 4 batches and a failure in the third, progress reports 1/4 and 2/4
                // only, and the caller then drops the database.
                for (int i = 0; i < scripts.Count(); i++)
                {
                    try
                    {
                        cmd.CommandText = scripts[i];
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                    // Send on progress changed
                    this.SendOnProgressChanged(i + 1, scripts.Count());
                }
            }
        }

        /// <summary>
        /// Picks a data file path that no existing database uses. Candidates are tried in this
        /// order: masterDirectory + name + ".mdf", then name plus index 2, 3 and so on, formatted
        /// by HelperString.FillTextWithCharacter. The loop continues while the lower-cased
        /// candidate is already in the list, and it returns the first that is not, in its original
        /// case.
        /// </summary>
        private string GetDatabaseFilename(string connectionString, string databaseName)
        {
            string filename = "";
            string masterDirectory = "";

            // Obtenemos los ficheros de todas las BD SQL. Esto servira para averiguar el path 
            // de las bd y ver que el ficheros de la BD que queremos crear no existe ya
            List<string> databaseFileNames = this.GetDatabaseFileNames(connectionString, out masterDirectory);

            bool isFileNameOk = true;
            int index = 1;
            // Despite its name, isFileNameOk is true while the candidate is already taken. The
            // loop only ends when Contains returns false.
            while (isFileNameOk)
            {
                if (index == 1)
                    filename = masterDirectory + databaseName + ".mdf";
                else
                    filename = masterDirectory + databaseName + HelperString.FillTextWithCharacter(index.ToString(), "0", 2) + ".mdf";

                isFileNameOk = databaseFileNames.Contains(filename.ToLower());
                index++;
            }

            return filename;
        }

        /// <summary>
        /// Reads every data file path from master's sysdatabases and returns them lower-cased.
        /// masterDirectory comes from the entry ending in master.mdf and keeps its trailing
        /// separator; for example C:\Data\master.mdf gives C:\Data\. If no such entry exists, it
        /// stays empty.
        /// </summary>
        private List<string> GetDatabaseFileNames(string connectionString, out string masterDirectory)
        {
            List<string> databaseFileNames = new List<string>();
            masterDirectory = "";

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                // Open connection
                conn.Open();

                SqlCommand cmd = new SqlCommand("USE MASTER; SELECT filename FROM SYSDATABASES", conn);
                using (IDataReader dr = cmd.ExecuteReader()) // Ejecutamos
                {
                    // Recorremos los registros
                    while (dr != null && dr.Read())
                    {

                        // Obtenemos el path del fichero.
                        string filename = DataReaderHelper.GetString(dr, 0);
                        // Matched lower-cased, but the directory is cut from the original string,
                        // so masterDirectory keeps the server's casing.
                        if (filename.ToLower().EndsWith("master.mdf"))
                        {
                            masterDirectory = filename.Substring(0, filename.Length - "master.mdf".Length);
                        }

                        databaseFileNames.Add(filename.ToLower());
                    }
                }
            }

            return databaseFileNames;
        }

        /// <summary>
        /// For i from 1 to 9 the number gets a leading zero (ScalePos01 to ScalePos09); from 10 it
        /// is appended as is (ScalePos10). The first name not in the lower-cased list is returned.
        /// If every candidate is taken, the last one tried is returned.
        /// </summary>
        private string GetBackOfficeDatabaseName(string connectionString, string rootName)
        {
            string databaseName = "";

            List<string> databasesName = this.GetDatabasesName(connectionString);

            for (int i = 1; i < 10000; i++)
            {
                if (i > 9)
                    databaseName = rootName + i.ToString();
                else
                    databaseName = rootName + "0" + i.ToString();

                if (!databasesName.Contains(databaseName.ToLower()))
                    return databaseName;
            }

            return databaseName;
        }

        /// <summary>
        /// Tries the servers in list order and stops at the first one that opens. On success the
        /// out value is that server. When none connects it returns false, with the out value
        /// holding the last name tried, or an empty string for an empty list.
        /// </summary>
        private bool ValidarConexionServidor(List<string> servidoresLocales, out string nombreServidor)
        {
            nombreServidor = "";

            for (int i = 0; i < servidoresLocales.Count; i++)
            {
                nombreServidor = servidoresLocales[i];

                string connectionString = this.GetConnectionString(nombreServidor);

                if (!ValidarConexionServidor(connectionString))
                {
                    if (i == servidoresLocales.Count - 1)
                        return false;
                }
                else
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Any exception while opening, such as a timeout, refused login or unknown server, becomes
        /// false. The connection is disposed by the using block in every case.
        /// </summary>
        private bool ValidarConexionServidor(string connectionString)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    conn.Close();
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares names without regard to case and skips empty ones. A query failure is not
        /// caught here and propagates to the caller.
        /// </summary>
        private bool ExistsDatabase(string connectionString, string databaseName)
        {
            bool existe = false;
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                // Open connection
                conn.Open();

                SqlCommand cmd = new SqlCommand("USE MASTER; SELECT name FROM SYSDATABASES", conn);
                using (IDataReader dr = cmd.ExecuteReader()) // Ejecutamos
                {
                    // Recorremos los registros
                    while (dr != null && dr.Read())
                    {

                        // Obtenemos el nombre de la base de datos.
                        string name = DataReaderHelper.GetString(dr, 0);
                        if (!string.IsNullOrEmpty(name) && databaseName.ToLower().Equals(name.ToLower()))
                        {
                            existe = true;
                            break;
                        }
                    }
                }
            }

            return existe;
        }

        /// <summary>
        /// Names are lower-cased so that callers can use Contains with a lower-cased candidate as a
        /// case-insensitive lookup.
        /// </summary>
        private List<string> GetDatabasesName(string connectionString)
        {
            List<string> databases = new List<string>();

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                // Open connection
                conn.Open();

                SqlCommand cmd = new SqlCommand("USE MASTER; SELECT name FROM SYSDATABASES", conn);
                using (IDataReader dr = cmd.ExecuteReader()) // Ejecutamos
                {
                    // Recorremos los registros
                    while (dr != null && dr.Read())
                    {

                        // Obtenemos el nombre de la base de datos.
                        string name = DataReaderHelper.GetString(dr, 0);
                        databases.Add(name.ToLower());
                    }
                }
            }

            return databases;
        }

        /// <summary>
        /// fn_my_permissions with NULL and 'SERVER' lists the current login's effective
        /// server-level permissions. Both CREATE ANY DATABASE and ALTER ANY LOGIN must appear.
        /// Example: a login holding only CREATE ANY DATABASE gets false.
        /// </summary>
        private bool CanUserCreateDatabase(string connectionString)
        {
            List<string> permissions = new List<string>();

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                // Los permisos necesarios para crear la Database son CREATE ANY DATABASE y ALTER ANY LOGIN
                string sql = "SELECT permission_name FROM fn_my_permissions(NULL, 'SERVER')";

                SqlCommand cmd = new SqlCommand(sql, connection);
                using (IDataReader dr = cmd.ExecuteReader()) // Ejecutamos
                {
                    // Recorremos los registros
                    while (dr != null && dr.Read())
                    {

                        // Obtenemos el nombre del permiso.
                        string permission = DataReaderHelper.GetString(dr, 0);
                        if (!string.IsNullOrEmpty(permission))
                        {
                            permissions.Add(permission.ToUpper());
                        }
                    }
                }
            }

            bool isAllowed = permissions.Contains("CREATE ANY DATABASE") &&
                permissions.Contains("ALTER ANY LOGIN");
            
            return isAllowed;
        }

        private void DropDatabase(string connectionString, string databaseName)
        {
            try
            {
                // Clears this process's pooled connections first, so idle pooled connections to
                // the database do not keep it in use. Failures here are ignored.
                SqlConnection.ClearAllPools();
            }
            catch
            {
            }

            // Doubling ] keeps the name a single bracketed identifier; for example, a]b becomes
            // [a]]b].
            string quotedName = databaseName.Replace("]", "]]");

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                // Open the Connection
                conn.Open();
                try
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("USE MASTER;");
                    // SET OFFLINE WITH ROLLBACK IMMEDIATE ends other sessions. Bringing the
                    // database back ONLINE lets DROP remove its files as well, since an offline
                    // database's files are left on disk. Errors in this step are swallowed, so the
                    // DROP is still attempted.
                    sb.AppendLine(string.Format("ALTER DATABASE [{0}] SET OFFLINE WITH ROLLBACK IMMEDIATE", quotedName));
                    sb.AppendLine(string.Format("ALTER DATABASE [{0}] SET ONLINE", quotedName));

                    SqlCommand cmd = new SqlCommand(sb.ToString(), conn);
                    cmd.ExecuteNonQuery();
                }
                catch
                { }

                StringBuilder sb2 = new StringBuilder();
                sb2.AppendLine("USE MASTER;");
                sb2.AppendLine(string.Format("DROP DATABASE [{0}]", quotedName));

                SqlCommand cmd2 = new SqlCommand(sb2.ToString(), conn);
                // Unlike the preparation step, a failure here propagates. Crear turns it into the
                // could-not-delete message, and the rollback paths ignore it.
                cmd2.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns an empty string for a null or empty server. The string uses integrated security
        /// and a 5-second connect timeout, and has no catalog.
        /// </summary>
        private string GetConnectionString(string server)
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(server))
            {
                sb.AppendLine(string.Format("Data Source={0};", server));
                sb.AppendLine("MultipleActiveResultSets=True;Connection TimeOut=5;");
                sb.AppendLine("Integrated Security=True;");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Both server and database must be non-empty, otherwise the result is an empty string. It
        /// is used by the bulk inserts, which need the new database as their catalog.
        /// </summary>
        private string GetConnectionString(string server, string databaseName)
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(server) && !string.IsNullOrEmpty(databaseName))
            {
                sb.AppendLine(string.Format("Data Source={0};Initial Catalog={1};", server, databaseName));
                sb.AppendLine("MultipleActiveResultSets=True;Connection TimeOut=5;");
                sb.AppendLine("Integrated Security=True;");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Adds the entry or overwrites the one with that name in the executable's config file,
        /// using integrated security. The refresh calls make ConfigurationManager reread the
        /// sections in this process. Exceptions propagate, and inside Crear they cause the database
        /// to be dropped.
        /// </summary>
        public void SaveConnectionString(string connectionName, string serverName, string databaseName)
        {
            // Get config file object
            Configuration config = ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);

            StringBuilder connectionStringBuilder = new StringBuilder();
            connectionStringBuilder.Append(string.Format("Data Source={0};", serverName));
            connectionStringBuilder.Append(string.Format("Initial Catalog={0};", databaseName));
            connectionStringBuilder.Append("Integrated Security=True; TimeOut = 5; MultipleActiveResultSets=True");

            if (config.ConnectionStrings.ConnectionStrings[connectionName] == null)
            {
                ConnectionStringSettings connStr = new ConnectionStringSettings();
                connStr.ConnectionString = connectionStringBuilder.ToString();
                connStr.Name = connectionName;
                config.ConnectionStrings.ConnectionStrings.Add(connStr);
            }
            else
            {
                config.ConnectionStrings.ConnectionStrings[connectionName].ConnectionString = connectionStringBuilder.ToString();
            }

            // Save & refresh config file
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("connectionStrings");
            ConfigurationManager.RefreshSection("Connection");
        }

        public bool SetSharedConnectionAsLocalConnection()
        {
            try
            {
                // Read from the already loaded ConfigurationManager values, so it reflects the
                // last refresh. A missing LocalConnection throws here and the method returns
                // false.
                string connString = ConfigurationManager.ConnectionStrings["LocalConnection"].ConnectionString;
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                string connectionName = "SharedConnection";

                if (config.ConnectionStrings.ConnectionStrings[connectionName] == null)
                {
                    ConnectionStringSettings connStr = new ConnectionStringSettings();
                    connStr.ConnectionString = connString;
                    connStr.Name = connectionName;
                    config.ConnectionStrings.ConnectionStrings.Add(connStr);
                }
                else
                {
                    config.ConnectionStrings.ConnectionStrings[connectionName].ConnectionString = connString;
                }

                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("connectionStrings");
                ConfigurationManager.RefreshSection("Connection");

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Always targets DATABASE_NAME with SQL authentication using the default user. Any failure
        /// to open or save the config returns false instead of throwing.
        /// </summary>
        public bool ChangeSharedConnection(string newServer)
        {
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                string connectionName = "SharedConnection";

                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("Data Source={0};", newServer));
                sb.Append(string.Format("Initial Catalog={0};", ModelCreacionBD.DATABASE_NAME));
                sb.Append(string.Format("user={0}; Password={1} ; TimeOut=5; MultipleActiveResultSets=True",
                    ModelCreacionBD.DEFAULT_USER, ModelCreacionBD.DEFAULT_PASSWORD));
                    
                if (config.ConnectionStrings.ConnectionStrings[connectionName] == null)
                {
                    ConnectionStringSettings connStr = new ConnectionStringSettings();
                    connStr.ConnectionString = sb.ToString();
                    connStr.Name = connectionName;
                    config.ConnectionStrings.ConnectionStrings.Add(connStr);
                }
                else
                {
                    config.ConnectionStrings.ConnectionStrings[connectionName].ConnectionString = sb.ToString();
                }

                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("connectionStrings");
                ConfigurationManager.RefreshSection("Connection");

                return true;
            }
            catch
            {
                return false;
            }
        }

        private void InsertRegistroSistema()
        {
            // Registramos los datos iniciales de configuracion del sistema:
            // - Las ventas y subtotales no van a requerir permiso del SUPERVISOR para VOIDear, 
            //    sera el CAJERO quien pueda hacerlo normalmente.
            DRADEVO.Entities.Sistema sistema = new DRADEVO.Entities.Sistema();
            // Each creation gets a new GUID for the system row, with taxes included and main
            // currency id 0.
            sistema.IdSistema = System.Guid.NewGuid();
            sistema.ImpuestosIncluidos = true;
            sistema.IdMonedaPrincipal = 0;
            // Both permission strings come from HelperString.FillTextWithCharacter applied to an
            // empty string with "1" and 30, so sales and subtotals get the same value.
            sistema.PermisosVenta = HelperString.FillTextWithCharacter("", "1", 30);
            sistema.PermisosSubTotal = HelperString.FillTextWithCharacter("", "1", 30);
            sistema.TipoNumeracionTiquets = (short)DRADEVO.Entities.TipoNumeracionTiquets.PorSistema;

            IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
            dataService.InsertSistema(sistema);
        }

        /// <summary>
        /// Creates the terminal row for this machine, with number 0 and no network connection. If
        /// reading the current culture fails, the keyboard culture is stored as null instead of
        /// aborting the creation.
        /// </summary>
        private void InsertTerminal()
        {
            IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
    
            // Insert Terminal
            DRADEVO.Entities.Terminal terminal = new DRADEVO.Entities.Terminal();
            terminal.NombreTerminal = Environment.MachineName;
            terminal.Numero = 0;
            terminal.IdSeccion = 0;
            terminal.IdTipoVenta = 1;
            terminal.TipoConexion = (short)TipoConexionRed.NoConectado;
            terminal.IsConectadoCentral = false;
            terminal.IncluirVentasEnvasadoEnArqueo = true;

            try
            {
                ModelIdioma modelIdioma = new ModelIdioma();
                string codigoCultura = modelIdioma.GetCurrentCulture();
                terminal.CulturaTeclado = codigoCultura;
            }
            catch
            {
                terminal.CulturaTeclado = null;
            }

            terminal.IsNew = true;
            // Both flags are set so the data service treats the entity as a new, changed record
            // when inserting it.
            terminal.IsModified = true;

            dataService.InsertTerminal(terminal);
        }

        /// <summary>
        /// Un tipo de venta por modo, antes de las etiquetas, que dan formato al de envasado: los
        /// de venta cobran e imprimen tiquet, el de supermercado imprime tiquet, y envasado y
        /// autoservicio imprimen la etiqueta de cada articulo.
        /// </summary>
        public void InsertTiposVenta()
        {
            // All six modes are inserted in one call, each with ZoomArticulos 2.
            List<DRADEVO.Entities.TipoVenta> tiposVenta = new List<DRADEVO.Entities.TipoVenta>();
            foreach (int id in new int[] { TipoVenta.MODO_VENTA, TipoVenta.MODO_MIXTO, TipoVenta.MODO_SUPER,
                TipoVenta.MODO_TPV, TipoVenta.MODO_ENVASADO, TipoVenta.MODO_AUTOSERVICIO })
            {
                DRADEVO.Entities.TipoVenta tipoVenta = new DRADEVO.Entities.TipoVenta();
                tipoVenta.IdTipoVenta = id;
                tipoVenta.ZoomArticulos = 2;
                // The ticket and label flags compare ids, so they rely on the numeric order of the
                // MODO constants. Any mode id up to MODO_TPV prints a ticket, and any id from
                // MODO_ENVASADO upward prints a label.
                tipoVenta.CobrarVenta = id == TipoVenta.MODO_VENTA || id == TipoVenta.MODO_MIXTO || id == TipoVenta.MODO_TPV;
                tipoVenta.Total_ImprimirTiquet = id <= TipoVenta.MODO_TPV;
                tipoVenta.Venta_ImprimirEtiqueta = id >= TipoVenta.MODO_ENVASADO;
                tiposVenta.Add(tipoVenta);
            }
            Container.Instance.Get<IDataServiceInicializacion>().InsertTiposVenta(tiposVenta);
        }

        private void InsertPerfilAdministrador()
        {
            IDataServiceInicializacion dataService = Container.Instance.Get<IDataServiceInicializacion>();

            // Insert Profile
            DRADEVO.Entities.PerfilSeguridad profile = new DRADEVO.Entities.PerfilSeguridad(true);
            // The profile is built with its constructor taking true and is inserted without
            // further changes.
            dataService.InsertPerfilSeguridad(profile);
        }

        /// <summary>
        /// Insert las Fichas de Trazabilidad en la Base de datos
        /// </summary>
        private void InsertFichasTrazabalidad(string serverName, string databaseName, string codigoCultura)
        {
            // Declared outside the try so the catch can roll back. If GestorData returns no
            // tables, the method returns with no message and no connection is opened.
            SqlTransaction transaction = null;
            try
            {
                List<DataTable> tablesName = this.GestorData.GetDataTablesFichasTrazabilidad(codigoCultura);
                if (tablesName.Count == 0)
                    return;

                string connectionString = this.GetConnectionString(serverName, databaseName);
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    // The bulk copies share one serializable transaction, so the traceability
                    // tables are written either all together or not at all.
                    transaction = conn.BeginTransaction(IsolationLevel.Serializable);

                    using (SqlBulkCopy bcp = new SqlBulkCopy(conn, SqlBulkCopyOptions.Default, transaction))
                    {
                        foreach (DataTable table in tablesName)
                        {
                            // Each DataTable's TableName is used as the destination, so GestorData
                            // must name its tables after the database tables.
                            bcp.DestinationTableName = table.TableName;
                            bcp.WriteToServer(table);
                        }
                    }

                    transaction.Commit();
                }
            }
            catch
            {
                // After Commit the transaction's Connection is null, so a failure after committing
                // does not attempt a rollback.
                if (transaction != null && transaction.Connection != null)
                    transaction.Rollback();

                // Mostramos mensaje de error
                this.dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    string message = Strings.Get("sErrorInsertarFichasTrazabilidad");
                    this.ViewManager.ShowMessageBox(MessageType.Error, message);
                }));
            }
        }

        /// <summary>
        /// Insert los Formatos de Etiquetas en la Base de datos
        /// </summary>
        private void InsertEtiquetas(string serverName, string databaseName, string codigoCultura)
        {
            // If the current culture has no label tables, it retries with es-ES. codCultura then
            // holds the language actually loaded, so the default label ids below match the
            // inserted formats.
            SqlTransaction transaction = null;
            try
            {                
                // Insertamos la idioma actual
                string codCultura = codigoCultura;
                List<DataTable> tablesName = this.GestorData.GetDataTablesEtiquetas(codCultura);

                // Si no hay entonces insertamos en un idioma concreto (el principal para el usuario)
                if (tablesName.Count == 0)
                {
                    codCultura = "es-ES";
                    tablesName = this.GestorData.GetDataTablesEtiquetas(codCultura);
                    if (tablesName.Count == 0)
                        return;
                }

                string connectionString = this.GetConnectionString(serverName, databaseName);
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    transaction = conn.BeginTransaction(IsolationLevel.Serializable);

                    using (SqlBulkCopy bcp = new SqlBulkCopy(conn, SqlBulkCopyOptions.Default, transaction))
                    {
                        foreach (DataTable table in tablesName)
                        {
                            bcp.DestinationTableName = table.TableName;
                            bcp.WriteToServer(table);
                        }
                    }

                    // These updates go through Container data services, not conn. They run before
                    // Commit, so an exception here also rolls back the bulk-copied labels and
                    // shows the label error.
                    IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
                    DRADEVO.Entities.Sistema sistema = dataService.GetSistema();
                    if (sistema != null)
                    {
                        sistema.IdEtiquetaDefecto = this.GestorData.GetIdDefaultEtiqueta(DRADEVO.Entities.TipoEtiqueta.Producto, codCultura);
                        dataService.UpdateSistema(sistema);
                    }

                    IDataServiceTipoVenta dataServiceTiposVenta = Container.Instance.Get<IDataServiceTipoVenta>();
                    // If sale type 5 exists, its total label format is set to the default label
                    // for weighed sales in the loaded language.
                    DRADEVO.Entities.TipoVenta tipoVentaPesable = dataServiceTiposVenta.GetTipoVenta(5);
                    if (tipoVentaPesable != null)
                    {
                        int idDefaultEtiquetaVenta = this.GestorData.GetIdDefaultEtiqueta(DRADEVO.Entities.TipoEtiqueta.VentaPesables, codCultura);
                        tipoVentaPesable.Total_FormatoEtiqueta = idDefaultEtiquetaVenta;
                        dataServiceTiposVenta.SaveTipoVenta(tipoVentaPesable);
                    }
                        

                    transaction.Commit();
                }
            }
            catch
            {
                if (transaction != null && transaction.Connection != null)
                    transaction.Rollback();

                // Mostramos mensaje de error
                this.dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    string message = Strings.Get("sErrorInsertarEtiquetas");
                    this.ViewManager.ShowMessageBox(MessageType.Error, message);
                }));
            }
        }

        /// <summary>
        /// Insert los Formatos de Tiquets en la Base de datos
        /// </summary>
        private void InsertTiquets(string serverName, string databaseName, string codigoCultura)
        {
            // Same pattern as the label insert but with no language fallback. The default ticket
            // id is looked up without a culture.
            SqlTransaction transaction = null;
            try
            {
                List<DataTable> tablesName = this.GestorData.GetDataTablesTiquets(codigoCultura);
                if (tablesName.Count == 0)
                    return;

                string connectionString = this.GetConnectionString(serverName, databaseName);
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    transaction = conn.BeginTransaction(IsolationLevel.Serializable);

                    using (SqlBulkCopy bcp = new SqlBulkCopy(conn, SqlBulkCopyOptions.Default, transaction))
                    {
                        foreach (DataTable table in tablesName)
                        {
                            bcp.DestinationTableName = table.TableName;
                            bcp.WriteToServer(table);
                        }
                    }

                    IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
                    DRADEVO.Entities.Sistema sistema = dataService.GetSistema();
                    if (sistema != null)
                    {
                        sistema.IdTiquetDefecto = this.GestorData.GetIdDefaultTiquet();
                        dataService.UpdateSistema(sistema);
                    }

                    transaction.Commit();
                }
            }
            catch
            {
                if (transaction != null && transaction.Connection != null)
                    transaction.Rollback();

                // Mostramos mensaje de error
                this.dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    string message = Strings.Get("sErrorInsertarTiquets");
                    this.ViewManager.ShowMessageBox(MessageType.Error, message);
                }));
            }
        }

        /// <summary>
        /// Marks the terminal initialised, then writes IsConfigured as True. Removing it before
        /// adding prevents a duplicate key in appSettings. A failure goes through HandleException,
        /// so closing its box also raises OnCreacionCompleted with false.
        /// </summary>
        public void SetBasedatosInicializada()
        {
            try
            {
                // Establecemos como inicializada
                this.SetBasedatosInicializada(true);

                // Marcamos la aplicacion como configurada
                Configuration config = ConfigurationManager.OpenExeConfiguration(
                                            System.Configuration.ConfigurationUserLevel.None);
                config.AppSettings.Settings.Remove("IsConfigured");
                config.AppSettings.Settings.Add("IsConfigured", "True");
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }
        }

        private void SetBasedatosInicializada(bool isInicializada)
        {
            IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
            // Expects the terminal row to exist. With no terminal the property assignment throws,
            // and the caller's catch handles it.
            DRADEVO.Entities.Terminal terminal = dataService.GetTerminal();
            terminal.IsDataBaseInicializada = true;
            dataService.UpdateTerminal(terminal);
        }

        /// <summary>
        /// Returns false when there is no terminal or when the lookup fails. A failure also shows
        /// an error box whose closing raises OnCreacionCompleted with false.
        /// </summary>
        public bool IsBasedatosInicializada()
        {
            bool ret = false;

            try
            {
                IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
                DRADEVO.Entities.Terminal terminal = dataService.GetTerminal();

                if (terminal != null)
                {
                    ret = terminal.IsDataBaseInicializada;
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return ret;
        }

        #endregion

        #region Manage Exceptions

        /// <summary>
        /// SQL errors are classified by their number. A login already mapped to another user shows
        /// the server's own text. Other SQL errors get a localized message, with the number where
        /// that type shows one. Non-SQL errors show ex.Message. Every branch subscribes the close
        /// handler, so closing the box ends the creation with false.
        /// </summary>
        private void HandleException(Exception ex)
        {
            // Error SQL
            SqlException sqlException = ex as SqlException;
            if (sqlException != null)
            {
                TipoErrorSQL tipoError = ErrorSQL.GetTipoErrorByErrorNumber(sqlException.Number);

                if (tipoError == TipoErrorSQL.LoginAsignadoOtroUsuario)
                {
                    this.dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        this.ViewManager.OnMessageBoxClosed += this.ViewManager_OnErrorMessageBoxClosed;
                        this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                    }));
                }
                else
                    this.ShowErrorDatabase(tipoError, sqlException.Number);
            }
            else
            {
                this.dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    this.ViewManager.OnMessageBoxClosed += this.ViewManager_OnErrorMessageBoxClosed;
                    this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }));
            }
        }

        /// <summary>
        /// Only the data-file errors, the login conflict and unknown types show a number, and only
        /// when one is passed. The calls from Crear and CrearBackOffice pass null. Example: an
        /// error mapped to NombreFicheroDatosYaExiste with number n shows the data-file message
        /// plus a second line with the sErrorNumber text, ": " and n.
        /// </summary>
        private void ShowErrorDatabase(TipoErrorSQL tipoError, int? errorNumber)
        {
            string message = "";
            bool mostrarErrorNumber = false;

            switch (tipoError)
            {
                case TipoErrorSQL.NoHayPermisoAccesoFicheroDatos:
                case TipoErrorSQL.NombreFicheroDatosYaExiste:
                case TipoErrorSQL.NoExistePathFicheroDatos:
                case TipoErrorSQL.NombreFicheroDatosNoValido:
                    message = Strings.Get("sErrorFicheroDatos");
                    mostrarErrorNumber = true;
                    break;

                case TipoErrorSQL.NoHayPermisoCreacion:
                    message = Strings.Get("sUsuarioSinPermisosCreacionBD");
                    break;

                case TipoErrorSQL.ErrorIdentificacionBaseDatos:
                    message = Strings.Get("sUsuarioSinPermisosConexionSQLServer");
                    break;

                case TipoErrorSQL.ErrorConexion:
                    message = Strings.Get("sErrorConexionServidorSQL");
                    break;

                case TipoErrorSQL.ServidorLocalNoEncontrado:
                    message = Strings.Get("sServidorLocalNoEncontrado");
                    break;

                case TipoErrorSQL.NoSeHaPodidoBorrarBasedatos:
                // An undefined error shares the could-not-delete-existing-database message.
                case TipoErrorSQL.ErrorNoDefinido:
                    message = Strings.Get("sNoSeHaPodidoBorrarBasedatosExistente");
                    break;

                case TipoErrorSQL.LoginAsignadoOtroUsuario:
                    message = Strings.Get("sLoginAsignadoOtroUsuario");
                    mostrarErrorNumber = true;
                    break;

                default:
                    message = Strings.Get("sErrorDesconocido");
                    mostrarErrorNumber = true;
                    break;
            }

            this.dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                // Subscribed on the UI thread just before the box is shown, so closing this box
                // runs the handler once.
                this.ViewManager.OnMessageBoxClosed += this.ViewManager_OnErrorMessageBoxClosed;
                if (mostrarErrorNumber && errorNumber.HasValue)
                {
                    string errorNumberMessage = Strings.Get("sErrorNumber") + ": " + errorNumber.ToString();
                    this.ViewManager.ShowMessageBox(MessageType.Error, message, errorNumberMessage);
                }
                else
                    this.ViewManager.ShowMessageBox(MessageType.Error, message);
            }));
        }

        private void ViewManager_OnErrorMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {            
            // Unsubscribes first, so each subscription handles exactly one close. It then clears
            // the busy flag and reports failure with no server or database.
            this.ViewManager.OnMessageBoxClosed -= this.ViewManager_OnErrorMessageBoxClosed;
            this.IsCreatingDatabase = false;
            this.SendOnCreationCompleted(false, null, null);
        }

        #endregion

        #region EventHandler OnCreationCompleted

        public event EventHandler<CreacionBDCompletedEventArgs> OnCreacionCompleted;
        /// <summary>
        /// Queued with BeginInvoke at the same priority as the progress events. A completion raised
        /// after the scripts therefore reaches subscribers after all progress events already
        /// queued.
        /// </summary>
        private void SendOnCreationCompleted(bool ok, string serverName, string databaseName)
        {
            this.dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                if (this.OnCreacionCompleted != null)
                    this.OnCreacionCompleted(this, new CreacionBDCompletedEventArgs(ok, serverName, databaseName));
            }));
        }

        #endregion

        #region EventHandler OnProgressChanged

        public event EventHandler<ProgressEventArgs> OnProgressChanged;
        /// <summary>
        /// currentScript counts from 1, so a handler sees 1/N after the first batch and N/N after
        /// the last. The event is raised on the dispatcher's thread.
        /// </summary>
        private void SendOnProgressChanged(int currentScript, int totalScripts)
        {
            this.dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                if (this.OnProgressChanged != null)
                    this.OnProgressChanged(this, new ProgressEventArgs(currentScript, totalScripts));
            }));
        }

        #endregion
    }
}
