using System;
using System.Collections.Generic;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    /// <summary>
    /// Nodo del arbol de balanzas de la red: un servidor con sus clientes como hijos.
    /// </summary>
    public class InfoBalanza : ITreeNode
    {
        public Guid GuidBalanza { get; set; }
        public int NumeroBalanza { get; set; }
        public Guid GuidServidor { get; set; }
        public int NumeroServidor { get; set; }
        public string NombreTerminal { get; set; }

        public InfoBalanza Parent { get; set; }

        private List<InfoBalanza> children;
        public List<InfoBalanza> Children
        {
            get
            {
                if (children == null)
                    children = new List<InfoBalanza>();
                return children;
            }
        }

        public ITreeNode ParentNode
        {
            get { return Parent; }
            set { Parent = value as InfoBalanza; }
        }

        /// <summary>
        /// Copia los datos de otra balanza; los hijos y el padre se conservan.
        /// </summary>
        public void AssignProperties(InfoBalanza other)
        {
            GuidBalanza = other.GuidBalanza;
            NumeroBalanza = other.NumeroBalanza;
            GuidServidor = other.GuidServidor;
            NumeroServidor = other.NumeroServidor;
            NombreTerminal = other.NombreTerminal;
        }
    }
}
