using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    /// <summary>
    /// Edicion de la lista de impuestos: el impuesto actual de SourceImpuesto se guarda al pasar a
    /// otro, al crear uno nuevo y al finalizar.
    /// </summary>
    public class ModelEdicionImpuesto : NotifyPropertyClass, IModelEdicionImpuesto
    {
        private Guid idMsgBoxConfirmacionBorrado;
        private Impuesto editado;

        public ModelEdicionImpuesto()
        {
            SourceImpuesto = new GenericVirtualSource<Impuesto>();
            SourceImpuesto.CurrentChanged += new EventHandler(SourceImpuesto_CurrentChanged);
        }

        public GenericVirtualSource<Impuesto> SourceImpuesto { get; private set; }

        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        public IDataServiceImpuesto Service
        {
            get { return Container.Instance.Get<IDataServiceImpuesto>(); }
        }

        private Impuesto Current
        {
            get { return SourceImpuesto.Current as Impuesto; }
        }

        public void Inicializar()
        {
            try
            {
                IList<Impuesto> impuestos = Service.GetImpuestos(true);
                SourceImpuesto.SetValues(impuestos != null ? new List<Impuesto>(impuestos) : new List<Impuesto>());
                SourceImpuesto.Current = SourceImpuesto.GetFirst();
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        public void Finalizar()
        {
            if (Validar())
            {
                Guardar(Current);
                SendOnEdicionFinalizada();
            }
        }

        public void Nuevo()
        {
            // Un impuesto nuevo sin descripcion es un formulario vacio: no se crea otro.
            if (Current != null && Current.IsNew && string.IsNullOrEmpty(Current.Descripcion))
                return;

            if (Validar())
            {
                Guardar(Current);
                Impuesto impuesto = new Impuesto();
                impuesto.IsNew = true;
                // El porcentaje se edita en el primer tipo de impuesto (TipoImpuesto1.Porcentaje).
                impuesto.TipoImpuesto1 = new TipoImpuesto();
                impuesto.TipoImpuesto1.IsNew = true;
                SourceImpuesto.Add(impuesto);
                SourceImpuesto.Current = impuesto;
            }
        }

        public void Borrar()
        {
            if (Current == null)
                return;

            if (Current.IsNew)
            {
                SourceImpuesto.Remove(Current);
                return;
            }

            ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
            idMsgBoxConfirmacionBorrado = ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sBorrar"),
                MessageBoxColorButton.Red, Strings.Get("sBorrar") + " " + Strings.Get("sImpuesto") + "?");
        }

        public void Guardar(Impuesto impuesto)
        {
            if (impuesto == null || (impuesto.IsNew && impuesto.IsEmpty)
                || (!impuesto.IsModified && !impuesto.IsNew && !IsTipoModificado(impuesto)))
                return;

            try
            {
                Service.Save(impuesto);
                impuesto.ClearState();
                foreach (TipoImpuesto tipo in Tipos(impuesto))
                    if (tipo != null)
                        tipo.ClearState();
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Cambiar solo el porcentaje modifica el tipo de impuesto, no el impuesto.
        /// </summary>
        private static bool IsTipoModificado(Impuesto impuesto)
        {
            foreach (TipoImpuesto tipo in Tipos(impuesto))
                if (tipo != null && (tipo.IsNew || tipo.IsModified))
                    return true;
            return false;
        }

        private static TipoImpuesto[] Tipos(Impuesto impuesto)
        {
            return new TipoImpuesto[] { impuesto.TipoImpuesto1, impuesto.TipoImpuesto2, impuesto.TipoImpuesto3 };
        }

        /// <summary>
        /// Un impuesto con datos necesita descripcion; uno nuevo y vacio se descarta al guardar.
        /// </summary>
        public bool Validar()
        {
            Impuesto impuesto = Current;
            if (impuesto == null || (impuesto.IsNew && impuesto.IsEmpty))
                return true;
            if (string.IsNullOrEmpty(impuesto.Descripcion))
            {
                ViewManager.ShowMessageBox(MessageType.Error, Strings.Get("sDebeEntrarUnaDescripcion"));
                return false;
            }
            return true;
        }

        private void SourceImpuesto_CurrentChanged(object sender, EventArgs e)
        {
            // Al cambiar de impuesto se guarda el que se dejaba.
            if (editado != null && editado != Current && !(editado.IsNew && editado.IsEmpty))
                Guardar(editado);
            editado = Current;
        }

        private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            ViewManager.OnMessageBoxClosed -= ViewManager_OnMessageBoxClosed;
            if (idMsgBoxConfirmacionBorrado == e.IdMessageBox && !e.IsCancelled && Current != null)
            {
                try
                {
                    Impuesto impuesto = Current;
                    // Un impuesto en uso (por defecto, en articulos o en ventas) no se borra.
                    if (!Service.CanDeleteImpuesto(impuesto.IdImpuesto))
                    {
                        ViewManager.ShowMessagePopup(Strings.Get("sNoSePuedeBorrarImpuesto"), 3);
                        return;
                    }
                    Service.Delete(impuesto);
                    editado = null;
                    SourceImpuesto.Remove(impuesto);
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
    }
}
