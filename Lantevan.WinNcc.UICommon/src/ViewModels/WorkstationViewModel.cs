/*
 * Supports viewing and editing a workstation node: the constructor loads the owning network, reads
 * the user-creation option from settings, and checks once whether workstation template containers
 * exist. The coordinator goes through SelectedCoordinatorId, which writes into DtoProxy and
 * refreshes CoordinatorName. The ShowCoordinators command runs SetCoordinator, which asks for
 * confirmation on a saved workstation and then opens a single-choice dialog of other coordinators
 * in the same network. When templates change, ReadProposedParameters fills the coordinator and
 * name proposed by the service and locks those fields. Name validation and its messages reach the
 * base class through the overrides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Actions;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts.QueryObjects;
using System.Windows.Controls;
using Lantevan.WinNcc.ModelContracts;
using Unity;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.Settings;
using Lantevan.WinNcc.UICommon.Commands.HelpCommands;
using Lantevan.WinNcc.UICommon.ViewModels.Templates;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Вьюмодель рабочей станции.
    /// </summary>
    [ObjectOperationModel(
        "NewClient",
        ImageName = "imgWorkstation",
        ObjectType = typeof(WorkstationDto))]
    public class WorkstationViewModel : NetworkNodeViewModel
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the settings manager is already
        /// resolved when the constructor reads CreateUserOnNetworkNode from it.
        /// </summary>
        private readonly SettingsManager manager = ModelsFactory.Container.Resolve
            <SettingsManager>("Settings");

        /// <summary>
        /// Backing field only; the property getter also reports hidden when no template containers
        /// exist.
        /// </summary>
        private bool hideApplicableTemplatesList;
        /// <summary>
        /// Both flags start true in the constructor; ReadProposedParameters sets them back to true
        /// before it may lock a field again.
        /// </summary>
        private bool selectedCoordinatorIdEnabled;
        private bool workstationNameEnabled;

        /// <summary>
        /// Конструктор вьюмодели рабочей станции.
        /// </summary>
        /// <param name="model"> Модель. </param>
        public WorkstationViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
            // model.Value must be a WorkstationDto, or the cast throws; the loaded network
            // supplies the network number for NetworkNodeAddress.
            network = GetObject<NetworkDto>(((WorkstationDto)model.Value).NetworkId);
            ShowCoordinators = new DelegateCommand { ExecuteDelegate = SetCoordinator };
            CreateUserOnCreation = manager.ObjectOptionsSection.CreateUserOnNetworkNode;
            ViewModelTemplate = "WorkstationTemplate";
            // Only changes to Name, Description or CoordinatorId make the model dirty, and only
            // while HasError is false; a change to Description alone counts, a change to any other
            // property does not.
            CheckIsDirty = () => ChangedProperties.Any(s => new List<string> { "Name", "Description", "CoordinatorId" }.
                Contains(s)) && !HasError;
            // Computed once here, so HideApplicableTemplatesList does not react to containers that
            // are added later.
            TemplateContainersExists = GetTemplateContainerExists();
            WorkstationNameEnabled = true;
            SelectedCoordinatorIdEnabled = true;
        }

        /// <summary>
        /// An id of 0 means no coordinator is chosen and gives an empty name without a lookup.
        /// </summary>
        [ContextDependentProperty]
        public string CoordinatorName
        {
            get { return SelectedCoordinatorId == 0 ? string.Empty : GetObject<CoordinatorDto>(SelectedCoordinatorId).Name; }
        }

        public bool CreateUserOnCreation { get; set; }

        public bool HideApplicableTemplatesList
        {
            // Either condition hides the list; the setter raises no change notification.
            get { return !TemplateContainersExists || hideApplicableTemplatesList; }
            set { hideApplicableTemplatesList = value; }
        }

        /// <summary>
        /// Получает значение, указывающее, что рабочая станция является шлюзом.
        /// </summary>
        public bool IsGateway
        {
            get
            {
                // With no coordinator chosen there is nothing to match, so the network query is
                // skipped.
                if (SelectedCoordinatorId == 0)
                {
                    return false;
                }

                var coordinator = GetObject<CoordinatorDto>(SelectedCoordinatorId);
                // Loads every network and checks the coordinator against each network's own and
                // trusted gate coordinator; e.g. coordinator 7 is a gateway if any network has
                // OwnGateCoordinator or TrustedGateCoordinator equal to 7.
                return service.GetEntityObjectsByQuery(new QueryObject(DomainModel.Network, false)).Cast<NetworkDto>().
                    Any(n => n.OwnGateCoordinator == coordinator.Id || n.TrustedGateCoordinator == coordinator.Id);
            }
        }



        [ContextDependentProperty]
        public NetworkNodeAddress NetworkNodeAddress
        {
            get
            {
                // A coordinator number above zero on the proxy wins, e.g. coordinator number 3 and
                // number on coordinator 12 give the address (network number, 3, 12).
                if (this.DtoProxy.CoordinatorNumber > 0)
                {
                    return new NetworkNodeAddress(network.Number, (int)this.DtoProxy.CoordinatorNumber,
                        (int)this.DtoProxy.NumberOnCoordinator);
                }
                // Otherwise the address comes from the stored DTO's coordinator: null when that
                // coordinator is not found, and missing numbers become 0.
                var workstation = Context.Value as WorkstationDto;
                var workstationCoordinator = GetObject<CoordinatorDto>(workstation.CoordinatorId);
                return workstationCoordinator == null
                       ? null
                       : new NetworkNodeAddress(
                             network.Number,
                             workstationCoordinator.NumberInsideNetwork.GetValueOrDefault(),
                             workstation.NumberOnCoordinator.GetValueOrDefault());
            }
        }

        /// <summary>
        /// Получает и задает идентификатор выделенного координатора.
        /// </summary>
        public int SelectedCoordinatorId
        {
            get { return this.DtoProxy.CoordinatorId; }
            set
            {
                // CoordinatorName is derived from this id, so it is notified on every assignment.
                this.DtoProxy.CoordinatorId = value;
                Notify(() => CoordinatorName);
            }
        }

        /// <summary>
        /// Получает и устанавливает значение, указывающее, что выделенный координатор можно выбрать.
        /// </summary>
        public bool SelectedCoordinatorIdEnabled
        {
            get { return selectedCoordinatorIdEnabled; }
            set
            {
                selectedCoordinatorIdEnabled = value;
                Notify("SelectedCoordinatorIdEnabled");
            }
        }

        /// <summary>
        /// Получает команду открытия страницы выбора координатора.
        /// </summary>
        public DelegateCommand ShowCoordinators { get; private set; }

        [ContextDependentProperty]
        public string WorkstationName
        {
            get { return this.DtoProxy.Name; }
            // The base validation finds this property through NetworkObjectNameProperty, which
            // returns "WorkstationName".
            set { this.DtoProxy.Name = value;
                Notify("WorkstationName");
            }
        }
     
        public bool WorkstationNameEnabled
        {
            get { return workstationNameEnabled; }
            set
            {
                workstationNameEnabled = value;
                Notify("WorkstationNameEnabled");
            }
        }

        /// <summary>
        /// These three messages are reported by the base class's name validation for empty,
        /// invalid-character and over-long names.
        /// </summary>
        protected override string NetworkObjectNameCantBeEmptyMessage
        {
            get { return Properties.Resources.ClientNameCantBeEmpty; }
        }

        protected override string NetworkObjectNameContainsInvalidSymbolsMessage
        {
            get { return Properties.Resources.NameContainsInvalidSymbols; }
        }

        protected override string NetworkObjectNameMaxLengthMessage
        {
            get { return Properties.Resources.ClientNameLengthCantExceed50Symbols; }
        }

        protected override string NetworkObjectNameProperty
        {
            get { return "WorkstationName"; }
        }

        protected override ActionParameter GetOptionalParametersCore()
        {
            // The create-user parameter is passed only when creating a node and the option is set;
            // editing always gives None.
            return CreateUserOnCreation && !IsInEditMode ? ActionParameter.CreateUserOnNetworkNode : ActionParameter.None;
        }

        protected override TemplateNodeType GetTemplateNodeType()
        {
            return TemplateNodeType.Workstation;
        }

        protected override void OnTemplatesChanged()
        {
            // Each template change re-proposes the coordinator and name from the current template
            // set.
            ReadProposedParameters();
        }

        protected override string ValidateProperty(string columnName)
        {
            // Validation covers only the name; other properties report no error.
            return ValidateNameProperty(columnName);
        }

        private bool GetTemplateContainerExists()
        {
            // Any workstation template container makes the result true.
            var q = new QueryObject(DomainModel.TemplateContainer, false);
            q.Filters["NodeType"] = TemplateNodeType.Workstation;
            if (service.GetObjectsCountByQuery(q) != 0)
            {
                return true;
            }

            q.Filters["NodeType"] = TemplateNodeType.Workstation;
            if (service.GetObjectsCountByQuery(q) != 0)
            {
                return true;
            }

            return false;
        }

        private bool IsWorkstationInNccRole(int workstationId)
        {
            // The workstation counts as having the NCC role when at least one applied-task
            // registration links this node to the NCC task code.
            var query = new QueryObject(DomainModel.AppliedTaskRegistration, false);
            query.Filters.AddProperty("NetworkNode", workstationId);
            query.Filters.AddProperty("AppliedTaskCode", AppliedTaskNumber.Ncc);

            return service.GetObjectsCountByQuery(query) > 0;
        }

        private void ReadProposedParameters()
        {
            // Unlocking first means that fields locked by an earlier template set become editable
            // again; with no templates the method returns after this, keeping the current values.
            WorkstationNameEnabled = true;
            SelectedCoordinatorIdEnabled = true;

            var tIds = TemplateContainers.Select(x => x.TemplateId).ToList();
            if (!tIds.Any())
            {
                return;
            }

            var np = service.ProposeNetworkNodeParams(tIds);

            // Each proposed value is applied and then locked; a null proposal leaves the field and
            // its editability alone.
            if (np.Coordinator != null)
            {
                SelectedCoordinatorId = np.Coordinator.Id;
                SelectedCoordinatorIdEnabled = false;
            }

            if (np.Name != null)
            {
                WorkstationName = np.Name;
                WorkstationNameEnabled = false;
            }
        }

        private void SetCoordinator(object o)
        {
            // Id 0 means the workstation is not yet saved, so no confirmation is asked for.
            var workstationIsNew = Context.Value.Id == 0;
            if (!workstationIsNew && !UserConfirmedCoordinatorChange())
            {
                return;
            }

            // Counts the network's coordinators other than the current one; e.g. a network whose
            // only coordinator is the current one gives 0, and the change is refused with a
            // message.
            var query = new QueryObject(DomainModel.Coordinator, false);
            query.Filters["Network.Id"] = this.DtoProxy.NetworkId;
            query.Filters.AddProperty("Id", SelectedCoordinatorId, FilterOperator.NotEquals);
            if (service.GetObjectsCountByQuery(query) == 0)
            {
                CustomMessageBox.Show(Properties.Resources.ThereIsOnlyOneCoordinatorInNetworkThusCoordinatorChangeIsImpossible);
                return;
            }

            // The dialog reuses the same query, so the current coordinator is never offered.
            var view = new ChooseObjectsViewModel<CoordinatorDto, QueryObject>(Context.Value)
            {
                QueryOfDefaultDataLoader = query,
                OperationDescription = Properties.Resources.SelectCoordinator,
                IsNetworkSelectionEnabled = false,
            };
            view.Refresh();
            view.SelectionMode = DataGridSelectionMode.Single;
            view.SetColumnsDelegate = CollectionViewModelColumnExtensions.SetChooseCoordinatorsColumnsDelegate;
            var windowViewModel = new DialogPageViewModel { ContextView = view };
            windowViewModel.OkCommand.Name = Properties.Resources.Choose;
            windowViewModel.StatusView = view.StatusView;
            // OK stays disabled until a row is selected; Enter and double-click both run the same
            // OK command.
            windowViewModel.OkCommand.CanExecuteDelegate = e => view.SelectedItemsCount > 0;
            view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), windowViewModel.OkCommand));
            view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), windowViewModel.OkCommand));
            var dialogService = ModelsFactory.Container.Resolve<IDialogService>();
            // ShowDialog returns a nullable bool, and only true applies the choice; IsGateway is
            // notified because it depends on the chosen coordinator.
            if (dialogService.ShowDialog(windowViewModel) == true)
            {
                var coordinator = (CoordinatorDto)view.SelectedItem.GetContext<BaseDto>().Value;
                SelectedCoordinatorId = coordinator.Id;
                Notify(() => CoordinatorName);
                Notify(() => IsGateway);
            }
        }

        private bool UserConfirmedCoordinatorChange()
        {
            // Whether the workstation holds the NCC role selects the warning texts and the help
            // topic.
            var nccIsSet = IsWorkstationInNccRole(this.DtoProxy.Id);
            var nccSetCoordinatorMessageBoxViewmodel = new MessageBoxViewModel
            {
                ViewModelTemplate = "MessageBoxWithHyperlinkTemplate",
                TextBeforeHyperLink = nccIsSet
                                          ? Properties.Resources.ChangeCoordinatorWithNccWarning1
                                          : Properties.Resources.ChangeCoordinatorWarning1,
                TextAfterHyperLink = nccIsSet
                                         ? Properties.Resources.ChangeCoordinatorWithNccWarning2
                                         : Properties.Resources.ChangeCoordinatorWarning2,
                HyperLinkText = Properties.Resources.ChangeCoordinatorHelpText,
                YesButtonText = Properties.Resources.ChangeCoordinator,
                NoButtonText = Properties.Resources.cancel,
                Caption = Properties.Resources.ClientProperties2 + WorkstationName,
                ShowAdditionalInfo = true,
                CollapseMessage = true,
                HelpTopicIdentifier = nccIsSet ? "Registering_Client_with_NCC_on_Another_Coordinator.htm" :
                              "Registering_Client_on_Another_Coordinator_2.htm"
            };
            // The hyperlink opens the help topic stored on the message box model.
            nccSetCoordinatorMessageBoxViewmodel.HypeLinkCommand.ExecuteDelegate =
                delegate { ShowHelpCommandBase.ShowHelp(HelpNavigator.Topic, nccSetCoordinatorMessageBoxViewmodel.HelpTopicIdentifier, 0); };
            // Cancelling or closing the box gives anything but true, and the coordinator change is
            // abandoned.
            return CustomMessageBox.Show(nccSetCoordinatorMessageBoxViewmodel, 400) == true;
        }
    }
}
