/*
 * Opens a resizable dialog for editing how license limits are distributed across the own network
 * and its dependent networks. InitializeContextViewModel fetches the license pool, own network and
 * applied tasks from IClientService and builds the rows. InitializeDialogPageViewModel wires a
 * search box, OK and Cancel. Saving goes through SaveData: if the save result is pending, its
 * request id is stored, and OnEventsOccured finishes the busy operation when a License Modified
 * event with that id arrives. DialogClosing offers to save unsaved changes whenever the window
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.License;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Unity;

namespace Lantevan.WinNcc.UICommon.Commands
{
	/// <summary>
	/// Команда открывает диалог просмотра лицензий сети
	/// </summary>
	public class ShowDistributeLicensePropertiesCommand : CommandWithBusyIndication
	{
		bool isSaveOnlyChangedLicenses = true;

		/// <see cref="CommandBase"/>
		public virtual string ModelHash
		{
			get { return "80EС333F-8C77-4DF9-1F05-C213CBFC17A9"; }
		}

		/// <see cref="CommandWithDialogBase"/>
		public virtual string ViewModalDialogTitle
		{
			get { return Properties.Resources.DistributeLicense; }
		}

		/// <see cref="CommandBase"/>
		protected override void ExecuteCommand(object parameter)
		{
			DistributeLicenseConstraintsViewModel viewModel = InitializeContextViewModel();

			DialogPageViewModel page = InitializeDialogPageViewModel(viewModel);

			IDialog dialog = DialogService.CreateDialog(page);
			// The Closing handler is attached before the dialog is shown, so every way of closing
			// goes through the unsaved-changes check.
			dialog.Closing += DialogClosing;
			dialog.ShowDialog(page);
		}

		/// <summary>
		/// Инициализировать контекст модели представления
		/// </summary>
		/// <returns>Модель</returns>
		protected virtual DistributeLicenseConstraintsViewModel InitializeContextViewModel()
		{
			var service = ModelsFactory.Container.Resolve<IClientService>();

			LicensePoolDto dto = service.GetLicensePool();
			var license = new LicensePool(dto);
			LicenseInfo freeLicense = license.GetFreeLicenses(null);

			var ownNetworkDto = service.GetOwnNetwork();

			// The list always starts with three fixed rows: the general limits (allowed to be
			// infinite), the free remainder, and the own license named by the own network number.
			var licenseInfoDescriptions =
				new List<LicenseInfoDescription>
				{
					new LicenseInfoDescription(license.GeneralLicense, LicenseInfoType.None, "General", null, true, false, false)
					{
						AllowInfinite = true
					},
					new LicenseInfoDescription(freeLicense, LicenseInfoType.None, "Value", Properties.Resources.FreeLicense, true, true, false),
					new LicenseInfoDescription(license.OwnLicense, LicenseInfoType.Own, ownNetworkDto.Number.ToString(), ownNetworkDto.Number.ToString(), false, true, false)
				};

			// Each dependent license adds a row whose name and display name are its network
			// number. For example, two dependent networks give five rows in total.
			foreach (LicenseDto licenseDto in dto.DependantLicenses)
			{
				var desc = new LicenseInfoDescription {Name = licenseDto.LicenseInfo.NetworkInformation.NetworkNumber.ToString()};
				desc.DisplayName = desc.Name;
				desc.LicenseInfoType = LicenseInfoType.Dependent;
				desc.LicenseInfo = licenseDto.LicenseInfo;
				desc.IsVisible = true;
				licenseInfoDescriptions.Add(desc);
			}

			var queryObject = new QueryObject(DomainModel.AppliedTask);
			List<AppliedTaskDto> appliedTasks = service.GetEntityObjectsByQuery(queryObject).OfType<AppliedTaskDto>().ToList();

			// Only these three license categories are passed to the view model as allowed task
			// types.
			var allowTaskTypes = new[] { LicenseCategory.NetworkObjectsLimitCount, LicenseCategory.NodeInRolesLimitCount, LicenseCategory.ParametersAdditionRoles };

			return new DistributeAllLicenseConstraintsViewModel(licenseInfoDescriptions, appliedTasks, allowTaskTypes)
			{
				ModelHash = ModelHash,
				Information = string.Format(Properties.Resources.DistributeLicenseDescription, Environment.NewLine)
			};
		}

		/// <summary>
		/// Инициализировать модель представления диалогового окна
		/// </summary>
		/// <param name="view">Модель представления лицензий</param>
		/// <returns>Модель представления</returns>
		protected virtual DialogPageViewModel InitializeDialogPageViewModel(DistributeLicenseConstraintsViewModel view)
		{
			var filterView = new FilterViewModel(new ColumnModelCollection())
			{
				ViewModelTemplate = "CommonSearchBoxTemplate",
				OverflowText = Properties.Resources.SearchInLicense
			};
			view.StatusView = filterView;

			var page = new DialogPageViewModel
			{
				Size = new System.Windows.Size(800, 600),
				MinWidth = 800,
				MinHeight = 600,
				SizeToContent = System.Windows.SizeToContent.Manual,
				CanResize = true,
				DialogTitle = ViewModalDialogTitle,
				ContextView = view,
				StatusView = view.StatusView
			};

			// Each change of the search box's Filter property is copied into the view model, which
			// applies it to the rows.
			filterView.PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName == "Filter")
				{
					view.Filter = ((FilterViewModel)sender).Filter;
				}
			};

			page.OkCommand.ExecuteDelegate = obj =>
			{
				// The flag is set first so that the CanExecute delegates disable both OK and
				// Cancel while a request is in flight. Here it is reset only when validation
				// fails.
				view.IsSendingRequestToServer = true;
				if (view.HasChanges())
				{
					if (view.Validate(true).Any())
					{
						view.IsSendingRequestToServer = false;
						return;
					}

					// The busy operation is started before saving, because SaveData may call
					// OnOperationDone immediately.
					StartOperation(null);
					SaveData(view);
				}
				else
				{
					// With nothing changed, OK simply closes the dialog.
					page.SetDialogResut(true);
				}
			};

			page.OkCommand.CanExecuteDelegate = o => !view.IsSendingRequestToServer;

			page.CancelCommand.ExecuteDelegate = obj => page.SetDialogResut(true);
			page.CancelCommand.CanExecuteDelegate = o => !view.IsSendingRequestToServer;

			page.HelpTopicIdentifier = "Distributing_Licenses.htm";

			return page;
		}

		/// <see cref="CommandWithBusyIndication"/>
		protected override void OnEventsOccured(object sender, VipNetEventArgs args)
		{
			base.OnEventsOccured(sender, args);

			// Only Modified events on License entities count; any other event leaves the operation
			// running, even if its request id matches.
			var eventsCount = args.EventsData.OfType<CompositeObjectEventData>().Count(arg => arg.EntityType == DomainModel.License && arg.EventType == DomainEventType.Modified);

			if (eventsCount == 0) return;

			// The operation completes only for the event whose request id was stored by SaveData
			// for a pending save.
			if (args.RequestId == requestId)
			{
				OnOperationDone();
			}
		}

		private void DialogClosing(object sender, CancelEventArgs e)
		{
			var dialog = sender as CommonDialog;

			if (dialog == null || dialog.ViewModel == null || !(dialog.ViewModel is DialogPageViewModel)) return;

			var viewModel = ((DialogPageViewModel)dialog.ViewModel).ContextView as DistributeLicenseConstraintsViewModel;

			// No prompt is shown when the view model is missing, the distribution was already
			// saved, or nothing changed.
			if (viewModel == null || viewModel.LicenseDistributionSaved || !viewModel.HasChanges()) return;

			var model = new MessageBoxViewModel
			{
				ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
				Caption = ViewModalDialogTitle,
				Message = string.Format(Properties.Resources.SaveOnDistributionLicenseWasUpdated, Environment.NewLine),
				YesButtonText = Properties.Resources.SaveChanges,
				NoButtonText = Properties.Resources.No
			};

			// If the user chooses to save, the close is cancelled whether or not validation
			// passes, so the user stays in the window with the save or the errors. Any other
			// answer lets the close go ahead without saving.
			if (CustomMessageBox.Show(model, width: 400d) == true)
			{
				if (!viewModel.Validate(true).Any())
				{
					StartOperation(null);
					SaveData(viewModel);
				}

				e.Cancel = true;
			}
		}

		private void SaveData(DistributeLicenseConstraintsViewModel view)
		{
			SaveDataResult saveResult = view.SaveData();
			// A pending result means the server replies later through an event. Otherwise the
			// operation is finished at once.
			if (saveResult.IsPending())
			{
				requestId = saveResult.RequestId;
			}
			else
			{
				OnOperationDone();
			}
		}
	}
}
