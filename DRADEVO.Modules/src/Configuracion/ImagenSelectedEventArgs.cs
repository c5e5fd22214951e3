using System;
using DRADEVO.Base;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Imagen elegida en el selector de imágenes (IRegionSelectorImagen); Cancelled indica que se
    /// cerró sin elegir.
    /// </summary>
    public class ImagenSelectedEventArgs : EventArgs
    {
        public ImagenSelectedEventArgs(bool cancelled, FicheroImagen imagen)
        {
            Cancelled = cancelled;
            Imagen = imagen;
        }

        public bool Cancelled { get; private set; }

        public FicheroImagen Imagen { get; private set; }
    }
}
