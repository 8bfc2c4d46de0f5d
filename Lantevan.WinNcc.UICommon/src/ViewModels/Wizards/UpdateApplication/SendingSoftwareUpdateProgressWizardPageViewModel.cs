/*
 * Sends the selected software update to the chosen network groups and nodes, then mirrors the
 * distribution's progress in the page state. Each page load resets the UI through ReinitUi. If the
 * interface is not blocked, it builds and submits one SendSoftwareUpdateRequest; if it is blocked,
 * it logs an error and never sends. Progress events for DistributeSoftwareUpdate lock navigation
 * at start and unlock only Next at completion. Error events set HasError in between, and the
 * completion handler reads and clears it to choose between the error description and the success
 * summary appended to ProcessInformation.
 */
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;
using Unity;
using System;
using System.Linq;
using System.Text;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Requests;
using Resources = Lantevan.WinNcc.UICommon.Properties.Resources;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.UpdateApplication
{
	/// <summary>
	/// Представляет модель представления страницы визарда, на которой выполняется процесс отправки обновлений
	/// </summary>
	public class SendingSoftwareUpdateProgressWizardPageViewModel : WizardPageViewModel
	{
		#region Fields

		private bool isBusy;
		private string processInformation;

		#endregion

		#region Constructors

		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		public SendingSoftwareUpdateProgressWizardPageViewModel()
		{
			// Called here and again on every page load, so a page shown a second time starts with
			// no error flag and an empty log.
			ReinitUi();
			ViewModelTemplate = "SendingSoftwareUpdateProgressWizardPageTemplate";
		}

		#endregion

		#region Methods

		/// <summary>
		/// Обрабатывает сообщения об ошибках при обновлении
		/// </summary>
		/// <param name="sender">Объект, инициировавший событие</param>
		/// <param name="args">Аргументы события</param>
		protected override void OnEventsOccured(object sender, VipNetEventArgs args)
		{
			// Only the first error-type InformationData in the batch is logged; the batch reaches
			// the base handler only when it holds no error at all.
			var error = args.EventsData
				.OfType<InformationData>()
				.FirstOrDefault(item =>
					item.MessageType == MessageType.Error);

			if (error != null)
			{
				// Appends rather than replaces the text; HasError stays set until the completion
				// branch of OnProgressChanged clears it.
				ProcessInformation += String.Format(Resources.Error2, Environment.NewLine, DateTime.Now, error.Message);
				HasError = true;
			}
			else
			{
				base.OnEventsOccured(sender, args);
			}
		}

		/// <summary>
		/// Обрабятывает событие, возникающее после загрузки страницы визарда
		/// </summary>
		protected override void OnPageLoadedProtected()
		{			
			ReinitUi();
			// Resolved from the container on each load, so the block state is checked at the
			// moment the page opens.
			var globalParams = ModelsFactory.Container.Resolve<ClientGlobalParams>();
			// In the blocked case the request is never sent, so no progress events arrive and
			// HasError is never cleared by the completion handler.
			if (!globalParams.IsInterfaceBlocked)
			{
				SendSoftwareUpdates();
				return;
			}

			var blockedUiMessageBox = new BlockedUIMessageBoxViewModel(globalParams.BlockType);
			ProcessInformation += String.Format(Resources.Error2, Environment.NewLine, DateTime.Now, blockedUiMessageBox.Message);
			HasError = true;
			Description = Resources.OperationFinishedWithError;
			CustomMessageBox.Show(blockedUiMessageBox, 400);
		}

		/// <summary>
		/// Обрабатывает изменения в ходе выполнения операции
		/// </summary>
		/// <param name="sender">Объект, инициировавший событие</param>
		/// <param name="args">Аргументы события</param>
		protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
		{
			// Both handlers react only to DistributeSoftwareUpdate events; other operation types
			// pass through with no effect.
			if (args.OperationType == LongRunningOperationType.DistributeSoftwareUpdate && args.WorkState == WorkState.WorkStarted)
			{
				AllowCancel = false;
				AllowBack = false;
				AllowNext = false;
				IsBusy = true;
				// Assignment replaces any text written earlier, including errors logged before the
				// start event.
				ProcessInformation = String.Format(Resources.StartOfUpdating, DateTime.Now);				
			}

			if (args.OperationType == LongRunningOperationType.DistributeSoftwareUpdate && args.WorkState == WorkState.WorkCompleted)
			{
				IsBusy = false;
				AllowBack = false;
				AllowCancel = false;
				AllowNext = true;
				// OperationDone has a plain auto-property setter, so the change is announced
				// explicitly on the next line.
				OperationDone = true;
				Notify(() => OperationDone);

				// When an error was seen, the flag is reset and the success summary is skipped, so
				// the log ends with the error lines.
				if (HasError)
				{
					HasError = false;
					Description = Resources.OperationFinishedWithError;
					return;
				}

				var totalCount = args.TotalCount;
				ProcessInformation += GetSuccessfullUpdateDisplayInformation(totalCount);
				Description = Resources
					.ProcessCompletedUpdatingOfSoftwareWillBeCompletedAfterUpdateCompletesOnEachNetworkNode;
			}
		}

		/// <summary>
		/// Builds a header with the time and the node count (the count word is declined to match
		/// the number), a blank line, then the update's details when a wizard context is present.
		/// </summary>
		private string GetSuccessfullUpdateDisplayInformation(uint totalCount)
		{
			var message = new StringBuilder();
			message.Append(String.Format(Resources.SoftwareUpdateWasSendedOn, DateTime.Now, Environment.NewLine, totalCount,
			OperationProgressViewModel.GetCorrectDeclensionOfWordNodeForOperationDetail(totalCount)));
			// Formatting an empty string before the newline yields just a line break separating
			// the header from the details.
			message.Append(String.Format("{0}{1}", String.Empty, Environment.NewLine));

			// With no SoftwareUpdateWizardContextDtoModel, only the header and blank line are
			// returned.
			if (Context != null)
			{
				// Wraps a copy of the selected update to reuse the list view model's display
				// values for name, file, date and version.
				var softwareUpdateInList =
						new SoftwareUpdateInListViewModel(ContextFactory.GetCopyContext(Context.SelectedSoftwareUpdate));
				message.Append(String.Format(Resources.SoftwareUpdateType, softwareUpdateInList.ProgramName, Environment.NewLine)); 
				message.Append(String.Format(Resources.SoftwareUpdateName, softwareUpdateInList.FileName, Environment.NewLine));
				message.Append(String.Format(Resources.TimeOfPreparingOfSoftwareUpdate, softwareUpdateInList.DateUpdated, Environment.NewLine));
				message.Append(String.Format(Resources.TimeOfSpecifiedSoftwareUpdate, Context.SoftwareUpdateActivationDateTime, Environment.NewLine));
				message.Append(String.Format(Resources.RestartComputerAfterUpdating, (Context.RestartWindowsAfterUpdate ? Resources.Yes2 : Resources.no3), Environment.NewLine));
				message.Append(String.Format(Resources.SoftwareUpdateVersion, softwareUpdateInList.Version, Environment.NewLine));
			}

			return message.ToString();
		}

		private void ReinitUi()
		{
			HelpTopicIdentifier = "Updating_Software.htm";
			PageTitle = Resources.SendingSoftwareUpdate;
			PageIcon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgUpdateSoft");

			HasError = false;
			ProcessInformation = String.Empty;
			Description = Resources.WaitSoftwareUpdateIsSendingOnSelectedNodes;
		}

		private void SendSoftwareUpdates()
		{
			// Selected objects are split by type: groups go into NetworkGroups and nodes are added
			// through AddRange; objects of any other type are not sent.
			var sendSoftwareUpdateRequest = new SendSoftwareUpdateRequest
			{
				ShouldRestartAfterUpdate = Context.RestartWindowsAfterUpdate,
				UpdateTime = Context.SoftwareUpdateActivationDateTime,
				SoftwareUpdateId = Context.SelectedSoftwareUpdate.Id,
				NetworkGroups =
					Context.SelectedNetworkObjects.OfType<NetworkGroupDto>().ToList()
			};

			sendSoftwareUpdateRequest.AddRange(Context.SelectedNetworkObjects.OfType<NetworkNodeDto>());

			// The request identifier is registered before the service call is made.
			RequestIdentifierCache.RequestIdentifiers.Add(sendSoftwareUpdateRequest.RequestId);

			ViewModel.service.SendSoftwareUpdates(sendSoftwareUpdateRequest);
		}


		#endregion

		#region Properties

		/// <summary>
		/// Возвращает или задает признак занятости процессом
		/// </summary>
		public bool IsBusy
		{
			get { return isBusy; }
			set
			{
				isBusy = value;
				Notify(() => IsBusy);
			}
		}

		/// <summary>
		/// Возвращает значение, указывающее, завершен ли процесс
		/// </summary>
		public bool OperationDone { get; set; }

		/// <summary>
		/// Возвращает или задает информацию о процессе
		/// </summary>
		public string ProcessInformation
		{
			get { return processInformation; }
			set
			{
				processInformation = value;
				Notify(() => ProcessInformation);
			}
		}

		/// <summary>
		/// Возвращает модель визарда
		/// </summary>
		private SoftwareUpdateWizardContextDtoModel Context
		{
			get { return PageContext as SoftwareUpdateWizardContextDtoModel; }
		}

		#endregion
	}
}
