/*
 * Groups a general license, a main license and dependent licenses into one serializable pool.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Dto
{
	[DataContract(Namespace = "http://winncc.example")]
	public class LicensePoolDto : BaseDto
	{
		/// <summary>
		/// Stores the references as given. The enumerable is not copied into a list, so a lazy
		/// query passed here is enumerated only when it is serialized or read.
		/// </summary>
		public LicensePoolDto(LicenseDto generalLicense, LicenseDto mainLicense,
			IEnumerable<LicenseDto> dependantLicenses)
		{
			GeneralLicense = generalLicense;
			MainLicense = mainLicense;
			DependantLicenses = dependantLicenses;
		}

		[DataMember]
		public IEnumerable<LicenseDto> DependantLicenses { get; set; }

		[DataMember]
		public LicenseDto GeneralLicense { get; set; }

		[DataMember]
		public LicenseDto MainLicense { get; set; }
	}
}
