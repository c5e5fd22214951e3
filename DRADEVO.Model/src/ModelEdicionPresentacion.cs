/*
 * Edits one presentation and its slides. It loads a stored presentation or takes a new one,
 * exposes it and a slide source for binding, and saves through the data service that the container
 * resolves. Deleting a presentation or a slide takes two steps: the pending id is stored, a yes/no
 * message box is shown, and the shared close handler compares the box id to run the matching
 * deletion. A flag records whether a save or delete reached storage during the session. When
 * editing restarts or ends, that flag decides whether the presentation controller is reset for the
 * default presentation. Creating, finishing and playing all save first, and OnEdicionFinalizada
 * tells listeners that editing has ended.
 */
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using System;
using System.ComponentModel;
using System.IO;

namespace DRADEVO.Model
{
    public class ModelEdicionPresentacion : NotifyPropertyClass, IModelEdicionPresentacion
    {
        /// <summary>
        /// Null until Editar assigns it, and it stays null if the data service returns no
        /// presentation for the requested id.
        /// </summary>
        private Presentacion currentPresentacion;
        private ISourceDiapositiva sourceDiapositivas;
        private Base.IReproductorPresentacion modelReproduccion;
        /// <summary>
        /// Set by Borrar and used only after the user confirms; cleared once the delete call
        /// succeeds.
        /// </summary>
        private Nullable<Guid> idPresentacionPendienteBorrado = null;
        /// <summary>
        /// Set by every save or delete attempt, and cleared by ResetearPresentacionDefecto and
        /// Reproducir; it gates the default-presentation reset.
        /// </summary>
        private bool seHanRealizadoCambiosDesdeInicioEdicion;
        /// <summary>
        /// Same two-step pattern for one slide; cleared in a finally block whether or not the
        /// deletion succeeds.
        /// </summary>
        private Nullable<Guid> idDiapositivaPendienteBorrado = null;
        /// <summary>
        /// Ids returned by ShowMessageBox, compared in ViewManager_OnMessageBoxClosed to tell which
        /// confirmation was closed.
        /// </summary>
        private Guid idMsgBoxConfirmacionBorradoPresentacion, idMsgBoxConfirmacionBorradoDiapositiva;

        /// <summary>
        /// Sent with OnErrorValidacion; EdicionDataIncompletos has the same underlying value as
        /// DescripcionEmpty, so the two compare equal.
        /// </summary>
        public enum ErrorValidacion
        {
            DescripcionEmpty,
            EdicionDataIncompletos = DescripcionEmpty
        }

        public ModelEdicionPresentacion()
            : base()
        {
            // The field starts null, so this assignment always raises a ModelReproduccion change
            // notification.
            ModelReproduccion = new ModelReproduccionPresentacion();
        }

        #region IModelEdicionPresentacion Members

        public IDataServicePresentacion DataServicePresentacion
        {
            // Resolved from the container on every access rather than stored.
            get { return Container.Instance.Get<IDataServicePresentacion>(); }
        }

        /// <summary>
        /// Obtiene la presentación actual que se está editando
        /// </summary>
        public Presentacion CurrentPresentacion
        {
            get { return currentPresentacion; }
            private set
            {
                // Reference comparison: assigning the same object raises nothing, but a distinct
                // equal object still raises a notification.
                if (!object.ReferenceEquals(currentPresentacion, value))
                {
                    currentPresentacion = value;
                    SendPropertyChanged("CurrentPresentacion");
                }
            }
        }

        public IReproductorPresentacion ModelReproduccion
        {
            get { return modelReproduccion; }
            private set
            {
                if (!object.ReferenceEquals(modelReproduccion, value))
                {
                    modelReproduccion = value;
                    SendPropertyChanged("ModelReproduccion");
                }
            }
        }

        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        public ISourceDiapositiva SourceDiapositivas
        {
            get { return sourceDiapositivas; }
            private set
            {
                if (!object.ReferenceEquals(sourceDiapositivas, value))
                {
                    sourceDiapositivas = value;
                    SendPropertyChanged("SourceDiapositivas");
                }
            }
        }

