/*
 * Declares editing of a single Usuario, with Current as the record under edit. Nuevo and Editar
 * start an edit; Guardar, Borrar and Finalizar end it. The image and section methods change the
 * record in between. Listeners follow changes through PropertyChanged, OnCurrentChanged,
 * OnEdicionFinalizada and OnErrorValidacion. Nuevo and ValidarCodigoUsuario return bool, and the
 * interface fixes no call order.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelEdicionUsuario : System.ComponentModel.INotifyPropertyChanged
    {
        Usuario Current { get; }
        IViewManager ViewManager { get; }
        IDataServiceUsuario Service { get; }

        List<byte[]> Buddies { get; }

        IList<Seccion> Secciones { get; }

        bool Nuevo();

        void Editar(Usuario usuario);

        void Borrar();

        void Guardar();

        void Finalizar();

        bool ValidarCodigoUsuario();

        void AsignarImagenUsuario(FicheroImagen ficheroImagen);
        void AsignarImagenUsuario(byte[] image);

        void QuitarImagenUsuario();

        void AddRelacionSeccionConUsuario(int idSeccion);
        void RemoveRelacionSeccionConUsuario(int idSeccion);

        event EventHandler<System.EventArgs> OnEdicionFinalizada;
        event EventHandler<System.EventArgs> OnCurrentChanged;

        event EventHandler<ErrorValidacionUsuarioEventArgs> OnErrorValidacion;
    }
}
