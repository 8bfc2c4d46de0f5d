/*
 * Declares license generation that writes its output from a LicenseInfo into a caller-supplied
 * Stream, plus a default file name.
 */
using System.IO;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Licensing
{
    /// <summary>
    /// Представляет методы для создания лицензии.
    /// </summary>
    public interface ILicenseGenerator
    {
        void GenerateLantevanLicense(LicenseInfo licenseInfo, Stream stream);

        void GenerateLantevanRe(LicenseInfo licenseInfo, Stream stream);

        string GetDefaultFileName(LicenseInfo licenseInfo); 
    }
}
