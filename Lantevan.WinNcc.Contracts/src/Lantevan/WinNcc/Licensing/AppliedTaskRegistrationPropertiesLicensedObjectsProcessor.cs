/*
 * Reads eight count-style licensed objects, among them monitored nodes, child servers, clusters,
 * web gateway addresses and IPSec connections. Each parsed maximum, capped at 10000000, goes into
 * the registration attributes of the license info. Every lookup first asks for the object without
 * additional attributes and, only when that yields null, for the object at the supported version.
 * An absent object leaves its target property untouched, so values set earlier survive.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Licensing;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Licensing
{
    /// <summary>
    /// Процессор, выполняющий обработку объектов лицензии, отображающих регистрационные атрибуты прикладных задач.
    /// </summary>
    public class AppliedTaskRegistrationPropertiesLicensedObjectsProcessor : LicenseProcessor
    {
        /// <summary>
        /// Выполняет обработку контекста лицензии, извлекает лицензированные объекты и читает их свойства.
        /// </summary>
        /// <param name="context">
        /// Контекст лицензии.
        /// </param>
        /// <param name="licenseInfo">
        /// Отображает информацию о лицензии.
        /// </param>
        public override void Process(LicenseContext context, LicenseInfo licenseInfo)
        {
            // Process only delegates; all the work and its order live in ParseLicenseObjects.
            ParseLicenseObjects(context, licenseInfo);
        }

        /// <summary>
        /// The eight blocks share one local variable, and each block overwrites it before its null
        /// test, so no block sees the previous block's object.
        /// </summary>
        private void ParseLicenseObjects(LicenseContext context, LicenseInfo licenseInfo)
        {
            // Worked case: if the license holds a plain statewatcher-monitored-nodes object, that
            // object is used. If only a versioned copy exists, the ?? falls through to the lookup
            // with SupportedLicenseObjectVersion. If neither exists, NodesInStateWatcherCount
            // keeps its prior value.
            var licenseObject = context.GetSingleLicensedObjectWithoutAdditionalAttributes("statewatcher-monitored-nodes")
                                ?? context.GetSingleLicensedObject("statewatcher-monitored-nodes", SupportedLicenseObjectVersion);
            if (licenseObject != null)
            {
                // The max installation string goes to the base parser with a 10000000 ceiling, and
                // whatever the parser returns is assigned as is.
                licenseInfo.AppTaskRegistrationAttributes.NodesInStateWatcherCount = 
                    ParseMaxinstallationValue(licenseObject[DrametecLicenseObjectsTags.MaxInstallationProperty], 10000000);
            }

            licenseObject = context.GetSingleLicensedObjectWithoutAdditionalAttributes("statewatcher-monitored-child-servers")
                                ?? context.GetSingleLicensedObject("statewatcher-monitored-child-servers", SupportedLicenseObjectVersion);
            if (licenseObject != null)
            {
                licenseInfo.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount = 
                    ParseMaxinstallationValue(licenseObject[DrametecLicenseObjectsTags.MaxInstallationProperty], 10000000);
            }

            licenseObject = context.GetSingleLicensedObjectWithoutAdditionalAttributes("clusters-number")
                                ?? context.GetSingleLicensedObject("clusters-number", SupportedLicenseObjectVersion);
            if (licenseObject != null)
            {
                licenseInfo.AppTaskRegistrationAttributes.ClustersInVipNetClusterCount = 
                    ParseMaxinstallationValue(licenseObject[DrametecLicenseObjectsTags.MaxInstallationProperty], 10000000);
            }

            licenseObject = context.GetSingleLicensedObjectWithoutAdditionalAttributes("webgate-address-number")
                                ?? context.GetSingleLicensedObject("webgate-address-number", SupportedLicenseObjectVersion);
            if (licenseObject != null)
            {
                licenseInfo.AppTaskRegistrationAttributes.AddressesInWebGateCount = 
                    ParseMaxinstallationValue(licenseObject[DrametecLicenseObjectsTags.MaxInstallationProperty], 10000000);
            }

            licenseObject = context.GetSingleLicensedObjectWithoutAdditionalAttributes("availability-ca")
                                ?? context.GetSingleLicensedObject("availability-ca", SupportedLicenseObjectVersion);
            if (licenseObject != null)
            {
                // AvailabilityCA is filled by the same max-installation parser and ceiling as the
                // counts around it.
                licenseInfo.AppTaskRegistrationAttributes.AvailabilityCA = 
                    ParseMaxinstallationValue(licenseObject[DrametecLicenseObjectsTags.MaxInstallationProperty], 10000000);
            }

            licenseObject = context.GetSingleLicensedObjectWithoutAdditionalAttributes("nodes-in-policy-manager")
                                ?? context.GetSingleLicensedObject("nodes-in-policy-manager", SupportedLicenseObjectVersion);
            if (licenseObject != null)
            {
                licenseInfo.AppTaskRegistrationAttributes.NodesInPolicyManagerCount = 
                    ParseMaxinstallationValue(licenseObject[DrametecLicenseObjectsTags.MaxInstallationProperty], 10000000);
            }

            // The IPSec tags are not literals: GetLicenseObjectTag computes each from its task
            // number, twice per block, once for each lookup.
            licenseObject = context.GetSingleLicensedObjectWithoutAdditionalAttributes(
                                                DrametecLicenseObjectsTags.GetLicenseObjectTag(AppliedTaskNumber.IPSecGatewayConnection))
                                ?? context.GetSingleLicensedObject(
                                                DrametecLicenseObjectsTags.GetLicenseObjectTag(AppliedTaskNumber.IPSecGatewayConnection), SupportedLicenseObjectVersion);
            if (licenseObject != null)
            {
                licenseInfo.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount = 
                    ParseMaxinstallationValue(licenseObject[DrametecLicenseObjectsTags.MaxInstallationProperty], 10000000);
            }

            // Client-to-site sessions follow the same pattern, using their own task number's tag.
            licenseObject = context.GetSingleLicensedObjectWithoutAdditionalAttributes(
                                                DrametecLicenseObjectsTags.GetLicenseObjectTag(AppliedTaskNumber.IPSecClientToSite))
                                ?? context.GetSingleLicensedObject(
                                                DrametecLicenseObjectsTags.GetLicenseObjectTag(AppliedTaskNumber.IPSecClientToSite), SupportedLicenseObjectVersion);
            if (licenseObject != null)
            {
                licenseInfo.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount = 
                    ParseMaxinstallationValue(licenseObject[DrametecLicenseObjectsTags.MaxInstallationProperty], 10000000);
            }
        }
    }
}
