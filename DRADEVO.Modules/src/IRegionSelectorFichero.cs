/*
 * File picker containing a directory selector; Inicializar takes zero or more search patterns, for
 * example "*.png", or none at all.
 */
using System;

using DRADEVO.Base;

namespace DRADEVO.Modules
{
    public interface IRegionSelectorFichero
    {
        IRegionSelectorDirectorio FrameSelectorDirectorio { get; }

        void Inicializar();
        void Inicializar(params string[] searchPatterns);
        void Dispose();

        event EventHandler<FicheroSeleccionadoEventArgs> OnFicheroSeleccionado;
    }
}
