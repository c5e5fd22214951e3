/*
 * Contract for editing one MedioPago, and it raises INotifyPropertyChanged. Editar takes an
 * existing one and Nuevo none, Current is read-only and Validar returns a bool. Images are
 * assigned from a full path or removed, and OnEdicionFinalizada is raised at the end.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;

namespace DRADEVO.Model
{
    public interface IModelEdicionMedioPago : System.ComponentModel.INotifyPropertyChanged
    {
        void Editar( MedioPago medioPago );
        void Nuevo();

        void Borrar();
  
        void Finalizar();

        bool Validar();

        void AsignarImagen(string fullPath);
        void QuitarImagen();

        IDataServiceMedioPago Service { get; }

        IViewManager ViewManager { get; }

        MedioPago Current { get; }

        event EventHandler<EventArgs> OnEdicionFinalizada;
    }
}
