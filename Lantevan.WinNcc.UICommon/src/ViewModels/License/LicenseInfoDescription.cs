/*
 * A mutable holder that pairs a LicenseInfo with its type, a lookup name, a display name and
 * read-only, visibility and infinite-value flags. The dependent-network model finds an instance by
 * Name and swaps its LicenseInfo in place.
 */
using System.ComponentModel;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.ViewModels.License
{
    public class LicenseInfoDescription
    {
        /// <summary>
        /// Leaves every property at its default: strings and LicenseInfo are null and all flags are
        /// false. This includes IsVisible, whose default in the other constructors is true.
        /// </summary>
        public LicenseInfoDescription()
        {
        }

        /// <summary>
        /// Takes only LicenseInfo from the DTO and chains to the next constructor. licenseDto is
        /// dereferenced here, so it must not be null.
        /// </summary>
        public LicenseInfoDescription(LicenseDto licenseDto, LicenseInfoType licenseInfoType, string name,
            string displayName, bool isReadOnly = false, bool isVisible = true, bool allowInfinite = false )
            : this(licenseDto.LicenseInfo, licenseInfoType, name, displayName, isReadOnly, isVisible, allowInfinite)
        {
        }

        public LicenseInfoDescription(LicenseInfo licenseInfo, LicenseInfoType licenseInfoType, string name,
            string displayName, bool isReadOnly = false, bool isVisible = true, bool allowInfinite = false)
        {
            LicenseInfo = licenseInfo;
            LicenseInfoType = licenseInfoType;
            DisplayName = displayName;
            IsReadOnly = isReadOnly;
            IsVisible = isVisible;
            Name = name;
            AllowInfinite = allowInfinite;
        }

        public string DisplayName { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsVisible { get; set; }

        public LicenseInfo LicenseInfo { get; set; }

        public LicenseInfoType LicenseInfoType { get; set; }

        public string Name { get; set; }

        public bool AllowInfinite { get; set; }

        public override string ToString()
        {
            // Produces, for example, "Name: 12, DisplayName: Net, IsVisible: True". LicenseInfo,
            // the type and the other flags are left out.
            return string.Format("{0}: {1}, {2}: {3}, {4}: {5}", 
                "Name", Name, 
                "DisplayName", DisplayName, 
                "IsVisible", IsVisible);
        }
    }
}
