using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System.Windows.Media.Imaging;
using System.Windows;


namespace DRADEVO.Model
{
    /// <summary>
    /// Componente para la edición de usuarios
    /// </summary>
    public class ModelEdicionUsuario : NotifyPropertyClass, IModelEdicionUsuario
    {
        private Usuario current;
        private List<byte[]> buddies;
        private Guid idMsgBoxConfirmacionBorradoUsuario;
        private IList<Seccion> secciones;

        #region Propiedades
        /// <summary>
        /// Usuario actual
        /// </summary>
        public Usuario Current
        {
            get { return current; }
            private set
            {
                // Reassigning the same reference does nothing, so section selection and the change
                // events only fire when a different user is put in edition.
                if (current != value)
                {
                    current = value;
                    // Section flags are refreshed before listeners hear of the change, so handlers
                    // of OnCurrentChanged already see the new user's sections selected.
                    SeleccionarSeccionesCurrentUsuario();
                    SendOnCurrentChanged();
                    SendPropertyChanged("Current");
                }
            }
        }

        /// <summary>
        /// Administrador de visualización
        /// </summary>
        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        /// <summary>
        /// Servicio de datos de usuario
        /// </summary>
        public IDataServiceUsuario Service
        {
            get { return Container.Instance.Get<IDataServiceUsuario>(); }
        }

        /// <summary>
        /// Lista de imágenes de los buddies
        /// </summary>
        public List<byte[]> Buddies
        {
            get
            {
                // Loaded once on first access and cached until Finalizar clears the cache, so the
                // next edition reloads the resources.
                if (buddies == null)
                {
                    LoadBuddies();
                }

                return buddies;
            }
        }

        /// <summary>
        /// Lista de todas las secciones.
        /// </summary>
        public IList<Seccion> Secciones
        {
            get
            {
                try
                {
                    if (secciones == null)
                    {
                        IDataServiceArticulo dataServiceArticulo = Container.Instance.Get<IDataServiceArticulo>();
                        secciones = dataServiceArticulo.GetSecciones(new FiltroSeccion(true));
                        // Reading Secciones from inside SeleccionarSeccionesCurrentUsuario is safe
                        // here because the field is already set by this point, so the getter does
                        // not load again.
                        SeleccionarSeccionesCurrentUsuario();
                    }
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                    // On failure an empty list is cached, so the error is shown once and later
                    // reads return no sections instead of retrying the service.
                    secciones = new List<Seccion>();
                }

                return secciones;
            }
        }
        #endregion 

        #region Métodos públicos
 
