/*
 * Drives the form for creating or editing a coordinator network node, registered by its attribute
 * as the NewCoordinator operation for CoordinatorDto. On construction it reads the create-user
 * option from settings, checks whether any template container exists and wires the command that
 * opens a coordinator chooser. When templates change, it asks the service for proposed parameters
 * and locks whichever of the name and coordinator fields those parameters fill. Toggling
 * WithoutVpnServerFunction clears the chosen templates and switches the template type between
 * Coordinator and Endpoint. The name is stored on the DTO proxy, and the base class validates it
 * using messages and a property name supplied by overrides.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.Settings;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.Templates;
using Lantevan.WinNcc.Factories;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    [ObjectOperationModel("NewCoordinator", ImageName = "imgCoordinator",
        ObjectType = typeof (CoordinatorDto))]
    public class NewCoordinatorViewModel : NetworkNodeViewModel
    {
        private bool coordinatorNameEnabled;
        private int selectedCoordinatorId;
        private bool selectedCoordinatorIdEnabled;
        /// <summary>
        /// Resolved through the container registration named "Settings". It is read in Initialize
        /// for the default of CreateUserOnCreation.
        /// </summary>
        private readonly SettingsManager manager = ModelsFactory.Container.Resolve<SettingsManager>("Settings");
        private bool withoutVpnServerFunction;

        /// <summary>
        /// Sets the template name, then runs Initialize, which queries the service for template
        /// containers and sets up the chooser command.
        /// </summary>
        public NewCoordinatorViewModel(IModelContext<BaseDto> model) : base(model)
        {
            ViewModelTemplate = "NewCoordinatorTemplate";
            Initialize();
        }

        [ContextDependentProperty]
        public string CoordinatorName
        {
            // Reads and writes the DTO's Name directly, so there is no separate backing field.
            // NetworkObjectNameProperty points name validation at this property.
            get { return DtoProxy.Name; }
            set
            {
                DtoProxy.Name = value;
                Notify("CoordinatorName");
            }
        }


        public bool CoordinatorNameEnabled
        {
            get { return coordinatorNameEnabled; }
            set
            {
                coordinatorNameEnabled = value;
                Notify("CoordinatorNameEnabled");
            }
        }

        public bool CreateUserOnCreation { get; set; }

        public int SelectedCoordinatorId
        {
            get { return selectedCoordinatorId; }
            // The setter is private, so only the chooser dialog and proposed parameters change the
            // id. The notification goes out for the derived name, not for the id itself.
            private set
            {
                selectedCoordinatorId = value;
                Notify(() => SelectedCoordinatorName);
            }
        }

        public bool SelectedCoordinatorIdEnabled
        {
            get { return selectedCoordinatorIdEnabled; }
            set
            {
                selectedCoordinatorIdEnabled = value;
                Notify("SelectedCoordinatorIdEnabled");
            }
        }


        public string SelectedCoordinatorName
        {
            get
            {
                // Zero means no coordinator is chosen and yields an empty string. Any other id is
                // loaded through GetObject on every read; for example, id 5 loads coordinator 5
                // and returns its Name.
                if (SelectedCoordinatorId != 0)
                {
                    var coordinator = GetObject<CoordinatorDto>(SelectedCoordinatorId);
                    return coordinator.Name;
                }

                return string.Empty;
            }
        }

        public DelegateCommand ShowCoordinators { get; private set; }

        public bool WithoutVpnServerFunction
        {
            get { return withoutVpnServerFunction; }
            set
            {
                // This must run before the field is assigned, because it compares the stored old
                // value with the new one. Assigning first would make them equal, and the templates
                // would never be cleared.
                RefreshSelectedTemplates(value);
                withoutVpnServerFunction = value;
                Notify("WithoutVpnServerFunction");
            }
        }

        /// <summary>
        /// These four overrides give the base name validation its coordinator-specific messages and
        /// the property name under which errors are reported.
        /// </summary>
        protected override string NetworkObjectNameCantBeEmptyMessage
        {
            get { return Resources.CoordinatorNameCantBeEmpty; }
        }

        protected override string NetworkObjectNameContainsInvalidSymbolsMessage
        {
            get { return Resources.NameContainsInvalidSymbols; }
        }

        protected override string NetworkObjectNameMaxLengthMessage
        {
            get { return Resources.CoordinatorNameLengthCantExceed50Symbols; }
        }

        protected override string NetworkObjectNameProperty
        {
            get { return "CoordinatorName"; }
        }

        protected override ActionParameter GetOptionalParametersCore()
        {
            // The create-user flag only applies when creating. In edit mode, or when the option is
            // unchecked, zero is returned, meaning no flag is set.
            if (CreateUserOnCreation && !IsInEditMode)
            {
                return ActionParameter.CreateUserOnNetworkNode;
            }

            return 0;
        }

        /// <summary>
        /// A checked WithoutVpnServerFunction maps to Endpoint and an unchecked one to Coordinator,
        /// so the template type follows that flag.
        /// </summary>
        protected override TemplateNodeType GetTemplateNodeType()
        {
            if (WithoutVpnServerFunction)
            {
                return TemplateNodeType.Endpoint;
            }

            return TemplateNodeType.Coordinator;
        }

        /// <summary>
        /// Runs whenever the template list is replaced, including from RefreshSelectedTemplates, so
        /// the proposed values follow the current selection.
        /// </summary>
        protected override void OnTemplatesChanged()
        {
            ReadProposedParameters();
        }

        /// <summary>
        /// Every column is handed to the base name validation.
        /// </summary>
        protected override string ValidateProperty(string columnName)
        {
            return ValidateNameProperty(columnName);
        }

        private QueryObject BuildAvailableCoordinatorsQuery()
        {
            var query = new QueryObject(DomainModel.Coordinator, false, false);
            // Limits the choice to coordinators in the node's own network.
            query.Filters["Network.Id"] = DtoProxy.NetworkId;
            
            // Excludes the coordinator already selected, so the chooser never offers it again.
            // With no selection the id is 0, and the filter excludes nothing real.
            query.Filters.AddProperty("Id", SelectedCoordinatorId, FilterOperator.NotEquals);

            return query;
        }

        /// <summary>
        /// Builds a single-selection chooser over the query and wraps it in a dialog page. The
        /// page's OK button is renamed Choose and is enabled only while an item is selected. The
        /// page is returned through the out parameter so the caller can show it and still read the
        /// selection from the view.
        /// </summary>
        private ChooseObjectsViewModel<CoordinatorDto, QueryObject> CreateChooseObjectsViewModel(QueryObject query, out DialogPageViewModel page)
        {
            var view = new ChooseObjectsViewModel<CoordinatorDto, QueryObject>(Context.Value)
            {
                QueryOfDefaultDataLoader = query,
                OperationDescription = Resources.SelectCoordinator,
                IsNetworkSelectionEnabled = false
            };

            view.Refresh();

            view.SelectionMode = DataGridSelectionMode.Single;


            view.SetColumnsDelegate = CollectionViewModelColumnExtensions.SetChooseCoordinatorsColumnsDelegate;

            page = new DialogPageViewModel
            {
                ContextView = view
            };
            page.OkCommand.Name = Resources.Choose;
            page.StatusView = view.StatusView;

            page.OkCommand.CanExecuteDelegate = e => view.SelectedItemsCount > 0;


            // Enter and a left double-click both trigger the same OK command as the button, so its
            // CanExecute rule applies to them too.
            view.Actions.Add(
                ActionManager.CreateAction(new KeyGesture(Key.Return), page.OkCommand));

            view.Actions.Add(
                ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), page.OkCommand));

            return view;
        }

        /// <summary>
        /// Counts template containers per node type and returns true at the first non-zero count,
        /// checking Endpoint before Coordinator.
        /// </summary>
        private bool GetTemplateContainerExists()
        {
            var query = new QueryObject(DomainModel.TemplateContainer, false, false);

            query.Filters["NodeType"] = TemplateNodeType.Endpoint;
            if (service.GetObjectsCountByQuery(query) != 0)
            {
                return true;
            }

            query.Filters["NodeType"] = TemplateNodeType.Coordinator;
            if (service.GetObjectsCountByQuery(query) != 0)
            {
                return true;
            }

            query.Filters["NodeType"] = TemplateNodeType.Coordinator;

            return service.GetObjectsCountByQuery(query) != 0;
        }

        private void Initialize()
        {
            CreateUserOnCreation = manager.ObjectOptionsSection.CreateUserOnNetworkNode;

            // Stored for the base class. It is computed once here, not refreshed later.
            TemplateContainersExists = GetTemplateContainerExists();

            ShowCoordinators = new DelegateCommand
            {
                ExecuteDelegate = SetCoordinator
            };

            // Both fields start editable. ReadProposedParameters may lock them later when the
            // selected templates supply values.
            SelectedCoordinatorIdEnabled = true;

            CoordinatorNameEnabled = true;            
        }


        private void ReadProposedParameters()
        {
            // Re-enables both fields first, so fields locked by an earlier template choice become
            // editable again. When no templates are selected the method stops here and leaves the
            // current name and coordinator in place.
            CoordinatorNameEnabled = true;
            SelectedCoordinatorIdEnabled = true;

            var selectedTemplatesIds =
                TemplateContainers.Select(x => x.TemplateId).ToList();

            if (!selectedTemplatesIds.Any()) return;

            var proposedParameters =
                service.ProposeNetworkNodeParams(
                    selectedTemplatesIds);

            // Each proposed value is applied, and its field locked, on its own. For example, a
            // proposal with a coordinator but a null name locks only the coordinator choice.
            if (proposedParameters.Coordinator != null)
            {
                SelectedCoordinatorId = proposedParameters.Coordinator.Id;
                SelectedCoordinatorIdEnabled = false;
            }
            if (proposedParameters.Name != null)
            {
                CoordinatorName = proposedParameters.Name;
                CoordinatorNameEnabled = false;
            }
        }

        private void RefreshSelectedTemplates(bool newValue)
        {
            // Only a real change of the flag clears the list, since the template type switches
            // with it. OnTemplatesChanged then unlocks both fields and returns early because the
            // new list is empty.
            if (withoutVpnServerFunction != newValue)
            {
                TemplateContainers = new ObservableCollection<TemplateInListViewModel>();
                Notify("TemplateContainers");
                OnTemplatesChanged();
            }
        }

        private void SetCoordinator(object parameter)
        {
            var query = BuildAvailableCoordinatorsQuery();

            // If the network has no other coordinator to choose, a message is shown instead of an
            // empty chooser.
            if (service.GetObjectsCountByQuery(query) == 0)
            {
                CustomMessageBox.Show(
                    Resources.ThereIsOnlyOneCoordinatorInNetworkThusCoordinatorChangeForEndpointIsImpossible);
                return;
            }

            DialogPageViewModel page;
            var view = CreateChooseObjectsViewModel(query, out page);
            var dialogService = ModelsFactory.Container.Resolve<IDialogService>();

            // ShowDialog returns a nullable bool. Only true applies the selection; false or null
            // leaves the current id unchanged.
            if (dialogService.ShowDialog(page) == true)
            {
                // The chooser is typed to CoordinatorDto, so the selected item's context value is
                // cast back to that type to take its id.
                var value = (CoordinatorDto)view.SelectedItem.GetContext<BaseDto>().Value;
                SelectedCoordinatorId = value.Id;
                Notify(() => SelectedCoordinatorName);
            }
        }        
    }
}
