/*
 * Builds the two property tables of the license viewer: one with general network and supplemental
 * information, and one with license limits and free values. The constructor loads the applied-task
 * roles and the general license once, then fills both tables. Each table is a
 * LicenseInformationViewModel built from a list of LicenseInfoDescription columns, the role list
 * and a set of categories. Setting Filter rebuilds the limits table from fresh service calls, and
 * a callback rejects negative free values in its rows. The isGeneralLicenseInfo flag switches
 * between the network-wide view and the own-license view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.License
{
    /// <summary>
    /// ViewModel для просмотра информации о лицензии
    /// </summary>
    public class ShowLicenseInformationViewModel : DtoObjectViewModel
    {
        /// <summary>
        /// Fixed ModelHash values given to the general table and the limits table respectively.
        /// </summary>
        private const string HashGeneralProperties = "2F3D8C66-4867-45E3-A97A-97AD473ECC9A";
        private const string HashLimitsProperties = "5C08C38D-7A7D-4F9F-9B2B-BC3C6EBC48D8";
        /// <summary>
        /// Column keys for the descriptions; "Value" is also the member key that the limits check
        /// callback reads.
        /// </summary>
        private const string GeneralLicenseColumn = "General";
        private const string OwnLicenseColumn = "Own";
        private const string AvailableLicenseColumn = "Value";

        private readonly LicenseDto generalLicense;
        /// <summary>
        /// Set once at construction; it picks the help topic and which licenses fill the limits
        /// table.
        /// </summary>
        private readonly bool isGeneralLicenseInfo;
        /// <summary>
        /// Loaded once in the constructor and passed to every table built afterwards, including
        /// each rebuild triggered by Filter.
        /// </summary>
        private readonly List<AppliedTaskDto> roles;
        private string filter;

        public ShowLicenseInformationViewModel(DtoContext contextBase, bool isGeneralLicenseInfo = true)
            : base(contextBase)
        {
            this.isGeneralLicenseInfo = isGeneralLicenseInfo;
            HelpTopicIdentifier = this.isGeneralLicenseInfo ? "Viewing_Common_License.htm" : "Viewing_My_License.htm";
            ViewModelTemplate = "ShowLicenseInformationTemplate";

            // Order matters: roles and generalLicense must be loaded before the two loaders run,
            // because both loaders read them.
            var rolesQuery = new QueryObject(DomainModel.AppliedTask, false, false);
            rolesQuery.IsDeepLoad = false;
            roles = service.GetEntityObjectsByQuery(rolesQuery).OfType<AppliedTaskDto>().ToList();

            generalLicense = service.GetGeneralLicense();

            LoadGeneralProperties();
            LoadLicenseLimitsPropertyByFilter();
        }

        /// <summary>
        /// Фильтр для ограничений лицензии
        /// </summary>
        public string Filter
        {
            get { return filter; }
            set
            {
                filter = value;
                // Each assignment makes new service calls and replaces LimitsProperties with a new
                // instance, so bound views pick up the new table only through the notification
                // that follows.
                LoadLicenseLimitsPropertyByFilter();
                Notify(() => LimitsProperties);
            }
        }

        /// <summary>
        /// Общие свойства лицензии
        /// </summary>
        public LicenseInformationViewModel GeneralProperties { get; set; }

        /// <summary>
        /// Ограничения лицензии
        /// </summary>
        public LicenseInformationViewModel LimitsProperties { get; set; }

        /// <summary>
        /// Rejects a row only when its "Value" member exists, is an int and is below zero: -3 gives
        /// false, while 0 or 5 give true. A missing key or a non-int value, such as a string, also
        /// passes.
        /// </summary>
        private static bool LicenseLimitsCheckCallback(CustomLicenseProperty property)
        {
            bool isNegative = property.Members.ContainsKey(AvailableLicenseColumn)
                              && property.Members[AvailableLicenseColumn] is int
                              && (int)property.Members[AvailableLicenseColumn] < 0;
            return !isNegative;
        }

        private void LoadGeneralProperties()
        {
            LicenseDto ownLicense = service.GetOwnLicense();
            var descriptions = new List<LicenseInfoDescription>();

            var generalDescription = new LicenseInfoDescription(ownLicense, LicenseInfoType.None, GeneralLicenseColumn, null, true, false, false);
            descriptions.Add(generalDescription);

            // Context.Value must be a LicenseDto, because the cast throws for any other type.
            var valueDescription = new LicenseInfoDescription((LicenseDto)Context.Value, LicenseInfoType.None, AvailableLicenseColumn, null, true, true, false);
            descriptions.Add(valueDescription);

            var categories = new[] { LicenseCategory.InformationAboutNetworkProperty, LicenseCategory.SupplementalInformationProperty };
            GeneralProperties = new LicenseInformationViewModel(descriptions, roles, categories, false)
            {
                ModelHash = HashGeneralProperties
            };
        }

        private void LoadLicenseLimitsPropertyByFilter()
        {
            List<LicenseInfoDescription> descriptions = GetLicenseInfoDescriptions();
            LimitsProperties = CreateLicenseInformationViewModel(descriptions);
        }

        private LicenseInformationViewModel CreateLicenseInformationViewModel(List<LicenseInfoDescription> licenseDescriptions)
        {
            var categories = new[] { LicenseCategory.NodeInRolesLimitCount, LicenseCategory.ParametersAdditionRoles, LicenseCategory.NetworkObjectsLimitCount };
            var viewModel = new LicenseInformationViewModel(licenseDescriptions, roles, categories, true)
            {
                ModelHash = HashLimitsProperties
            };
            // Only the limits table gets the negative-value check; the general table is built
            // without one here.
            viewModel.LicenseConstraintsCheckStrategy = new Func<CustomLicenseProperty, bool>(LicenseLimitsCheckCallback);
            return viewModel;
        }

        private List<LicenseInfoDescription> GetLicenseInfoDescriptions()
        {
            var descriptions = new List<LicenseInfoDescription>();
            LicenseDto availableLicense;

            // General mode gives two columns: general limits and network-wide free constraints.
            // Own mode gives three: general, own limits and the own network's free values.
            if (isGeneralLicenseInfo)
            {
                descriptions.Add(new LicenseInfoDescription(generalLicense, LicenseInfoType.None, GeneralLicenseColumn, Resources.LicenceLimitation, true, true, true));
                availableLicense = service.GetAvailableLicenseConstraints(null);
            }
            else
            {
                LicenseDto ownLicense = service.GetOwnLicense();
                // Falls back to the own license for the General column when no general license was
                // returned.
                descriptions.Add(new LicenseInfoDescription(generalLicense ?? ownLicense, LicenseInfoType.None, GeneralLicenseColumn, null, true, false, true));
                descriptions.Add(new LicenseInfoDescription(ownLicense, LicenseInfoType.None, OwnLicenseColumn, Resources.LicenceLimitation, true, true, false));
                availableLicense = service.GetOwnNetworkAvailableLicenseValues();
                // Only the own-network values go through this reset before being wrapped; the
                // network-wide constraints are shown as the service returns them.
                LimitUnlimitedValuesForUi(availableLicense);
            }

            descriptions.Add(new LicenseInfoDescription(availableLicense, LicenseInfoType.None, AvailableLicenseColumn, Resources.FreeLicense, true, true, true));
            return descriptions;
        }

        /// <summary>
        /// Changes the given DTO in place: it takes its LicenseInfo, lets that object reset
        /// unlimited properties that are not allowed, and assigns it back to the DTO.
        /// </summary>
        private void LimitUnlimitedValuesForUi(LicenseDto licenseDto)
        {
            LicenseInfo licenseInfo = licenseDto.LicenseInfo;
            licenseInfo.ResetUnlimitedPropertyIfNotAllowed();
            licenseDto.LicenseInfo = licenseInfo;
        }
    }
}
