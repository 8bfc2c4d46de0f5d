/*
 * Transfer object for a DNS or WINS server, registered for three domain models, with the network,
 * node and segment it belongs to.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
	/// <summary>
	/// Unlike the sibling DTOs, no Namespace is given, so the contract uses the default namespace
	/// derived from the CLR namespace.
	/// </summary>
	[DataContract]
	[DtoDomainType(DomainType = DomainModel.DnsWinsServer)]
	[DtoDomainType(DomainType = DomainModel.DnsServer)]
	[DtoDomainType(DomainType = DomainModel.WinsServer)]
	public class DnsWinsServerDto : NamedDto
	{
		[DataMember]
		public string Address { get; set; }

		[DataMember]
		public string NetworkName { get; set; }

		[DataMember]
		public int NetworkNodeInnerId { get; set; }

		[DataMember]
		public int NetworkNodeId { get; set; }

		[DataMember]
		public DomainModel Type { get; set; }

		/// <summary>
		/// Has no DataMember, so this value is not serialized and arrives as false on the receiving
		/// side.
		/// </summary>
		public bool IsGroupingCoordinator { get; set; }

		[DataMember]
		public int NetworkNumber { get; set; }

		[DataMember]
		public int NetworkId { get; set; }

		/// <summary>
		/// Имя домена, которым управляет сервер.
		/// </summary>
		[DataMember]
		public string DnsSegmentName { get; set; }

		/// <summary>
		/// Идентификатор сегмента DNS/WINS, которому принадлежит сервер
		/// </summary>
		[DataMember]
		public int? DnsSegmentId { get; set; }

		/// <summary>
		/// True whenever DnsSegmentId has a value; an id of zero still counts as belonging to a
		/// segment.
		/// </summary>
		public bool IsInSomeSegment()
		{
			return DnsSegmentId.HasValue;
		}
	}
}
