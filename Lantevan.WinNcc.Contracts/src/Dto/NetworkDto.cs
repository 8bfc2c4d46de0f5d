using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Dto
{
	/// <summary>
	/// Сеть.
	/// </summary>
	[DataContract(Namespace = "http://winncc.example")]
	[DtoDomainType(DomainType = DomainModel.Network)]
	public class NetworkDto : NamedDto, IObjectWithDescription
	{
		[DataMember]
		public string Description { get; set; }

		/// <summary>
		/// Признак собственной сети.
		/// </summary>
		[DataMember]
		public bool IsOwnNetwork { get; set; }

		/// <summary>
		/// Максимальная версия ПО сети.
		/// </summary>
		[DataMember]
		public int MaxVer { get; set; }

		/// <summary>
		/// Идентификатор ЦУС сети, null если не зарегистрирован.
		/// </summary>
		[DataMember]
		public int? NccId { get; set; }

		[DataMember]
		public NetworkType NetworkType { get; set; }

		/// <summary>
		/// Номер сети.
		/// </summary>
		[DataMember]
		public int Number { get; set; }

		/// <summary>
		/// Идентификатор собственного шлюзового координатора.
		/// </summary>
		[DataMember]
		public int? OwnGateCoordinator { get; set; }

		[DataMember]
		public int? ParentId { get; set; }

		[DataMember]
		public string SoftwareType { get; set; }

		/// <summary>
		/// Идентификатор доверенного шлюзового координатора.
		/// </summary>
		[DataMember]
		public int? TrustedGateCoordinator { get; set; }
	}
}
