/*
 * Contract for editing one Cliente, and it raises INotifyPropertyChanged. Editar takes an existing
 * Cliente and Nuevo takes none, while Current is read-only. Validar returns a bool, and the end of
 * editing and validation errors go out through two events.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;

namespace DRADEVO.Model
{
    public interface IModelEdicionCliente : System.ComponentModel.INotifyPropertyChanged
    {
        void Editar( Cliente cliente );
        void Nuevo();

        void Borrar();
        void Guardar();

        void Finalizar();

        bool Validar();

        IDataServiceCliente Service { get; }

        Cliente Current { get; }

        IViewManager ViewManager { get; }

        event EventHandler<EventArgs> OnEdicionFinalizada;

        event EventHandler<ErrorValidacionClienteEventArgs> OnErrorValidacion;

    }
}
