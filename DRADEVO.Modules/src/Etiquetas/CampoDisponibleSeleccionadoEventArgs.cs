/*
 * Event data carrying a single CampoDisponible, set once in the constructor and read-only to
 * handlers afterwards.
 */
using DRADEVO.Entities;
using System;

namespace DRADEVO.Modules.Etiquetas
{
    public class CampoDisponibleSeleccionadoEventArgs : EventArgs
    {
        public CampoDisponibleSeleccionadoEventArgs(CampoDisponible campoDisponible)
        {
            CampoDisponible = campoDisponible;
        }

        public CampoDisponible CampoDisponible { get; private set; }
    }
}
