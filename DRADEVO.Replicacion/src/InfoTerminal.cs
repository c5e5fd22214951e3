/*
 * Serializable description of a terminal: its database identity, network address, name and number,
 * its role as server, central or backup, and its links to a server or central.
 */
using System;
using System.Runtime.Serialization;

namespace DRADEVO.Entities
{
    /// <summary>
    /// With DataContract, only members marked DataMember are serialized, and every property here is
    /// marked.
    /// </summary>
    [DataContract]
    public class InfoTerminal
    {
        [DataMember]
        public Guid IdDatabase { get; set; }
        [DataMember]
        public string IP { get; set; }
        [DataMember]
        public string Nombre { get; set; }
        [DataMember]
        public int Numero { get; set; }
        [DataMember]
        public bool IsServer { get; set; }
        [DataMember]
        public string SQLServerConnection { get; set; }
        [DataMember]
        public bool IsCentral { get; set; }
        [DataMember]
        public bool IsClientConnectedToServer { get; set; }
        [DataMember]
        public string IPServer { get; set; }
        [DataMember]
        public bool IsServerConnectedToCentral { get; set; }
        [DataMember]
        public string IPCentral { get; set; }
        [DataMember]
        public string DatabaseCentral { get; set; }
        [DataMember]
        public bool IsBalanzaBackUp { get; set; }
    }
}
