/*
 * Directory picker exposing the local drives and the selected DirectoryInfo, raising an event on
 * selection and released through its own Dispose.
 */
using System;
using System.IO;

using DRADEVO.Base;

namespace DRADEVO.Modules
{
    public interface IRegionSelectorDirectorio
    {
        LocalDrives LocalDrives { get; }
        DirectoryInfo DirectorioSeleccionado { get; }

        void Dispose();

        event EventHandler<DirectorioSeleccionadoEventArgs> OnDirectorioSeleccionado;
    }
}
