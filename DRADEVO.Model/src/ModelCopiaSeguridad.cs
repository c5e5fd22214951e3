using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using System.Windows;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using DRADEVO.Recursos;
using DRADEVO.Replicacion;
using System.IO;
using System.Text;

namespace DRADEVO.Model
{
    /// <summary>
    /// Backup and restore of the local database, plus the list of backup files shown in a
    /// directory.
    /// </summary>
    public class ModelCopiaSeguridad : NotifyPropertyClass, IModelCopiaSeguridad
    {

        #region Variables

        private ObservableCollection<Fichero> backupFiles;
        private Guid idMsgBoxConfirmacionRestauracion = Guid.Empty;
        private string filePendingRestore = "";

        #endregion

        #region Constructores

        public ModelCopiaSeguridad()
        {
            this.BackupManager = new BackupManager();
            this.BackupFiles = new ObservableCollection<Fichero>();
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// A single manager instance is kept for the model's lifetime. Its completion events are
        /// subscribed per operation and removed in the handlers.
        /// </summary>
        public IBackupManager BackupManager { get; private set; }

        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        public ObservableCollection<Fichero> BackupFiles
        {
            get { return backupFiles; }
            private set { if (backupFiles != value) { backupFiles = value; this.SendPropertyChanged("BackupFiles"); } }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Refuses to run unless the directory exists and the SQL server is local. The backup
        /// itself completes asynchronously in BackupManager_OnBackupCompleted.
        /// </summary>
        public void DoBackup(string directory)
        {
            //Chequeamos que el directorio haya sido especificado y exista
            if (String.IsNullOrEmpty(directory) || !System.IO.Directory.Exists(directory))
            {
                ViewManager.ShowMessagePopup(Strings.Get("sDebeSeleccionarDirectorio"), 3);
                return;
            }

            //Chequeamos que el servidor Sql sea local.
            bool localServer = IsLocalServer();
            if (!localServer)
            {
                ViewManager.ShowMessagePopup(Strings.Get("sServidorSQLDebeSerLocal"), 3);
                return;
            }

            //Mostramos el mensaje de copia en marcha
            ViewManager.ActivarCursorEspera(Strings.Get("sRealizandoCopiaSeguridad"), Strings.Get("sEspere") + " ...");
            
            //Subscribimos el evento de finalizacion de backup
            this.BackupManager.OnBackupCompleted += new EventHandler<BackupCompletedEventArgs>(BackupManager_OnBackupCompleted);                        
            
            //Solicitamos la cadena de conexión
            IDbConnection connection = Container.Instance.Get<ILocalConnectionFactory>().GetConnection();
            string connectionString = connection.ConnectionString;           
            
            //Empezamos a realizar la copia
            this.BackupManager.BackupAsync(connectionString, directory);
        }

        /// <summary>
        /// Unsubscribes first, so a later backup does not invoke this handler twice.
        /// </summary>
        private void BackupManager_OnBackupCompleted(object sender, BackupCompletedEventArgs e)
        {
            //Nos desubscribimos al evento
            this.BackupManager.OnBackupCompleted -= new EventHandler<BackupCompletedEventArgs>(BackupManager_OnBackupCompleted);

            try
            {
                //Ocultamos el cursor de espera
                ViewManager.DesactivarCursorEspera();

                //Comprobamos el exito de la operacion
                if (e.Ok)
                {
                    // On success, the list is refreshed from the folder that actually received the
                    // file.
                    if (e.PathFicheroBackup != null)
                    {
                        FileInfo fileInfo = new FileInfo(e.PathFicheroBackup);
                        if (fileInfo != null && fileInfo.Directory != null && fileInfo.Directory.FullName != null)
                            RefreshBackupFiles(fileInfo.Directory.FullName);
                    }
                    ViewManager.ShowMessagePopup(Strings.Get("sBackupRealizadoCorrectamente"), 3);
                }
                else if (e.Exception != null)
                    ViewManager.ShowMessageBox(MessageType.Error, e.Exception.Message);
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }                       
        }

        /// <summary>
        /// Only records the file and asks for confirmation. The restore starts from
        /// ViewManager_OnMessageBoxClosed if the user accepts.
        /// </summary>
        public void Restore(string backupFilePath)
        {
            //Chequeamos que el servidor Sql sea local y se pueda realizar la operacion.
            bool localServer = IsLocalServer();
            if (localServer)
            {
                filePendingRestore = backupFilePath;
                ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                this.idMsgBoxConfirmacionRestauracion = ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sRestaurar"), MessageBoxColorButton.Verde, Strings.Get("sMensajeRestauracionBasedatos"), Strings.Get("sDeseaRestaurarBasedatos"));
            }
            else
                ViewManager.ShowMessagePopup(Strings.Get("sServidorSQLDebeSerLocal"), 3);
        }

        /// <summary>
        /// Runs the restore after confirmation. filePendingRestore is always cleared on exit,
        /// whether the restore started, was refused or failed.
        /// </summary>
        private void Restore()
        {
            try
            {
                //Comprobamos que no haya ningun terminal que se este sincronizando con el terminal, puesto que mientras se restaura no se pueden hacer transacciones.
                ModelNetwork modelNetwork = new ModelNetwork();
                modelNetwork.Initialize();
                // Refuses when this terminal's connection type is not Local, and asks the user to
                // disconnect the networked terminal first.
                if (modelNetwork.CurrentTerminal != null)
                {
                    if (modelNetwork.CurrentTerminal.TipoConexion != (short)TipoConexionRed.NoConectado)
                    {
                        string terminal = modelNetwork.CurrentTerminal.Numero.ToString();
                        string mensaje = String.Format(Strings.Get("sDesconectarBalanzaRed"), terminal);
                        ViewManager.ShowMessageBox(MessageType.Info, mensaje);
                        return;
                    }                                            
                }

                //Detenemos la replicacion y el control de documentos activos para dejar fuera a terminales externos
                try
                {
                    Replication.Instance.Stop();
                    ControlDocumentosActivos.Instance.Stop();
                }
                catch { }
                    
                //Subscribimos a evento de finalizacion de restauracion
                this.BackupManager.OnDatabaseRestored += new EventHandler<DatabaseRestoredEventArgs>(BackupManager_OnDatabaseRestored);

                //Mostramos el mensaje de copia en marcha
                ViewManager.ActivarCursorEspera(Strings.Get("sRestaurandoBasedatos"), Strings.Get("sEspere") + " ...");

                //Empezamos la restauracion                
                string databaseName = "";
                // The connection is built against the server with no database selected, because
                // the target database is replaced during restore.
                string cs = GetDatabaseRestaurationConnectionString(out databaseName);
                this.BackupManager.RestoreAsync(cs, filePendingRestore, databaseName, "BelreBexUser", "<password>");
            }
            catch (Exception ex)
            {
                // If startup fails, the subscription and the wait cursor are undone here.
                // Otherwise the completion handler does it.
                this.BackupManager.OnDatabaseRestored -= new EventHandler<DatabaseRestoredEventArgs>(BackupManager_OnDatabaseRestored);
                ViewManager.DesactivarCursorEspera();                 
                
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
            finally
            {
                filePendingRestore = "";
            }
        }

        /// <summary>
        /// Removes its own subscription before anything else.
        /// </summary>
        private void BackupManager_OnDatabaseRestored(object sender, DatabaseRestoredEventArgs e)
        {
            //Nos desubscribimos al evento
            this.BackupManager.OnDatabaseRestored -= new EventHandler<DatabaseRestoredEventArgs>(BackupManager_OnDatabaseRestored);

            //Ocultamos el cursor de espera
            ViewManager.DesactivarCursorEspera();
           
            //Comprobamos el exito de la operacion
            if (e.Ok)
            {
                try
                {
                    IDataServiceSistema service = Container.Instance.Get<IDataServiceSistema>();                    
                    Terminal t = service.GetTerminal();
                    if (t != null)
                    {
                        // After a restore the terminal record is forced back to a Local connection
                        // type, since the restored data may carry another value.
                        t.TipoConexion = (short)TipoConexionRed.NoConectado;
                        service.UpdateTerminal(t);
                    }

                    // Listeners are notified only when the restore succeeded and the terminal
                    // update did not throw.
                    this.SendOnDatabaseRestored();
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
            else if (e.Exception != null)
                ViewManager.ShowMessageBox(MessageType.Error, e.Exception.Message);
        }

        /// <summary>
        /// Solicita la cadena de conexion necesaria para la restauracion de la base de datos
        /// </summary>
        /// <param name="databaseName">Nombre de la base de datos sobre la que se restaurara el backup</param>
        /// <returns>Cadena de conexion</returns>
        private string GetDatabaseRestaurationConnectionString(out string databaseName)
        {
            //Solicitamos la cadena de conexión
            ILocalConnectionFactory factory = Container.Instance.Get<ILocalConnectionFactory>();
            // Throws NullReferenceException if the factory's connection is not an SqlConnection.
            // Restore() catches it.
            SqlConnection sqlConnection = factory.GetConnection() as SqlConnection;
            databaseName = sqlConnection.Database;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Data Source={0};", sqlConnection.DataSource);
            sb.Append("Integrated Security=True;MultipleActiveResultSets=true;TimeOut=10");
            return sb.ToString();
        }

        /// <summary>
        /// Chequear que el servidor SQL sea Local.
        /// </summary>
        /// <returns>Si el servidor SQL es local devuelve true</returns>
        private bool IsLocalServer()
        {
            // Any configuration or parsing error counts as not local.
            bool isLocal = false;            
            string datasSource = null;

            try
            {
                string cs = ConfigurationManager.ConnectionStrings["LocalConnection"].ConnectionString;
                if (!String.IsNullOrEmpty(cs))
                {
                    SqlConnection localConnection = new SqlConnection(cs);
                    datasSource = localConnection.DataSource;
                }
            }
            catch
            {
                datasSource = null;
            }

            // Local means the data source is "localhost" or starts with this machine's name,
            // case-insensitively. For example "PC01\SQLEXPRESS" on machine PC01 is local.
            // "(local)" and "." are not recognised.
            if (!String.IsNullOrEmpty(datasSource))
                isLocal = datasSource.ToLower().StartsWith(Environment.MachineName.ToLower()) ||
                            datasSource.ToLower() == "localhost";
            
            return isLocal;
        }
        
        /// <summary>
        /// Rebuilds the list from scratch. A missing directory gives an empty list, and any error
        /// leaves the previous list unchanged.
        /// </summary>
        public void RefreshBackupFiles(string directory)
        {
            try
            {
                //Recuperamos los archivos backup del directorio especificado
                List<Fichero> localBackupFiles = new List<Fichero>();
                if (!String.IsNullOrEmpty(directory) && System.IO.Directory.Exists(directory))
                {
                    foreach(string path in System.IO.Directory.GetFiles(directory))
                    {
                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
                        if (this.BackupManager.IsBackupFile(fileInfo.Name))
                        {
                            Fichero ficheroBackup = new Fichero(new System.IO.FileInfo(path), TipoFichero.Backup);
                            localBackupFiles.Add(ficheroBackup);                            
                        }
                    }                    
                }

                //Ordenamos por fecha descendente
                localBackupFiles = localBackupFiles.OrderByDescending(f => f.FullName).ToList();

                //Actualizamos los archivos backup                
                this.BackupFiles = new ObservableCollection<Fichero>(localBackupFiles);
            }
            catch
            {
            }
        }

        private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            // Unsubscribes on the first closed box, even if it is a different dialog. In that case
            // the confirmation is no longer observed.
            ViewManager.OnMessageBoxClosed -= new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);

            if (e.IdMessageBox == idMsgBoxConfirmacionRestauracion)
            {
                // Cancelling only forgets the pending file. Nothing has been stopped yet at that
                // point.
                if (!e.IsCancelled)
                    Restore();
                else
                    this.filePendingRestore = "";
            }
        }

        #endregion
        #region Eventos

        public event EventHandler<EventArgs> OnDatabaseRestored;
        private void SendOnDatabaseRestored()
        {
            if (OnDatabaseRestored != null)
                OnDatabaseRestored(this, new EventArgs());
        }


        #endregion
    }
}
