/*
 * Carries the Presentacion chosen in the search region to OnPresentacionSeleccionada handlers; it
 * is set once in the constructor, since the setter is private.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Modules
{
    public class PresentacionSeleccionadaEventArgs : EventArgs
    {
        public PresentacionSeleccionadaEventArgs(Presentacion presentacion)
        {
            this.Presentacion = presentacion;
        }

        /// <summary>
        /// Presentacion seleccionada
        /// </summary>
        public Presentacion Presentacion
        {
            get;
            private set;
        }
    }
}
