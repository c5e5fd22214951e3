/*
 * Manages the list of stores known to the application and which one is current, keeping the
 * "LocalConnection" and "SharedConnection" strings pointed at the current store's server and
 * database. Stores are loaded and saved through GestorData; assigning Tienda to an existing store
 * rewrites both connection strings and raises PropertyChanged. Creating a store validates its
 * name, asks ModelCreacionBD to build the back-office database asynchronously and, on its
 * completion event, stores the server and database names, saves the list and reports through
 * OnCreacionTiendaCompleted. A connection test runs on a thread-pool thread and posts its error
 * messages and OnTestConexionCompleted back through the dispatcher captured in the constructor.
 */
using System;
using System.Data.SqlClient;
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using System.ComponentModel;
using DRADEVO.Recursos;
using System.Threading;
using System.Windows.Threading;

namespace DRADEVO.Model
{
    #region [Eventos]

    public class CreacionTiendaCompletedEventArgs : EventArgs
    {
        public CreacionTiendaCompletedEventArgs(bool ok)
        {
            this.Ok = ok;
        }

        public bool Ok { get; private set; }
    }

    #endregion
    
    /// <summary>
    /// Clase que permite tartar con las tiendas del sistema.
    /// </summary>
    public class ModelTienda : IModelTienda
    {        
        #region [Atributos]

        /// <summary>
        /// Backing field of Tienda; assign through the property so the connection-string rewrite
        /// and the change notification happen.
        /// </summary>
        private Tienda tienda;
        private Dispatcher dispatcher;

        #endregion 

        #region [Propiedades]
        
        public ModelTienda()
        {
            this.GestorData = new GestorDataTienda();
            this.ModelCreacionBD = new ModelCreacionBD();            
            // Captured on the constructing thread; the connection test posts its messages and
            // completion event to it.
            this.dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }

        public IGestorDataTienda GestorData { get; private set; }

        public IModelCreacionBD ModelCreacionBD { get; private set; }
        
        public IViewManager ViewManager
        {
            get
            {
                // Resolved from the container on every access rather than held in a field.
                return Container.Instance.Get<IViewManager>();
            }
        }

        public Tienda Tienda
        {
            get
            {
                return this.tienda;
            }
            private set
            {
                // Reassigning the same instance does nothing. A new unsaved store, or null, is
                // stored and announced without touching the connection strings; a created store
                // gets them rewritten in ModelCreacionBD_OnCreacionCompleted instead.
                if (this.tienda != value)
                {
                    this.tienda = value;
                    if (this.tienda != null && !this.tienda.IsNew)
                    {
                        this.ChangeConnectionString();                    
                    }                    
                    this.SendPropertyChanged("Tienda");
                }                
            }
        }        
                
        public bool IsCreandoTienda { get; private set; }

        public bool IsTesteandoConexion { get; private set; }

        #endregion

        #region Métodos

        public void Initialize()
        {
            try
            {
                this.IsCreandoTienda = false;
                // A fresh ModelCreacionBD replaces the one built in the constructor, so handlers
                // attached to the previous instance no longer receive its events.
                this.ModelCreacionBD = new ModelCreacionBD();
                this.GestorData.Load();
                // With no stores saved, a new unsaved store becomes current so the first one can
                // be created; otherwise the store matching the current connection, or the first
                // saved one, is chosen.
                if (this.GestorData.Tiendas.Count == 0)
                {
                    Tienda tienda = new Tienda();
                    tienda.IsNew = true;
                    this.Tienda = tienda;
                }
                else
                {
                    this.LoadDefaultTienda();
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.error, ex.Message);
            }                         
        }        

        public void Nueva()
        {            
            Tienda tienda = new Tienda();
            tienda.IsNew = true;
            // The id is the list count plus one: with two stores saved the new one gets 3.
            // ExisteNombreTienda uses the id to tell the edited store apart from the others.
            tienda.Id = this.GestorData.Tiendas.Count + 1;
            this.Tienda = tienda;
        }
        
        public void CrearTiendaAsync(Region region)
        {
            try
            {
                if (this.Validar())
                {
                    this.IsCreandoTienda = true;
                    // The handler is attached before starting the creation so its completion is
                    // not missed; the handler detaches itself when it runs.
                    this.ModelCreacionBD.OnCreacionCompleted += new EventHandler<CreacionBDCompletedEventArgs>(ModelCreacionBD_OnCreacionCompleted);
                    this.ModelCreacionBD.CrearBackOfficeAsync(region);
                }
                else
                {
                    // A failed validation reports false synchronously; Validar has already shown
                    // the reason in a popup.
                    this.IsCreandoTienda = false;
                    this.SendOnCreacionTiendaCompleted(false);
                }
            }
            catch(Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.error, ex.Message);
            }
        }

