/*
 * Serializable record of table changes between two anchor values, exposed as a data contract.
 */
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Runtime.Serialization;

namespace DRADEVO.Replicacion
{
    [DataContract]
    public class ChangesSummary
    {
        [DataMember]
        public long OldAnchor { get; set; }
        [DataMember]
        public long NewAnchor { get; set; }
        /// <summary>
        /// Serialized through this field, as Changes only has a getter.
        /// </summary>
        [DataMember]
        private List<TableChanges> changes = new List<TableChanges>();

        public List<TableChanges> Changes
        {
            get { return changes; }
        }
    }
}
