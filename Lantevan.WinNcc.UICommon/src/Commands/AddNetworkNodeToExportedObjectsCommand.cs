/*
 * Lets the user pick network nodes to add to the exported objects of the network held in the
 * command context. A delegate-based loader works out which nodes have registered users but are not
 * yet exported. If that set is empty, a message box ends the command. Otherwise a checkable
 * choose-objects dialog is shown, and the checked nodes go to the service's LinkObjects call.
 * Linking runs only while the interface is not blocked, and the id it returns is kept in the
 * inherited requestId field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;



namespace Lantevan.WinNcc.UICommon.Commands
{
	public class AddNetworkNodeToExportedObjectsCommand : EditExportedObjectsCommandBaseCommand
	{
		public AddNetworkNodeToExportedObjectsCommand()
		{
			this.ParameterType = CommandParameterType.None;
			this.Name = Resources.add;
			this.DialogTitle = Resources.ChooseNetworkObjects;
		}


		protected override void ExecuteCommand(object parameter)
		{
			// The context is cast to ICollectionViewModel only so its GetHashStringDelegate can be
			// copied onto the chooser below.
			var viewModel = this.CommandContext as ICollectionViewModel;

			var loader = new CommonDataLoaderBasedOnDelegate<NetworkNodeDto> { InnerDelegate = this.GetNetworkNodesToAdd };

			// HasAnyObject runs the loader's delegate, so GetNetworkNodesToAdd queries the service
			// here, before any dialog exists; an empty difference stops the command with a notice.
			if (!loader.HasAnyObject())
			{
				var args = new MessageBoxViewModel
				{
					Caption = this.CommandContext.Name,
					YesButtonText = Resources.close,
					IsNoButtonVisible = false,
					Message = Resources.allNetworkNodesAreAlreadyAddedToList
				};

				CustomMessageBox.Show(args, 400);
				return;
			}
			
			var chooseObjectsView = new ChooseObjectsViewModelBase<NetworkNodeDto>(ContextFactory.GetCopyContext()) { OperationDescription = Resources.selectNetworkNodesToAddInList, HelpText = Resources.youCanSelectOnlyNodesWhichHavaAddedToAtLeastOneUser };

			chooseObjectsView.AddDataLoader(loader);

			chooseObjectsView.GetHashStringDelegate = viewModel.GetHashStringDelegate;

			chooseObjectsView.SetColumnsDelegate = CollectionViewModelColumnExtensions.SetChooseNetworkNodesColumnsDelegate;

			chooseObjectsView.UseCheckingBehavior = true;

			var dialogPageViewModel = new DialogPageViewModel { DialogTitle = this.DialogTitle };

			dialogPageViewModel.ContextView = chooseObjectsView;
			
			dialogPageViewModel.StatusView = chooseObjectsView.StatusView;

			// OK stays disabled until at least one node is checked.
			dialogPageViewModel.OkCommand.CanExecuteDelegate += o => chooseObjectsView.SelectedItemsCount > 0;

			dialogPageViewModel.OkCommand.Name = Resources.add2;

			var state = this.DialogService.ShowDialog(dialogPageViewModel);

			// A null result (dialog closed) and false are both treated as cancel; only true goes
			// on to linking.
			if (state != true)
			{
				return;
			}

			var nodesToAdd = chooseObjectsView.SelectedItems.OfType<NetworkNodeDto>().ToList();

			this.ExecuteAddNetworkNodesOperation(nodesToAdd);
		}


		private void ExecuteAddNetworkNodesOperation(IEnumerable<NetworkNodeDto> nodesToAdd)
		{
			if (!this.ClientGlobalParams.IsInterfaceBlocked)
			{
				// The wait cursor and StartOperation come before the LinkObjects request; null is
				// passed because the chooser dialog has already closed and there is no page to
				// attach to.
				this.CommandContext.Cursor = Cursors.Wait;

				this.StartOperation(null);

				this.requestId = this.Service.LinkObjects(this.TrustedNetworkDto, nodesToAdd);
			}
			else
			{
				ShowMessageBoxAboutBlockedUI();
			}
		}


		private IEnumerable<NetworkNodeDto> GetNetworkNodesToAdd()
		{
			var networkNodes = this.Service.GetNetworkNodesWithRegistredUsers();
			var networkNodesAlreadyAdded = this.Service.GetExportedNodes(this.TrustedNetworkDto.Id);
			var comparer = new NetworkObjectDtoEqualityComparer();
			// Except uses the DTO comparer rather than reference equality, so e.g. nodes A, B, C
			// with B already exported leave A and C; it also drops duplicates from the first
			// sequence.
			return networkNodes.Except<NetworkNodeDto>(networkNodesAlreadyAdded, comparer);
		}
	}
}
