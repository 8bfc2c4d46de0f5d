/*
 * Keeps one license property for each pair of role and license-object attributes, keyed by
 * RoleLicenseUniqueIdentifier, and exposes them as a license section. A new section starts with a
 * Forbidden property for each role in the static default list, while the copying constructor takes
 * cloned properties instead. Reads go through a lazily built cache of RoleLicenseInfo snapshots,
 * which CreateProperty, SetValue and SetVersion clear so that the next read rebuilds it from
 * current values. Lookups with null attributes address a role's default property.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Lantevan.WinNcc.Contracts.License.Sections;


namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Представляет собой секцию лицензионного файла, содержащую в себе описание об объектах лицензирования "Прикладная задача".
    /// </summary>
    public class ApplicationTaskRegistrationSection : LicenseSection
    {
        /// <summary>
        /// Default roles for a fresh section: the parameterless constructor creates one property
        /// for each entry, in list order, with null attributes.
        /// </summary>
        private static readonly List<AppliedTaskNumber> availableTaskNumbers = new List<AppliedTaskNumber>()
        {
            AppliedTaskNumber.CryptoService,
            AppliedTaskNumber.HW100CU,
            AppliedTaskNumber.HWVPNM,
            AppliedTaskNumber.HW100AU,
            AppliedTaskNumber.MonitoringAgent,
            AppliedTaskNumber.BusinessMail,
            AppliedTaskNumber.Dispatcher,
            AppliedTaskNumber.CryptoServiceLinux,
            AppliedTaskNumber.VipNetTerminal,
            AppliedTaskNumber.RC,
            AppliedTaskNumber.SafeDisk,
            AppliedTaskNumber.ClientIOS,
            AppliedTaskNumber.IPLir,
            AppliedTaskNumber.IPAddrServer,
            AppliedTaskNumber.HW110,
            AppliedTaskNumber.ViPNetSecurityGateway,
            AppliedTaskNumber.ServerTSP_OCSP,
            AppliedTaskNumber.CoordinatorHW10,
            AppliedTaskNumber.CoordinatorHWMCM,
            AppliedTaskNumber.ViPNetFailover,
            AppliedTaskNumber.CoordinatorKB100,
            AppliedTaskNumber.CoordinatorHWVA,
            AppliedTaskNumber.JaltarioMonitoringService,
            AppliedTaskNumber.VipNetSdk,
            AppliedTaskNumber.TerminalNavigator,
            AppliedTaskNumber.TerminalSpectrum,
            AppliedTaskNumber.TerminalArealService,
            AppliedTaskNumber.DeviceMagistral,
            AppliedTaskNumber.VipNetCluster,
            AppliedTaskNumber.WebGate,
            AppliedTaskNumber.DeviceNavigator,
            AppliedTaskNumber.DeviceSpectrum,
            AppliedTaskNumber.CoordinatorKB1000,
            AppliedTaskNumber.CoordinatorKB2000,
            AppliedTaskNumber.CoordinatorKB5000,
            AppliedTaskNumber.APMMonnitoring,
            AppliedTaskNumber.DeviceVideotone,
            AppliedTaskNumber.PublisherService,
            AppliedTaskNumber.UfsInterface,
            AppliedTaskNumber.ServerSga,
            AppliedTaskNumber.ClientSga,
            AppliedTaskNumber.PolicyManager,
            AppliedTaskNumber.IttsTsi,
            AppliedTaskNumber.ServerTls,
            AppliedTaskNumber.OrderPaymentSystemIntegration,
            AppliedTaskNumber.DeviceTsi,
            AppliedTaskNumber.HW100A,
            AppliedTaskNumber.HW100B,
            AppliedTaskNumber.HW100C,
            AppliedTaskNumber.CryptoFile,
            AppliedTaskNumber.HW1000,
            AppliedTaskNumber.HW2000,
            AppliedTaskNumber.EToken,
            AppliedTaskNumber.StateWatcher,
            AppliedTaskNumber.StateWatcherHW1000,
            AppliedTaskNumber.StateWatcherHW2000,
            AppliedTaskNumber.StateWatcherVA,
            AppliedTaskNumber.HW100CHB,
            AppliedTaskNumber.CoordinatorHW10VSG,
            AppliedTaskNumber.CoordinatorHW100Disk1VSG,
            AppliedTaskNumber.CoordinatorHW100Advanced,
            AppliedTaskNumber.CoordinatorHW1000VSG,
            AppliedTaskNumber.CoordinatorHW2000VSG,
            AppliedTaskNumber.CoordinatorVA100,
            AppliedTaskNumber.CoordinatorVA1000,
            AppliedTaskNumber.CoordinatorVA2000,
            AppliedTaskNumber.ViPNetFailover100,
            AppliedTaskNumber.ViPNetFailover1000,
            AppliedTaskNumber.ViPNetFailover2000,
            AppliedTaskNumber.CoordinatorHW100D,
            AppliedTaskNumber.CoordinatorHW50A,
            AppliedTaskNumber.CoordinatorHW50B,
            AppliedTaskNumber.Communicator,
            AppliedTaskNumber.CoordinatorVA500,
            AppliedTaskNumber.ViPNetFailover500,
            AppliedTaskNumber.HW1000C,
            AppliedTaskNumber.HW1000D,
            AppliedTaskNumber.HW5000,
            AppliedTaskNumber.IG10,
            AppliedTaskNumber.TtrSpectrum,
            AppliedTaskNumber.HW50AU,
            AppliedTaskNumber.HWRPi,
            AppliedTaskNumber.xF100,
            AppliedTaskNumber.xF1000,
            AppliedTaskNumber.xF2000,
            AppliedTaskNumber.xF5000,
            AppliedTaskNumber.ConServer,
            AppliedTaskNumber.CPNs,
            AppliedTaskNumber.IG100A0,
            AppliedTaskNumber.IG100A1,
            AppliedTaskNumber.IG10A0,
            AppliedTaskNumber.IG10A1,
            AppliedTaskNumber.IG100B0,
            AppliedTaskNumber.IG100B1,
            AppliedTaskNumber.IG10B0,
            AppliedTaskNumber.IG10B1,
            AppliedTaskNumber.xFVA,
            AppliedTaskNumber.ClientForLinux,
        };

        /// <summary>
        /// The key combines role and attributes, so one role may appear several times with
        /// different attributes; Dictionary.Add in CreateProperty throws when a key is already
        /// present.
        /// </summary>
        private readonly Dictionary<RoleLicenseUniqueIdentifier, LicenseProperty> licenseProperties = new Dictionary<RoleLicenseUniqueIdentifier, LicenseProperty>();
        /// <summary>
        /// Cache built by FillRoleLicenseInfos, where null means it must be rebuilt; only
        /// CreateProperty, SetValue and SetVersion clear it, so a value changed directly on a
        /// LicenseProperty stays unseen here until one of them runs.
        /// </summary>
        private Dictionary<RoleLicenseUniqueIdentifier, RoleLicenseInfo> roleLicenseInfos;

        public ApplicationTaskRegistrationSection()
        {
            // Every default role starts as Forbidden with null attributes.
            CreateProperties();
        }

        public ApplicationTaskRegistrationSection(IEnumerable<LicenseProperty> licenseProperties)
        {
            // The section holds the results of LicenseProperty.Clone rather than the passed
            // objects; every property must carry a role, properties giving equal keys make
            // ToDictionary throw, and no default roles are added.
            this.licenseProperties = licenseProperties.Select(x => x.Clone()).ToDictionary(x => new RoleLicenseUniqueIdentifier(x.Role.Value, x.LicenseObjectAttributes));
        }

        public static List<AppliedTaskNumber> AvailableTaskNumbers
        {
            // Returns the static list itself, not a copy, so sections created afterwards are built
            // from whatever it then holds.
            get { return availableTaskNumbers; }
        }

        [Obsolete]
        public ReadOnlyDictionary<AppliedTaskNumber, int> LicenseCount
        {
            get
            {
                // Keys on role alone, so two properties for one role with different attributes
                // make ToDictionary throw; each value is the LicenseValue cast to int.
                var dictionary = licenseProperties.Values.OrderBy(x => x.Order).ToDictionary(x => x.Role.Value, x => (int)x.Value);
                return new ReadOnlyDictionary<AppliedTaskNumber, int>(dictionary);
            }
        }

        /// <summary>
        /// Возвращает информацию о количестве лицензий на определенную роль
        /// </summary>
        public IEnumerable<RoleLicenseInfo> RoleLicenseCount
        {
            get
            {
                // Rebuilds the cache if a change has cleared it, then returns its values.
                FillRoleLicenseInfos();
                return roleLicenseInfos.Values;
            }
        }

        public override LicenseSection Clone()
        {
            // The copy goes through the cloning constructor, so it starts with cloned properties
            // and an empty cache.
            return new ApplicationTaskRegistrationSection(licenseProperties.Values);
        }

        /// <summary>
        /// Создает свойство для подсчета количества прикладных задач определенного вида и сохраняет в коллекцию по умолчанию.
        /// </summary>
        public LicenseProperty CreateProperty(AppliedTaskNumber appliedTaskNumber, LicenseObjectAttributes licenseObjectAttributes = null)
        {
            var roleParameters = AppliedTaskHelper.GetRoleParameters(appliedTaskNumber);
            // The line number wins when present: a line number of 12 gives order 12, while a null
            // line number with Order 40 gives 40.
            int order = roleParameters.LineNumber ?? roleParameters.Order;
            string name = AppliedTaskHelper.GetNameByCode(appliedTaskNumber);
            // Role properties start Forbidden under NodeInRolesLimitCount and get a display name
            // from the helper instead of a resource key.
            var property = new LicenseProperty
            (
                LicenseValue.Forbidden,
                roleParameters.LineNumber,
                null,
                Enumerations.LicenseCategory.NodeInRolesLimitCount,
                order,
                appliedTaskNumber,
                licenseObjectAttributes,
                name
            );

            var key = new RoleLicenseUniqueIdentifier(property.Role.Value, property.LicenseObjectAttributes);
            // Throws if the pair already has a property; GetLicenseProperty checks before
            // creating.
            licenseProperties.Add(key, property);

            // The new property must show up in RoleLicenseCount and GetRoleLicenseInfo, so the
            // cache is dropped.
            InvalidateRoleLicenseInfos();

            return property;
        }

        public override IEnumerable<LicenseProperty> GetAllProperties()
        {
            // Returns the dictionary's live value collection, not a copy.
            return licenseProperties.Values;
        }

        /// <summary>
        /// Получить информацию об указанной роли
        /// </summary>
        /// <param name="appliedTaskNumber">Ссылка на роль</param>
        /// <param name="licenseObjectAttributes">Информация об объекте лицензирования</param>
        /// <returns>Если информация отсутствует, то возвращается null</returns>
        public RoleLicenseInfo GetRoleLicenseInfo(AppliedTaskNumber appliedTaskNumber, LicenseObjectAttributes licenseObjectAttributes)
        {
            // A stale cache is rebuilt first; a pair without a property yields null rather than
            // throwing.
            FillRoleLicenseInfos();
            var uniqueIdentifier = new RoleLicenseUniqueIdentifier(appliedTaskNumber, licenseObjectAttributes);
            if (roleLicenseInfos.ContainsKey(uniqueIdentifier))
            {
                return roleLicenseInfos[uniqueIdentifier];
            }

            return null;
        }

        public bool HasPolicyManagerLicense()
        {
            // Only the property with null attributes counts, and a present property whose IntValue
            // is 0 gives false.
            var key = new RoleLicenseUniqueIdentifier(AppliedTaskNumber.PolicyManager, default(LicenseObjectAttributes));
            return licenseProperties.ContainsKey(key) && licenseProperties[key].IntValue != 0;
        }

        public bool TryGetValue(AppliedTaskNumber task, out int count)
        {
            var key = new RoleLicenseUniqueIdentifier(task, default(LicenseObjectAttributes));
            // A role with no default property reports false with count 0.
            if (!licenseProperties.ContainsKey(key))
            {
                count = default(int);
                return false;
            }

            LicenseProperty property = licenseProperties[key];
            // count is filled from Value even when the result is false, which happens when
            // IntValue is 0.
            count = (int)property.Value;
            return property.IntValue != 0;
        }

        internal LicenseProperty CreateLicenseProperty(AppliedTaskNumber role, LicenseObjectAttributes attributes = null)
        {
            // The ignored task code never gets a property, and the null returned here is accepted
            // by SetValue and SetVersion as a no-op.
            if (role == AppliedTaskNumber.IgnoredTaskCode)
            {
                return null;
            }

            // With attributes a new property is always created, and Add throws if it exists;
            // without them only an existing default property is returned, or null, and nothing is
            // created.
            if (attributes != null)
            {
                return CreateProperty(role, attributes);
            }

            return GetDefaultLicenseProperty(role);
        }

        internal LicenseProperty GetLicenseProperty(AppliedTaskNumber role, LicenseObjectAttributes attributes = null)
        {
            if (role == AppliedTaskNumber.IgnoredTaskCode)
            {
                return null;
            }

            // Unlike CreateLicenseProperty, a missing pair is created here even with null
            // attributes, then read back by the same key.
            var key = new RoleLicenseUniqueIdentifier(role, attributes);
            if (!licenseProperties.ContainsKey(key))
            {
                CreateProperty(role, attributes);
            }

            return licenseProperties[key];
        }

        internal void SetValue(LicenseProperty property, LicenseValue value)
        {
            // A null property, as returned for the ignored task code, is skipped without touching
            // the cache.
            if (property == null) return;

            property.Value = value;
            // RoleLicenseInfo copies Value when the cache is built, so the cache is cleared to
            // pick up the new value.
            InvalidateRoleLicenseInfos();
        }

        internal void SetVersion(LicenseProperty property, string version)
        {
            if (property == null) return;

            property.Version = version;
            InvalidateRoleLicenseInfos();
        }

        private void CreateProperties()
        {
            foreach (var availableTaskNumber in availableTaskNumbers)
            {
                CreateProperty(availableTaskNumber);
            }
        }

        private void FillRoleLicenseInfos()
        {
            // A non-null cache is reused as is; it is rebuilt before the first read and after each
            // clearing.
            if (roleLicenseInfos != null) return;

            // Each info copies role, value and attributes at this moment, in ascending Order, and
            // is keyed the same way as licenseProperties.
            var infos = licenseProperties.Values
                .OrderBy(x => x.Order)
                .Select(x => new RoleLicenseInfo(x.Role.Value, x.Value, x.LicenseObjectAttributes));

            roleLicenseInfos = infos.ToDictionary(x =>
                new RoleLicenseUniqueIdentifier(x.AppliedTaskNumber, x.LicenseObjectAttributes));
        }

        private LicenseProperty GetDefaultLicenseProperty(AppliedTaskNumber role)
        {
            // Looks up only the property with null attributes and never creates one.
            var key = new RoleLicenseUniqueIdentifier(role, default(LicenseObjectAttributes));
            if (licenseProperties.ContainsKey(key))
            {
                return licenseProperties[key];
            }

            return null;
        }

        private void InvalidateRoleLicenseInfos()
        {
            roleLicenseInfos = null;
        }
    }
}
