/*
 * Serializable data contract pairing one network group id with one network node id, tagged with
 * the NetworkGroupNodeLink domain type.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
	[DataContract(Namespace = "http://winncc.example")]
	[DtoDomainType(DomainType = DomainModel.NetworkGroupNodeLink)]
	public class NetworkGroupNodeLinkDto : BaseDto
	{
		[DataMember]
		public int NetworkGroupId { get; set; }

		[DataMember]
		public int NetworkNodeId { get; set; }
	}
}
