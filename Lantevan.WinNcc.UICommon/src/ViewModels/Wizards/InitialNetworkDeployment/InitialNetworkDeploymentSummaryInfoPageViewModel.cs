/*
 * Builds the read-only summary texts shown before deployment starts, computing each one from the
 * shared context on every get. Count texts use the current localization manager's plural forms.
 * NccNodeInfo derives a sample node name from the workstation name mask. Validate asks for
 * confirmation only when coordinators or workstations already exist, using the same count query as
 * the start page; otherwise it lets the wizard move on without a dialog.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
    using System;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.DataContracts;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Contracts.Settings;
    using Lantevan.WinNcc.Core.Localization;
    using Lantevan.WinNcc.UICommon.Helpers;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

    /// <summary>
    /// Представляет модель итоговой страницы мастера создания разворачиваемой сети
    /// </summary>
    public class InitialNetworkDeploymentSummaryInfoPageViewModel : WizardPageViewModel
    {
        #region Constructors

        public InitialNetworkDeploymentSummaryInfoPageViewModel()
        {
            this.HelpTopicIdentifier = "Creating_Network_by_Using_Wizard.htm";
            this.PageTitle = Resources.PreparationForCreationNetworkViPNetCompleted;
            this.Description = Resources.ItsAllReadyForCreationProtectedNetworkViPNet;
            this.PageIcon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgInitialNetworkDeployment");
            this.ViewModelTemplate = "InitialNetworkDeploymentSummaryInfoPageTemplate";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Информация о количестве рабочих мест
        /// </summary>
        public string ClientsAmountInfo
        {
            get
            {
                // Casts to the concrete WorkstationsDeploymentSettings to reach TotalQuantity,
                // which is the per-coordinator Quantity times the coordinator count. For example,
                // 50 per coordinator and 4 coordinators give 200. The per-coordinator Quantity is
                // passed as the third format argument.
                int totalClients = ((WorkstationsDeploymentSettings)this.Context.WorkstationsDeploymentSettings).TotalQuantity;
                string clientPluralized = LocalizationManager.Current.GetPlural(totalClients, Resources.ClientPlural);
                string infoText = string.Format(Resources.OfNumberBehindEveryCoordinator, totalClients, clientPluralized, this.Context.WorkstationsDeploymentSettings.Quantity);
                return infoText;
            }
        }

        /// <summary>
        /// Информация о связи рабочих мест
        /// </summary>
        public string ClientsLinkageInfo
        {
            get
            {
                // LinkToAllNodes, and any value not listed, falls to the default text; only the
                // two narrower linkages have their own messages.
                switch (this.Context.WorkstationsLinkage)
                {
                    case NewlyCreatedWorkstationsLinkage.LinkToSiblings:
                        {
                            return Resources.AllClientsOfCoordinatorsAreLinkedWithEachOther;
                        }
                    case NewlyCreatedWorkstationsLinkage.LinkToCoordinator:
                        {
                            return Resources.EveryClientIsLinkedOnlyWithItsCoordinator;
                        }
                    default:
                        {
                            return Resources.AnyNetworkNodeIsLinkedWithAnyOtherNetworkNode;
                        }
                }
            }
        }

        /// <summary>
        /// Контекст выполнения
        /// </summary>
        public InitialNetworkDeploymentContext Context
        {
            get
            {
                return (InitialNetworkDeploymentContext)this.PageContext;
            }
        }

        /// <summary>
        /// Информация о количестве координаторов
        /// </summary>
        public string CoordinatorsAmountInfo
        {
            get
            {
                int coordinatorsCount = this.Context.CoordinatorsDeploymentSettings.Quantity;
                string coordinatorsPluralized = LocalizationManager.Current.GetPlural(coordinatorsCount, Resources.CoordinatorPlural);
                // Uses a literal dash-and-spaces prefix instead of a resource format string.
                string infoText = string.Format("-   {0} {1}", coordinatorsCount, coordinatorsPluralized);
                return infoText;
            }
        }

        /// <summary>
        /// Информация о разворачиваемых АРМ
        /// </summary>
        public string NccNodeInfo
        {
            get
            {
                int coordinatorsNumber = this.Context.CoordinatorsDeploymentSettings.Quantity;
                int clientsCount = this.Context.WorkstationsDeploymentSettings.Quantity;
                string clientNameMask = this.Context.WorkstationsDeploymentSettings.FormatOfNameText;

                // The digit counts set the zero-padding widths. With 12 coordinators and 5
                // clients, the format becomes {0:D2}-{1:D1}, so the first node's number is 01-1.
                int coordinatorNameDigits = GetNumberOfDigits(coordinatorsNumber);
                int clientNameDigits = GetNumberOfDigits(clientsCount);

                string numberFormat = "{0:D" + coordinatorNameDigits + "}-{1:D" + clientNameDigits + "}";

                // Every occurrence of the separator in the mask is replaced by the padded number
                // of the first client behind the first coordinator. For example, a mask Client #
                // with separator # gives Client 01-1.
                string clientNameCalculated = clientNameMask.Replace
                    (
                        this.Context.WorkstationsDeploymentSettings.SeparatorText.ToString(),
                        string.Format(numberFormat, 1, 1)
                    );

                string infoText = string.Format(Resources.NCCOnClient, clientNameCalculated);
                return infoText;
            }
        }

        /// <summary>
        /// Информация о количестве пользователей
        /// </summary>
        public string UsersAmountInfo
        {
            get
            {
                int usesrCount = this.Context.UsersQuantity;
                string usersCountPluralized = LocalizationManager.Current.GetPlural(usesrCount, Resources.UserPlural);
                // The resource format receives the user count and the plural word matching that
                // count.
                string infoText = string.Format(Resources.OfOneOnEachNetworkNode, usesrCount, usersCountPluralized);
                return infoText;
            }
        }

        /// <summary>
        /// Информация о соответствии связей аккаунтов
        /// </summary>
        public string UsersLinkageInfo
        {
            get
            {
                return this.Context.LinkUsersOnLinkedNodes
                    ? Resources.UsersOfLinkedNetworkNodesAreLinkedTogether
                    : Resources.UsersOfLinkedNetworkNodesAreNotLinkedTogether;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returning true lets the wizard move on. With no existing nodes, it returns true without
        /// a dialog. Otherwise, only pressing the create button returns true; Cancel, or a dialog
        /// closed with a null result, returns false.
        /// </summary>
        public override bool Validate()
        {
            if (!this.ShowApproveMessageBox())
            {
                return true;
            }

            bool? result = CustomMessageBox.Show(new ApproveMessageBoxViewModel(true)
            {
                YesButtonText = Resources.CreateNetwork,
                IsCancelButtonVisible = true,
                CancelButtonText = Resources.cancel,
                IsNoButtonVisible = false,
                Caption = Resources.CreationNetworkViPNet,
                Message = Resources.ProtectedNetworkViPNetWillBeRecreated2,
                WarningMessage = Resources.RemoveStructureOfPreviousCreatedNetwork
            }, 400);
            if (result.HasValue && result.Value)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Получить количество чисел в значении
        /// </summary>
        /// <param name="number">Значение, для которого нужно получить количество чисел</param>
        private static int GetNumberOfDigits(int number)
        {
            // Counts decimal digits as floor(log10(n)) + 1: 9 gives 1, 10 gives 2 and 250 gives 3.
            // The input is expected to be positive.
            return (int)Math.Floor(Math.Log10(number)) + 1;
        }

        /// <summary>
        /// Нужен ли диалог с предупреждением о пересоздании сети
        /// </summary>
        private bool ShowApproveMessageBox()
        {
            // Runs the same coordinator-plus-workstation count as the start page at the moment of
            // confirmation, so its result reflects the current state rather than the state when
            // the wizard opened.
            QueryObject queryObj = new QueryObject(DomainModel.Coordinator | DomainModel.Workstation, false, false);
            return ViewModel.service.GetObjectsCountByQuery(queryObj) > 0;
        }

        #endregion
    }
}
