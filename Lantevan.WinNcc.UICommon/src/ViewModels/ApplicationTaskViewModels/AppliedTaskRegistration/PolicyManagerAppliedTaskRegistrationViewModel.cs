/*
 * Edits the policy manager additional property of an applied task registration: the list of
 * managed network nodes, shown in NetworkNodes and counted against a license limit. The list lives
 * in Model.AdditionalProperties. Each change writes a new array there, swaps the grid's loader for
 * one over that array and raises RemainingPolicyManagerNodeCount. The add command opens a dialog
 * fed by PolicyManagerNetworkNodesDataLoader. The remove command moves nodes into
 * NetworkNodesBuffer, which that loader adds back into the candidates, and adding a node takes it
 * out of the buffer again.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    public class PolicyManagerAppliedTaskRegistrationViewModel : AppliedTaskRegistrationViewModel
    {
        public PolicyManagerAppliedTaskRegistrationViewModel(IModelContext<BaseDto> context)
            : this(context, null)
        {
        }

        public PolicyManagerAppliedTaskRegistrationViewModel(IModelContext<BaseDto> context, IModelContext<BaseDto> editingNetworkNodeContext)
            : base(context, editingNetworkNodeContext)
        {
            ViewModelTemplate = "PolicyManagerAppliedTasRegistrationAdditionalPropertiesTemplate";

            // Must exist before InitPolicyManagerNetworkNodes runs, since that method attaches the
            // loader, the column layout and the commands to it.
            NetworkNodes = new CollectionViewModel<NetworkNodeDto>(context)
            {
                 GetHashStringDelegate = () => "{C6177937-69F6-40E6-8546-9ECDF3FC9E1D}",
                 UseCheckingBehavior = true,
                 SelectionType = SelectionTypeEnum.All
            };

            // The license limit is read once here, so RemainingPolicyManagerNodeCount uses the
            // construction-time value for the life of this view model.
            var value = ViewModel.service.GetOwnLicense().LicenseInfo.AppTaskRegistrationAttributes.NodesInPolicyManagerCount;
            MaxPolicyManagerNodeCount = value.GetIntValuerOrDefaultUnlimitedValue();
            InitPolicyManagerNetworkNodes();
        }

        public int MaxPolicyManagerNodeCount { get; private set; }
        
        public CollectionViewModel<NetworkNodeDto> NetworkNodes { get; set; }

        /// <summary>
        /// Holds the nodes removed in this session. It starts empty and is shared by reference with
        /// each add-dialog loader, so its contents decide which removed nodes are offered again.
        /// </summary>
        public IList<NetworkNodeDto> NetworkNodesBuffer { get; set; }

        /// <summary>
        /// Узлы, управляемые контроллером политик (дополнительное свойство PolicyManager регистрации).
        /// </summary>
        public IEnumerable<NetworkNodeDto> Nodes
        {
            get
            {
                BaseMetadata metadata;
                // Falls back to an empty array when the property is missing, holds another
                // metadata type or has a null Value, so the getter never returns null.
                var nodes = Model.AdditionalProperties.TryGetValue(AppliedTaskRegistrationPropertyName.PolicyManager, out metadata)
                    ? metadata as NetworkNodesDtoMetadata
                    : null;
                return nodes != null && nodes.Value != null ? nodes.Value : new NetworkNodeDto[0];
            }

            set
            {
                // Replaces the whole metadata entry with a new array snapshot, so any loader still
                // holding the previous array keeps the old list.
                Model.AdditionalProperties[AppliedTaskRegistrationPropertyName.PolicyManager] = new NetworkNodesDtoMetadata { Value = value.ToArray() };
            }
        }
        
        public int RemainingPolicyManagerNodeCount
        {
            // For example, a limit of 10 with 12 nodes gives -2, which ValidateProperty reports as
            // exceeding the maximum.
            get { return MaxPolicyManagerNodeCount - Nodes.Count(); }
        }

        protected override string ValidateProperty(string columnName)
        {
            // Only this column is checked; every other column name yields null without consulting
            // the base implementation.
            if ((columnName == "RemainingPolicyManagerNodeCount") && (RemainingPolicyManagerNodeCount < 0))
            {
                return Resources.ExceedingMaximumNodeCountForPolicyManager;
            }

            return null;
        }

        /// <summary>
        /// Enables remove only when the parameter is a node collection with at least one selected
        /// node.
        /// </summary>
        private bool CanExecuteRemoveNetworkNodeCommand(object parameter)
        {
            var addressesCollection = parameter as CollectionViewModel<NetworkNodeDto>;
            if (addressesCollection == null)
            {
                return false;
            }

            var selectedItem = addressesCollection.SelectedItems.OfType<NetworkNodeDto>();

            return selectedItem.Any();
        }
        
        private void ExecuteAddNetworkNodeCommand(object parameter)
        {
            var dialog = ModelsFactory.Container.Resolve<IDialogService>();
            // The loader takes the current Nodes for exclusion and the same buffer list, so its
            // candidates reflect both as they are when the dialog opens.
            var loader = new PolicyManagerNetworkNodesDataLoader(ViewModel.service, Nodes)
                             {
                                 NetworkNodesBuffer = NetworkNodesBuffer
                             };

            // Computes the candidate ids up front; if none remain, a message is shown and the
            // dialog is never built.
            if (!loader.GetNodes().Any())
            {
                dialog.ShowMessageBox(Resources.AllNetworkNodesAreAlreadyUnderThisNcc, Name, MessageBoxButton.OK);
                return;
            }
        
            var statusView = new DtoObjectViewModel(Model) { ViewModelTemplate = "SearchBoxTemplate" };

            var dialogModel = new DialogPageViewModel
                                  {
                                      DialogTitle = Resources.winNcc,
                                      StatusView = statusView
                                  };

            var view = new CollectionViewModel<NetworkNodeDto>(Model)
            {
                Name = Resources.winNcc,
                ViewModelTemplate = "ChooseObjectTemplateWithoutSelectorForCollectionTemplate",
                Description = Resources.selectNetworkNodesToAddInList,
                GetHashStringDelegate = () => "{33F46A00-EBC8-4ADB-B3CF-5808948D2A94}",
                UseCheckingBehavior = true
            };

            // Clears any loaders the new collection already has, so rows come only from the
            // candidate loader.
            view.RemoveAllDataLoaders();
            view.AddDataLoader(loader);

            view.AddChildView(statusView);

            // Node type and name are visible and frozen, inner network id and address are visible
            // but can be hidden, and every other column is hidden with its visibility locked.
            view.SetColumnsDelegate = columns =>
            {
                foreach (var column in columns)
                {
                    if (column.Name == "NodeType")
                    {
                        column.IsFrozen = true;
                        column.IsVisible = true;
                        column.ShowInContextMenu = true;
                    }
                    else if (column.Name == "ObjectName")
                    {
                        column.IsFrozen = true;
                        column.IsVisible = true;
                        column.ShowInContextMenu = true;
                    }
                    else if (column.Name == "InnerNetworkId")
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                    }
                    else if (column.Name == "NetworkNodeAddress")
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                    }
                    else
                    {
                        column.IsVisible = false;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = false;
                    }
                }
            };
            // Enter and a left double-click both run the dialog's OK command, which is enabled
            // only while at least one row is selected.
            view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Enter), dialogModel.OkCommand));
            view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), dialogModel.OkCommand)); 
            dialogModel.ContextView = view;

            dialogModel.OkCommand.CanExecuteDelegate += _ => view.SelectedItemsCount > 0;

            // Если в окно выбора было выбрано несколько объектов - сначала удаляем все выбранные объекты
            // из буфера, а затем добавляем их в выбранные объекты
            if (dialog.ShowDialog(dialogModel) == true)
            {
                // A lazy cast over the chooser's selection, enumerated twice: once by the buffer
                // loop and once by Concat.
                var networkNodes = view.SelectedItems.Cast<NetworkNodeDto>();

                foreach (var networkNodeDto in networkNodes)
                {
                    var networkNodeDtoModel = networkNodeDto;
                    // Nodes being added leave the buffer, so the candidate loader stops forcing
                    // them back into the list; a node that is not in the buffer is skipped.
                    var templateToRemove = NetworkNodesBuffer.FirstOrDefault(i => i.Id == networkNodeDtoModel.Id);

                    if (templateToRemove != null)
                    {
                        NetworkNodesBuffer.Remove(templateToRemove);
                    }
                }

                // Goes through the setter, which stores a new array in the model.
                Nodes = Nodes.Concat(networkNodes).ToList();
                // The old loader holds the previous array, so a new loader over the updated Nodes
                // is installed and the grid is marked for refresh.
                NetworkNodes.RemoveAllDataLoaders();
                NetworkNodes.AddDataLoader(new NetworkNodesFromAppliedTaskRegistrationDataLoader(Nodes));
                NetworkNodes.NeedsRefresh = true;
                // Raises a change for the remaining count, which depends on Nodes and drives the
                // limit check in ValidateProperty.
                Notify(() => RemainingPolicyManagerNodeCount);
            }
        }

        /// <summary>
        /// Удаляет выбранные узлы из управляемых; они возвращаются в буфер и снова доступны для добавления.
        /// </summary>
        private void ExecuteRemoveCommand(object parameter)
        {
            // Materialized with ToList because the list is both added to the buffer and checked
            // against every node below.
            var removed = ((CollectionViewModel<NetworkNodeDto>)parameter).SelectedItems.OfType<NetworkNodeDto>().ToList();
            foreach (var networkNodeDto in removed)
            {
                // Each removed node goes into the buffer, whose ids the add-dialog loader adds to
                // its candidates regardless of the server list and the name filter.
                NetworkNodesBuffer.Add(networkNodeDto);
            }

            // Matching is by Id; for example, Nodes {1,2,3} with node 2 removed leaves {1,3}.
            Nodes = Nodes.Where(node => removed.All(item => item.Id != node.Id)).ToList();
            NetworkNodes.RemoveAllDataLoaders();
            NetworkNodes.AddDataLoader(new NetworkNodesFromAppliedTaskRegistrationDataLoader(Nodes));
            NetworkNodes.NeedsRefresh = true;
            Notify(() => RemainingPolicyManagerNodeCount);
        }

        private void InitPolicyManagerNetworkNodes()
        {
            // Each view model gets a new empty buffer, so removals are not carried across
            // instances.
            NetworkNodesBuffer = new List<NetworkNodeDto>();
            // Nodes here is the array stored at construction; the add and remove commands replace
            // this loader after each change.
            NetworkNodes.AddDataLoader(new NetworkNodesFromAppliedTaskRegistrationDataLoader(Nodes));
            NetworkNodes.SetColumnsDelegate = (columns) =>
                                         {
                                             foreach (var column in columns)
                                             {
                                                 // Rebuilt for each column. The listed columns get
                                                 // fixed display positions 1 to 4, and every other
                                                 // column is hidden at index 0.
                                                 var names = new[]
                                                           {
                                                               new {Name = "NodeType", Position = 1},
                                                               new {Name = "ObjectName", Position = 2},
                                                               new
                                                               {
                                                                   Name =
                                                                       "InnerNetworkId",
                                                                   Position = 3
                                                               },
                                                               new
                                                               {
                                                                   Name =
                                                                       "NetworkNodeAddress",
                                                                   Position = 4
                                                               }
                                                           };
                                                 var item = names.FirstOrDefault(c => c.Name == column.Name);
                                                 column.IsVisible = item != null;
                                                 column.DisplayIndex = item != null ? item.Position : 0;
                                                 // Node type and name stay visible and frozen, while
                                                 // inner network id and address can be hidden; for
                                                 // example, NetworkNodeAddress gets index 4 and is
                                                 // visible, not frozen and hideable.
                                                 column.CanChangeVisibility = item != null &&
                                                                              item.Name !=
                                                                              "NodeType" &&
                                                                              item.Name !=
                                                                              "ObjectName";
                                                 column.IsFrozen = item != null &&
                                                                   (item.Name == "NodeType" ||
                                                                    item.Name == "ObjectName");
                                                 column.ShowInContextMenu = item != null;
                                             }
                                         };

            // Both commands act on this view model's Nodes and buffer; remove is gated by
            // CanExecuteRemoveNetworkNodeCommand.
            var addCommand = new DelegateCommand { Name = Resources.add3, ExecuteDelegate = ExecuteAddNetworkNodeCommand };
            var removeCommand = new DelegateCommand { Name = Resources.delete2, ExecuteDelegate = ExecuteRemoveCommand, CanExecuteDelegate = CanExecuteRemoveNetworkNodeCommand };
            NetworkNodes.Commands = new List<ICommand> { addCommand, removeCommand };
        }
    }
}
