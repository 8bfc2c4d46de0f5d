/*
 * Maps AppliedTaskNumber values to their AppliedTaskNumberAttribute once, by reflection, and
 * combines that with a LicenseInfo to decide whether a task is license-checked and how many
 * installations remain. GetAvailableLicensesCount first asks IsNotLicensed. After that, the two
 * IPSec codes are counted from dedicated counters in AppTaskRegistrationAttributes, and every
 * other code is counted from the role license section that LicenseInfo returns for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Contracts
{
    public static class AppliedTaskNumberExtension
    {
        /// <summary>
        /// Written only by the static constructor and read only by IsLicensed; a code without the
        /// attribute is simply absent.
        /// </summary>
        private static readonly IDictionary<AppliedTaskNumber, AppliedTaskNumberAttribute> appliedTaskNumberAttributes; 

        static AppliedTaskNumberExtension()
        {
            appliedTaskNumberAttributes = new Dictionary<AppliedTaskNumber, AppliedTaskNumberAttribute>();
            var type = typeof(AppliedTaskNumber);
            // FirstOrDefault takes the first attribute instance and ignores any extra; ToList runs
            // the reflection completely before the loop.
            var data =
                type.GetFields().Where(fi => fi.IsDefined(typeof (AppliedTaskNumberAttribute), false)).Select(
                    info =>
                    new
                        {
                            appliedTaskNumber = (AppliedTaskNumber) Enum.Parse(type, info.Name),
                            attribute =
                                info.GetCustomAttributes(false).OfType<AppliedTaskNumberAttribute>().FirstOrDefault()
                        }).ToList();
            foreach (var kvp in data)
            {
                // Add throws on a repeated key, so enum names sharing one value would fail the
                // static constructor.
                appliedTaskNumberAttributes.Add(kvp.appliedTaskNumber, kvp.attribute);
            }
        }

        /// <summary>
        /// Получает доступное количество лицензий для указанной прикладной задачи.
        /// </summary> 
        public static AvailableLicensesResult GetAvailableLicensesCount(this AppliedTaskNumber appliedTaskNumber, LicenseInfo licenseInfo, int numberOfRegisteredNodes, LicenseObjectAttributes licenseObjectAttributes = null)
        {
            // For an IPSec code, IsNotLicensed calls ValidateLicenseInfo, so a null licenseInfo
            // throws ArgumentException here before any counting.
            if (appliedTaskNumber.IsNotLicensed(licenseInfo))
            {
                return new AvailableLicensesResult(65535, false, true);
            }

            if (appliedTaskNumber.IsIPSecClientToSite())
            {
                return GetAvailableLicensesCountForIpSec(licenseInfo.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount, numberOfRegisteredNodes);
            }

            if (appliedTaskNumber.IsIPsecGatewayConnection())
            {
                return GetAvailableLicensesCountForIpSec(licenseInfo.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount,   numberOfRegisteredNodes);
            }

            // For all other codes the role section decides; a missing section counts as zero
            // installations and as not unlimited.
            var licenseWithRolesSection = licenseInfo.GetRoleLicenseInfoFor(appliedTaskNumber, licenseObjectAttributes);
            var maxInstallations = licenseWithRolesSection == null ? 0 : licenseWithRolesSection.MaxInstallations;
            // Example: MaxInstallations 10 with 4 registered nodes gives 6; with no section and 4
            // nodes the result is -4, so the count goes negative once registrations exceed the
            // limit.
            return new AvailableLicensesResult(maxInstallations - numberOfRegisteredNodes, true, licenseWithRolesSection != null && licenseWithRolesSection.IsUnlimited);
        }

        /// <summary>
        /// Проверяет, есть ли разрещение на данный тип рабочего места в файле лицензии
        /// </summary>
        /// <param name="appliedTaskNumber">Тип рабочего места</param>
        /// <param name="licenseInfo">Информация о лицензии.</param>
        /// <returns>
        /// True - есть
        /// False - нет
        /// </returns>
        public static bool IsLicensed(this AppliedTaskNumber appliedTaskNumber, LicenseInfo licenseInfo)
        {
            AppliedTaskNumberAttribute attribute;
            
            if (appliedTaskNumber.IsIPSecClientToSite())
            {
                ValidateLicenseInfo(licenseInfo);
                var flag = licenseInfo.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount > LicenseValue.FromInt(0);
                return !flag;
            }

            if (appliedTaskNumber.IsIPsecGatewayConnection())
            {
                ValidateLicenseInfo(licenseInfo);
                var flag = licenseInfo.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount > LicenseValue.FromInt(0);
                return !flag;
            }

            // Outside IPSec, the result depends only on the attribute's LicenseValidation flag;
            // licenseInfo is not read, and a code without the attribute counts as not licensed.
            return appliedTaskNumberAttributes.TryGetValue(appliedTaskNumber, out attribute) && attribute.LicenseValidation;
        }

        /// <summary>
        /// Проверяет, нет ли разрешения на данный тип рабочего места в файле лицензии
        /// </summary>
        /// <param name="appliedTaskNumber">Тип рабочего места</param>
        /// <param name="licenseInfo">Информация о лицензии.</param>
        /// <returns>
        /// True - нет разрешения
        /// False - есть разрешение
        /// </returns>
        public static bool IsNotLicensed(this AppliedTaskNumber appliedTaskNumber, LicenseInfo licenseInfo)
        {
            return !IsLicensed(appliedTaskNumber, licenseInfo);
        }

        /// <summary>
        /// Является ли прикладная задача со значением поля "Номер" равным "IPSecGatewayConnection".
        /// </summary>
        public static bool IsIPsecGatewayConnection(this AppliedTaskNumber appliedTaskNumber)
        {
            return appliedTaskNumber == AppliedTaskNumber.IPSecGatewayConnection;
        }

        /// <summary>
        /// Является ли прикладная задача со значением поля "Номер" равным "IPSecClientToSite".
        /// </summary>
        public static bool IsIPSecClientToSite(this AppliedTaskNumber appliedTaskNumber)
        {
            return appliedTaskNumber == AppliedTaskNumber.IPSecClientToSite;
        }

        private static AvailableLicensesResult GetAvailableLicensesCountForIpSec(LicenseValue ipSecLicenseValue, int numberOfRegisteredNodes)
        {
            // Both the subtraction and the unlimited flag go through LicenseValue, so the third
            // result flag follows the license value itself, not the difference.
            var availableLicensesCount = ipSecLicenseValue - LicenseValue.FromInt(numberOfRegisteredNodes);
            return new AvailableLicensesResult(availableLicensesCount.IntValue, true, ipSecLicenseValue.IsUnlimited);
        }

        private static void ValidateLicenseInfo(LicenseInfo licenseInfo)
        {
            if (licenseInfo == null)
                throw new ArgumentException("licenseInfo");
        }
    }
}
