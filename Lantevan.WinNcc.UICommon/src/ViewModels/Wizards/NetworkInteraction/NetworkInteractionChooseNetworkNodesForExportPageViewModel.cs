/*
 * Lets the user build the list of their own network's nodes to export, held in the shared
 * context's CurrentNetworkNodesCollection. The page list reads that collection through a data
 * loader that is rebuilt on every load. The add command offers, in a dialog, nodes that have
 * registered users and are not yet listed. The delete command removes selected nodes, except the
 * NCC node and the own gate coordinator. On moving forward, BeforePageExit compares the current
 * nodes with PreviousNetworkNodesCollection and updates the context's user list to match, and the
 * snapshot is then replaced with the current nodes. If NetworkNodesHaveBeenUpdated is set when the
 * page is visited again, a notice is shown and the flag is cleared.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Media;

    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.ModelContracts;
    using Lantevan.WinNcc.UICommon.Collections;
    using Lantevan.WinNcc.UICommon.Commands;
    using Lantevan.WinNcc.UICommon.Helpers;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

    using Microsoft.Win32;

    using Properties;

    public class NetworkInteractionChooseNetworkNodesForExportPageViewModel : WizardPageViewModel
    {
        /// <summary>
        /// Fixed string returned by the add dialog's GetHashStringDelegate; the page list returns
        /// HashCodeStringForNodes instead.
        /// </summary>
        private const string HashCodeStringForAddedNodes = "93A9DFC6-725D-4A8E-8663-C2503D8826FD";

        private const string HashCodeStringForNodes = "5247C376-0052-4CF6-83A3-FF457A8FEA5D";

        private readonly string DialogTitle = Resources.settingInternetworkInteraction;

        /// <summary>
        /// Its execute and can-execute delegates are attached in InitCommands, not here.
        /// </summary>
        private readonly DelegateCommand addNetworkNodeCommand = new DelegateCommand
        {
            Name = Resources.add3,
            ParameterType =
                CommandParameterType.None
        };

        private readonly DelegateCommand deleteNetworkNodeCommand = new DelegateCommand
        {
            Name = Resources.Remove,
            ParameterType =
                CommandParameterType.None
        };

        /// <summary>
        /// False until the first load. The first load clears NetworkNodesHaveBeenUpdated, so the
        /// update notice can only appear on later visits.
        /// </summary>
        private bool isInitialized;

        public NetworkInteractionChooseNetworkNodesForExportPageViewModel()
        {
            this.HelpTopicIdentifier = "Initiating_Partner_Network_Connection.htm";
            this.PageTitle = Resources.SpecifyNetworkNodesOfYourNetworkViPNet;
            this.Description = Resources.AddInListNetworkNodesYourNetworkWhichWillBeAbailableForEstablishing;
            this.PageIcon = ResourceHelper.GetResource<ImageSource>("imgCreateNetworkInteraction");
            this.ViewModelTemplate = "ChooseExportedObjectsTemplate";
            // CanDelete protects the NCC node and the own gate coordinator. When
            // OwnGateCoordinatorId is null, comparing it with an int Id yields false, so only the
            // NCC node is protected.
            this.ExportedObjects =
                new CollectionViewModel<NetworkNodeDto>(ContextFactory.GetCopyContext(null))
                    {
                        UseCheckingBehavior = true,
                        GetHashStringDelegate = () => HashCodeStringForNodes,
                        CanDelete =
                            dtoModel =>
                            !(dtoModel.Id == this.Context.OwnGateCoordinatorId) && !(dtoModel.Id == this.Context.NccId)
                    };

            this.SetColumns(this.ExportedObjects);

            this.InitCommands();
        }

        public NetworkInteractionWizardContextForExport Context
        {
            get
            {
                return (NetworkInteractionWizardContextForExport)this.PageContext;
            }
        }

        public CollectionViewModel<NetworkNodeDto> ExportedObjects { get; private set; }

        /// <summary>
        /// Order matters: BeforePageExit needs the old snapshot to find added and removed nodes, so
        /// the snapshot is replaced only after it runs.
        /// </summary>
        public override void BeforeMoveToNextPage()
        {
            this.BeforePageExit();
            this.Context.PreviousNetworkNodesCollection.Clear();
            this.Context.PreviousNetworkNodesCollection.AddRange(this.Context.CurrentNetworkNodesCollection);
        }

        protected override void OnPageLoadedProtected()
        {
            // Removing the old loaders first keeps a single loader bound to the context's current
            // collection, instead of adding one more on every visit.
            this.ExportedObjects.RemoveAllDataLoaders();

            this.ExportedObjects.AddDataLoader(
                new CommonDataLoaderBasedOnCollection<NetworkNodeDto>(this.Context.CurrentNetworkNodesCollection));

            this.ExportedObjects.NeedsRefresh = true;

            if (!this.isInitialized)
            {
                this.isInitialized = true;
                this.Context.NetworkNodesHaveBeenUpdated = false;
            }
            else if (this.Context.NetworkNodesHaveBeenUpdated)
            {
                var messageBox = new MessageBoxViewModel
                                     {
                                         Caption = this.DialogTitle,
                                         YesButtonText = Resources.close,
                                         IsNoButtonVisible = false,
                                         Message = Resources.ListOfNodesUpdatedInConformityWithChangesInListOfUsers
                                     };

                CustomMessageBox.Show(messageBox, 400);
                this.Context.NetworkNodesHaveBeenUpdated = false;
            }
        }

        /// <summary>
        /// Example: previous nodes {A, B} and current nodes {B, C} give added {C} and removed {A}.
        /// Users registered on C who are not yet in the user list are added. Users in the list who
        /// are registered on A but on no current node (B or C) are removed, so a user on both A and
        /// B stays. The NCC node and own gate coordinator are dropped from the added ids before
        /// users are queried.
        /// </summary>
        private void BeforePageExit()
        {
            IEqualityComparer<NetworkNodeDto> nodeComparer = new NetworkObjectDtoEqualityComparer();
            IEqualityComparer<UserDto> userComparer = new NetworkObjectDtoEqualityComparer();
            // Except compares by the supplied comparer, so separate instances that the comparer
            // treats as equal count as the same node, and the result holds distinct items.
            var addedItems = this.Context.CurrentNetworkNodesCollection.Except(this.Context.PreviousNetworkNodesCollection, nodeComparer).ToArray();
            var removedItems = this.Context.PreviousNetworkNodesCollection.Except(this.Context.CurrentNetworkNodesCollection, nodeComparer).ToArray();
            var addedNetworkNodesIds = addedItems.Select(item => item.Id).ToList();
            this.RemoveNccAndOwnGateCoordinator(addedNetworkNodesIds);

            // When nothing changed, the service calls are skipped, and the user list and
            // UsersHaveBeenUpdated are left untouched.
            if (!addedNetworkNodesIds.Any() && !removedItems.Any())
            {
                return;
            }

            var completedUsersCollection = ViewModel.service.GetUsersRegistredOnNetworkNodes(addedNetworkNodesIds);
            var usersToAdd = completedUsersCollection.Except(this.Context.CurrentUsersCollection, userComparer).ToArray();
            var usersRegisterdInRemovedNodes =
                ViewModel.service.GetUsersRegistredOnNetworkNodes(
                    removedItems.Select(item => item.Id));
            var usersRegistredInOtherNodes =
                 ViewModel.service.GetUsersRegistredOnNetworkNodes(
                     this.Context.CurrentNetworkNodesCollection.Select(item => item.Id));

            // Intersect yields elements from CurrentUsersCollection, so the instances later
            // removed are the ones the list actually holds.
            var removingConflicts = this.Context.CurrentUsersCollection.Intersect(
                usersRegisterdInRemovedNodes,
                userComparer).Except(
                    usersRegistredInOtherNodes,
                    userComparer).ToArray();

            this.Context.CurrentUsersCollection.AddRange(usersToAdd);
            foreach (var removingConflict in removingConflicts)
            {
                this.Context.CurrentUsersCollection.Remove(removingConflict);
            }

            if (removingConflicts.Any() || usersToAdd.Any())
            {
                // Only set here, never cleared on this page.
                this.Context.UsersHaveBeenUpdated = true;
            }
        }

        /// <summary>
        /// Enabled only when at least one selected node is neither the NCC node nor the own gate
        /// coordinator. For example, selecting the NCC node and node 7 enables it, while selecting
        /// the NCC node alone disables it.
        /// </summary>
        private bool CanExecuteDeleteNetworkNode(object parameter)
        {
            if (this.ExportedObjects.SelectedItemsCount == 0)
            {
                return false;
            }

            var unremovableItemsIds = new List<int> { this.Context.NccId };
            if (this.Context.OwnGateCoordinatorId != null)
            {
                unremovableItemsIds.Add(this.Context.OwnGateCoordinatorId.Value);
            }

            if (this.ExportedObjects.SelectedItems.OfType<NetworkNodeDto>().Select(item => item.Id).Except(unremovableItemsIds).Any())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lets the user pick nodes in a dialog whose OK button is enabled only while something is
        /// selected. The picked nodes are appended to the current collection only when the dialog
        /// returns true.
        /// </summary>
        private void ExecuteAddNetworkNode(object parameter)
        {
            var networkNodesDataLoader = new CommonDataLoaderBasedOnDelegate<NetworkNodeDto>
                                             {
                                                 InnerDelegate = this.GetNetworkNodesToAdd
                                             };
            // When there is nothing to offer, an information box is shown instead of the dialog.
            if (!networkNodesDataLoader.HasAnyObject())
            {
                var messageBox = new MessageBoxViewModel
                                     {
                                         Caption = this.DialogTitle,
                                         YesButtonText = Resources.close,
                                         IsNoButtonVisible = false,
                                         Message = Resources.allNetworkNodesAreAlreadyAddedToList
                                     };

                CustomMessageBox.Show(messageBox, 400);
                return;
            }

            var view = new ChooseObjectsViewModelBase<NetworkNodeDto>(ContextFactory.GetCopyContext(null))
                           {
                               OperationDescription = Resources.selectNetworkNodesToAddInList,
                               HelpText = Resources.youCanSelectOnlyNodesWhichHavaAddedToAtLeastOneUser
                           };
            view.AddDataLoader(networkNodesDataLoader);
            this.SetColumns(view);
            view.UseCheckingBehavior = true;
            view.GetHashStringDelegate = () => HashCodeStringForAddedNodes;
            var dialogModel = new DialogPageViewModel
                                  {
                                      DialogTitle =
                                          this.DialogTitle,
                                      ContextView =
                                          view,
                                      StatusView =
                                          view
                                              .StatusView
                                  };
            dialogModel.OkCommand.CanExecuteDelegate += o => view.SelectedItemsCount > 0;
            dialogModel.OkCommand.Name = Resources.add2;

            var result = this.dialogService.ShowDialog(dialogModel);
            if (result.GetValueOrDefault() && result.HasValue)
            {
                this.Context.CurrentNetworkNodesCollection.AddRange(view.SelectedItems.OfType<NetworkNodeDto>());
                this.ExportedObjects.NeedsRefresh = true;
            }
        }

        /// <summary>
        /// Protected nodes are silently left out of the selection. Confirmation is asked only if
        /// other nodes remain, and cancelling returns before both the protected-node notice and the
        /// refresh. If only protected nodes were selected, just the notice is shown.
        /// </summary>
        private void ExecuteDeleteNetworkNode(object parameter)
        {
            var networkNodeDtos = this.ExportedObjects.SelectedItems.OfType<NetworkNodeDto>();
            var isInitiallySelectNcc = false;
            if (networkNodeDtos.Any(item => item.Id == this.Context.NccId || item.Id == this.Context.OwnGateCoordinatorId))
            {
                // ToArray fixes the filtered set, so later enumerations do not re-run the query
                // against the live selection.
                networkNodeDtos = networkNodeDtos.Where(item => item.Id != this.Context.NccId && item.Id != this.Context.OwnGateCoordinatorId).ToArray();
                isInitiallySelectNcc = true;
            }

            if (networkNodeDtos.Any())
            {
                var messageBox = new MessageBoxViewModel
                                     {
                                         Caption = this.DialogTitle,
                                         YesButtonText = Resources.removeFromList,
                                         NoButtonText = Resources.cancel,
                                         Message = Resources.selectedNodesWillBeRemovedFromList
                                     };

                if (!CustomMessageBox.Show(messageBox, 400).GetValueOrDefault())
                {
                    return;
                }

                // Clears the selection marks on all filtered rows before the removal, so no row
                // stays marked after the list refreshes.
                foreach (var item in this.ExportedObjects.FilteredObjects)
                {
                    item.IsSelected = false;
                }

                foreach (var networkNodeDto in networkNodeDtos)
                {
                    this.Context.CurrentNetworkNodesCollection.Remove(networkNodeDto);
                }
            }

            if (isInitiallySelectNcc)
            {
                var messageBox = new MessageBoxViewModel
                {
                    Caption = this.DialogTitle,
                    YesButtonText = Resources.close,
                    IsNoButtonVisible = false,
                    Message = Resources.nccAndGatewayCoordinatorCantBeRemovedFromList
                };

                CustomMessageBox.Show(messageBox, 400);
            }

            this.ExportedObjects.NeedsRefresh = true;
        }

        /// <summary>
        /// The service is called when this runs, but Except is deferred. The exclusion therefore
        /// uses the list as it stands when the result is enumerated.
        /// </summary>
        private IEnumerable<NetworkNodeDto> GetNetworkNodesToAdd()
        {
            var completedNodesCollection = ViewModel.service.GetNetworkNodesWithRegistredUsers();
            IEqualityComparer<NetworkNodeDto> nodeComparer = new NetworkObjectDtoEqualityComparer();
            return completedNodesCollection.Except(this.Context.CurrentNetworkNodesCollection, nodeComparer);
        }

        private void InitCommands()
        {
            this.addNetworkNodeCommand.ExecuteDelegate = this.ExecuteAddNetworkNode;
            // Always enabled; the case with nothing to add is handled inside
            // ExecuteAddNetworkNode.
            this.addNetworkNodeCommand.CanExecuteDelegate = o => true;
            this.deleteNetworkNodeCommand.ExecuteDelegate = this.ExecuteDeleteNetworkNode;
            this.deleteNetworkNodeCommand.CanExecuteDelegate = this.CanExecuteDeleteNetworkNode;

            this.ExportedObjects.Commands = new List<ICommand>
                                                         {
                                                             this.addNetworkNodeCommand,
                                                             this.deleteNetworkNodeCommand
                                                         };
        }

        /// <summary>
        /// Edits the id list in place, so the user lookup in BeforePageExit never includes the NCC
        /// node or the own gate coordinator as added nodes.
        /// </summary>
        private void RemoveNccAndOwnGateCoordinator(ICollection<int> addedNetworkNodesIds)
        {
            if (this.Context.OwnGateCoordinatorId != null)
            {
                if (addedNetworkNodesIds.Contains(this.Context.OwnGateCoordinatorId.Value))
                {
                    addedNetworkNodesIds.Remove(this.Context.OwnGateCoordinatorId.Value);
                }
            }

            if (addedNetworkNodesIds.Contains(this.Context.NccId))
            {
                addedNetworkNodesIds.Remove(this.Context.NccId);
            }
        }

        /// <summary>
        /// Used for both the page list and the add dialog, so their columns match. NodeType comes
        /// first, ObjectName second and always visible, and three optional columns are hidden by
        /// default. Any other column is hidden and left out of the context menu.
        /// </summary>
        private void SetColumns(CollectionViewModel<NetworkNodeDto> collectionViewModel)
        {
            collectionViewModel.SetColumnsDelegate = columns =>
            {
                foreach (var column in columns)
                {
                    if (column.Name == "NodeType")
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = true;
                        column.DisplayIndex = 0;
                        column.TemplateName = "NccNodeTypeTemplate";
                    }
                    else if (column.Name == "ObjectName")
                    {
                        column.TemplateName = null;
                        column.DisplayIndex = 1;
                        column.IsVisible = true;
                        column.CanChangeVisibility = false;
                    }
                    else if (column.Name == "InnerNetworkId")
                    {
                        column.DisplayIndex = 2;
                        column.CanChangeVisibility = true;
                        column.IsVisible = false;
                    }
                    else if (column.Name == "NetworkAddress")
                    {
                        column.DisplayIndex = 3;
                        column.CanChangeVisibility = true;
                        column.IsVisible = false;
                    }
                    else if (column.Name == "ObjectDescription")
                    {
                        column.DisplayIndex = 4;
                        column.IsVisible = false;
                        column.CanChangeVisibility = true;
                    }
                    else
                    {
                        column.ShowInContextMenu = false;
                        column.IsVisible = false;
                        column.CanChangeVisibility = false;
                    }
                }
            };
        }
    }
}
