using System;
using System.Runtime.Serialization;
using DRADEVO.Recursos;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Balanza registrada en la red de la tienda, tal como la ve el servidor de red. Viaja por el servicio
    /// de control remoto.
    /// </summary>
    [DataContract]
    public class Balanza : DRADEVO.Base.Entidad
    {
        /// <summary>
        /// Valores de TipoConexion (los de Terminal): una balanza cliente es un terminal en red.
        /// </summary>
        public enum enumTipoConexion
        {
            TerminalEnRed = Terminal.CLIENTE_RED
        }

        [DataMember]
        public Guid IdBalanza { get; set; }

        [DataMember]
        public string NombreTerminal { get; set; }

        [DataMember]
        public int Numero { get; set; }

        [DataMember]
        public string DireccionIP { get; set; }

        [DataMember]
        public short TipoConexion { get; set; }

        [DataMember]
        public string DireccionIPServidor { get; set; }

        [DataMember]
        public bool IsConectadoCentral { get; set; }

        [DataMember]
        public string DireccionIPCentral { get; set; }

        [DataMember]
        public string NombreDatabaseCentral { get; set; }

        [DataMember]
        public string ConexionSQL { get; set; }

        [DataMember]
        public Guid IdOperacion { get; set; }

        /// <summary>
        /// Texto del tipo de conexión (TipoConexion: 0 servidor de red, 1 cliente de red, 2 sin conexión).
        /// </summary>
        public string LabelTipoConexion
        {
            get
            {
                switch (TipoConexion)
                {
                    case Terminal.SERVIDOR_RED:
                        return Strings.Get("sServidorRed");
                    case Terminal.CLIENTE_RED:
                        return Strings.Get("sClienteRed");
                    default:
                        return Strings.Get("sSinConexionRed");
                }
            }
        }

        /// <summary>
        /// Copia los datos de red del terminal local.
        /// </summary>
        public void AssignFromTerminal(Terminal terminal)
        {
            IdBalanza = terminal.IdBalanza;
            NombreTerminal = terminal.NombreTerminal;
            Numero = terminal.Numero;
            TipoConexion = terminal.TipoConexion;
            DireccionIPServidor = terminal.DireccionIPServidor;
            IsConectadoCentral = terminal.IsConectadoCentral;
            DireccionIPCentral = terminal.DireccionIPCentral;
            NombreDatabaseCentral = terminal.NombreDatabaseCentral;
        }
    }
}
