/*
 * Toolbar command that starts setting up internetwork interaction for the network given as
 * parameter. It is enabled only once the own network exists. It refuses while the interface is
 * blocked, and with a validation message while the own network has no NccId. Otherwise the base
 * conflict check runs. When the progress event for this request reports completion, any conflicts
 * are shown in a dialog; confirming it, or having none, opens the interaction wizard seeded with
 * the remembered network number.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Conflicts;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.Interfaces;



namespace Lantevan.WinNcc.UICommon.Commands
{
	[DefaultCommand(typeof(NetworkDto), "makeInteraction", "", "", AutomationId = "MakeInteractionToolBarButton", EnabledInReadOnlyMode = true, ParameterType = CommandParameterType.None, ShowOnlyText = true, DisplayIndex = 50)]
	public class CreateInitialNetworkExportCommand : CheckConflictsCommand
	{
		public CreateInitialNetworkExportCommand()
		{
			this.ConflictsToExclude = new[]
				{
					ConflictTypeNumber.ObjectNameAlreadyExists, 
					ConflictTypeNumber.NetworkNumberAlreadyExists, 
					ConflictTypeNumber.UserFirstLastNameAlreadyExists, 
					ConflictTypeNumber.UserLoginAlreadyExists, 
					ConflictTypeNumber.CoordinatorsCountOfSortIsNotEquals, 
					ConflictTypeNumber.CoordinatorsCountOfSubnetworkIsNotEquals, 
					ConflictTypeNumber.CoordinatorsCountOfAdministrationIsNotEquals, 
					ConflictTypeNumber.CoordinatorsCountOfGatewayIsNotEquals, 
					ConflictTypeNumber.CoordinatorModeOfSortIsNotEquals, 
					ConflictTypeNumber.CoordinatorModeOfSubnetworkIsNotEquals 
				};
		}

		/// <summary>
		/// Set in ExecuteCommand and read in SetWizardPages, which runs later from the progress
		/// handler; 0 when the parameter is not a NetworkDto.
		/// </summary>
		private int networkNumber;


		protected override bool CanExecuteCommand(object parameter)
		{
			return this.ClientGlobalParams.IsOwnNetworkCreated;
		}


		protected override void ExecuteCommand(object parameter)
		{
			if (this.ClientGlobalParams.IsInterfaceBlocked)
			{
				this.ShowMessageBoxAboutBlockedUI();
				return;
			}

			var current = parameter as NetworkDto;
			networkNumber = (current != null) ? current.Number : 0;
			var network = this.Service.GetOwnNetwork();
			// A null NccId stops the command before any conflict check is requested.
			if (network.NccId == null)
			{
				var errors = new List<string>();
				errors.Add(Resources.needToDefineYourNetworkStructure);
				CustomMessageBox.Show(new ValidationErrorMessageBoxViewModel(errors)
				{
					Caption = Resources.settingInternetworkInteraction,
					Message = Resources.makingInternetworkInteractionImpossible,
					YesButtonText = Resources.close,
					ShowAdditionalInfo = true
				}, 400);
				return;
			}

			base.ExecuteCommand(parameter);
		}


		protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
		{
			// Only the completion event of this command's own CheckConflicts request is handled;
			// progress for other requests or states is ignored.
			if (args.RequestId == this.requestId && args.WorkState == WorkState.WorkCompleted && args.OperationType == LongRunningOperationType.CheckConflicts)
			{
				// Called before any dialog is shown, and before conflicts are fetched.
				this.OnOperationDone();
				// ToList enumerates the conflicts once, for both the Any test and InitConflicts.
				var conflictDtos = this.GetConflicts().ToList();
				if (conflictDtos.Any())
				{
					var page = new ConflictsDialogPageViewModel(ConflictCheckType.Export, ConflictCheckReasonType.None);
					((ConflictsViewModel)page.ContextView).InitConflicts(conflictDtos);
					var dialog = this.DialogService.CreateDialog(page);
					var status = dialog.ShowDialog(page);

					// Any result other than true closes the conflicts dialog without opening the
					// wizard.
					if (status == true)
					{
						this.SetWizardPages();
					}
				}
				else
				{
					this.SetWizardPages();
				}
			}
		}


		private void SetWizardPages()
		{
			// The first page receives the stored network number; the wizard hides Back and uses a
			// constant hash key.
			IWizardPageViewModel firstPage = new ChooseNetworkInteractionActionViewModel(networkNumber);
			var viewModel = new WizardViewModel(firstPage)
			                	{
			                		DialogTitle = Resources.settingInternetworkInteraction,
			                		IsBackButtonVisible = false,
			                		GetHashStringDelegate = () => "CreateInitialNetworkExportWizard"
			                	};
			this.DialogService.ShowWizard(viewModel);
		}
	}
}