        /// <summary>
        /// Si no existe editando un cliente guardándolo o planteando guardar los cambios efectuados 
        /// y coloca en edición un nuevo usuario vacio  
        /// </summary>
        public bool Nuevo()
        {
            try
            {
                // A brand-new user with no data is already what Nuevo would create, so nothing is
                // saved and false is returned.
                if (Current != null && Current.IsNew && Current.IsEmpty)
                {
                    return false;
                }

                Usuario usuario;
                // Validation failure leaves the current user in edition; the validators have
                // already shown the popup and raised OnErrorValidacion.
                if (Validar())
                {
                    Guardar();
                    usuario = new Usuario();
                    usuario.IsNew = true;
                    usuario.IdGlobal = Guid.NewGuid();
                    Editar(usuario);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Coloca en edición el usuario pasado como parámetro
        /// </summary>
        public void Editar(Usuario usuario)
        {
            try
            {
                Current = usuario;
                if (usuario == null)
                    return;

                // The flag is captured before loading image, code and sections, because those
                // assignments can mark the user as modified even though the operator changed
                // nothing.
                bool isModified = usuario.IsModified;
                if (usuario.UsuarioImagen == null)
                {
                    if (usuario.IsNew)
                    {
                        usuario.UsuarioImagen = new UsuarioImagen();
                        usuario.UsuarioImagen.IsNew = true;
                        // GetRandomBuddy indexes Buddies[i], so it needs at least one buddy
                        // resource to load; with none, the exception is caught below and shown as
                        // an error.
                        usuario.UsuarioImagen.Imagen = GetRandomBuddy();
                    }
                    else
                    {
                        //La imagen de usuario no se carga con el usuario. Se carga a parte.
                        usuario.UsuarioImagen = Service.GetUsuarioImagen(usuario.IdUsuario);
                    }
                }

                if (usuario.IsNew)
                {
                    // The code is taken from the service while editing begins, so the duplicate
                    // check in ValidarCodigoUsuario can still reject it if another user takes it
                    // first.
                    usuario.Codigo = Service.GetNextCodigoUsuario();

                    //Si el terminal tiene una sección asociada, el usuario por defecto también estará en esa sección.
                    IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
                    Terminal terminal = dataServiceSistema.GetTerminal();
                    if (terminal != null)
                        usuario.Secciones.Add(terminal.IdSeccion);
                }
                else if (usuario.Secciones.Count == 0)
                {
                    //Si el usuario ya está guardado, pero todavía no tiene secciones cargadas, las cargamos aquí
                    IDataServiceArticulo dataServiceArticulo = Container.Instance.Get<IDataServiceArticulo>();
                    List<int> idSecciones = dataServiceArticulo.GetIdSeccionesUsuario(usuario.IdUsuario);
                    foreach (int idSeccion in idSecciones)
                        usuario.Secciones.Add(idSeccion);
                }

                SeleccionarSeccionesCurrentUsuario();

                //Esto es necesario porque sólo queremos saber si modificamos al usuario aunque lo carguemos.
                if (!isModified)
                    usuario.IsModified = false;
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Solicita confirmación para borrar el usuario actual
        /// </summary>
        public void Borrar()
        {
            try
            {
                // A new user was never stored, so it is only flagged deleted and Finalizar skips
                // saving it; no confirmation is asked.
                if (Current == null || Current.IsNew)
                {
                    if (Current != null)
                        Current.IsDeleted = true;
                    Finalizar();
                }
                else if (Service.HasUsuarioDocumentosNoFinalizados(Current.IdUsuario))
                {
                    ViewManager.ShowMessagePopup(Strings.Get("sNoSePuedeBorrarVendorVentasAbiertas"), MessageType.Error);
                }
                else
                {
                    // The handler is removed before being added, so only one subscription exists; the
                    // stored id is what keeps it acting only on this model's confirmation box.
                    ViewManager.OnMessageBoxClosed -= new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                    ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                    idMsgBoxConfirmacionBorradoUsuario = ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sBorrar"), MessageBoxColorButton.OkCancel, Strings.Get("sDeseaBorrarUsuario"));
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Borrar usuario, después de que se haya confirmado mediante el cuadro de diálogo
        /// </summary>
        private void BorrarUsuarioPendienteConfirmacion()
        {
            try
            {
                if (Current != null)
                {
                    //truco para no tener que controlar el uso del cliente en todos los documentos
                    bool tieneDocumentosRelacionados = Service.ExistenDocumentosAsociadosUsuario(Current.IdUsuario);
                    if (tieneDocumentosRelacionados)
                    {
                        // A user referenced by documents is kept and flagged as discontinued
                        // instead of being deleted, so those documents still point to an existing
                        // row.
                        Current.IsDescatalogado = true;
                        Guardar();
                    }
                    else
                    {
                        Service.DeleteUsuario(Current.IdUsuario);
                    }

                    // Marked deleted before finalizing so the Finalizar call in finally does not
                    // validate or save it again.
                    Current.IsDeleted = true;
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
            finally
            {
                // Runs even after an error, so the edition always closes once the deletion was
                // confirmed.
                if (Current != null)
                {
                    Current.ClearState();
                    Current = null;
                }
                Finalizar();
            }
        }

        /// <summary>
        /// Guardar el usuario actual
        /// </summary>
        public void Guardar()
        {
            if (Current == null)
                return;

            bool guardado = false;
            try
            {
                bool isUsuarioImagenEnUsuario = Current.UsuarioImagen != null && (Current.UsuarioImagen.IsNew || Current.UsuarioImagen.IsModified);
                bool isUsuarioModificado = Current.IsNew || Current.IsModified;

                if (isUsuarioModificado || isUsuarioImagenEnUsuario)
                {
                    // Ensures every saved user has a global id, even one loaded without it.
                    if (Current.IdGlobal == Guid.Empty)
                        Current.IdGlobal = Guid.NewGuid();

                    Service.Save(Current);
                }
                guardado = true;
            }
            finally
            {
                // Limpiamos el estado de este cliente
                if (guardado)
                {
                    Current.ClearState();
                    if (Current.UsuarioImagen != null)
                        Current.UsuarioImagen.ClearState();
                }
            }
        }

        /// <summary>
        /// Finalizar con la edición del usuario actual (si el usuario no tiene datos no se guarda).
        /// </summary>
        public void Finalizar()
        {
            bool validado = true;

            try
            {
                if (Current != null && !Current.IsDeleted)
                {
                    //No guardamos ningún usuario vacío
                    if (!Current.IsNew || !Current.IsEmpty)
                    {
                        validado = Validar();
                        if (validado)
                            Guardar();
                    }
                }
            }
            catch(Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
            finally
            {
                // When validation fails the user stays in edition and OnEdicionFinalizada is not
                // raised, letting the operator correct the data.
                if (validado)
                {
                    buddies = null;
                    if (current != null)
                    {
                        current.ClearState();
                        // Assigns the field, not the property, so clearing the user here raises
                        // neither OnCurrentChanged nor PropertyChanged.
                        current = null;
                    }

                    SendOnEdicionFinalizada();
                }
            }
        }
        #endregion

        #region Métodos privados
        /// <summary>
        /// Realiza todas las validaciones del usuario.
        /// </summary>
        /// <returns></returns>
        private bool Validar()
        {
            bool validado = true;
            if (Current != null && !Current.IsDeleted)
            {
                validado = ValidarNombreUsuario();
                if (validado)
                    validado = ValidarCodigoUsuario();
            }

            return validado;
        }

        /// <summary>
        /// Valida NOMBRE introducido por el usuario.
        /// </summary>
        public bool ValidarNombreUsuario()
        {
            if (Current != null)
            {
                // Validacion de nombre del usuario vacio
                if (string.IsNullOrEmpty(Current.Nombre))
                {
                    ViewManager.ShowMessagePopup(Strings.Get("sDebeEntrarNombreUsuario"), MessageType.Error);
                    SendOnErrorValidacion(TipoErrorValidacionUsuario.UsuarioSinNombre);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Valida CODIGO introducido por el usuario.
        /// </summary>
        public bool ValidarCodigoUsuario()
        {
            if (Current != null)
            {
                try
                {
                    if (Service.IsCodigoUsuarioAsignado(Current.IdUsuario, Current.Codigo))
                    {
                        ViewManager.ShowMessagePopup(Strings.Get("sCodigoUsuarioEstaAsignado"), MessageType.Error);
                        SendOnErrorValidacion(TipoErrorValidacionUsuario.CodigoUsuarioDuplicado);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Notificar el error al usuario
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                    // If the check itself fails the code is treated as valid, so a service error
                    // never blocks saving.
                    return true;
                }
            }

            return true;
        }

        public void AsignarImagenUsuario(FicheroImagen ficheroImagen)
        {
            try
            {
                if (ficheroImagen != null && ficheroImagen.FullName != null)
                {
                    //Primero cargamos la imagen (asegurándonos que sea PNG o JPG) y le hacemos un resize.
                    Size maxSize = new System.Windows.Size(200, 200);
                    byte[] imagen = HelperImagen.ReducirImagen(ficheroImagen.FullName, maxSize, TipoImagen.Png);
                    if (imagen != null)
                    {
                        AsignarImagenUsuario(imagen);
                    }
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Asigna la imagen al usuario y la guarda
        /// </summary>
        public void AsignarImagenUsuario(byte[] imagen)
        {
            if (Current != null && imagen != null)
            {
               
                if (Current.UsuarioImagen == null)
                {
                    Current.UsuarioImagen = new UsuarioImagen();
                    Current.UsuarioImagen.IsNew = true;
                    Current.UsuarioImagen.IdUsuario = Current.IdUsuario;
                }
                try
                {
                    //el grabado de la imagen se hace a travez del save del usuario.
                    Current.UsuarioImagen.Imagen = imagen;
                    // Saving the user also stores the image, so assigning an image persists the
                    // whole user at once, not only the picture.
                    Guardar();
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
        }

        /// <summary>
        /// Quita la imagen del usuario actual
        /// </summary>
        public void QuitarImagenUsuario()
        {
            if (Current != null && Current.UsuarioImagen != null)
            {
                try
                {
                    // The stored image is deleted by the user id held in the image record, before
                    // the reference is dropped.
                    Service.DeleteUsuarioImagen(Current.UsuarioImagen.IdUsuario);
                    Current.UsuarioImagen.ClearState();
                    Current.UsuarioImagen = null;
                    Guardar();
                }
                catch (Exception ex)
                {
                    if (Current.UsuarioImagen != null)
                        Current.UsuarioImagen.ClearState();
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
        }

        /// <summary>
        /// Carga lista de buddies
        /// </summary>
        private void LoadBuddies()
        {
            buddies = new List<byte[]>();
            // Looks for resources Img_Buddy1 to Img_Buddy7; missing or unreadable ones are
            // skipped, so the list may hold fewer than seven.
            for (int i = 1; i <= 7; i++)
            {
                try
                {
                    string key = string.Format("Img_Buddy{0}", i.ToString());
                    BitmapImage bitmapBuddy = Application.Current.TryFindResource(key) as BitmapImage;
                    if (bitmapBuddy != null)
                    {
                        //Convertimos a bytes el buddy
                        byte[] imagen = HelperImagen.GetBytesImagenFromPNG(bitmapBuddy);
                        buddies.Add(imagen);
                    }
                }
                catch{}
            }
        }

        /// <summary>
        /// Obtiene de manera aleatoria el buddy
        /// </summary>
        /// <returns></returns>
        private byte[] GetRandomBuddy()
        {
            byte[] buddy = null;
            // Seeding with the current millisecond means two calls within the same millisecond
            // pick the same buddy.
            Random rnd = new Random(DateTime.Now.Millisecond);
            int i = rnd.Next(Buddies.Count);
            buddy = Buddies[i];

            return buddy;
        }

        /// <summary>
        /// Comprueba si el usuario actual tiene una seccion asignada.
        /// </summary>
        /// <param name="idSeccion"></param>
        /// <returns></returns>
        private bool ExisteSeccionRelacionadaUsuario(int idSeccion)
        {
            if (Current == null || Current.Secciones == null)
                return false;

            foreach (int id in Current.Secciones)
            {
                if (idSeccion == id)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Añade al usuario actual en la seccion con el id introducido.
        /// </summary>
        /// <param name="idSeccion"></param>
        public void AddRelacionSeccionConUsuario(int idSeccion)
        {
            if (Current == null || Current.Secciones == null)
                return;

            if (!ExisteSeccionRelacionadaUsuario(idSeccion))
            {
                Current.Secciones.Add(idSeccion);
            }
        }

        /// <summary>
        /// Borra al usuario actual de la seccion con el id introducido.
        /// </summary>
        /// <param name="idSeccion"></param>
        public void RemoveRelacionSeccionConUsuario(int idSeccion)
        {
            if (Current == null || Current.Secciones == null)
                return;

            if (ExisteSeccionRelacionadaUsuario(idSeccion))
            {
                // Remove only drops the first match; AddRelacionSeccionConUsuario keeps ids unique
                // so one call is enough.
                Current.Secciones.Remove(idSeccion);
            }
        }

        /// <summary>
        /// Selecciona las secciones del usuario actual.
        /// </summary>
        private void SeleccionarSeccionesCurrentUsuario()
        {
            List<int> idSeccionesUsuario = null;
            if (Current != null && Current.Secciones != null)
                idSeccionesUsuario = Current.Secciones.ToList();

            // With no current user every section ends up deselected.
            idSeccionesUsuario = idSeccionesUsuario ?? new List<int>();
            foreach (Seccion seccion in Secciones)
            {
                seccion.IsSelected = idSeccionesUsuario.Contains(seccion.IdSeccion);
            }
        }
        #endregion

        #region Eventos públicos
        /// <summary>
        /// Ocurre al terminar la edición de un usuario
        /// </summary>
        public event EventHandler<EventArgs> OnEdicionFinalizada;
        private void SendOnEdicionFinalizada()
        {
            if (OnEdicionFinalizada != null)
                OnEdicionFinalizada(this, new EventArgs());
        }

        /// <summary>
        /// Ocurre al cambiar el usuario que se está editando
        /// </summary>
        public event EventHandler<EventArgs> OnCurrentChanged;
        private void SendOnCurrentChanged()
        {
            if (OnCurrentChanged != null)
                OnCurrentChanged(this, new EventArgs());
        }

        /// <summary>
        /// Ocurre al saltar un error de validación de usuario
        /// </summary>
        public event EventHandler<ErrorValidacionUsuarioEventArgs> OnErrorValidacion;
        private void SendOnErrorValidacion(TipoErrorValidacionUsuario errorValidacion)
        {
            if (OnErrorValidacion != null)
                OnErrorValidacion(this, new ErrorValidacionUsuarioEventArgs(errorValidacion));
        }
        #endregion

        #region Eventos privados
        private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            // Only the box opened by Borrar counts, and a cancelled box leaves the user untouched.
            if (e.IdMessageBox == idMsgBoxConfirmacionBorradoUsuario && !e.IsCancelled)
                BorrarUsuarioPendienteConfirmacion();
        }
        #endregion
    }
}