        private void ModelCreacionBD_OnCreacionCompleted(object sender, CreacionBDCompletedEventArgs e)
        {
            // Detached first so that a later CrearTiendaAsync does not leave two copies attached
            // that would both handle one completion.
            this.ModelCreacionBD.OnCreacionCompleted -= ModelCreacionBD_OnCreacionCompleted;            
            try
            {
                if (e.Ok)
                {
                    try
                    {
                        this.Tienda.DatabaseName = e.DatabaseName;
                        this.Tienda.ServerName = e.ServerName;
                        // The store joins the list only after its database exists; the connection
                        // strings are rewritten explicitly because the Tienda setter is not called
                        // on this path.
                        this.GestorData.Tiendas.Add(this.Tienda);
                        this.GestorData.Save();
                        this.ChangeConnectionString();

                        this.Tienda.ClearState();
                        this.SendOnCreacionTiendaCompleted(true);                        
                    }
                    catch (Exception ex)
                    {
                        // A failure while saving shows the message and still reports false, so
                        // listeners always get one completion.
                        ViewManager.ShowMessageBox(MessageType.error, ex.Message);
                        this.SendOnCreacionTiendaCompleted(false);
                    }
                }
                else
                {
                    this.SendOnCreacionTiendaCompleted(false);
                }
            }
            finally
            {
                // Cleared on every path through the handler, including when saving throws.
                this.IsCreandoTienda = false;
            }
        }

        public void LoadDefaultTienda()
        {
            Tienda tienda = this.GetTiendaConnectionString();
            // Falls back to the first saved store when none matches the current connection; with
            // an empty list Tienda becomes null.
            if (tienda == null && this.GestorData.Tiendas.Count > 0)
            {
                tienda = this.GestorData.Tiendas[0];
            }
            this.Tienda = tienda;
        }

        /// <summary>
        /// Metodo que averigua la tienda del sistema que se esta conectando.
        /// </summary>

        private Tienda GetTiendaConnectionString()
        {
            Tienda tiendaConectada = null;
            try
            {
                ILocalConnectionFactory factory = Container.Instance.Get<ILocalConnectionFactory>();
                SqlConnection connection = factory.GetConnection() as SqlConnection;
                // A connection that is not a SqlConnection, or has an empty database or data
                // source, leaves the result null.
                if (connection != null && !String.IsNullOrEmpty(connection.Database) && !String.IsNullOrEmpty(connection.DataSource))
                {
                    foreach (Tienda tienda in this.GestorData.Tiendas)
                    {
                        if (tienda.IsConnected(connection.DataSource, connection.Database))
                        {
                            tiendaConectada = tienda;
                            break;
                        }
                    }
                }
            }
            catch
            {}
            // Any exception while getting the factory or connection is swallowed, so the caller
            // just sees null and falls back.
            return tiendaConectada;
        }        

        /// <summary>
        /// Metodo que modifica la información de la conexión a la BD
        /// </summary>
        private void ChangeConnectionString() 
        {
            // A missing store or name is written as an empty string. Both named connections always
            // receive the same server and database.
            string server = this.Tienda == null || this.Tienda.ServerName == null ? "" : this.Tienda.ServerName;
            string database = this.Tienda == null || this.Tienda.DatabaseName == null ? "" : this.Tienda.DatabaseName;                      
            this.ModelCreacionBD.SaveConnectionString("LocalConnection", server, database);
            this.ModelCreacionBD.SaveConnectionString("SharedConnection", server, database);            
        }

        public void ChangeCurrentTienda(int idTienda)
        {
            // An id not in the list leaves the current store unchanged and raises nothing.
            if (this.GestorData == null || this.GestorData.Tiendas == null)
            {
                return;
            }
            foreach (Tienda item in this.GestorData.Tiendas)
            {
                if (item.Id == idTienda)
                {
                    this.Tienda = item;
                    break;
                }
            }
        }

        /// <summary>
        /// Metodo de validacion
        /// </summary>
        /// <returns>Indica si la validación es correcta</returns>
        public bool Validar()
        {
            if (this.Tienda != null)
            {
                // A name that is null, empty or whitespace only is rejected; a null Tienda passes
                // validation.
                if (String.IsNullOrEmpty(this.Tienda.Nombre) || string.IsNullOrEmpty(this.Tienda.Nombre.TrimEnd()))
                {
                    this.ViewManager.ShowMessagePopup(Strings.Get("sDebeEntrarNombreTienda"), 3);
                    return false;
                }
                else
                {
                    if (this.ExisteNombreTienda(this.Tienda))
                    {
                        this.ViewManager.ShowMessagePopup(Strings.Get("sNombreTiendaYaExiste"), 3);
                        return false;
                    }
                }
            }
            return true;
        }

