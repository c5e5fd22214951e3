using System.Runtime.Serialization;

namespace DRADEVO.Replicacion
{
    /// <summary>
    /// Each member carries DataMember, so the properties are serialized over WCF.
    /// </summary>
    [DataContract]
    public class TargetDatabase
    {
        [DataMember]
        public string ConnectionName { get; set; }
        [DataMember]
        public string Description { get; set; }
    }
}
