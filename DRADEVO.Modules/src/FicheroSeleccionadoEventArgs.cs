using System;
using System.IO;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Datos asociados al evento de selección de un fichero
    /// </summary>
    public class FicheroSeleccionadoEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor por defecto
        /// </summary>
        /// <param name="isCancelled">Indica si se ha cancelado la operación de búsqueda</param>
        /// <param name="ficheroSeleccionado">Descripcion de la ruta del fichero seleccionado</param>
        public FicheroSeleccionadoEventArgs(bool isCancelled, FileInfo ficheroSeleccionado)
        {
            // Both values are fixed at construction, and the file may be null when the search was
            // cancelled.
            this.IsCancelled = isCancelled;
            this.FicheroSeleccionado = ficheroSeleccionado;
        }

        /// <summary>
        /// Indica si se ha cancelado la operación de búsqueda
        /// </summary>
        public bool IsCancelled
        {
            get;
            private set;
        }

        /// <summary>
        /// Descripción de la ruta del fichero seleccionado
        /// </summary>
        public FileInfo FicheroSeleccionado
        {
            get;
            private set;
        }
    }
}