        private bool ExisteNombreTienda(Tienda tienda)
        {
            if (tienda == null)
            {
                return false;
            }
            // The comparison ignores case but not spaces: "Centro" and "centro" clash, "Centro "
            // and "Centro" do not. The store with the same id is skipped so an edited store does
            // not clash with itself.
            string nombre = ((tienda.Nombre == null) ? "" : tienda.Nombre.ToLower());            
            foreach (Tienda item in this.GestorData.Tiendas)
            {
                if (item.Id != tienda.Id)
                {
                    string otroNombre = (item.Nombre == null) ? "" : item.Nombre.ToLower();
                    if (otroNombre.Equals(nombre))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void Guardar()
        {
            try
            {
                this.GestorData.Save();
            }
            catch(Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.error, ex.Message);
            }
        }

        /// <summary>
        /// Metodo que testea la conexion a la tienda.
        /// </summary>
        public void TestearConexionTiendaAsync()
        {
            // The flag stops overlapping tests; a call made while one runs returns without raising
            // OnTestConexionCompleted.
            if (this.IsTesteandoConexion || this.Tienda == null)
            {
                return;
            }
            this.IsTesteandoConexion = true;

            ThreadPool.QueueUserWorkItem(delegate(object param)
            {
                this.TestearConexionTienda();
            });            
        }

        /// <summary>
        /// Metodo que testea la conexion a la tienda.
        /// </summary>
        private void TestearConexionTienda()
        {
            bool ok = false;
            ILocalConnectionFactory factory = Container.Instance.Get<ILocalConnectionFactory>();            
            using (SqlConnection connection = factory.GetConnection() as SqlConnection)
            {
                try
                {
                    connection.Open();
                    connection.Close();
                    ok = true;
                }
                catch (SqlException ex)
                {
                    // SQL errors are mapped by error number to a TipoErrorSQL, which picks the
                    // message shown.
                    TipoErrorSQL errorSQL = ErrorSQL.GetTipoErrorByErrorNumber(ex.Number);
                    this.ShowErrorTestConexion(errorSQL);            
                }
                catch (Exception ex)
                {
                    // An InvalidOperationException is reported as the SQL Server instance service
                    // being closed; any other exception maps to SinError, which shows the generic
                    // unknown-error message.
                    if (ex is System.InvalidOperationException)
                    {
                        this.ShowErrorTestConexion(TipoErrorSQL.ErrorServicioInstanciaSQLServerCerrado);
                    }
                    else
                    {
                        this.ShowErrorTestConexion(TipoErrorSQL.SinError);
                    }                    
                }
                finally
                {
                    // Posted on every outcome and after any error message post, so at equal
                    // priority the dispatcher shows the message before handlers receive false.
                    this.SendOnTestConexionCompleted(ok);                    
                    // The flag is cleared on the worker thread right after posting, not when
                    // handlers run.
                    this.IsTesteandoConexion = false;
                }
            }                    
        }
        
        private void ShowErrorTestConexion(TipoErrorSQL errorSQL)
        {
            // Error types not listed below, including SinError, keep this generic message.
            string message = Strings.Get("sErrorDesconocido");
            switch (errorSQL)
            {
                case TipoErrorSQL.ErrorServidorInaccesible:
                    message = Strings.Get("sErrorConexionServidorSQL");
                    break;
                case TipoErrorSQL.ErrorBaseDatosIncorrecta:                
                case TipoErrorSQL.ErrorIdentificacionUsuario:
                case TipoErrorSQL.ErrorPermisosInsuficientesUsuario:
                    message = Strings.Get("sExplicacionErrorIdentificacionBaseDatos");                
                    break;
            }
            dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate()
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(MessageType.error, message);
            });            
        }
        
        #endregion           

        #region [Eventos]

        public event EventHandler<CreacionTiendaCompletedEventArgs> OnCreacionTiendaCompleted;

        private void SendOnCreacionTiendaCompleted(bool ok)
        {
            // Unlike the test event, this one is raised on the calling thread: synchronously from
            // CrearTiendaAsync, or on whichever thread raises ModelCreacionBD's completion event.
            if (this.OnCreacionTiendaCompleted != null)
            {
                this.OnCreacionTiendaCompleted(this, new CreacionTiendaCompletedEventArgs(ok));
            }
        }

        public event EventHandler<IsOkEventArgs> OnTestConexionCompleted;

        private void SendOnTestConexionCompleted(bool ok)
        {            
            dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate()
            {
                if (this.OnTestConexionCompleted != null)
                {
                    this.OnTestConexionCompleted(this, new IsOkEventArgs(ok));
                }
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void SendPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        #endregion
    }
}
