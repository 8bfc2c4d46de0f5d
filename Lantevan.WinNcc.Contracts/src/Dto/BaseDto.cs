/*
 * Abstract base for data transfer objects sent through WCF data contracts, carrying an id, an
 * action type and a change stamp for each object. The KnownType list lets the serializer accept
 * the listed derived DTO types wherever a BaseDto is declared. DomainType is not a data member: it
 * is not transmitted, and is read from a DtoDomainTypeAttribute on the concrete type wherever it
 * is used.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.QueryObjects;

namespace Lantevan.WinNcc.Contracts.Dto
{
	/// <summary>
	/// Тип DTO
	/// </summary>
	[KnownType(typeof(AppliedTaskDto))]
	[KnownType(typeof(AppliedTaskRegistrationDto))]
	[KnownType(typeof(AuditJournalDto))]
	[KnownType(typeof(CollectiveDto))]
	[KnownType(typeof(ConfigurationSettingsForNetworkNodeDto))]
	[KnownType(typeof(ConflictDto))]
	[KnownType(typeof(ConflictTypeDto))]
	[KnownType(typeof(CoordinatorDto))]
	[KnownType(typeof(DnsNameDto))]
	[KnownType(typeof(DnsSegmentDto))]
	[KnownType(typeof(DnsWinsServerDto))]
	[KnownType(typeof(DnsZoneDto))]
	[KnownType(typeof(DivisionDto))]
	[KnownType(typeof(EndpointDto))]
	[KnownType(typeof(EnvelopeJournalDto))]
	[KnownType(typeof(EventParticipantDto))]
	[KnownType(typeof(ExportDto))]
	[KnownType(typeof(ImportContentDto))]
	[KnownType(typeof(ImportDto))]
	[KnownType(typeof(JournalDto))]
	[KnownType(typeof(JournalRowDto))]
	[KnownType(typeof(LicenseDto))]
	[KnownType(typeof(LicensePoolDto))]
	[KnownType(typeof(NetworkDto))]
	[KnownType(typeof(NetworkGroupDto))]
	[KnownType(typeof(NetworkGroupNodeLinkDto))]
	[KnownType(typeof(NetworkGroupsLinkDto))]
	[KnownType(typeof(NetworkNodesLinkDto))]
	[KnownType(typeof(OwnIPAddressDto))]
	[KnownType(typeof(SoftwareUpdateDto))]
	[KnownType(typeof(SystemUserDto))]
	[KnownType(typeof(TemplateContainerDto))]
	[KnownType(typeof(TunnelIPRangeDto))]
	[KnownType(typeof(UserAliasDto))]
	[KnownType(typeof(UserDivisionLinkDto))]
	[KnownType(typeof(UserDivisionRegistrationDto))]
	[KnownType(typeof(UserDto))]
	[KnownType(typeof(UserUserLinkDto))]
	[KnownType(typeof(WorkstationDto))]
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
	public abstract class BaseDto
	{
		#region Properties

		/// <summary>
		/// Действие выполняемое над объектом
		/// </summary>
		[XmlIgnore]
		[DataMember]
		public ActionType ActionType { get; set; }

		/// <summary>
		/// Версия DTO
		/// </summary>
		[DataMember]
		public byte[] ChangeStamp { get; set; }

		/// <summary>
		/// Тип доменного атрибута
		/// </summary>
		public DomainModel DomainType
		{
			// Looks up DtoDomainTypeAttribute on the runtime type only, since the false argument
			// ignores attributes declared on base classes. The first value found is cached in
			// _domainModel.
			get
			{
				if (!_domainModel.HasValue)
				{
					var attrs = GetType().GetCustomAttributes(typeof(DtoDomainTypeAttribute), false).OfType<DtoDomainTypeAttribute>();
					var attr = attrs.FirstOrDefault();
					// When the attribute is absent, None is returned without caching, so every
					// later call repeats the reflection lookup.
					if (attr == null)
						return DomainModel.None;
					_domainModel = attr.DomainType;
				}

				return _domainModel.Value;
			}
		}

		/// <summary>
		/// Идентификатор DTO
		/// </summary>
		[XmlIgnore]
		[DataMember]
		public int Id { get; set; }

		#endregion Properties

		#region Methods

		public override string ToString()
		{
			// For example, a UserDto with Id 5 prints "DtoType = UserDto, Id = 5, ActionType = "
			// followed by the enum name of its action.
			return string.Format("DtoType = {0}, Id = {1}, ActionType = {2}", GetType().Name, Id, ActionType);
		}

		#endregion Methods

		#region Private Fields

		/// <summary>
		/// Null until DomainType first finds the attribute. It is not a data member, so it is never
		/// serialized.
		/// </summary>
		private DomainModel? _domainModel;

		#endregion Private Fields
	}
}
