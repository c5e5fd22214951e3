using System.Runtime.Serialization;

namespace DRADEVO.Replicacion
{
    /// <summary>
    /// Cantidad de Inserts, Updates y Deletes de una tabla entre dos anclas.
    /// </summary>
    [DataContract]
    public class TableChanges
    {
        [DataMember]
        public string TableName { get; set; }
        [DataMember]
        public int InsertCount { get; set; }
        [DataMember]
        public int UpdateCount { get; set; }
        [DataMember]
        public int DeleteCount { get; set; }

        public int TotalChanges
        {
            get { return InsertCount + UpdateCount + DeleteCount; }
        }
    }
}
