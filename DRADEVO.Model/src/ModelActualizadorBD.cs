/*
 * Brings a SQL Server database schema up to the version of the ScalePos assembly by running that
 * assembly's embedded SQL scripts, either once for the current connection or once per store in
 * back-office mode. The database version is read from a Version table and the application version
 * from the assembly's version number. Scripts whose number lies between the two are loaded and run
 * in ascending order. Work runs on a thread-pool thread, and results are marshalled back to the
 * captured Dispatcher to show error boxes and raise OnActualizacionCompleted. The isActualizando
 * flag stops a second run from starting until the current one reports completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Threading;
using System.Windows.Threading;
using System.Reflection;
using System.Windows;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class ModelActualizadorBD : IModelActualizadorBD
    {
        /// <summary>
        /// Used both as the name passed to Assembly.Load and as the assembly name given to
        /// ScriptLoader; the version and the embedded scripts are both read from this assembly.
        /// </summary>
        private const string ASSEMBLY_SCRIPTS_NAME = "ScalePos";

        /// <summary>
        /// Captures the Dispatcher of the constructing thread, so message boxes and the completion
        /// event later run on that thread, not on the pool thread doing the work.
        /// </summary>
        public ModelActualizadorBD()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            ScriptLoader = new ScriptLoader();
        }

        #region Propiedades Privadas

        public IScriptLoader ScriptLoader { get; private set; }
        private Dispatcher Dispatcher { get; set; }

        #endregion

        #region Miembros de la interfaz IModelActualizadorBD

        /// <summary>
        /// Set by the async entry points and cleared only on the completion paths. In normal mode
        /// after an error, it stays true until the user closes the error box.
        /// </summary>
        bool isActualizando = false;
        /// <summary>
        /// Chooses how Actualizar treats errors: in normal mode it reports them itself, and in
        /// back-office mode it rethrows them so the per-store loop decides.
        /// </summary>
        bool isModoBackOffice = false;

        /// <summary>
        /// Returns at once and does nothing if a run is still in progress; there is no queue of
        /// requests.
        /// </summary>
        public void ActualizarAsync()
        {
            if (isActualizando)
                return;
            isActualizando = true;
            isModoBackOffice = false;
            System.Threading.ThreadPool.QueueUserWorkItem(param => Actualizar());
        }

        public void ActualizarBackOfficeAsync()
        {
            if (isActualizando)
                return;
            isActualizando = true;
            isModoBackOffice = true;
            System.Threading.ThreadPool.QueueUserWorkItem(param => ActualizarBackOffice());
        }

        /// <summary>
        /// For each store, it repoints both connection strings at that store's server and database,
        /// then runs Actualizar against it. Connection-type SqlExceptions (other than number 4060)
        /// show a per-store message and the loop moves on. Any other failure escapes to the outer
        /// catch, stops the remaining stores and shows a generic message. The finally block always
        /// clears the flag and reports one overall result, false if any store failed.
        /// </summary>
        private void ActualizarBackOffice()
        {
            bool isOk = true;
            try
            {
                GestorDataTienda gTiendas = new GestorDataTienda();
                List<DRADEVO.Entities.Tienda> tiendas = gTiendas.Load();

                foreach (DRADEVO.Entities.Tienda tienda in tiendas)
                {
                    try
                    {
                        ModelCreacionBD model = new ModelCreacionBD();
                        // Both names must be rewritten, because GetConnection goes through
                        // ILocalConnectionFactory, and the store's database has to be the one that
                        // gets updated.
                        model.SaveConnectionString("LocalConnection", tienda.ServerName, tienda.DatabaseName);
                        model.SaveConnectionString("SharedConnection", tienda.ServerName, tienda.DatabaseName);

                        Actualizar();
                    }
                    catch (SqlException SqlEx)
                    {
                        isOk = false;
                        // Rethrowing here leaves the per-store try, so the outer catch ends the
                        // whole loop rather than skipping just this store.
                        if (SqlExceptionHelper.IsConnectionException(SqlEx) && SqlEx.Number!=4060)
                            Dispatcher.BeginInvoke(DispatcherPriority.Background, (ThreadStart)delegate
                            {
                                string error = string.Format("{0}: {1}", Recursos.Strings.Get("sErrorActualizacionBasedatos"), tienda.Nombre ?? "");
                                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                                viewManager.ShowMessageBox(MessageType.Error, error);
                            });
                        else
                            throw SqlEx;
                    }
                }
            }
            catch
            {
                isOk = false;
                Dispatcher.BeginInvoke(DispatcherPriority.Background, (ThreadStart)delegate
                {
                    IViewManager viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessageBox(MessageType.Error, Recursos.Strings.Get("sErrorActualizacionBasedatos"));
                });
            }
            finally
            {
                isActualizando = false;
                SendOnActualizacionCompleted(isOk);
            }
        }

        /// <summary>
        /// Completion is reported here only in normal mode; in back-office mode the caller reports
        /// once after all stores. If both versions are equal, the script list is empty, nothing
        /// runs, and completion is still reported as success.
        /// </summary>
        private void Actualizar()
        {
            try
            {
                int versionBasedatos = GetVersionBasedatos();
                int versionAplicacion = GetApplicationVersion();

                // Each entry is a manifest resource name, already ordered by version number, so
                // older migrations run before newer ones.
                List<string> scripts = GetScriptsFileName(versionBasedatos, versionAplicacion);
                foreach (string scriptName in scripts)
                {
                    string[] listaScripts = ScriptLoader.LoadScripts(Assembly.Load(ASSEMBLY_SCRIPTS_NAME), scriptName, 
                        ASSEMBLY_SCRIPTS_NAME, "", "BelreBexUser", "<script-password>");
                    ExecuteScripts(listaScripts);
                }

                if (!isModoBackOffice)
                {
                    isActualizando = false;
                    SendOnActualizacionCompleted(true);
                }
            }
            catch (Exception ex)
            {
                // In back-office mode the exception must reach ActualizarBackOffice so it can pick
                // between the per-store and the global message.
                if (!isModoBackOffice)
                    HandleError(ex);
                else
                    throw ex;
            }
        }

        /// <summary>
        /// All statements share one open connection and one command object and run strictly in
        /// array order. The first failure stops the loop, and statements already executed stay
        /// applied.
        /// </summary>
        private void ExecuteScripts(string[] scripts)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlCommand command = new SqlCommand("", connection);
                for (int i = 0; i < scripts.Count(); i++)
                {
                    try
                    {
                        command.CommandText = scripts[i];
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
        }

        #endregion

        #region Metodos Privados

        /// <summary>
        /// Returns an empty list unless the application version is newer. Example: database 1230,
        /// application 1234, with resources ScalePos.Script.Script.1231.sql, ...1233.sql and
        /// ...1240.sql, gives [1231, 1233]. Two resources whose names parse to the same number,
        /// such as 012 and 12, make Dictionary.Add throw.
        /// </summary>
        private List<string> GetScriptsFileName(int versionBasedatos, int versionAplicacion)
        {
            Dictionary<int, string> versionScripts = new Dictionary<int, string>();

            if (versionAplicacion > versionBasedatos)
            {
                int versionScript = 0;

                Assembly a = Assembly.Load(ASSEMBLY_SCRIPTS_NAME);
                foreach (string resourceName in a.GetManifestResourceNames())
                {
                    if (resourceName.StartsWith("ScalePos.Script.Script."))
                    {
                        // Strips the prefix; the remainder still ends in .sql, which is checked
                        // and cut off next.
                        string nameRestoPath = resourceName.Substring("ScalePos.Script.Script.".Length, Math.Abs("ScalePos.Script.Script.".Length - resourceName.Length));
                        if (nameRestoPath.EndsWith(".sql"))
                        {
                            nameRestoPath = nameRestoPath.Substring(0, Math.Abs(nameRestoPath.Length - ".sql".Length));
                            // Names that are not plain integers after trimming are ignored, not
                            // treated as errors.
                            if (nameRestoPath.Length > 0)
                                if (int.TryParse(nameRestoPath, out versionScript))
                                    if (versionScript > versionBasedatos && versionScript <= versionAplicacion)
                                        versionScripts.Add(versionScript, resourceName);
                        }
                    }
                }
            }

            // Sorting by the integer key gives numeric order, so 99 runs before 100, where a
            // string sort would put 100 first.
            var keys = from version in versionScripts.Keys
                       orderby version
                       select version;

            List<string> scripts = (from version in keys
                                    select versionScripts[version]).ToList<string>();
            return scripts;
        }

        /// <summary>
        /// When the Version table does not exist, the query returns the fixed value 1000 instead of
        /// failing. A null scalar, such as from an empty Version table, leaves the version at 0, so
        /// every script up to the application version is selected.
        /// </summary>
        private int GetVersionBasedatos()
        {
            int version = 0;

            StringBuilder builder = new StringBuilder();
            builder.AppendLine("IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[Version]') AND type in (N'U'))");
            builder.AppendLine("     SELECT  Version FROM Version ");
            builder.AppendLine("ELSE");
            builder.AppendLine("     SELECT 1000");

            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlCommand command = new SqlCommand(builder.ToString(), connection);
                object ret = command.ExecuteScalar();

                if (ret != null)
                    version = int.Parse(ret.ToString());
            }

            return version;
        }

        private int GetApplicationVersion()
        {
            int version = 0;

            string vAplicacion = "";
            try
            {
                Assembly assembly = Assembly.Load(ASSEMBLY_SCRIPTS_NAME);

                if (assembly != null)
                {
                    for (int i = (assembly.FullName.IndexOf("Version=") + "Version=".Length);
                            (i < assembly.FullName.Length) && (assembly.FullName[i] != ',');
                             i++)
                    {
                        vAplicacion += assembly.FullName[i].ToString();
                    }

                    vAplicacion = vAplicacion.Replace(".", "");
                    int.TryParse(vAplicacion, out version);
                }
            }
            catch
            {
                vAplicacion = "";
            }
            return version;
        }

        /// <summary>
        /// The factory result is cast with as, so a connection that is not a SqlConnection comes
        /// back as null.
        /// </summary>
        private SqlConnection GetConnection()
        {
            ILocalConnectionFactory connectionFactory = Container.Instance.Get<ILocalConnectionFactory>();
            SqlConnection conn = connectionFactory.GetConnection() as SqlConnection;
            return conn;
        }

        /// <summary>
        /// Subscribes to the view manager's close event and remembers the id of the box it opens,
        /// so completion (false) is reported only after the user dismisses this error.
        /// </summary>
        private void HandleError(Exception ex)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, (ThreadStart)delegate
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(viewManager_OnMessageBoxClosed);
                idMsgBoxError = viewManager.ShowMessageBox(MessageType.Error, Recursos.Strings.Get("sErrorActualizacionBasedatos"));
            });
        }

        /// <summary>
        /// Starts as a fresh random Guid, so closing any unrelated message box before HandleError
        /// runs cannot match it.
        /// </summary>
        private Guid idMsgBoxError = Guid.NewGuid();
        private void viewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            if (e.IdMessageBox == idMsgBoxError)
            {
                isActualizando = false;
                SendOnActualizacionCompleted(false);
            }
        }

        #endregion

        #region Miembros de la interfaz IModelActualizadorBD (IModelActualizadorBD)

        public event EventHandler<IsOkEventArgs> OnActualizacionCompleted;
        /// <summary>
        /// Always posted through the captured Dispatcher, so subscribers run on the constructing
        /// thread even when called from the pool thread.
        /// </summary>
        private void SendOnActualizacionCompleted(bool isOk)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, (ThreadStart)delegate
            {
                if (OnActualizacionCompleted != null)
                    OnActualizacionCompleted(this, new IsOkEventArgs(isOk));
            });
        }

        #endregion
    }
}
