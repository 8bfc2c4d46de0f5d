/*
 * Endpoint node contract that extends NetworkNodeDto with its coordinator, IP address server and
 * tunnel ranges. It is validated under the Endpoint rule set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
	[DataContract(Namespace = "http://winncc.example")]
	[DtoDomainType(DomainType = DomainModel.Endpoint)]
	[DtoValidationOptions(DomainModel.Endpoint, RuleSet = "Endpoint")]
	public class EndpointDto : NetworkNodeDto
	{
		public EndpointDto()
		{
			// Only the endpoint's own list is created here; the base constructor has already
			// created the node-level lists.
			TunnelIPRanges = new List<TunnelIPRangeDto>();
		}

		[DataMember]
		public int CoordinatorId { get; set; }

		[DataMember]
		public int CoordinatorNumber { get; set; }

		/// <summary>
		/// Настройки межсетевого экрана.
		/// </summary>
		[DataMember]
		public FirewallSettingsDto CoordinatorFirewallSettings { get; set; }

		[DataMember]
		public int IPAddressServerId { get; set; }

		[DataMember]
		public string IPAddressServerName { get; set; }

		/// <summary>
		/// Nullable, so an endpoint with no number on its coordinator can be told apart from one
		/// numbered zero.
		/// </summary>
		[DataMember]
		public int? NumberOnCoordinator { get; set; }

		[DataMember]
		public List<TunnelIPRangeDto> TunnelIPRanges { get; set; }

		/// <summary>
		/// Количество транзитных туннелей. 
		/// Доступно только при получении результата распространения виртуального транспорта.
		/// </summary>
		[DataMember]
		public int TunnelsCount { get; set; }
	}
}
