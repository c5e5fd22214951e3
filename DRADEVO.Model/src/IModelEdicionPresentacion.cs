/*
 * Contract for editing a Presentacion and its slides. Nueva, RestaurarDiapositiva,
 * ChangeImagenDiapositiva and Validar return bools. Slides are added from an image path or
 * removed, and validation errors and the end of editing go out through two events.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelEdicionPresentacion
    {
        IDataServicePresentacion DataServicePresentacion { get; }

        void Editar(Presentacion presentacion);
        bool Nueva();
        void Borrar();
        void Guardar();

        void Finalizar();

        bool Validar();

        void Reproducir();

        IViewManager ViewManager { get; }

        Presentacion CurrentPresentacion { get; }

        void AddDiapositiva(string pathImagen);
        void RemoveDiapositiva();
	    bool RestaurarDiapositiva();
        bool ChangeImagenDiapositiva(string pathImagen);

        ISourceDiapositiva SourceDiapositivas { get; }

        event EventHandler OnEdicionFinalizada;

        event EventHandler<ErrorValidacionPresentacionEventArgs> OnErrorValidacion;
    }
}
