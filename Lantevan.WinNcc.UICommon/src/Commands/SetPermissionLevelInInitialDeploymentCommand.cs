/*
 * Edits the permission level, special symbol and additional properties of an applied task role
 * held in initial deployment settings. ExecuteCommand builds a registration DTO from the settings,
 * chooses a dialog view model by the task code, and shows it. On confirmation it copies the
 * dialog's values back into the same settings object. Nothing is sent to the service here, so the
 * settings object is the only thing changed. The OK button is enabled only while the dialog view
 * model reports no error.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Models;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment;
using Lantevan.WinNcc.UICommon.Extensions;
using System.Windows;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Unity;
using System.Collections.Generic;
using System.ComponentModel;


namespace Lantevan.WinNcc.UICommon.Commands
{
	/// <summary>
	/// Устанавливает уровень доступа в роли прикладной задачи
	/// </summary>
	public class SetPermissionLevelInInitialDeploymentCommand : CommandBase
	{
		#region Constructor

		/// <summary>
		/// Конструктор
		/// </summary>
		public SetPermissionLevelInInitialDeploymentCommand()
		{
			// SingleValue passes the bound value in directly; any value that is not
			// AppliedTaskRegistrationDeploymentSettings makes the command return without doing
			// anything.
			ParameterType = CommandParameterType.SingleValue;
		}

		#endregion Constructor

		/// <summary>
		/// Обработчик команды
		/// </summary>
		/// <param name="parameter">AppliedTaskRegistrationDeploymentSettings</param>
		protected override void ExecuteCommand(object parameter)
		{
			var model = parameter as AppliedTaskRegistrationDeploymentSettings;
			if (model == null)
			{
				return;
			}

			// Roles without a permission level get a message and no dialog.
			if (!model.HasPermissionLevel)
			{
				CustomMessageBox.Show(Resources.ForGivenRoleCantBeSetProperties);
				return;
			}

			// The DTO must be built first, because CreateViewModel reads dtoModel.AppliedTask.Code
			// and the dialog title reads AppliedTask.Name.
			var dtoModel = CreateDtoModel(model);
			var view = CreateViewModel(dtoModel);
			DialogPageViewModel viewModel = CreateDialogPageViewModel(view, dtoModel.AppliedTask);
			// The delegate checks HasError each time OK is queried, so validation errors in the
			// dialog block confirmation.
			viewModel.OkCommand.CanExecuteDelegate = o => !viewModel.ContextView.HasError;

			var result = DialogService.ShowDialog(viewModel);
			// A false or null result leaves the settings model untouched.
			if (result ?? false)
			{
				UpdateAppliedTaskProperties(view, model);
			}
		}

		/// <summary>
		/// Создает модель вида для диалога из вида команды
		/// </summary>
		/// <param name="view">Вид команды</param>
		/// <param name="taskDto">Модель отображения прикладной задачи</param>
		/// <returns>Диалоговое окно</returns>
		private DialogPageViewModel CreateDialogPageViewModel(DtoObjectViewModel view, AppliedTaskDto taskDto)
		{
			// The width stays at 400, while SizeToContent.Height lets the height follow the
			// content. Resizing and maximising are turned off.
			var viewModelToShow = new DialogPageViewModel()
			{
				ContextView = view,
				Size = new Size(400, 300),
				DialogTitle = string.Format(Resources.RoleProperties, taskDto.Name),
				SizeToContent = SizeToContent.Height,
				CanResize = false,
				ShowMaximizeButton = false
			};

			return viewModelToShow;
		}

		/// <summary>
		/// Создает модель Dto объекта из модели вида команды
		/// </summary>
		/// <param name="model">Модель вида команды AppliedTaskRegistrationDeploymentSettings</param>
		/// <returns>AppliedTaskRegistrationDto</returns>
		private AppliedTaskRegistrationDto CreateDtoModel(AppliedTaskRegistrationDeploymentSettings model)
		{
			// The DTO is resolved from the Unity container and filled field by field.
			// AdditionalProperties gets the same dictionary instance as the settings, not a copy.
			var dtoModel = ModelsFactory.Container.Resolve<AppliedTaskRegistrationDto>();
			dtoModel.PermissionLevel = model.PermissionLevel;
			dtoModel.SpecialSymbol = model.SpecialSymbol;
			dtoModel.AdditionalProperties = model.AdditionalProperties;
			dtoModel.AppliedTaskId = model.AppliedTaskId;
			dtoModel.AppliedTask = GetAppliedTaskDto(model);
			// For an IPAddrServer task with no stored properties, a ServerRole entry of "P" is
			// added so the dialog starts with a value. The settings object itself keeps null until
			// UpdateAppliedTaskProperties runs.
			if (model.AdditionalProperties == null && model.TaskCode == AppliedTaskNumber.IPAddrServer)
			{
				dtoModel.AdditionalProperties = new Dictionary
					<AppliedTaskRegistrationPropertyName, BaseMetadata>();
				dtoModel.AdditionalProperties.Add(AppliedTaskRegistrationPropertyName.ServerRole,
					new StringMetadata("P"));
			}
			return dtoModel;
		}

		/// <summary>
		/// Возвращает Dto модель прикладной задачи
		/// </summary>
		/// <param name="model">Модель вида команды AppliedTaskRegistrationDeploymentSettings</param>
		/// <returns>AppliedTaskDto</returns>
		private AppliedTaskDto GetAppliedTaskDto(AppliedTaskRegistrationDeploymentSettings model)
		{
			// Looks up the task by model.AppliedTaskId. First requires at least one AppliedTaskDto
			// in the result.
			var query = new QueryObject(DomainModel.NetworkNode);
			query.Filters["Id"] = model.AppliedTaskId;
			return Service.GetEntityObjectsByQuery(query).OfType<AppliedTaskDto>().First();
		}

		/// <summary>
		/// Создает модель вида для диалога
		/// </summary>
		/// <param name="dtoModel">Модель отображения прикладной задачи AppliedTaskRegistrationDto</param>
		/// <returns>Вид для диалога</returns>
		private DtoObjectViewModel CreateViewModel(AppliedTaskRegistrationDto dtoModel)
		{
			// The task code maps to optional extra-property metadata; when there is none, the
			// generic in-list view model is used over a context for the DTO itself.
			AppliedTaskRegistrationAdditionalProperties properties = dtoModel.AppliedTask.Code.GetAppliedTaskRegistrationAdditionalProperties();

			if (properties == null)
				return new AppliedTaskRegistrationInListViewModel(ContextFactory.GetContextForDto(dtoModel));

			// Otherwise the view model type named in the metadata is created by reflection, with a
			// copy context as its only constructor argument. The as cast gives null if that type
			// is not a DtoObjectViewModel.
			return System.Activator.CreateInstance(properties.ViewModel, ContextFactory.GetCopyContext(dtoModel)) as DtoObjectViewModel;
		}

		/// <summary>
		/// Обновляет данне об прикладной задачи используя данные из окна диалога
		/// </summary>
		/// <param name="view">Модель вида диалога</param>
		/// <param name="model">Модель вида команды AppliedTaskRegistrationDeploymentSettings</param>
		private void UpdateAppliedTaskProperties(DtoObjectViewModel view, AppliedTaskRegistrationDeploymentSettings model)
		{
			// ResetPermission on a VPN coordinator view model runs before the proxy is read, so
			// the values copied below are the ones left after it.
			var vpnCoordAppliedTask = view as VpnCoorinatorAppliedTaskRegistrationViewModel;

			if (vpnCoordAppliedTask != null)
			{
				vpnCoordAppliedTask.ResetPermission();
			}
			// The proxy of the dialog's context holds the edited values.
			model.PermissionLevel = view.Context.Proxy.PermissionLevel;
			model.SpecialSymbol = view.Context.Proxy.SpecialSymbol;
			// For AppliedTaskRegistrationViewModel the properties are rebuilt from its dynamic
			// property dictionary, replacing rather than merging the old one. Each value is stored
			// as StringMetadata of its ToString(), so a value 5 becomes "5".
			var appliedTaskVM = view as AppliedTaskRegistrationViewModel;
			if (appliedTaskVM != null)
			{
				model.AdditionalProperties = new Dictionary<AppliedTaskRegistrationPropertyName, BaseMetadata>();
				foreach (var item in appliedTaskVM.DynamicPropertiesDictionary)
				{
					model.AdditionalProperties.Add(item.Key, new StringMetadata { Value = item.Value.ToString() });
				}
			}
			else
			{
				// Other view models hand back the proxy's dictionary as it is.
				model.AdditionalProperties = view.Context.Proxy.AdditionalProperties;
			}
		}
	}
}
