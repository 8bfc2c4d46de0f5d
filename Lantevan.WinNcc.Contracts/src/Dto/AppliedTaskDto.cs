using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Contracts.Dto
{
	/// <summary>
	/// Прикладная задача (роль).
	/// </summary>
	[DataContract(Namespace = "http://winncc.example")]
	[DtoDomainType(DomainType = DomainModel.AppliedTask)]
	public class AppliedTaskDto : NamedDto, IObjectWithDescription
	{
		[DataMember]
		public DateTime? ActivationDate { get; set; }

		[DataMember]
		public AppliedTaskNumber Code { get; set; }

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public DateTime? ExpirationDate { get; set; }

		/// <summary>
		/// Срок действия лицензии скоро истекает.
		/// </summary>
		[DataMember]
		public bool IsExpiringSoon { get; set; }

		[DataMember]
		public bool IsLicensed { get; set; }

		[DataMember]
		public bool IsUnlimited { get; set; }

		/// <summary>
		/// Срок действия лицензии не истек.
		/// </summary>
		[DataMember]
		public bool IsValid { get; set; }

		[DataMember]
		public bool IsVisibleForClient { get; set; }

		[DataMember]
		public string LicenseObjectId { get; set; }

		[DataMember]
		public string MaxVersion { get; set; }

		[DataMember]
		public int NumberOfAvailableLicenses { get; set; }

		[DataMember]
		public int NumberOfRegisteredNodes { get; set; }

		/// <summary>
		/// Уровни полномочий задачи.
		/// </summary>
		[DataMember]
		public List<PermissionLevelDto> PermissionLevels { get; set; }

		/// <summary>
		/// Атрибуты задачи для лицензии.
		/// </summary>
		public LicenseObjectAttributes GetLicenseObjectAttributes()
		{
			return new LicenseObjectAttributes { ActivationDate = ActivationDate, ExpirationDate = ExpirationDate, MaxVersion = MaxVersion, LicenseObjectId = LicenseObjectId };
		}
	}

	/// <summary>
	/// Уровень полномочий прикладной задачи.
	/// </summary>
	[DataContract(Namespace = "http://winncc.example")]
	public class PermissionLevelDto
	{
		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public bool IsSpecial { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public List<SpecialSymbolDto> SpecialSymbols { get; set; }

		[DataMember]
		public char Value { get; set; }
	}

	/// <summary>
	/// Специальный символ уровня полномочий.
	/// </summary>
	[DataContract(Namespace = "http://winncc.example")]
	public class SpecialSymbolDto
	{
		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public char Value { get; set; }
	}
}
