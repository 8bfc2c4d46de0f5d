/*
 * Works out how much of the license the own network has used and how much is left.
 * GetUsedLicenseValues gathers usage into one LicenseInfo: tunnel and certificate counts and
 * applied-task statistics from the base class, plus task-registration attributes summed from
 * repository properties. The two public methods either wrap that usage in a LicenseDto or subtract
 * it from the licensed values first. Both tag the DTO with the own network's id, which the
 * constructor reads from the repository.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Строитель доступных значений лицензий собственной сети.
    /// </summary>
    public class OwnLicenseAvailableValuesBuilder : NetworkStatisticsBuilder
    {
        #region Constructors and Destructors

        /// <summary>
        /// Инициализирует объект типа <see cref="OwnLicenseAvailableValuesBuilder"/>.
        /// </summary>
        /// <param name="repository">Репозиторий для получения данных из базы.</param>
        /// <param name="licenseContainer">Объект хранящий информацию о лицензии.</param>
        public OwnLicenseAvailableValuesBuilder(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer, repository.GetOwnNetwork().Id)
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Возвращает оставшиеся доступные значения лицензий собственной сети.
        /// </summary>
        /// <returns>Доступные значения лицензий собственной сети.</returns>
        public LicenseDto GetOwnNetworkAvailableLicenseValues()
        {
            LicenseInfo licenseInfo = this.LicenseContainer.LicenseInfo;
            LicenseInfo usedLicenseValues = this.GetUsedLicenseValues();
            // The remaining amount is the licensed LicenseInfo minus the used one, through
            // LicenseInfo's subtraction operator.
            var available = new LicenseDto(licenseInfo - usedLicenseValues) { NetworkId = this.NetworkId };
            return available;
        }

        /// <summary>
        /// Строит использованные значения первичных лицензионных атрибутов.
        /// </summary>
        /// <returns>Объект, хранящий информацию о лицензии.</returns>
        public LicenseDto GetOwnNetworkUsedLicenseValues()
        {
            var usedLicenseValues = new LicenseDto(this.GetUsedLicenseValues()) { NetworkId = this.NetworkId };
            return usedLicenseValues;
        }

        #endregion

        #region Methods

        private AppTaskRegistrationAttributesSection CreateAppTaskRegistrationAttributesSection()
        {
            // Each lookup below leaves its variable at 0 when the name is missing, so an attribute
            // with no stored properties counts as zero used.
            IDictionary<AppliedTaskRegistrationPropertyName, int> dictionary = GetTaskRegistrationAttributes();

            int dca;
            dictionary.TryGetValue(AppliedTaskRegistrationPropertyName.DCA, out dca);

            int ncc;
            dictionary.TryGetValue(AppliedTaskRegistrationPropertyName.NCC, out ncc);

            int pm;
            dictionary.TryGetValue(AppliedTaskRegistrationPropertyName.PolicyManager, out pm);

            int fb;
            dictionary.TryGetValue(AppliedTaskRegistrationPropertyName.FB, out fb);

            int maa;
            dictionary.TryGetValue(AppliedTaskRegistrationPropertyName.MAA, out maa);

            int rg;
            dictionary.TryGetValue(AppliedTaskRegistrationPropertyName.RG, out rg);

            int fgw;
            dictionary.TryGetValue(AppliedTaskRegistrationPropertyName.FGW, out fgw);

            // Every argument except AvailabilityCA is a counted usage value. AvailabilityCA is
            // copied from the license itself.
            var attribures = new AppTaskRegistrationAttributesSection(
                dca, 
                ncc, 
                pm, 
                fb, 
                maa,
                this.LicenseContainer.LicenseInfo.AppTaskRegistrationAttributes.AvailabilityCA.GetIntValuerOrDefaultUnlimitedValue(), 
                rg, 
                fgw);

            return attribures;
        }

        private IDictionary<AppliedTaskRegistrationPropertyName, int> GetTaskRegistrationAttributes()
        {
            // Only properties with these names are kept. The order here does not matter, since
            // lookups go by key.
            var appliedTaskRegistrationPropertyNames = new[]
                                                           {
                                                               AppliedTaskRegistrationPropertyName.DCA, 
                                                               AppliedTaskRegistrationPropertyName.NCC, 
                                                               AppliedTaskRegistrationPropertyName.PolicyManager, 
                                                               AppliedTaskRegistrationPropertyName.MAA, 
                                                               AppliedTaskRegistrationPropertyName.FB, 
                                                               AppliedTaskRegistrationPropertyName.RG, 
                                                               AppliedTaskRegistrationPropertyName.FGW
                                                           };

            // Values are grouped by name and parsed as integers, then summed. For example, two DCA
            // properties "3" and "2" give DCA = 5. A value that is not a number makes int.Parse
            // throw, and a sum past int.MaxValue makes Sum throw OverflowException.
            var dictionary =
                this.Repository.GetAppliedTaskRegistrationPropertiesByOwnNetwork()
                    .Where(a => appliedTaskRegistrationPropertyNames.Contains(a.Name))
                    .GroupBy(a => a.Name)
                    .ToDictionary(g => g.Key, g => g.Sum(a => int.Parse(a.Value)));

            // PolicyManager is replaced by the repository's node count, whatever the summed
            // properties gave, and is added even when no such property exists.
            dictionary[AppliedTaskRegistrationPropertyName.PolicyManager] = this.Repository.GetPolicyManagerNetworkNodesCount();
            return dictionary;
        }

        private LicenseInfo GetUsedLicenseValues()
        {
            LicenseInfo licenseInfo = this.LicenseContainer.LicenseInfo;
            LicenseVersion version = licenseInfo.Version;

            NetworkObjectsSection networkObjectsSection = new NetworkObjectsSection(
                this.GetTunnelsCountInNetwork(), 
                this.GetIssuedOuterCertificatesCount(), 
                this.GetIssuedInnerCertificates());

            // Only the version, the task-registration attributes and the network objects are
            // filled in. Every other section is left null in the usage object.
            var result = new LicenseInfo(
                version, 
                networkInformation: null, 
                versionInfo: null, 
                applicationTaskRegistration: null, 
                appTaskRegistrationAttributes: this.CreateAppTaskRegistrationAttributesSection(), 
                contacts: null, 
                licenseProperties: null, 
                networkObjects: networkObjectsSection);
            // Role values come from the base class's applied-task statistics and are set after
            // construction.
            result.SetRoleValues(this.GetAppliedTaskStatistics());
            return result;
        }

        #endregion
    }
}
