/*
 * Carries a license's expiry state as a data contract: the days left, whether it has expired, and
 * whether its version is obsolete.
 */
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.License
{
    [DataContract]
    public class LicenseValidationInfo
    {
        [DataMember]
        public int DaysToExpire { get; set; }

        [DataMember]
        public bool IsLicenseExpired { get; set; }

        /// <summary>
        /// True если версия лицензии устарела.
        /// </summary>
        [DataMember]
        public bool IsLicenseVersionObsolete { get; set; }
    }
}
