/*
 * Serializable pair of a system Guid and the highest document id.
 */
using System;
using System.Runtime.Serialization;
namespace DRADEVO.Replicacion
{
	[DataContract]
	public class InfoRegistroCentral
	{
		[DataMember]
		public Guid IdSistema { get; set; }
		[DataMember]
		public int MaxIdDocumento { get; set; }

	}
}
