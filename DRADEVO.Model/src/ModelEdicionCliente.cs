using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    /// <summary>
    /// Alta, edicion y borrado de un cliente. Un cliente nuevo y vacio se descarta sin validar.
    /// </summary>
    public class ModelEdicionCliente : NotifyPropertyClass, IModelEdicionCliente
    {
        private Cliente current;
        private Guid idMsgBoxConfirmacionBorrado;

        public IDataServiceCliente Service
        {
            get { return Container.Instance.Get<IDataServiceCliente>(); }
        }

        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        public Cliente Current
        {
            get { return current; }
            private set
            {
                if (current != value)
                {
                    current = value;
                    SendPropertyChanged("Current");
                }
            }
        }

        /// <summary>
        /// Un cliente guardado se relee del servicio; null, o el cliente en blanco que envia la
        /// busqueda, abre uno nuevo con el siguiente codigo.
        /// </summary>
        public void Editar(Cliente cliente)
        {
            try
            {
                if (cliente == null || (cliente.IsNew && cliente.IsEmpty))
                    Current = NuevoCliente();
                else if (!cliente.IsNew)
                    Current = Service.GetCliente(cliente.IdCliente);
                else
                    Current = cliente;
            }
            catch (Exception ex)
            {
                Current = null;
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        public void Nuevo()
        {
            if (Current != null && Current.IsNew && Current.IsEmpty)
                return;
            if (Validar())
            {
                Guardar();
                Current = NuevoCliente();
            }
        }

        private Cliente NuevoCliente()
        {
            Cliente cliente = new Cliente();
            cliente.IsNew = true;
            cliente.Codigo = Service.GetNextCodigoCliente();
            return cliente;
        }

        public void Borrar()
        {
            if (Current == null)
                return;
            if (Current.IsNew)
            {
                Current = null;
                SendOnEdicionFinalizada();
                return;
            }
            ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
            idMsgBoxConfirmacionBorrado = ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sBorrar"),
                MessageBoxColorButton.Red, Strings.Get("sBorrar") + " " + Strings.Get("sCliente") + "?");
        }

        public void Guardar()
        {
            if (Current == null || (!Current.IsNew && !Current.IsModified) || (Current.IsNew && Current.IsEmpty))
                return;
            if (!Validar())
                return;
            try
            {
                Service.Save(Current);
                Current.ClearState();
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        public void Finalizar()
        {
            if (Current != null && !(Current.IsNew && Current.IsEmpty))
            {
                if (!Validar())
                    return;
                Guardar();
            }
            SendOnEdicionFinalizada();
        }

        public bool Validar()
        {
            if (Current == null)
                return true;
            if (string.IsNullOrEmpty(Current.Nombre))
            {
                SendOnErrorValidacion(TipoErrorValidacionCliente.ClienteSinNombre);
                return false;
            }
            if (string.IsNullOrEmpty(Current.Codigo))
            {
                SendOnErrorValidacion(TipoErrorValidacionCliente.CodigoClienteNoValido);
                return false;
            }
            if (Service.ExisteCodigoCliente(Current, Current.Codigo))
            {
                SendOnErrorValidacion(TipoErrorValidacionCliente.CodigoClienteDuplicado);
                return false;
            }
            return true;
        }

        private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            ViewManager.OnMessageBoxClosed -= ViewManager_OnMessageBoxClosed;
            if (idMsgBoxConfirmacionBorrado == e.IdMessageBox && !e.IsCancelled && Current != null)
            {
                try
                {
                    Service.DeleteCliente(Current.IdCliente);
                    Current = null;
                    SendOnEdicionFinalizada();
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
        }

        public event EventHandler<EventArgs> OnEdicionFinalizada;

        private void SendOnEdicionFinalizada()
        {
            if (OnEdicionFinalizada != null)
                OnEdicionFinalizada(this, new EventArgs());
        }

        public event EventHandler<ErrorValidacionClienteEventArgs> OnErrorValidacion;

        private void SendOnErrorValidacion(TipoErrorValidacionCliente error)
        {
            if (OnErrorValidacion != null)
                OnErrorValidacion(this, new ErrorValidacionClienteEventArgs(error));
        }
    }
}
