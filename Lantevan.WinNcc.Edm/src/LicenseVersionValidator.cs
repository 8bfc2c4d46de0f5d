using System.Reflection;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm
{
    public class LicenseVersionValidator
    {
        public bool IsLicenseVersionObsolete(LicenseInfo license)
        {
            // Throws if the licence version string cannot be parsed as a Version.
            var licVersion = new System.Version(license.VersionInfo.VIPNET_Version);

            var appVersion = Assembly.GetExecutingAssembly().GetName().Version;
            var configVersion = new System.Version(appVersion.Major, appVersion.Minor);

            return licVersion < configVersion;
        }
    }
}
