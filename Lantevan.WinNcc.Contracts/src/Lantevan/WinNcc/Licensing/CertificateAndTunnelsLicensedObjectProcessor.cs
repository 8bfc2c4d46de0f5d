/*
 * Reads the outer and inner user certificate limits and the tunnel limit from their licensed
 * objects. Each is stored, capped at 10000000, in the network objects part of the license info.
 * Each tag is looked up first without additional attributes and then at the supported version, and
 * a missing object leaves its count unchanged.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Licensing;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Licensing
{
    /// <summary>
    /// Представляет процессор, выполняющий обработку и валидацию лицензированных объектов лицензии сетевых объектов.
    /// </summary>
    public class CertificateAndTunnelsLicensedObjectProcessor : LicenseProcessor
    {
        /// <summary>
        ///  Выполняет обработку контекста лицензии, а также валидацию лицензированных объектов лицензии лицензии сетевых объектов.
        /// </summary>
        /// <param name="context">
        /// Контекст лицензии.
        /// </param>
        /// <param name="licenseInfo">
        /// Отображает информацию о лицензии.
        /// </param>
        public override void Process(LicenseContext context, LicenseInfo licenseInfo)
        {
            // The ?? fallback runs only when the unattributed lookup returns null, so a plain
            // object takes precedence over a versioned one.
            var licensedObject = context.GetSingleLicensedObjectWithoutAdditionalAttributes("outer-users-certificates")
                                ?? context.GetSingleLicensedObject("outer-users-certificates", SupportedLicenseObjectVersion);
            if (licensedObject != null)
            {
                // The raw string is passed unparsed to ParseMaxinstallationValue, whose result is
                // stored directly.
                var maxNumberAsString = licensedObject[DrametecLicenseObjectsTags.MaxInstallationProperty];
                licenseInfo.NetworkObjects.OuterUsersCertificatesCount = 
                    ParseMaxinstallationValue(maxNumberAsString, 10000000);
            }

            licensedObject = context.GetSingleLicensedObjectWithoutAdditionalAttributes("inner-users-certificates")
                                ?? context.GetSingleLicensedObject("inner-users-certificates", SupportedLicenseObjectVersion);
            if (licensedObject != null)
            {
                var maxNumberAsString = licensedObject[DrametecLicenseObjectsTags.MaxInstallationProperty];
                licenseInfo.NetworkObjects.InnerUsersCertificatesCount =
                    ParseMaxinstallationValue(maxNumberAsString, 10000000);
            }

            // Tunnels use the same lookup order and ceiling as both certificate counts.
            licensedObject = context.GetSingleLicensedObjectWithoutAdditionalAttributes("tunnels") 
                ?? context.GetSingleLicensedObject("tunnels", SupportedLicenseObjectVersion);
            if (licensedObject != null)
            {
                var maxNumberAsString = licensedObject[DrametecLicenseObjectsTags.MaxInstallationProperty];
                licenseInfo.NetworkObjects.TunnelsCount =
                    ParseMaxinstallationValue(maxNumberAsString, 10000000);
            }
        }
    }
}
