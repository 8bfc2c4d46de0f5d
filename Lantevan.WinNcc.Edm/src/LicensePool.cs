/*
 * Holds the licenses known to one network node as a pool, then checks and applies license changes
 * against it. The pool takes one of three shapes, each set by an Initialize method: a simple pool
 * with only a main license; a main hierarchical pool with a general license, the main license and
 * dependant licenses; or a dependant pool with a single dependant license. A pool may also be
 * empty. The own license is found through the stored own network number, and whether it is the
 * main one decides who may change constraints. CheckLicense validates a candidate against the
 * current pool, LoadNewLicense rebuilds the pool from one, and UpdateLicenseConstraints edits
 * existing license objects in place and then re-checks that their sum fits inside the general
 * license.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Пул управления лицензиями.
    /// </summary>
    public class LicensePool
    {
        #region Конструкторы

        /// <summary>
        /// Инициализация пула лицензий.
        /// </summary>
        /// <param name="dto">Pool DTO.</param>
        public LicensePool(LicensePoolDto dto)
            : this(
                dto.GeneralLicense == null ? null : dto.GeneralLicense.LicenseInfo,
                dto.MainLicense == null ? null : dto.MainLicense.LicenseInfo,
                dto.DependantLicenses.Select(x => x.LicenseInfo))
        {
        }

        /// <summary>
        /// Инициализация пула лицензий.
        /// </summary>
        public LicensePool()
            : this(null, null, new LicenseInfo[0])
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LicensePool"/>.
        /// </summary>
        public LicensePool(
            LicenseInfo generalLicense,
            LicenseInfo mainLicense,
            IEnumerable<LicenseInfo> dependantLicenses)
        {
            // A null sequence is rejected, but an empty one is legal and is what marks an empty or
            // simple pool.
            if (dependantLicenses == null)
            {
                throw new ArgumentException("Dependant licenses is not set");
            }
            // With nothing supplied, the fields keep their defaults: null licenses, an empty
            // dependant list and a null own network number. OwnLicense is then null, and
            // IsOwnLicenseMain reports true because null equals the null main license.
            if (generalLicense == null && mainLicense == null && !dependantLicenses.Any())
            {
                return;
            }

            // Reached only when at least one license was given, so a general license alone is
            // refused here, before the hierarchical check below.
            if (mainLicense == null && !dependantLicenses.Any())
            {
                throw new ArgumentException("Own license must be either main or one of dependant");
            }

            if (generalLicense != null && !dependantLicenses.Any())
            {
                throw new ArgumentException("Hierarchical license must have dependant licenses");
            }

            // The branch order decides the shape. A general license makes the pool main
            // hierarchical, and this needs mainLicense to be set, because
            // InitializeMainHierarchicalLicense reads its network number. A main license without a
            // general one makes a simple pool and ignores any dependants. Otherwise Single
            // requires exactly one dependant and throws if there are two or more.
            if (generalLicense != null)
            {
                InitializeMainHierarchicalLicense(
                        generalLicense,
                        mainLicense,
                        dependantLicenses.ToList());
            }
            else if (mainLicense != null)
            {
                InitializeSimpleLicense(mainLicense);
            }
            else
            {
                InitializeDependantHierarchicalLicense(dependantLicenses.Single());
            }
        }

        #endregion Конструкторы

        #region Свойства

        /// <summary>
        /// Gets all licenses.
        /// </summary>
        public IEnumerable<LicenseInfo> AllLicenses
        {
            get
            {
                // Dependants come first and the main license last. Callers that sum this sequence
                // with Aggregate need it to be non-empty.
                return mainLicense == null
                    ? dependantLicenses
                    : dependantLicenses.Concat(new[] { mainLicense });
            }
        }

        /// <summary>
        /// List of dependet licenses.
        /// </summary>
        public List<LicenseInfo> DependantLicenses
        {
            get { return dependantLicenses; }
        }

        /// <summary>
        /// Общая лицензия.
        /// </summary>
        public LicenseInfo GeneralLicense
        {
            get { return generalLicense; }
        }

        /// <summary>
        /// Признак того, что в пуле иерархические лицензии.
        /// </summary>
        public bool IsMainHierarchical
        {
            get { return generalLicense != null; }
        }

        /// <summary>
        /// Возвращает, является ли свободная на локальном узле (своя) лицензия основной.
        /// </summary>
        public bool IsOwnLicenseMain
        {
            get { return OwnLicense == mainLicense; }
        }

        /// <summary>
        /// Основная лицензия.
        /// </summary>
        public LicenseInfo MainLicense
        {
            get { return mainLicense; }
        }

        /// <summary>
        /// Свободная на локальном узле лицензия (своя).
        /// </summary>
        public LicenseInfo OwnLicense
        {
            get
            {
                // Matches on ownNetworkNumber, so it is null while that number is null.
                // SingleOrDefault throws if two licenses in the pool share the own network number.
                return
                    AllLicenses.SingleOrDefault(
                        x => x.NetworkInformation.NetworkNumber == ownNetworkNumber);
            }
        }

        #endregion Свойства

        #region Методы

        /// <summary>
        /// Метод для проверки корректности ограничений.
        /// </summary>
        /// <returns>True, если ограничения корректны.</returns>
        public bool AreConstraintsValid()
        {
            // Simple and dependant pools have no general license to fit into, so they always pass.
            if (!IsMainHierarchical)
            {
                return true;
            }

            // Sums every license with the LicenseInfo + operator and subtracts the total from the
            // general license. For example, if the general license grants 10 of a count and main,
            // dependant one and dependant two use 4, 3 and 2, the rest is 1 and the check passes;
            // raising dependant two to 5 leaves -1 and it fails.
            var sum = AllLicenses.Aggregate((first, second) => first + second);
            var rest = generalLicense - sum;
            return !rest.ContainsNegativeProperties();
        }

        /// <summary>
        /// Проверяет новую лицензию на корректность.
        /// </summary>
        /// <param name="newLicense">Новая лицензия.</param>
        public void CheckLicense(LicenseInfo newLicense)
        {
            // Compares against today's local date with the time part dropped, so a license that
            // ends today is still accepted.
            if (newLicense.LicenseProperties.TerminationDate != null
                    && newLicense.LicenseProperties.TerminationDate < DateTime.Now.Date)
            {
                throw new BusinessRuleException(Resources.IvalidLicenseExpirationDate);
            }

            // These two checks need only the new license, so they also run for an empty pool.
            CheckLicenseObjectIdUniqueness(newLicense);
            CheckDependentNetworksExistInHierarchicalLicense(newLicense);

            // With no own license there is nothing to compare against, so a first license is
            // accepted once the checks above pass.
            if (OwnLicense == null)
            {
                return;
            }

            if (OwnLicense.NetworkInformation.NetworkNumber != newLicense.NetworkInformation.NetworkNumber)
            {
                throw new BusinessRuleException(Resources.LicenseFileIsForAnotherViPNetNetwork);
            }

            CheckLicenseVersion(newLicense);
            CheckViPNetVersion(newLicense);
            CheckLicenseObjectIdentifiers(newLicense);

            CheckHierarchicalLicese(newLicense);
        }

        /// <summary>
        /// Проверяет, если не совместимые версии лицензий.
        /// </summary>
        /// <param name="newLicense">Новая лицензия (по которой строится пул).</param>
        public void CheckLicenseVersion(LicenseInfo newLicense)
        {
            // Only the move from a Drametec1 own license to a Reg license is refused; every other
            // pairing passes. OwnLicense must not be null here, which CheckLicense ensures before
            // calling.
            if (OwnLicense.Version == LicenseVersion.Drametec1
                    && newLicense.Version == LicenseVersion.Reg)
            {
                throw new LicenseException(Resources.UnableUpdateFromItcToReg);
            }
        }

        /// <summary>
        /// Gets free licenses
        /// </summary>
        /// <returns>licenses</returns>
        public LicenseInfo GetFreeLicenses(int? networkNumber)
        {
            // Returns how much of the general license remains when every license except the one
            // for networkNumber is counted. Example: general 10, main 4, dependants 3 and 2,
            // asking for the dependant with 3 gives 10 − (4 + 2) = 4. A null number finds no
            // license, so nothing is excluded and the result is what is left over after all
            // licenses.
            LicenseInfo changedLicense = GetLocalLicense(networkNumber);

            if (!IsOwnLicenseMain)
            {
                throw new InvalidOperationException("Only main NCC can change licenses");
            }

            if (changedLicense != null && !CanChangeLicense(changedLicense))
            {
                throw new InvalidOperationException("Only own or dependant licenses can be changed");
            }

            // Except removes the changed license from the sum, so its own current value does not
            // count against itself.
            var except = AllLicenses.Except(new[] { changedLicense });
            LicenseInfo sum = except.Aggregate((x, y) => x + y);
            return generalLicense - sum;
        }

        /// <summary>
        /// Возвращает список ролей, к которым прекращается доступ.
        /// </summary>
        /// <param name="newLicense">Новая лицензия.</param>
        /// <returns>Список ролей.</returns>
        public IEnumerable<LicenseProperty> GetRemovedRoles(LicenseInfo newLicense)
        {
            if (OwnLicense == null)
            {
                return new List<LicenseProperty>();
            }

            // Keeps only roles that the own license currently grants with a positive value and
            // that the new license does not allow.
            var roles = OwnLicense.ApplicationTaskRegistration.GetAllProperties()
                .Where(x => x.IntValue > 0 && !newLicense.IsRoleAllowed(x))
                .ToArray();

            return roles;
        }

        /// <summary>
        /// Returns true if own license created in old vipnet versions
        /// </summary>
        /// <returns>true, if own license created in old vipnet versions</returns>
        public bool IsVipNetVersionLessThanAssemblyVersion()
        {
            // False for an empty pool rather than throwing.
            return OwnLicense != null && OwnLicense.IsVipNetVersionLessThanAssemblyVersion();
        }

        /// <summary>
        /// Загружает новую лицензию, если она валидна.
        /// </summary>
        /// <param name="newLicense">Новая лицензия.</param>
        public void LoadNewLicense(LicenseInfo newLicense)
        {
            // The new license's shape picks the rebuild path. Each path works on Clone results,
            // not on the argument itself.
            if (newLicense.IsSimple())
            {
                var newLocalCopy = newLicense.Clone();
                InitializeSimpleLicense(newLocalCopy);
            }
            else if (newLicense.IsMain())
            {
                // generalCopy keeps the full grant of the new license. localCopy becomes the main
                // NCC's own share: it keeps the data of the current own license when the network
                // is unchanged, and otherwise takes the data of a newly constructed LicenseInfo of
                // the same version.
                var generalCopy = newLicense.Clone();
                var localCopy = newLicense.Clone();
                if (OwnLicense != null && newLicense.NetworkInformation.NetworkNumber == OwnLicense.NetworkInformation.NetworkNumber)
                {
                    OwnLicense.ResetUnlimitedFlag(generalCopy);
                    localCopy.CopyData(OwnLicense);
                }
                else
                {
                    localCopy.CopyData(new LicenseInfo(newLicense.Version));
                }
                // The clamp and dependant building run before InitializeMainHierarchicalLicense,
                // so they still see the old pool's licenses, including the old local version
                // checked in UpdateAvailabilityCAValues and any old dependants whose data
                // CreateDependantLicenses carries over.
                UpdateAvailabilityCAValues(localCopy, generalCopy);

                var newDependants = CreateDependantLicenses(
                    generalCopy,
                    newLicense.NetworkInformation.DependentNetworksNumbers);
                InitializeMainHierarchicalLicense(generalCopy, localCopy, newDependants);
            }
            else
            {
                InitializeDependantHierarchicalLicense(newLicense.Clone());
            }
        }

        /// <summary>
        /// Обновляет ограничения для лицензии.
        /// </summary>
        /// <param name="changedLicenses">Новые лицензии.</param>
        public void UpdateLicenseConstraints(IEnumerable<LicenseInfo> changedLicenses)
        {
            // An empty change set returns before the main-NCC check, so even a non-main pool
            // accepts it.
            if (!changedLicenses.Any())
            {
                return;
            }

            // Each network may appear only once, because later passes look licenses up by network
            // number.
            var itemsByNetwork = changedLicenses.GroupBy(item => item.NetworkInformation.NetworkNumber);
            if (itemsByNetwork.FirstOrDefault(item => item.Count() > 1) != null)
            {
                throw new ArgumentException("Cannot update more than one license for single network");
            }

            if (!IsOwnLicenseMain)
            {
                throw new InvalidOperationException("Only main NCC can change licenses");
            }

            // The first loop only validates: every entry must match an existing license that may
            // be changed. No license is modified unless all of them pass.
            foreach (var newLicense in changedLicenses)
            {
                var oldLicense = GetLocalLicense(newLicense);
                if (oldLicense == null)
                {
                    throw new ArgumentException(
                        "Cannot update license for non-existant network with number " + newLicense.NetworkInformation.NetworkNumber);
                }

                if (!CanChangeLicense(oldLicense))
                {
                    throw new ArgumentException("Only own or dependant licenses can be changed");
                }
            }

            // Copies the requested values into the pool's existing license objects, then clamps
            // the CA availability against the general license.
            foreach (var newLicense in changedLicenses)
            {
                var oldLicense = GetLocalLicense(newLicense);
                oldLicense.CopyData(newLicense);
                UpdateAvailabilityCAValues(oldLicense, GeneralLicense);
            }

            // Trims each changed license to what the general license still allows after all other
            // licenses. Going in reverse gives earlier entries priority. Example: general 10,
            // others 0, A set to 6 and B to 7, assuming GetMinimum keeps the lower value: B is
            // trimmed first to min(7, 10 − 6) = 4, then A keeps min(6, 10 − 4) = 6.
            foreach (var newLicense in changedLicenses.Reverse())
            {
                var oldLicense = GetLocalLicense(newLicense);
                var available = GetAvailable(oldLicense);
                oldLicense.CopyData(available);
            }

            // The in-place changes above are already applied when this check throws.
            if (!AreConstraintsValid())
            {
                throw new LicenseException(Resources.UnableToChangeLicenseRestrictions);
            }
        }

        /// <summary>
        /// Возвращает версию продукта.
        /// </summary>
        /// <returns>Версия продукта.</returns>
        protected virtual double GetProductVersion()
        {
            // Builds "Major<separator>Minor" with the current culture's decimal separator and
            // parses it in that same culture, so version 4.3 yields 4.3. If parsing fails,
            // TryParse leaves 0, so the method returns 0.
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            double productVersion;
            double.TryParse(
                string.Format(
                    "{0}{2}{1}",
                    version.Major,
                    version.Minor,
                    CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator),
                out productVersion);
            return productVersion;
        }

        private bool CanChangeLicense(LicenseInfo license)
        {
            // A license outside the pool is never changeable. The main NCC may change any license
            // in the pool; any other node may change only its own.
            if (!AllLicenses.Contains(license))
            {
                return false;
            }

            if (IsOwnLicenseMain)
            {
                return true;
            }

            return license == OwnLicense;
        }

        private void CheckDependentNetworksExistInHierarchicalLicense(LicenseInfo newLicense)
        {
            // A main license that lists no dependent networks cannot build a hierarchical pool, so
            // it is treated as a corrupted file.
            var isCorrupted = newLicense.IsMain() && (newLicense.NetworkInformation.DependentNetworksNumbers.Count <= 0);
            if (isCorrupted)
            {
                throw new BusinessRuleException(Resources.LicenseFileIsCorrupted);
            }
        }

        private void CheckHierarchicalLicese(LicenseInfo newLicense)
        {
            // A simple own license puts no limits on the shape of the new license.
            if (OwnLicense.IsSimple())
            {
                return;
            }

            if (newLicense.IsSimple())
            {
                throw new BusinessRuleException(Resources.InvalidLicenseNetworkConversation);
            }

            // For the main NCC the main network must stay the same, and every existing dependant
            // network must still be listed. New networks may be added. Example: current dependants
            // 2 and 3 against a new list of 3 and 4 leave 2 missing, so the license is refused.
            if (IsOwnLicenseMain)
            {
                if (OwnLicense.NetworkInformation.MainNetworkNumber != newLicense.NetworkInformation.MainNetworkNumber)
                {
                    throw new BusinessRuleException(Resources.InvalidLicenseNetworkConversation);
                }

                var difference =
                    dependantLicenses.Select(x => x.NetworkInformation.NetworkNumber)
                        .Except(newLicense.NetworkInformation.DependentNetworksNumbers);
                if (difference.Any())
                {
                    throw new BusinessRuleException(Resources.InvalidLicenseMissedDependentNetworksInformation);
                }
            }
            else if (newLicense.IsLicenseNotDistributed())
            {
                throw new BusinessRuleException(Resources.IsLicenseNotDistributedMessage);
            }
        }

        /// <summary>
        /// Проверяет уникальность идентифкаторов лицензионных объектов.
        /// Для иерархических лицензий объекты имеют одинаковые идентификаторы в ITCRC-файле для версии 3.2 и выше
        /// </summary>
        /// <param name="newLicense">Новая лицензия.</param>
        private void CheckLicenseObjectIdentifiers(LicenseInfo newLicense)
        {
            // Roles with blank identifiers are left out on both sides and never take part in the
            // comparison.
            IEnumerable<LicenseProperty> newLicenseProperties =
                newLicense.GetAllRoles().Where(
                    x => !string.IsNullOrWhiteSpace(x.LicenseObjectAttributes.LicenseObjectId));

            IEnumerable<LicenseProperty> currentLicenseProperties =
                OwnLicense.GetAllRoles().Where(
                    x => !string.IsNullOrWhiteSpace(x.LicenseObjectAttributes.LicenseObjectId));

            // Only the roles the own license already has are checked, so new identifiers and roles
            // missing from the new license pass.
            foreach (var currentLicenseProperty in currentLicenseProperties)
            {
                CheckLicenseProperties(currentLicenseProperty, newLicenseProperties);
            }
        }

        private void CheckLicenseObjectIdUniqueness(LicenseInfo newLicense)
        {
            // The sequence is lazy and is enumerated twice below. Any repeated non-blank
            // identifier makes Distinct shorter than the full count.
            IEnumerable<string> idList =
                newLicense.GetAllRoles()
                    .Select(x => x.LicenseObjectAttributes.LicenseObjectId)
                    .Where(x => !string.IsNullOrWhiteSpace(x));
            if (idList.Distinct().Count() != idList.Count())
            {
                WinNccLogger.WriteWarning("В файле лицензии присутствуют лицензионные объекты с одинаковыми идентификаторами", "LicenseProcessing");
                throw new BusinessRuleException(Resources.WrongLicenseFileFormat);
            }
        }

        /// <summary>
        /// Проверяет лицензионные роли.
        /// </summary>
        /// <param name="currentLicenseProperty">проверяемое ПЗ</param>
        /// <param name="newLicenseProperties">ПЗ из новой лицензии</param>
        private void CheckLicenseProperties(
            LicenseProperty currentLicenseProperty,
            IEnumerable<LicenseProperty> newLicenseProperties)
        {
            // Fails only when the same identifier appears with a different Role; an identifier
            // with no match is accepted.
            string currentLicenseObjectId = currentLicenseProperty.LicenseObjectAttributes.LicenseObjectId;

            // Среди ПЗ нет совпадений(по идентификатору лицензионного объекта и типу ПЗ)
            if (
                newLicenseProperties.Any(
                    x =>
                        x.LicenseObjectAttributes.LicenseObjectId == currentLicenseObjectId
                            && (x.Role != currentLicenseProperty.Role)))
            {
                WinNccLogger.WriteWarning(
                    String.Format("Не совпадают типы ПЗ в новой и старой лицензии с идентификатором {0}", currentLicenseObjectId),
                        "LicenseProcessing");
                throw new BusinessRuleException(Resources.WrongLicenseFileFormat);
            }
        }

        private void CheckViPNetVersion(LicenseInfo newLicense)
        {
            // The new license must not report a version below the running product version from
            // GetProductVersion. An equal version passes.
            double vipnetVersion = newLicense.GetVipnetVersion();
            double currentProductVersion = GetProductVersion();
            if (vipnetVersion < currentProductVersion)
            {
                throw new BusinessRuleException(Resources.InvalidLicenseVersion);
            }
        }

        /// <summary>
        /// Builds one dependant per listed network number. Each dependant starts as a clone of the
        /// general license and takes its data from the existing dependant for that network if there
        /// is one, or from a newly constructed LicenseInfo otherwise. SingleOrDefault throws if the
        /// current pool holds two dependants with the same number.
        /// </summary>
        private List<LicenseInfo> CreateDependantLicenses(
            LicenseInfo generalLicense,
            IList<int> dependentNetworksNumbers)
        {
            var dependants = new List<LicenseInfo>();
            foreach (var number in dependentNetworksNumbers)
            {
                var copyGeneral = generalLicense.Clone();
                var sameDependant = dependantLicenses.SingleOrDefault(x => x.NetworkInformation.NetworkNumber == number);
                copyGeneral.CopyData(sameDependant ?? new LicenseInfo(copyGeneral.Version));
                copyGeneral.ResetUnlimitedFlag(generalLicense);
                // The clone carries the general license's network data, so the number is replaced
                // and the dependent-network list is cleared; a dependant lists no networks of its
                // own.
                copyGeneral.NetworkInformation.NetworkNumber = number;
                copyGeneral.NetworkInformation.DependentNetworksCount = 0;
                copyGeneral.NetworkInformation.DependentNetworksNumbers = new List<int>();
                UpdateAvailabilityCAValues(copyGeneral, generalLicense);
                dependants.Add(copyGeneral);
            }

            return dependants;
        }

        private LicenseInfo GetAvailable(LicenseInfo changedLicense)
        {
            // Licenses are excluded by network number rather than by object, so the changed
            // license's own current value is never counted.
            var allAccept = AllLicenses.Where(x => x.NetworkInformation.NetworkNumber != changedLicense.NetworkInformation.NetworkNumber).ToList();
            var sum = allAccept.Aggregate((first, second) => first + second);
            var rest = generalLicense - sum;

            return changedLicense.GetMinimum(rest);
        }

        private LicenseInfo GetLocalLicense(LicenseInfo licenseInfo)
        {
            return GetLocalLicense(licenseInfo.NetworkInformation.NetworkNumber);
        }

        private LicenseInfo GetLocalLicense(int? networkNumber)
        {
            // A null number means no license, and callers treat this as "nothing to exclude or
            // change".
            if (networkNumber == null)
            {
                return null;
            }

            return AllLicenses.SingleOrDefault(x => x.NetworkInformation.NetworkNumber == networkNumber.Value);
        }

        /// <summary>
        /// Each Initialize method replaces all four fields together so that the pool shape and
        /// ownNetworkNumber always match; OwnLicense depends on that number.
        /// </summary>
        private void InitializeDependantHierarchicalLicense(LicenseInfo dependant)
        {
            generalLicense = null;
            mainLicense = null;
            dependantLicenses = new List<LicenseInfo> { dependant };
            ownNetworkNumber = dependant.NetworkInformation.NetworkNumber;
        }

        private void InitializeMainHierarchicalLicense(
            LicenseInfo general,
            LicenseInfo main,
            List<LicenseInfo> dependant)
        {
            generalLicense = general;
            mainLicense = main;
            dependantLicenses = dependant;
            ownNetworkNumber = main.NetworkInformation.NetworkNumber;
        }

        private void InitializeSimpleLicense(LicenseInfo main)
        {
            generalLicense = null;
            mainLicense = main;
            dependantLicenses = new List<LicenseInfo>();
            ownNetworkNumber = main.NetworkInformation.NetworkNumber;
        }

        private void UpdateAvailabilityCAValues(LicenseInfo license, LicenseInfo general)
        {
            var local = AllLicenses.SingleOrDefault(x => x.NetworkInformation.NetworkNumber == license.NetworkInformation.NetworkNumber);
            // Values above LicenseAllowed are brought down to it, so a license never carries a
            // higher CA availability than allowed.
            if (license.AppTaskRegistrationAttributes.AvailabilityCA > LicenseValue.LicenseAllowed)
            {
                license.AppTaskRegistrationAttributes.AvailabilityCA = LicenseValue.LicenseAllowed;
            }
            // local comes from the current pool, so during LoadNewLicense this is the license
            // version from before the reload.
            if (local != null && local.Version == LicenseVersion.Reg && general.Version == LicenseVersion.Drametec1)
            {
                //копируем ограничения КЦ из-за того, что иначе клиентский реестр сетей IPL не сработает
                license.AppTaskRegistrationAttributes.AvailabilityCA = local.HasSomeCertificates() ? LicenseValue.LicenseAllowed : LicenseValue.Forbidden;
            }
        }

        /// <summary>
        /// Set only for a main hierarchical pool; IsMainHierarchical and the constraint arithmetic
        /// depend on it.
        /// </summary>
        private LicenseInfo generalLicense;
        private LicenseInfo mainLicense;
        /// <summary>
        /// Starts as an empty list so that an empty pool still enumerates safely through
        /// AllLicenses and DependantLicenses.
        /// </summary>
        private List<LicenseInfo> dependantLicenses = new List<LicenseInfo>();
        /// <summary>
        /// Null until an Initialize method runs, which leaves OwnLicense null.
        /// </summary>
        private int? ownNetworkNumber;

        #endregion Методы
    }
}
