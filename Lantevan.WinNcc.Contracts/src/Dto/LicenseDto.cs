using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
	/// <summary>
	/// Лицензия.
	/// </summary>
	[DataContract(Namespace = "http://winncc.example")]
	[DtoDomainType(DomainType = DomainModel.License)]
	public class LicenseDto : BaseDto
	{
		public LicenseDto()
		{
		}

		public LicenseDto(LicenseInfo licenseInfo)
		{
			LicenseInfo = licenseInfo;
		}

		/// <summary>
		/// Содержимое лицензии.
		/// </summary>
		[DataMember]
		public LicenseInfo LicenseInfo { get; set; }

		[DataMember]
		public LicenseVersion LicenseVersion { get; set; }

		/// <summary>
		/// Идентификатор сети лицензии, null если лицензия не привязана к сети.
		/// </summary>
		[DataMember]
		public int? NetworkId { get; set; }
	}
}
