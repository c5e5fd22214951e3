/*
 * Event data that carries the DirectoryInfo of a selected directory; it is set once in the
 * constructor and is read-only after.
 */
using System;
using System.IO;

namespace DRADEVO.Modules
{
    public class DirectorioSeleccionadoEventArgs: EventArgs
    {
        public DirectoryInfo DirectoryInfo { get; private set; }

        public DirectorioSeleccionadoEventArgs(DirectoryInfo directoryInfo)
        {
            this.DirectoryInfo = directoryInfo;
        }
    }    
}
