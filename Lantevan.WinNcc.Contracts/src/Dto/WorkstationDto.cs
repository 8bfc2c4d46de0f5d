using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
	/// <summary>
	/// Рабочая станция (клиент).
	/// </summary>
	[DataContract(Namespace = "http://winncc.example")]
	[DtoDomainType(DomainType = DomainModel.Workstation)]
	[DtoValidationOptions(DomainModel.Workstation, RuleSet = "Workstation")]
	public class WorkstationDto : NetworkNodeDto
	{
		[DataMember]
		public int CoordinatorId { get; set; }

		[DataMember]
		public int CoordinatorNumber { get; set; }

		/// <summary>
		/// Настройки межсетевого экрана рабочей станции.
		/// </summary>
		[DataMember]
		public List<FirewallSettingsDto> FirewallSettings { get; set; }

		[DataMember]
		public int IPAddressServerId { get; set; }

		[DataMember]
		public string IPAddressServerName { get; set; }

		[DataMember]
		public int? NumberOnCoordinator { get; set; }
	}
}