        public void Editar(Presentacion presentacion)
        {
            try
            {
                // Runs while CurrentPresentacion still holds the previous presentation, so the
                // default-presentation check applies to the one being left.
                ResetearPresentacionDefecto();
                
                if (!presentacion.IsNew)
                {
                    // A stored presentation is fetched again by id; the passed object is used only
                    // for its id.
                    CurrentPresentacion = DataServicePresentacion.GetPresentacion(presentacion.IdPresentacion);
                    // Comprobamos si el orden de las diapositivas es correcto.
                    if (CurrentPresentacion != null)
                    {
                        // Positions are renumbered to match list order, e.g. positions 0, 2, 3
                        // become 0, 1, 2. The presentation is saved and its state cleared only
                        // when something was corrected.
                        bool bPosicionIncorrecta = false;
                        for (int i = 0; i < CurrentPresentacion.Diapositivas.Count; i++)
                            if (CurrentPresentacion.Diapositivas[i].Posicion != i)
                            {
                                CurrentPresentacion.Diapositivas[i].Posicion = i;
                                bPosicionIncorrecta = true;
                            }
                        if (bPosicionIncorrecta)
                        {
                            DataServicePresentacion.Save(CurrentPresentacion);
                            CurrentPresentacion.ClearState();
                        }
                    }
                }
                else
                    CurrentPresentacion = presentacion;

                // If no presentation was found, CurrentPresentacion is null and this line throws,
                // so the catch block installs an empty source instead.
                SourceDiapositivas = new SourceDiapositiva(CurrentPresentacion.Diapositivas);
            }
            catch (Exception ex)
            {                
                // A source without slides keeps bound views supplied after an error, and the error
                // text is shown to the user.
                SourceDiapositivas = new SourceDiapositiva(null);
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when the current presentation validates and nothing is pending after
        /// Guardar. If the save fails, the current presentation stays in edit and false is
        /// returned.
        /// </summary>
        public bool Nueva()
        {
            bool bResult = false;
            try
            {
                if (Validar())
                {
                    Guardar();
                    if (!PendienteGuardar())
                    {
                        Presentacion newPresentacion = new Presentacion(true);
                        Editar(newPresentacion);
                        bResult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
            return bResult;
        }


        public void Borrar()
        {
            if (currentPresentacion == null)
                return;

            // Confirmation is asked for stored presentations and for new ones with content; a new
            // empty presentation is simply closed.
            if (!currentPresentacion.IsNew || !currentPresentacion.IsEmpty)
            {
                idPresentacionPendienteBorrado = currentPresentacion.IdPresentacion;
                // Subscribed for each request; the handler removes itself on the first close.
                ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                idMsgBoxConfirmacionBorradoPresentacion = ViewManager.ShowMessageBox(MessageType.Question, Recursos.Strings.Get("sBorrar"), MessageBoxColorButton.YesNo, Recursos.Strings.Get("sDeseaBorrarPresentacion"));
            }
            else
                SendOnEdicionFinalizada();
        }

        private void BorrarPresentacionPendienteConfirmacion()
        {
            try
            {
                if (idPresentacionPendienteBorrado != null)
                {
                    // Set before deleting, so the default-presentation reset below sees a change.
                    seHanRealizadoCambiosDesdeInicioEdicion = true;
                    DataServicePresentacion.DeletePresentacion(idPresentacionPendienteBorrado.Value);
                    idPresentacionPendienteBorrado = null;

                    // CurrentPresentacion still refers to the deleted presentation here, so its id
                    // can match the default one.
                    ResetearPresentacionDefecto();

                    SendOnEdicionFinalizada();
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Saves only new or modified presentations. The state is cleared only when the save succeeds,
        /// so a failed save is retried on the next call.
        /// </summary>
        public void Guardar()
        {
            if (currentPresentacion != null && (currentPresentacion.IsNew || currentPresentacion.IsModified))
            {
                try
                {
                    // Set before the save, so even a failed attempt marks the session as changed.
                    seHanRealizadoCambiosDesdeInicioEdicion = true;
                    DataServicePresentacion.Save(currentPresentacion);
                    currentPresentacion.ClearState();
                }
                catch (Exception ex)
                {                    
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
        }

        /// <summary>
        /// Same test Guardar uses; after a Guardar call, true means the save failed.
        /// </summary>
        private bool PendienteGuardar()
        {
            return currentPresentacion != null && (currentPresentacion.IsNew || currentPresentacion.IsModified);
        }

        /// <summary>
        /// With no presentation, validation passes. A missing description shows a warning popup,
        /// raises OnErrorValidacion and returns false.
        /// </summary>
        public bool Validar()
        {
            if (currentPresentacion == null)
                return true;
            if (string.IsNullOrEmpty(currentPresentacion.Descripcion))
            {
                ViewManager.ShowMessagePopup(Recursos.Strings.Get("sDebeEntrarUnaDescripcion"), MessagePopupType.Warning);
                SendOnErrorValidacion(ErrorValidacion.DescripcionEmpty);
                return false;
            }
            return true;
        }

        public event EventHandler OnEdicionFinalizada;
        private void SendOnEdicionFinalizada()
        {
            // Copying to a local first keeps a handler removed between the null check and the call
            // from causing a null invocation.
            EventHandler handler = OnEdicionFinalizada;
            if (handler != null)
                handler(this, new EventArgs());
        }

        public event EventHandler<ErrorValidacionPresentacionEventArgs> OnErrorValidacion;
        private void SendOnErrorValidacion(ErrorValidacion errorValidacion)
        {
            EventHandler<ErrorValidacionPresentacionEventArgs> handler = OnErrorValidacion;
            if (handler != null)
                handler(this, new ErrorValidacionPresentacionEventArgs(errorValidacion));
        }

        /// <summary>
        /// A missing or new empty presentation ends editing at once. Otherwise editing ends only
        /// after validation passes and the save leaves nothing pending, so a failure keeps the
        /// editor open.
        /// </summary>
        public void Finalizar()
        {
            if (currentPresentacion == null || (currentPresentacion.IsNew && currentPresentacion.IsEmpty))
                SendOnEdicionFinalizada();
            else 
                if (Validar())
                {
                    Guardar();
                    if (!PendienteGuardar())
                    {
                        ResetearPresentacionDefecto();
                        SendOnEdicionFinalizada();
                    }
                }
        }

        /// <summary>
        /// Acts only when something was saved or deleted since the last reset. The controller is
        /// reset only when the default presentation's id equals the edited one's and is not
        /// Guid.Empty, which stands for a missing presentation on either side. Errors are ignored,
        /// and the flag is cleared in every case.
        /// </summary>
        private void ResetearPresentacionDefecto()
        {
            if (seHanRealizadoCambiosDesdeInicioEdicion)
            {
                try
                {
                    IDataServicePresentacion dataService = Container.Instance.Get<IDataServicePresentacion>();
                    Presentacion presentacionDefecto = dataService.GetPresentacionDefecto(false);
                    Guid idPresentacionDefecto = presentacionDefecto != null ? presentacionDefecto.IdPresentacion : Guid.Empty;
                    Guid idPresentacionEdicion = CurrentPresentacion != null ? CurrentPresentacion.IdPresentacion : Guid.Empty;
                    if (idPresentacionDefecto != Guid.Empty && idPresentacionDefecto == idPresentacionEdicion)
                    {
                        IControllerPresentacion controllerPresentacion = Container.Instance.Get<IControllerPresentacion>();
                        controllerPresentacion.Reset(true);
                    }
                }
                catch { }
                finally
                { 
                    seHanRealizadoCambiosDesdeInicioEdicion = false; 
                }
            }
        }

        /// <summary>
        /// Saves first, so playback reads the stored version by id. It then disables the inactivity
        /// control and plays on the main screen until cancellation arrives.
        /// </summary>
        public void Reproducir()
        {
            if (this == null || CurrentPresentacion == null)
                return;
            Guardar();
            // Clearing here means the save just made will not trigger the default-presentation
            // reset later.
            seHanRealizadoCambiosDesdeInicioEdicion = false;
            IControllerPresentacion controllerPresentacion = Container.Instance.Get<IControllerPresentacion>();
            controllerPresentacion.ActivarControlInactividad(false);
            controllerPresentacion.OnFrontPresentacionCancelada += new EventHandler(controllerPresentacion_OnFrontPresentacionCancelada);
            controllerPresentacion.ShowPresentacion(CurrentPresentacion.IdPresentacion, TargetScreen.MainScreen);
        }

        /// <summary>
        /// Undoes what Reproducir set up: it unsubscribes, shows the default presentation on the
        /// manager screen and re-enables the inactivity control.
        /// </summary>
        void controllerPresentacion_OnFrontPresentacionCancelada(object sender, EventArgs e)
        {
            IControllerPresentacion controllerPresentacion = sender as IControllerPresentacion;
            controllerPresentacion.OnFrontPresentacionCancelada -= new EventHandler(controllerPresentacion_OnFrontPresentacionCancelada);
            controllerPresentacion.ShowPresentacionDefecto(TargetScreen.ManagerScreen);
            controllerPresentacion.ActivarControlInactividad(true);
        }

        public void AddDiapositiva(string pathImagen)
        {
            if (currentPresentacion == null)
                return;

            try
            {
                Diapositiva diapositiva = new Diapositiva();
                diapositiva.IsNew = true;
                diapositiva.IdDiapositiva = Guid.NewGuid();
                diapositiva.IdPresentacion = currentPresentacion.IdPresentacion;
                // The count before adding is the next free position, e.g. slides at 0, 1, 2 give
                // the new slide position 3.
                diapositiva.Posicion = currentPresentacion.Diapositivas.Count;
                diapositiva.PathImagen = pathImagen;
                diapositiva.ChangeImagen(pathImagen);
                // The slide is added through the source and then saved immediately.
                sourceDiapositivas.AddDiapositiva(diapositiva);
                Guardar();
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Records the current slide's id and asks for confirmation; the deletion itself runs from
        /// the message box handler.
        /// </summary>
        public void RemoveDiapositiva()
        {
            Diapositiva diapositiva = SourceDiapositivas.Current as Diapositiva;

            if (diapositiva == null)
                return;
            
            idDiapositivaPendienteBorrado = diapositiva.IdDiapositiva;
            ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
            idMsgBoxConfirmacionBorradoDiapositiva = ViewManager.ShowMessageBox(MessageType.Question, Recursos.Strings.Get("sBorrar"), MessageBoxColorButton.YesNo, Recursos.Strings.Get("sDeseaBorrarDiapositiva"));
        }

        private void BorrarDiapositivaPendienteConfirmacion()
        {
            if (!idDiapositivaPendienteBorrado.HasValue || currentPresentacion == null)
                return;
            try
            {
                // The slide is deleted from storage first. Slides after it move down one place,
                // e.g. removing position 1 from 0 to 3 leaves 0, 1, 2. The presentation is saved
                // and the slide is removed from the source. If the slide is not in memory, only
                // the storage delete happens.
                DataServicePresentacion.DeleteDiapositiva(idDiapositivaPendienteBorrado.Value);
                Diapositiva currentDiapositiva = currentPresentacion.GetDiapositiva(idDiapositivaPendienteBorrado.Value);
                if (currentDiapositiva != null)
                {
                    foreach (Diapositiva diapositiva in currentPresentacion.Diapositivas)
                    {
                        if (diapositiva != currentDiapositiva && diapositiva.Posicion >= currentDiapositiva.Posicion)
                            diapositiva.Posicion--;                        
                    }
                    DataServicePresentacion.Save(currentPresentacion);

                    sourceDiapositivas.RemoveDiapositiva(currentDiapositiva);
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
            finally
            {
                idDiapositivaPendienteBorrado = null;
            }
        }

        /// <summary>
        /// Requires the current slide's image path to exist on disk; otherwise a warning popup is
        /// shown. Returns true once Restaurar completes, even if the following save fails, because
        /// Guardar handles its own errors.
        /// </summary>
        public bool RestaurarDiapositiva()
        {
            bool bRestaurada = false;
            if (SourceDiapositivas == null || SourceDiapositivas.Current == null)
                return bRestaurada; 

            Diapositiva diapositiva = SourceDiapositivas.Current as Diapositiva;
            if (diapositiva != null && !string.IsNullOrEmpty(diapositiva.PathImagen) && File.Exists(diapositiva.PathImagen))
            {
                try
                {
                    diapositiva.Restaurar();
                    bRestaurada = true;

                    Guardar();
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
            else
                ViewManager.ShowMessagePopup(Recursos.Strings.Get("sFicheroNoEncontrado"), MessagePopupType.Warning);   

            return bRestaurada;
        }

        /// <summary>
        /// Like RestaurarDiapositiva but checks the new path and shows no popup when it is missing,
        /// returning false.
        /// </summary>
        public bool ChangeImagenDiapositiva(string pathImagen)
        {
            bool bCambiada = false;
            if (SourceDiapositivas == null || SourceDiapositivas.Current == null)
                return bCambiada;

            Diapositiva diapositiva = SourceDiapositivas.Current as Diapositiva;
            if (diapositiva != null && !string.IsNullOrEmpty(pathImagen) && File.Exists(pathImagen))
            {
                try
                {
                    diapositiva.ChangeImagen(pathImagen);
                    bCambiada = true;

                    Guardar();
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
            return bCambiada;
        }

        /// <summary>
        /// Removes itself on the first close, so each subscription handles one box. The stored box
        /// ids choose the deletion. A cancelled box leaves the pending id set until the next
        /// request overwrites it.
        /// </summary>
        void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            (sender as ViewManager).OnMessageBoxClosed -= new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);

            if (idMsgBoxConfirmacionBorradoPresentacion == e.IdMessageBox)
            {
                if (!e.IsCancelled)
                    BorrarPresentacionPendienteConfirmacion();
            }
            else if (idMsgBoxConfirmacionBorradoDiapositiva == e.IdMessageBox)
            {
                if (!e.IsCancelled)
                    BorrarDiapositivaPendienteConfirmacion();
            }
        }
        #endregion
    }
}
