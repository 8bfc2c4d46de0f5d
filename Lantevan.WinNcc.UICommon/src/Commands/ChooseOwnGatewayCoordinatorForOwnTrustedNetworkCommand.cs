/*
 * Shows a single-select dialog of the coordinators in the user's own network and copies the chosen
 * one's id, name and gateway flag into the network-interaction wizard context passed as parameter.
 * The query is filtered by the own network's id and loaded through Refresh before the dialog
 * opens. Return and double-click both trigger OK, which is enabled only when exactly one row is
 * selected. Cancelling leaves the context unchanged.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction;



namespace Lantevan.WinNcc.UICommon.Commands
{
	public class ChooseOwnGatewayCoordinatorForOwnTrustedNetworkCommand : CommandBase
	{
		public ChooseOwnGatewayCoordinatorForOwnTrustedNetworkCommand()
		{
			this.Icon = ResourceHelper.GetResource<ImageSource>("imgLoadNetworkInteraction");
		}


		protected override void ExecuteCommand(object parameter)
		{
			var context = parameter as NetworkInteractionWizardContextBase;
			var ownNetworkCoordinators = new QueryObject(DomainModel.Coordinator, false, false);
			var network = this.Service.GetOwnNetwork();
			// The Network.Id filter limits the query to coordinators of the own network.
			ownNetworkCoordinators.Filters["Network.Id"] = network.Id;
			var view = new ChooseObjectsViewModel<CoordinatorDto, QueryObject>(network) 
				{ 
					QueryOfDefaultDataLoader = ownNetworkCoordinators, 
					OperationDescription = Resources.selectGatewayCoordinatorOfYourNetwork, 
					ViewModelTemplate = "ChooseObjectTemplateWithoutSelector" 
				};
			view.Refresh();
			view.SetColumnsDelegate = CollectionViewModelColumnExtensions.SetChooseCoordinatorsColumnsDelegate;
			var dialogPageViewModel = new DialogPageViewModel();
			dialogPageViewModel.DialogTitle = Resources.settingInternetworkInteraction;
			// Enter and left double-click are bound to the dialog's OK command, so a row can be
			// confirmed without the button.
			view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), dialogPageViewModel.OkCommand, null, string.Empty));
			view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), dialogPageViewModel.OkCommand, null, string.Empty));
			view.SelectionMode = DataGridSelectionMode.Single;
			view.GetHashStringDelegate = () => "A736B104-4827-41B4-8EB5-725493AD5DF1";
			dialogPageViewModel.ContextView = view;
			dialogPageViewModel.HelpTopicIdentifier = "Processing_Partner_Network_Information_for_Single_Network.htm";
			dialogPageViewModel.StatusView = view.StatusView;
			dialogPageViewModel.OkCommand.CanExecuteDelegate = param => view.SelectedItemsCount == 1;
			bool? showDialog = this.DialogService.ShowDialog(dialogPageViewModel);
			// Null (dialog closed) or false means no choice; only true goes on to update the
			// context.
			if (showDialog == null || showDialog.HasValue == false || showDialog == false)
			{
				return;
			}

			// The selected row wraps a BaseDto, and the cast relies on the Coordinator query. The
			// parameter must be a NetworkInteractionWizardContextBase, otherwise context is null
			// when assigned below.
			var gatewayCoordinatorSelected = (CoordinatorDto)view.SelectedItem.GetContext<BaseDto>().Value;
			context.OwnGateCoordinatorId = gatewayCoordinatorSelected.Id;
			context.GateCoordinatorName = gatewayCoordinatorSelected.Name;
			context.IsGateway = gatewayCoordinatorSelected.IsGateway;
		}
	}
}
