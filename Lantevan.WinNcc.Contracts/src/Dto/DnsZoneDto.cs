/*
 * Serializable DNS zone reduced to its name, mapped to DomainModel.DnsZone.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
	[DataContract(Namespace = "http://winncc.example")]
	[DtoDomainType(DomainType = DomainModel.DnsZone)]
	public class DnsZoneDto : BaseDto
	{
		[DataMember]
		public string Name { get; set; }
	}
}
