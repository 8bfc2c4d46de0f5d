/*
 * Produces lantevan.re through an ILicenseGenerator, after adjusting a clone of the global license
 * info for one node. The expiration date and version are the maximum taken over one of three sets:
 * the node's basic-role registrations, its only registration, or all of its registrations. Each
 * registration falls back to the global value where its own license attributes give none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Licensing;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Directories
{
    public class ZalvodorReFile : AafRecord
    {
        private readonly ILicenseGenerator licenseGenerator;

        /// <summary>
        /// Each registration's applied-task code is checked against these with Contains to pick the
        /// registrations that set the date and version.
        /// </summary>
        private readonly IEnumerable<AppliedTaskNumber> basicRoles;

        /// <summary>
        /// Создает экземпляр Lantevan.re.
        /// </summary>
        /// <param name="licenseGenerator">Генератор лицензии с учетом ролей, применяемых на узле.</param>
        /// <param name="basicRoles">Перечень основных ролей узла.</param>
        public ZalvodorReFile(ILicenseGenerator licenseGenerator, IEnumerable<AppliedTaskNumber> basicRoles)
        {
            this.licenseGenerator = licenseGenerator;
            FileName = "lantevan.re";
            OrderAAF = OrderDirectoriesFiles.LantevanRe;

            this.basicRoles = basicRoles;
        }

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.LantevanRe; }
        }

        public override void Generate(NetworkNode node)
        {
            var licenseInfo = GetReLicenseInfoForNode(node);
            licenseGenerator.GenerateLantevanRe(licenseInfo, this);
        }

        /// <summary>
        /// Вычисляет сроки действия лицензий для узла на основе основных ролей узла и версий ВипНета на узле.
        /// </summary>
        private LicenseInfo GetReLicenseInfoForNode(NetworkNode node)
        {
            var licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
            // All changes below go to this clone, not to the container's LicenseInfo.
            var licenseInfo = licenseContainer.LicenseInfo.Clone();

            // These are read before any overwrite, and they serve as the fallbacks in
            // GetExpirationDate and GetVersion.
            var globalExpirationDate = licenseInfo.LicenseProperties.ExpirationDate;
            var vipNetMaxVersion = licenseInfo.VersionInfo.VIPNET_Version;

            var registrations = node.AppliedTaskRegistrations.ToList();
            // SingleOrDefault throws if the node has more than one of the four state-watcher
            // registrations; with none of them, the date passed on is null.
            var stateWatcherRegistration = registrations.SingleOrDefault(x => x.AppliedTask.Code == AppliedTaskNumber.StateWatcher
                || x.AppliedTask.Code == AppliedTaskNumber.StateWatcherHW1000
                || x.AppliedTask.Code == AppliedTaskNumber.StateWatcherHW2000
                || x.AppliedTask.Code == AppliedTaskNumber.StateWatcherVA);
            DateTime? globalLicenseExpirationDate = stateWatcherRegistration != null ? stateWatcherRegistration.AppliedTask.ExpirationDate : null;  
            licenseInfo.LicenseProperties.SetStateWatcherExpirationDateForRe(globalLicenseExpirationDate);


            // The state-watcher date is set even for a node with no registrations, which otherwise
            // keeps the global date and version.
            if (!registrations.Any()) return licenseInfo;

            var ourVipnetRegistrations = registrations.Where(x => basicRoles.Contains(x.AppliedTask.Code)).ToList();
            // A node whose only registration is not a basic role still uses that registration.
            if (!ourVipnetRegistrations.Any() && registrations.Count == 1)
                ourVipnetRegistrations.Add(registrations.Single());

            if (ourVipnetRegistrations.Any())
            {
                // Max over DateTime? ignores nulls and returns null only when every candidate is
                // null. If one role has its own date and another falls back to the global date,
                // the later of the two wins.
                licenseInfo.LicenseProperties.ExpirationDate = ourVipnetRegistrations.Max(x => GetExpirationDate(x, globalExpirationDate));
                // Versions compare numerically, so 4.10 beats 4.9; ToString(2) keeps major and
                // minor, so a maximum of 4.5.1 becomes "4.5".
                licenseInfo.VersionInfo.VIPNET_Version = ourVipnetRegistrations.Max(x => GetVersion(x, vipNetMaxVersion)).ToString(2);
            }
            else
            {
                licenseInfo.LicenseProperties.ExpirationDate = registrations.Max(x => GetExpirationDate(x, globalExpirationDate));
                licenseInfo.VersionInfo.VIPNET_Version = registrations.Max(x => GetVersion(x, vipNetMaxVersion)).ToString(2);
            }
            return licenseInfo;
        }

        /// <summary> 
        /// Если в лицензионных атрибутах прикладной задачи задан срок действия, возвращает его,
        /// иначе возвращает общий срок действия лицензии.
        /// </summary>
        /// <param name="registation"></param>
        /// <param name="globalExpirationDate"></param>
        /// <returns></returns>
        private DateTime? GetExpirationDate(AppliedTaskRegistration registation, DateTime? globalExpirationDate)
        {
            var registrationExpirationDate = registation.AppliedTask.GetLicenseObjectAttributes().ExpirationDate;
            return registrationExpirationDate ?? globalExpirationDate;
        }

        /// <summary>
        /// Если в лицензионных атрибутах прикладной задачи задана максимальная версия, возвращает её,
        /// иначе возвращает общую версию ВипНета из лицензии.
        /// </summary>
        /// <param name="registation"></param>
        /// <param name="globalVersion"></param>
        /// <returns></returns>
        private Version GetVersion(AppliedTaskRegistration registation, string globalVersion)
        {
            var registrationversion = registation.AppliedTask.GetLicenseObjectAttributes().MaxVersion;

            // When the registration gives no version, Version.Parse throws on a missing or
            // malformed global version.
            return !string.IsNullOrEmpty(registrationversion) ? Version.Parse(registrationversion) : Version.Parse(globalVersion);
        }
    }
}
