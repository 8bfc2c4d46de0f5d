/*
 * Lets the user choose how newly created workstations are linked, by offering three selectable
 * option children and keeping the shared deployment context in step with the chosen one. The
 * constructor builds the options in a fixed order. When the page loads, the option whose
 * ActionType equals the context's WorkstationsLinkage is marked selected. After that, each
 * IsSelected change on a child writes the currently selected value back to the context.
 * SelectedType and OnPageLoadedProtected both use First, so each needs a matching child to exist;
 * otherwise First throws InvalidOperationException.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
    using System.ComponentModel;
    using System.Linq;

    using Lantevan.WinNcc.Contracts.DataContracts;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.UICommon.Helpers;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels.Wizards;

    /// <summary>
    /// Представляет модель страницы "Настройка связей разворачиваемой сети"
    /// </summary>
    public class InitialNetworkDeploymentLinksSettingsPageViewModel : WizardPageViewModel
    {
        #region Constructors

        /// <summary>
        /// Sets the fixed page texts and then creates the linkage options, so Children is already
        /// filled when the page is loaded and OnPageLoadedProtected searches it.
        /// </summary>
        public InitialNetworkDeploymentLinksSettingsPageViewModel() : base()
        {
            this.HelpTopicIdentifier = "Creating_Network_by_Using_Wizard.htm";
            this.PageTitle = Resources.LinksBetweenObjectsOfNetworkViPNet;
            this.Description = Resources.ThereWillBeSetInternetworkChannelsBetweenAllCoordinatorsOfNetwork;
            this.PageIcon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgInitialNetworkDeployment");
            this.ViewModelTemplate = "InitialNetworkDeploymentLinksSettingsPageTemplate";
            this.InitLinkTypes();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Контекст выполнения
        /// </summary>
        public InitialNetworkDeploymentContext Context
        {
            get
            {
                // The cast throws InvalidCastException if the wizard supplies a page context of
                // any other type.
                return (InitialNetworkDeploymentContext)this.PageContext;
            }
        }

        /// <summary>
        /// Выбранный тип связи между рабочими станциями
        /// </summary>
        public NewlyCreatedWorkstationsLinkage SelectedType
        {
            get
            {
                // Returns the first selected option. If no child is selected, First throws, so
                // this can only be read once some option is selected, for example after
                // OnPageLoadedProtected has run.
                WizardActionViewModel<NewlyCreatedWorkstationsLinkage> selectedWizardVm = this.Children.OfType<WizardActionViewModel<NewlyCreatedWorkstationsLinkage>>().First(item => item.IsSelected);
                return selectedWizardVm.ActionType;
            }
        }

        /// <summary>
        /// Такст с информацией о связи пользователей
        /// </summary>
        public string UsersLinkMessage
        {
            get
            {
                return Resources.SetLinkBetweenUsersOfLinkedNetworkNodes;
            }
        }

        /// <summary>
        /// Текст с информацией о создании пользователей
        /// </summary>
        public string UsersRegistrationMessage
        {
            get
            {
                return Resources.ThereWillBeCreatedUserOnEachCreatedNetworkNode;
            }
        }

        #endregion

        #region Methods

        protected override void OnChildPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only selection changes matter; all other child property changes are ignored.
            if (propertyChangedEventArgs.PropertyName == "IsSelected")
            {
                // Reads the selection from all children rather than from the sender, so the value
                // written is whichever option is selected at that moment.
                this.Context.WorkstationsLinkage = this.SelectedType;
            }
        }

        protected override void OnPageLoadedProtected()
        {
            // Restores the earlier choice, for example when the user returns to this page. The
            // context's WorkstationsLinkage must equal one of the three ActionType values added in
            // InitLinkTypes.
            WizardActionViewModel<NewlyCreatedWorkstationsLinkage> selectedVm = this.Children.OfType<WizardActionViewModel<NewlyCreatedWorkstationsLinkage>>().First(item => item.ActionType == this.Context.WorkstationsLinkage);
            selectedVm.IsSelected = true;
        }

        /// <summary>
        /// Инициализация типов связи
        /// </summary>
        private void InitLinkTypes()
        {
            // Adds one child per linkage value, in display order: link all nodes, link the clients
            // of each coordinator with each other, link each client only with its coordinator. One
            // local variable is reused, but each AddChildView call gets a new instance.
            WizardActionViewModel<NewlyCreatedWorkstationsLinkage> anyToAnyLinkage = new WizardActionViewModel<NewlyCreatedWorkstationsLinkage>
            {
                Name = Resources.LinkAllNetworkNodes,
                Description = Resources.AnyNetworkNodeClientCoordinatorWillBeHaveProtectedChannel,
                ActionType = NewlyCreatedWorkstationsLinkage.LinkToAllNodes
            };

            this.AddChildView(anyToAnyLinkage);

            anyToAnyLinkage = new WizardActionViewModel<NewlyCreatedWorkstationsLinkage>
            {
                Name = Resources.LinkAllClientsOfEachCoordinator,
                Description = Resources.AllClientsOfEachCoordinatorsWillBeHaveProtectedChannels,
                ActionType = NewlyCreatedWorkstationsLinkage.LinkToSiblings
            };

            this.AddChildView(anyToAnyLinkage);

            anyToAnyLinkage = new WizardActionViewModel<NewlyCreatedWorkstationsLinkage>
            {
                Name = Resources.LinkEachClientWithItsCoordinator,
                Description = Resources.EachClientWillBeLinkedByProtectedChannelOnlyWithItsCoordinator,
                ActionType = NewlyCreatedWorkstationsLinkage.LinkToCoordinator
            };

            this.AddChildView(anyToAnyLinkage);
        }

        #endregion
    }
}
