/*
 * Image selector region that is shown and hidden on demand, disposable, exposing an image
 * navigator and reporting the chosen image.
 */
using System;

using DRADEVO.Base;

namespace DRADEVO.Modules
{
    public interface IRegionSelectorImagen : IRegion
    {
        void Show();
        void Hide();
        void Dispose();

        event EventHandler<ImagenSelectedEventArgs> OnImagenSeleccionada;
        INavegadorImagenes NavegadorImagenes { get; }
    }
}
