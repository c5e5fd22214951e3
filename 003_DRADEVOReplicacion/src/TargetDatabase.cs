using System.Runtime.Serialization;

namespace DRADEVO.Replicacion
{
    /// <summary>
    /// No member carries DataMember, so no properties are serialized over WCF.
    /// </summary>
    [DataContract]
    public class TargetDatabase
    {
        public string ConnectionName { get; set; }
        public string Description { get; set; }
    }
}
