/*
 * Holds the network nodes around a terminal: central and server as INodoRed, clients as Terminal
 * records, filled by LoadNodos.
 */
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public interface IModelNodosRed
    {
        INodoRed NodoCentral { get; set; }

        INodoRed NodoServidor { get; set; }

        IList<Entities.Terminal> NodosCliente { get; set; }

        void LoadNodos(Entities.Terminal terminal);
    }
}
