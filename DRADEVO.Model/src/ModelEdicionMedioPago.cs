/*
 * Edits one payment method at a time in Current and saves, deletes or discontinues it through the
 * payment method data service. Editar loads the chosen method, and Nuevo saves the current one
 * before starting a blank one. Finalizar saves, closes the edit and raises OnEdicionFinalizada,
 * while Borrar asks for confirmation before deleting. Guardar clears a method's state only after a
 * successful save, so callers check IsNew and IsModified afterwards to learn whether the save
 * worked. Validar and Borrar both make sure at least one cash payment method is kept.
 */
namespace DRADEVO.Model
{
    using DRADEVO.Base;
    using DRADEVO.Entities;
    using DRADEVO.Recursos;
    using System;
    using System.Linq;
    using System.Windows;

    public class ModelEdicionMedioPago : NotifyPropertyClass, IModelEdicionMedioPago
    {
        private MedioPago current;
        /// <summary>
        /// Id returned by the delete confirmation box; the close handler compares it so that other
        /// message boxes cannot trigger a delete.
        /// </summary>
        private Guid idMsgBoxConfirmacionBorradoMedioPago;
        public MedioPago Current
        {
            get { return this.current; }
            set
            {
                // The change notification fires only when a different reference is assigned.
                if (this.current != value)
                {
                    this.current = value;
                    this.SendPropertyChanged("Current");
                }
            }
        }

        public IDataServiceMedioPago Service
        {
            get { return Container.Instance.Get<IDataServiceMedioPago>(); }
        }

        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        public void Editar(MedioPago medioPago)
        {
            if (medioPago != null)
            {
                // A stored method is reloaded from the service so the editor works on current
                // data. A new or null method is used as given, and a load failure leaves nothing
                // in edit.
                if (!medioPago.IsNew)
                {
                    try
                    {
                        this.Current = this.Service.GetMedioPago(medioPago.IdMedioPago);
                    }
                    catch (Exception ex)
                    {
                        this.Current = null;

                        this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                    }
                }
                else
                {
                    this.Current = medioPago;
                }
            }
            else
            {
                this.Current = medioPago;
            }
        }

        public void Nuevo()
        {
            // A new method with no Descripcion is still blank, so nothing is saved and no second
            // blank method is started.
            if (this.Current != null && this.Current.IsNew && string.IsNullOrEmpty(this.Current.Descripcion))
            {
                return;
            }

            if (this.Validar())
            {
                this.Guardar(this.current);

                // If the method is still new or modified, the save did not go through, so the
                // current edit stays open.
                if (this.current != null && (this.current.IsNew || this.current.IsModified))
                {
                    return;
                }

                MedioPago nuevoMedioPago = new MedioPago();
                nuevoMedioPago.IsNew = true;

                this.Editar(nuevoMedioPago);
            }
        }

