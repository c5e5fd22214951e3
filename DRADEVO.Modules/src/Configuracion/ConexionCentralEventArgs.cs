/*
 * Event arguments that carry a TipoEventoConexionCentral value, set once by the constructor and
 * read-only to handlers afterwards.
 */
using System;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Configuracion
{
    public class ConexionCentralEventArgs : EventArgs
    {
        public ConexionCentralEventArgs(TipoEventoConexionCentral tipoEvento)
        {
            this.TipoEvento = tipoEvento;
        }

        public TipoEventoConexionCentral TipoEvento { get; private set; }
    }
}
