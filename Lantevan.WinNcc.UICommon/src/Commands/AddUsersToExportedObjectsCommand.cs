/*
 * Lets the user add users to the exported objects of the network given to the constructor.
 * Candidates are users registered on that network's exported nodes, minus users already exported;
 * if none remain, a message box ends the command. Unlike the node command, the dialog is created
 * first and stays open while linking runs. Its OK delegate makes the dialog the command's Owner,
 * starts the operation with the dialog page, then calls LinkObjects. A repeated press is ignored
 * while OperationStarted is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Unity;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;



namespace Lantevan.WinNcc.UICommon.Commands
{
	public class AddUsersToExportedObjectsCommand : CommandWithBusyIndication
	{
		/// <summary>
		/// Fixed at construction; it supplies the captions, the id for the service queries and the
		/// target of LinkObjects.
		/// </summary>
		private readonly NetworkDto network;


		public AddUsersToExportedObjectsCommand(NetworkDto network)
		{
			this.network = network;
			this.Name = Resources.add3;
			this.ParameterType = CommandParameterType.None;
		}


		protected override void ExecuteCommand(object parameter)
		{
			var loader = new CommonDataLoaderBasedOnDelegate<UserDto> { InnerDelegate = this.GetUsersToAdd };

			if (!loader.HasAnyObject())
			{
				var args = new MessageBoxViewModel
				{
					Caption = string.Format(Resources.PropertiesOfTrustedNetwork, this.network.Name),
					YesButtonText = Resources.close,
					IsNoButtonVisible = false,
					Message = Resources.allUsersAreAlreadyAddedInList
				};

				CustomMessageBox.Show(args, 400);
				return;
			}

			var viewModel = new ChooseObjectsViewModelBase<UserDto>(ContextFactory.GetCopyContext()) { OperationDescription = Resources.selectUsersThatShouldBeAddedInList };

			viewModel.AddDataLoader(loader);

			// A constant GUID string is returned whatever the network, so every instance of this
			// chooser shares one hash key.
			viewModel.GetHashStringDelegate = () => "088C15DA-923E-4B58-BFAA-732DE7693F3C";

			viewModel.UseCheckingBehavior = true;

			// Single throws unless exactly one column is named NetworkName; that one column is
			// hidden.
			viewModel.SetColumnsDelegate = columns => columns.Single(c => c.Name == "NetworkName").SetInvisibleState();

			var dialogPageViewModel = new DialogPageViewModel { DialogTitle = string.Format(Resources.PropertiesOfTrustedNetwork, this.network.Name) };

			dialogPageViewModel.ContextView = viewModel;
			
			dialogPageViewModel.StatusView = viewModel.StatusView;

			dialogPageViewModel.OkCommand.CanExecuteDelegate += o => viewModel.SelectedItemsCount > 0;

			dialogPageViewModel.OkCommand.Name = Resources.add2;

			// This replaces the title set in the initializer above, so the dialog shows the
			// ChooseNetworkObjects text.
			dialogPageViewModel.DialogTitle = Resources.ChooseNetworkObjects;

			var dialog = DialogService.CreateDialog(dialogPageViewModel);

            // Assigned with = rather than +=, so this lambda is the OK command's only execute
            // handler.
            dialogPageViewModel.OkCommand.ExecuteDelegate = o =>
			{
			    // Guards against a second request while an earlier link operation is still
			    // running.
			    if (OperationStarted)
			        return;

                if (!ClientGlobalParams.IsInterfaceBlocked)
                {
                    dialogPageViewModel.Cursor = Cursors.Wait;

                    this.Owner = dialog;

                    StartOperation(dialogPageViewModel);
                    // OfType keeps only the selected items that are NetworkObjectDto; any other
                    // item is dropped before the list is sent.
                    this.requestId = this.Service.LinkObjects(this.network, viewModel.SelectedItems.OfType<NetworkObjectDto>().ToList());
                }
                else
                {
                    ShowMessageBoxAboutBlockedUI();
                }
			};

			// The dialog is shown only after the OK handler is wired, so the handler exists from
			// the first press.
			dialog.ShowDialog(dialogPageViewModel);
		}


		private IEnumerable<UserDto> GetUsersToAdd()
		{
			var networkNodes = this.Service.GetExportedNodes(this.network.Id);

			var usersRegistredOnNode = this.Service.GetUsersRegistredOnNetworkNodes(networkNodes.Select(i => i.Id));
			var comparer = new NetworkObjectDtoEqualityComparer();
			var exportedUsers = this.Service.GetExportedUsers(this.network.Id);

			// E.g. exported nodes N1 and N2 with users U1, U2 and U3 registered on them, and U2
			// already exported, leave U1 and U3.
			return usersRegistredOnNode.Except<UserDto>(exportedUsers, comparer);
		}


		/// <summary>
		/// Installs a column delegate that pins ObjectName first with NodeNameTemplate, places
		/// InnerNetworkId and ObjectDescription second and third as hidden but user-toggleable, and
		/// hides every other column, even from the context menu.
		/// </summary>
		private void SetViewColumns(CollectionViewModel<UserDto> collectionViewModel)
		{
			collectionViewModel.SetColumnsDelegate = columns =>
				{
					foreach (GridColumnModel column in columns)
					{
						switch (column.Name)
						{
							case "ObjectName":
								column.TemplateName = "NodeNameTemplate";
								column.DisplayIndex = 1;
								column.IsVisible = true;
								column.CanChangeVisibility = false;
								break;
							case "InnerNetworkId":
								column.DisplayIndex = 2;
								column.CanChangeVisibility = true;
								column.IsVisible = false;
								break;
							case "ObjectDescription":
								column.DisplayIndex = 3;
								column.IsVisible = false;
								column.CanChangeVisibility = true;
								break;
							default:
								column.ShowInContextMenu = false;
								column.IsVisible = false;
								column.CanChangeVisibility = false;
								break;
						}
					}
				};
		}
	}
}
