/*
 * Slide editing region initialized with the presentation editing model; it can swap the slide
 * image from a path and asks for image selection through an event.
 */
using System;

using DRADEVO.Model;

namespace DRADEVO.Modules
{
    public interface IRegionEdicionDiapositiva
    {
        IModelEdicionPresentacion Model { get; }

        void Initialize(IModelEdicionPresentacion model);
        void ChangeImagenDiapositiva(string pathImagen);
        /// <summary>
        /// Disposal is part of the contract itself, so callers release the region through this
        /// member rather than through IDisposable.
        /// </summary>
        void Dispose();

        event EventHandler OnClosed;
        event EventHandler OnSeleccionImagenRequiered;
    }
}
