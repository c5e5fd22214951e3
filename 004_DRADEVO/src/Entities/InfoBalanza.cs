using System;
using System.Collections.Generic;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Nodo del árbol de balanzas de la red: un servidor con sus clientes como hijos.
    /// </summary>
    public class InfoBalanza
    {
        public InfoBalanza()
        {
            Children = new List<InfoBalanza>();
        }

        public Guid GuidBalanza { get; set; }
        public int NumeroBalanza { get; set; }
        public string NombreTerminal { get; set; }
        public Guid GuidServidor { get; set; }
        public int NumeroServidor { get; set; }

        public InfoBalanza Parent { get; set; }
        public List<InfoBalanza> Children { get; private set; }

        /// <summary>
        /// Copia los datos de otro nodo sin tocar su posición en el árbol (Parent y Children).
        /// </summary>
        public void AssignProperties(InfoBalanza balanza)
        {
            GuidBalanza = balanza.GuidBalanza;
            NumeroBalanza = balanza.NumeroBalanza;
            NombreTerminal = balanza.NombreTerminal;
            GuidServidor = balanza.GuidServidor;
            NumeroServidor = balanza.NumeroServidor;
        }
    }
}
