/*
 * Configures the workstation step of the deployment wizard on top of
 * InitialNetworkDeploymentSettingsPageViewModelBase. It points the shared settings template at the
 * workstation part of the context and supplies workstation-specific texts.
 * DeploymentSettingsContext and RegistrationInRolesDeploymentSettings both read from the same
 * context object, so edits made on this page land in the settings that GetNetworkDeploymentRequest
 * later copies into the request. Validate checks licenses before the wizard moves on: first user
 * licenses, then licenses for active roles.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts.Settings;
    using Lantevan.WinNcc.UICommon.Helpers;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

    /// <summary>
    /// Представляет модель страницы "Параметры рабочих мест разворачиваемой сети"
    /// </summary>
    public class InitialNetworkDeploymentWorkstationsSettingsPageViewModel : InitialNetworkDeploymentSettingsPageViewModelBase
    {
        #region Constructors

        public InitialNetworkDeploymentWorkstationsSettingsPageViewModel()
        {
            this.PageTitle = Resources.ClientsOfProtectedNetworkViPNet;
            this.Description = Resources.SetNumberOfClientsBehindCoordinators;
            this.PageIcon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgInitialNetworkDeployment");
            this.ViewModelTemplate = "InitialNetworkDeploymentSettingsPageTemplate";
            // Gives the quantity input a fixed automation identifier.
            this.AutomationId = "ClientsCountTextBox";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Настройки типа разворачиваемых АРМов
        /// </summary>
        public override INetworkNodesDeploymentSettings DeploymentSettingsContext
        {
            get
            {
                return ((InitialNetworkDeploymentContext)this.PageContext).WorkstationsDeploymentSettings;
            }
        }

        /// <summary>
        /// Текст с описанием маски наименования
        /// </summary>
        public override string FormatOfNameDescriptionText
        {
            get
            { 
                return Resources.NumberIsCoordinatorNumberBehindWhichClientIs;
            }
        }

        /// <summary>
        /// Маска наименования разворачиваемых АРМов
        /// </summary>
        public override string FormatOfNameText
        {
            get
            { 
                return Resources.ClientNameFormat;
            }
        }

        /// <summary>
        /// Текст с информацией о максимальном количестве разворачиваемых АРМов
        /// </summary>
        public string MaxQuantityText
        {
            get
            { 
                return Resources.MaximumNumber;
            }
        }

        /// <summary>
        /// Тип разворачиваемых АРМов
        /// </summary>
        public override string NetworkNodeType
        {
            get
            {
                // A plain string literal rather than a resource, so this value is the same in
                // every language.
                return "Workstation";
            }
        }

        /// <summary>
        /// Текст с информацией о количестве разворачиваемых АРМов
        /// </summary>
        public override string QuantityText
        {
            get
            { 
                return Resources.NumberOfClientsBehindEachCoordinator;
            }
        }

        /// <summary>
        /// Список ролей для разворачиваемых АРМов
        /// </summary>
        public override ICollection<AppliedTaskRegistrationDeploymentSettings> RegistrationInRolesDeploymentSettings
        {
            get
            {
                return ((InitialNetworkDeploymentContext)this.PageContext).WorkstationTaskRegistrationDeploymentSettings;
            }
        }

        /// <summary>
        /// Текст с информацией о добавлении разворачиваемых АРМов в роли
        /// </summary>
        public override string RegistrationInRolesText
        {
            get
            {
                // Chooses the text by whether any workstation roles exist at all, whether or not
                // they are active.
                if (this.Context.WorkstationTaskRegistrationDeploymentSettings.Count > 0)
                {
                    return Resources.RolesWhichCanBeAddedOnCreatingClients;
                }
                else
                {
                    return Resources.RolesCantBeAddedOnClients;
                }
            }
        }

        #endregion

        #region Methods

        public override bool Validate()
        {
            // One dialog model is shared by both checks below; the errors list starts empty.
            List<string> errors = new List<string>();

            ValidationErrorMessageBoxViewModel boxViewModel = new ValidationErrorMessageBoxViewModel(errors);
            boxViewModel.Caption = Resources.CreationNetworkViPNet;

            // User licenses are checked first. When users outnumber licenses, the dialog is shown
            // before the hint is added or ShowAdditionalInfo is set, and navigation is blocked.
            if (this.Context.UsersQuantity > this.Context.NumberOfLicensesForUsers)
            {
                boxViewModel.Message = Resources.InsufficientNumberOfLicensesForAddingUsersOnNetworkNodes;
                CustomMessageBox.Show(boxViewModel, 400);
                return false;
            }

            // The hint and ShowAdditionalInfo are set only on the path that reaches the role
            // check.
            errors.Add(Resources.ChangeNetworkStructureOrSendRequestForNewLicense);
            boxViewModel.ShowAdditionalInfo = true;

            // Blocks only when at least one role is both active and short of licenses; inactive
            // roles with too few licenses are ignored.
            if (this.RegistrationInRolesDeploymentSettings.FirstOrDefault(item => !item.NumberOfAvailableLicensesIsSufficient && item.IsActive) != null)
            {
                boxViewModel.Message = Resources.UnsufficientNumberOfLicensesForAddedRolesOnNetworkNodes;
                CustomMessageBox.Show(boxViewModel, 400);
                return false;
            }

            return true;
        }

        #endregion
    }
}
