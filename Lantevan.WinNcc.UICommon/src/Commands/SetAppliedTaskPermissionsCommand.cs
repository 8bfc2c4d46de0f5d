/*
 * Lets the user edit the permission level of the applied task registration selected in a
 * collection. It first looks up the matching applied task and stops with a message if that task
 * defines no permission levels. Otherwise it edits a local copy of the registration in a dialog
 * and saves that copy through the service only when the dialog is confirmed.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.Commands
{
	/// <summary>
	/// команда установки уровня доступа прикладной задачи
	/// </summary>
	public class SetAppliedTaskPermissionsCommand : CommandBase
	{
		#region Constructor

		/// <summary>
		/// Конструктор
		/// </summary>
		public SetAppliedTaskPermissionsCommand()
		{
			// CollectionSelectedItem passes the collection's selected item in as the parameter,
			// and ExecuteCommand expects that item to be an AppliedTaskRegistrationDto.
			ParameterType = CommandParameterType.CollectionSelectedItem;
		}

		#endregion Constructor

		/// <summary>
		/// Обработчик команды
		/// </summary>
		/// <param name="parameter">AppliedTaskRegistrationDto</param>
		protected override void ExecuteCommand(object parameter)
		{
			var currentTaskDto = parameter as AppliedTaskRegistrationDto;

            // The registration only carries the task id, so the applied task is fetched with an Id
            // filter to read its permission levels; FirstOrDefault yields null when nothing
            // matches.
            var query = new QueryObject(DomainModel.AppliedTask);
			query.Filters["Id"] = currentTaskDto.AppliedTaskId;
			var appliedTask = Service.GetEntityObjectsByQuery(query).OfType<AppliedTaskDto>().FirstOrDefault();

			// A missing task, a null list and an empty list (Count 0) all end the command with the
			// same message, and no dialog is shown.
			if (appliedTask == null || appliedTask.PermissionLevels == null || appliedTask.PermissionLevels.Count < 1)
			{
                CustomMessageBox.Show(Resources.ForGivenRoleCantBeSetPermissionLevels);
				return;
			}

			// The dialog works on a copy context over a local copy, so cancelling leaves the
			// selected registration unchanged.
			var viewModel = new AppliedTaskRegistrationInListViewModel(ContextFactory.GetCopyContext(Service.GetLocalCopy(currentTaskDto)));
			var viewModelToShow = new DialogPageViewModel
									  {
										  ContextView = viewModel,
										  Size = new System.Windows.Size(400, 300),
										  DialogTitle = Resources.SettingPermissionLevelInRole,
									  };

			var result = DialogService.ShowDialog(viewModelToShow);
			// ShowDialog returns a nullable bool; null is treated like false, so only true leads
			// to saving.
			if (result ?? false)
			{
				// The edited object is read back from the view model's context rather than from
				// currentTaskDto, then sent to the service as a one-item list.
				var modifiedModel = viewModel.Context.Value as AppliedTaskRegistrationDto;
				Service.ModifyObjects(new List<AppliedTaskRegistrationDto> { modifiedModel });
			}
		}
	}
}
