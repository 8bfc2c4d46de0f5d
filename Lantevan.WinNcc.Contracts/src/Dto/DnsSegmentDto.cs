/*
 * Serializable DNS segment with its zones, servers and resolving flag. The constructor creates
 * empty lists only for new instances; DataContractSerializer does not run constructors, so a
 * deserialized instance holds whatever the payload contains.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
	[DataContract(Namespace = "http://winncc.example")]
	[DtoDomainType(DomainType = DomainModel.DnsSegment)]
	public class DnsSegmentDto : NamedDto
	{
		public DnsSegmentDto()
		{
			DnsZones = new List<DnsZoneDto>();
			DnsServers = new List<DnsWinsServerDto>();
		}

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public List<DnsWinsServerDto> DnsServers { get; set; }

		[DataMember]
		public List<DnsZoneDto> DnsZones { get; set; }

		[DataMember]
		public bool UseResolving { get; set; }
	}
}