        public void Borrar()
        {
            if (this.Current == null)
            {
                return;
            }

            try
            {
                // A blank new method is simply closed through Finalizar, which neither validates
                // nor saves it.
                if (this.Current.IsNew && string.IsNullOrEmpty(this.Current.Descripcion))
                {
                    this.Finalizar();
                    return;
                }

                var idsMedioPagoMetalico = this.Service.GetIdsMediosPagoMetalico();

                // Deleting is refused when the stored current method is the only cash one.
                if (!this.Current.IsNew && idsMedioPagoMetalico.Count == 1 && idsMedioPagoMetalico[0] == this.Current.IdMedioPago)
                {
                    this.ViewManager.ShowMessagePopup(Strings.Get("sDebeExistirUnMedioPagoMetalico"), 3);
                    return;
                }

                // The handler is attached before the box is shown. It detaches on the first close
                // it sees and acts only when the id matches this box and the box was not
                // cancelled.
                this.ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
                this.idMsgBoxConfirmacionBorradoMedioPago = this.ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sBorrar"), MessageBoxColorButton.Aceptar, Strings.Get("sDeseaBorrarMedioPago"));
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        private void BorrarMedioPagoPendienteConfirmacion()
        {
            if (this.Current == null)
            {
                return;
            }

            try
            {
                // A new method has nothing stored, so it is only dropped from the editor.
                if (this.Current.IsNew)
                {
                    this.Current = null;
                }
                else if (!this.Service.CanDeleteMedioPago(this.Current.IdMedioPago))
                {
                    this.Current.IsDescatalogado = true;
                    this.Guardar(this.Current);
                }
                else
                {
                    this.Service.DeleteMedioPago(this.Current.IdMedioPago);
                }

                // Finalizar then closes the edit. When Current is null or already saved, it raises
                // OnEdicionFinalizada.
                this.Finalizar();
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        public void Finalizar()
        {
            bool isCorrecto = true;

            // Only a method that is stored or has a Descripcion is validated and saved; a blank
            // new one closes without saving.
            if ((this.Current != null) && (!this.Current.IsNew || !string.IsNullOrEmpty(this.Current.Descripcion)))
            {
                isCorrecto = this.Validar();

                if (isCorrecto)
                {
                    this.Guardar(this.current);
                    // Success means the save left the method neither new nor modified; otherwise
                    // Current is kept and the event is not raised.
                    isCorrecto = !this.current.IsNew && !this.current.IsModified;
                }
            }

            if (isCorrecto)
            {
                this.Current = null;

                if (isCorrecto)
                {
                    this.SendOnEdicionFinalizada();
                }
            }
        }

        public bool Validar()
        {
            bool isValido = true;

            try
            {
                if (this.Current != null)
                {
                    var idsMedioPagoMetalico = this.Service.GetIdsMediosPagoMetalico();

                    // Example: if the only cash method has id 3 and Current is id 3 with
                    // IsMetalico cleared, the edit is rejected. An exception while reading the ids
                    // is shown, and the method is then treated as valid.
                    if ((idsMedioPagoMetalico.Count() == 1) && (this.Current.IdMedioPago == idsMedioPagoMetalico[0]) && !this.Current.IsMetalico)
                    {
                        isValido = false;
                        this.ViewManager.ShowMessagePopup(Strings.Get("sDebeExistirUnMedioPagoMetalico"), 3);
                        return isValido;
                    }
                }
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }

            return isValido;
        }

        public void Guardar(MedioPago medioPago)
        {
            // Nothing is sent for a null or unchanged method.
            if (medioPago == null || (!medioPago.IsModified && !medioPago.IsNew))
            {
                return;
            }

            try
            {
                this.Service.SaveMedioPago(medioPago);

                // State is cleared only once the save succeeds.
                medioPago.ClearState();
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                return;
            }
        }

        public void AsignarImagen(string fullPath)
        {
            if (this.Current == null || string.IsNullOrEmpty(fullPath))
            {
                return;
            }

            try
            {
                // HelperImagen reads the file at fullPath, and the result is reduced to a 150 by
                // 96 Size as JPEG and stored on Current.
                Size size = new Size(150, 96);
                this.Current.Imagen = HelperImagen.ReducirImagen(fullPath, size, TipoImagen.Jpge);
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        public void QuitarImagen()
        {
            if (this.Current == null)
            {
                return;
            }

            this.Current.Imagen = null;
        }

        private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            this.ViewManager.OnMessageBoxClosed -= ViewManager_OnMessageBoxClosed;

            if (this.idMsgBoxConfirmacionBorradoMedioPago == e.IdMessageBox && !e.IsCancelled)
            {
                this.BorrarMedioPagoPendienteConfirmacion();
            }
        }

        public event EventHandler<System.EventArgs> OnEdicionFinalizada;

        private void SendOnEdicionFinalizada()
        {
            if (this.OnEdicionFinalizada != null)
            {
                this.OnEdicionFinalizada(this, new System.EventArgs());
            }
        }
    }
}
