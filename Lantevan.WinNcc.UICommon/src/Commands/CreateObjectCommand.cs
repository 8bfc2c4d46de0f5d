using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;


using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.Templates;

namespace Lantevan.WinNcc.UICommon.Commands
{
	#region Default commands for creation objects

	[DefaultCommand(typeof(NetworkGroupDto), "createNewGroupOfNodes",
		AutomationId = "CreateNewGroupOfNodesCommandButton",
		Icon = "imgCreate", DisplayIndex = 0,
		GenericCommandArguments = new[] { typeof(NetworkGroupDto) })]

	[DefaultCommand(typeof(DivisionDto), "createNewDivision",
		AutomationId = "CreateNewDivisionCommandButton",
		Icon = "imgCreate", DisplayIndex = 0,
		GenericCommandArguments = new[] { typeof(DivisionDto) })]

	[DefaultContextMenuCommand(typeof(DivisionDto), "create2",
		AutomationId = "CreateNewDivisionCommandMenuItem", DisplayIndex = 0,
		GenericCommandArguments = new[] { typeof(DivisionDto) })]

	[DefaultContextMenuCommand(typeof(NetworkGroupDto), "create2",
		AutomationId = "CreateNewGroupOfNodesCommandMenuItem", DisplayIndex = 0,
		GenericCommandArguments = new[] { typeof(NetworkGroupDto) })]

	[DefaultCommand(typeof(UserDto), "createNewUser",
		AutomationId = "CreateNewUserCommandButton",
		Icon = "imgCreate", DisplayIndex = 0,
		GenericCommandArguments = new[] { typeof(UserDto) })]

	[DefaultContextMenuCommand(typeof(UserDto), "create2",
		AutomationId = "CreateNewUserCommandMenuItem",
		DisplayIndex = 0,
		GenericCommandArguments = new[] { typeof(UserDto) })]
	#endregion

	/// <summary>
	/// Команда создания объекта.
	/// </summary>
	/// <typeparam name="T">Тип создаваемого объекта.</typeparam>
	public class CreateObjectCommand<T> : CommandBase where T : NetworkObjectDto
	{
		/// <summary>
		/// Сеть, к которой необходимо привязать объект.
		/// </summary>
		/// <remarks>
		/// Нужна, например, для рабочих станций, которые должны быть созданы в нашей сети.
		/// </remarks>
		protected NetworkDto ownNetwork;

		/// <summary>
		/// Значение, указывающее, будет ли окно конфигурации объекта, создаваемого после успешного сохранения.
		/// </summary>
		public bool IsSetupAfterCreation { private get; set; }

		/// <summary>
		/// Делегат, отвечающий за поведение представления.
		/// </summary>
		public Action<DtoObjectViewModel> SetViewBehaviorDelegate { private get; set; }

		/// <summary>
		/// View-model для переключателя "Настроить после создания" окна создания объекта.
		/// </summary>
		protected SelectDetailsViewModel selectDetailsViewModel;

		/// <summary>
		/// View-model для создаваемого объекта.
		/// </summary>
		protected DtoObjectViewModel view;

		/// <summary>
		/// Заголовок окна создания объекта.
		/// </summary>
		private string dialogTitle;

		private bool canExecuteOkCommand = true;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="CreateObjectCommand{T}"/>.
		/// </summary>
		public CreateObjectCommand()
		{
			IsSetupAfterCreation = true;
			ownNetwork = Service.GetOwnNetwork();
		}

		/// <summary>
		/// При необходимости проверяется выполнение органичений лицензии для создаваемого объекта.
		/// </summary>
		/// <returns>Значение <c>true</c>, если объект может быть создан; в противном случае, <c>false</c>.</returns>
		protected virtual bool CanCreateNetworkObject()
		{
			DomainModel domainModel = GetModelDomainType();
			if (domainModel == DomainModel.User
				&& IsQuantityOfObjectsExceeds(domainModel, ownNetwork.Id,
			                                  Properties.Resources.CantCreateNewUserAmountOfUsersInNetworkGotValueThatLicenseSet))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Закрыть диалоговое окно.
		/// </summary>
		protected void CloseOwnedWindow()
		{
			// Picks the first CommonDialog that owns no other windows, i.e. the innermost open
			// dialog, so a message box or nested window opened from the creation dialog is not
			// closed by mistake. Setting DialogResult to true closes that dialog.
			var ownedWindow = System.Windows.Application.Current.Windows.OfType
				<CommonDialog>().FirstOrDefault(w => w.OwnedWindows.Count == 0);
			// Re-enables the OK button even when no dialog is found, so a later creation attempt
			// is not left permanently blocked.
			canExecuteOkCommand = true;
			if (ownedWindow != null)
			{
				ownedWindow.DialogResult = true;
			}
		}

		/// <summary>
		/// Создать сетевой узел из шаблонов.
		/// </summary>
		/// <param name="model">Объект.</param>
		/// <param name="templateIds">Список ID шаблонов.</param>
		/// <param name="actionParameter">Дополнительные параметры запроса на создание объекта.</param>
		protected virtual void CreateNetworkNodeWithTemplates(T model, List<int> templateIds, ActionParameter actionParameter)
		{
			requestId = Service.CreateObjectsWithTemplates(new List<T> { model }, templateIds, actionParameter);
		}

		/// <summary>
		/// Обработка команды.
		/// </summary>
		/// <param name="parameter">Параметр команды.<c>parameter</c> - не используется.</param>
		protected override void ExecuteCommand(object parameter)
		{
			// Resets the OK lock left over from a previous run of this command instance and asks
			// WPF to re-query CanExecute so the button state reflects it at once.
			canExecuteOkCommand = true;
			CommandManager.InvalidateRequerySuggested();

			ObjectOperationModelAttribute attribute = GetObjectOperationModelAttribute();
			// Without a view-model type marked for the Add operation there is nothing to show, so
			// the command only logs a warning and does nothing.
			if (attribute == null)
			{
				WinNccLogger.WriteWarning(string.Format("Не найден тип модели вида для типа {0}", typeof(T)), "Command");
				return;
			}

			// The licence check runs before the dialog is built, so a refused user creation shows
			// its message box and never opens the creation window.
			if (!CanCreateNetworkObject())
			{
				return;
			}

			dialogTitle = attribute.DialogTitle;

			var model = CreateModel();

			DialogPageViewModel dialogPage = CreateDialogWindow();

			CreateView(model, dialogPage);

			// Runs after CreateView, because the delegate receives the view-model that CreateView
			// has just assigned to the view field.
			if (SetViewBehaviorDelegate != null)
			{
				SetViewBehaviorDelegate(view);
			}

			// When IsSetupAfterCreation is false, selectDetailsViewModel keeps whatever value it
			// had before; OpenDetailsWindow and the event handler both test it for null.
			if (IsSetupAfterCreation)
			{
				selectDetailsViewModel = new SelectDetailsViewModel { Text = Properties.Resources.configureAfterCreation, AutomationId = string.Format("CheckBoxCreate{0}", typeof(T).Name) };
			}

			// Если пытаемся создать рабочую станцию, добавляем предупреждение, если в сети нет ни одного сервера защиты.
			if (typeof(T) == typeof(WorkstationDto))
			{
				// The count query uses the Coordinator domain, not Workstation: the warning
				// appears only when the own network contains no coordinators.
				var workstationsQueryObject = new QueryObject(DomainModel.Coordinator, false, false);
				workstationsQueryObject.Filters["Network.Id"] = ownNetwork.Id;
				if (Service.GetObjectsCountByQuery(workstationsQueryObject) == 0)
				{
					dialogPage.FooterView = new WarningInfoViewModel
					{
						Text = Properties.Resources.onThisClientNccServerPartMustBeDeployed
					};
				}
			}

			// Задаем идентификатор раздела справки
			dialogPage.HelpTopicIdentifier = GetHelpTopicIdentifier();

			dialogPage.StatusView = selectDetailsViewModel;
			dialogPage.DialogTitle = dialogTitle;
			dialogPage.Icon = ResourceHelper.GetResource<ImageSource>(attribute.ImageName);
			// The OK button is enabled only while no request is pending, the view reports no
			// validation errors and the coordinator selection is valid.
			dialogPage.OkCommand.CanExecuteDelegate = _ => CanExecuteCreateNetworkObject();
			// The model captured here is the original instance; the view edits a copy context made
			// from it in CreateView.
			dialogPage.OkCommand.ExecuteDelegate = _ => ExecuteCreateNetworkObject(model);

			DialogService.ShowDialog(dialogPage);
		}

		/// <summary>
		/// Получить имя объекта по умолчанию.
		/// </summary>
		/// <returns>Имя объекта по умолчанию.</returns>
		protected virtual string GetDefaultNameForObject()
		{
			var domain = GetModelDomainType();
			return Service.GetDefaultName(domain);
		}

		/// <summary>
		/// Получить сообщения о результате выполнения.
		/// </summary>
		/// <param name="args">Аргументы события.</param>
		/// <returns>Массив сообщений о результате выполнения.</returns>
		protected InformationData[] GetErrorMessages(VipNetEventArgs args)
		{
			var errorMessages = args.EventsData.OfType<InformationData>()
				.Where(item => item.MessageType == MessageType.Error).ToArray();

			return errorMessages;
		}

		/// <summary>
		/// Получить идентификатор раздела справки по создаваемому объекту.
		/// </summary>
		/// <returns>Идентификатор раздела справки по создаваемому объекту.</returns>
		protected virtual String GetHelpTopicIdentifier()
		{
			DomainModel modelClass = GetModelDomainType();
			switch (modelClass)
			{
				case DomainModel.User:
					return "Adding_User.htm";

				case DomainModel.Division:
					return "Adding_User_Group.htm";

				case DomainModel.NetworkGroup:
					return "Adding_Host_Group.htm";

				default:
					return String.Empty;
			}
		}

		/// <summary>
		/// Получить созданный объект.
		/// </summary>
		/// <param name="args">Аргументы события.</param>
		/// <param name="model">Объект.</param>
		/// <returns>Созданный объект.</returns>
		protected T GetObject(VipNetEventArgs args, T model = null)
		{
			if (model == null)
			{
				model = ModelsFactory.Create<T>();
			}

			var objectIds = args.EventsData.OfType<CompositeObjectEventData>()
				.Where(arg => model.DomainType.HasFlag(arg.EntityType) && arg.EventType == DomainEventType.Added)
				.SelectMany(arg => arg.ObjectIdentifiers).ToList();

			var queryObject = new QueryObject(model.DomainType, false, false);
			queryObject.Filters.AddProperty("Id", objectIds, FilterOperator.In);

			model =
				Service.GetEntityObjectsByQuery(queryObject).OfType<T>().FirstOrDefault();

			return model;
		}

		/// <summary>
		/// Получить тип ViewModel для данного объекта.
		/// </summary>
		/// <returns>Тип ViewModel.</returns>
		protected virtual Type GetViewModelType()
		{
			var assembly = Assembly.GetAssembly(typeof(ObjectOperationModelAttribute));
			var viewModelType = assembly.GetTypes().FirstOrDefault(type => type.GetCustomAttributes(typeof(ObjectOperationModelAttribute), true)
				.OfType<ObjectOperationModelAttribute>()
				.Count(attr => attr.ObjectType == typeof(T) && OperationType.Add == attr.OperationType) > 0);
			return viewModelType;
		}

		/// <summary>
		/// Проверяет, могут ли еще объекты указанной модели домена быть созданы в указанной сети.
		/// </summary>
		/// <param name="domainModel">Модель домена.</param>
		/// <param name="networkId">Идентификатор сети.</param>
		/// <param name="errorMessage">Сообщение о нарушении ограничений лицензии.</param>
		/// <returns>Значение <c>true</c> если превышенно максимальное количество объектов, лицензией которых защищается <c>domainModel</c>; в противном случае, <c>false</c>.</returns>
		protected bool IsQuantityOfObjectsExceeds(DomainModel domainModel, int networkId, string errorMessage)
		{
			var result = Service.CheckLicenseConstraints(domainModel, networkId);
			if (!result)
			{
				CustomMessageBox.Show(
					errorMessage,
					Properties.Resources.licenseConstraints);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Обработка события об осуществлении изменений в объекте.
		/// </summary>
		/// <param name="sender">Источник событий.</param>
		/// <param name="args">Аргументы события.</param>
		protected override void OnEventsOccured(object sender, VipNetEventArgs args)
		{
			// Events from other requests share this handler; only the response to the request sent
			// by this command is processed.
			if (args.RequestId != requestId)
			{
				return;
			}

			WinNccLogger.WriteTrace("Обработка события ObjectChanged в CreateObjectCommand", "Events");

			var model = ModelsFactory.Create<T>();

			// Определяем добавленные объекты в коллекцию
			var objectIds = args.EventsData.OfType<CompositeObjectEventData>()
				.Where(arg => model.DomainType.HasFlag(arg.EntityType) && arg.EventType == DomainEventType.Added)
				.SelectMany(arg => arg.ObjectIdentifiers).ToList();

			// No added objects means the server refused or postponed creation: errors are shown,
			// and the dialog stays open unless a coordinate conflict was reported.
			if (objectIds.Count == 0)
			{
				var errorMessages = GetErrorMessages(args);
				if (errorMessages.Any())
				{
					ShowErrorMessage(errorMessages);
				}

				// Переключатель остается в состоянии "вкл.", только в случае необходимости продолжить конфигурацию объекта
				if (args.EventsData.OfType<InformationData>().Any(item => item.MessageType == MessageType.ConfigurationStart) && selectDetailsViewModel != null && selectDetailsViewModel.IsSelectedOption)
				{
					selectDetailsViewModel.IsSelectedOption = false;
				}

				// Закрываем Modal-окно, если получен инфоблок о конфликте геокоординат
				if (args.EventsData.OfType<InformationData>()
					.Any(item => item.MessageType == MessageType.ObjectCoordinatesAreEqual) && IsSetupAfterCreation)
				{
					CloseOwnedWindow();
				}

				return;
			}

			// Reloads the created object from the server by the identifiers in the event, so the
			// linked and edited object carries its server-assigned Id.
			model = GetObject(args, model);

			// при создании пользователя связываем его с выделенным сетевым узлом
			if (typeof(T) == typeof(UserDto) && view != null)
			{
				var selectedd = (view as UserViewModel).SelectedNetworkNode;
				if (selectedd != null)
				{
					var nodes = new List<NetworkObjectDto> { selectedd.GetContext<BaseDto>().Value as NetworkObjectDto };
					Service.LinkObjects(model, nodes);
				}
			}

			// The dialog is closed before the edit command opens its own window, so the settings
			// window is not owned by the creation dialog.
			CloseOwnedWindow();

			OpenDetailsWindow(model);
		}

		/// <summary>
		/// Действия по обработке сообщения, полученного из службы.
		/// </summary>
		/// <param name="sender">Источник событий.</param>
		/// <param name="args">Аргументы события.</param>
		protected override void OnMessageReceived(object sender, MessageRecievedEventArgs args)
		{
			if (args.RequestId != requestId)
			{
				return;
			}

			WinNccLogger.WriteTrace("Обработка события MessageReceived в CreateObjectCommand", "Events");

			// Any reply to this request unlocks the OK button, allowing another attempt after a
			// server message that produced no added objects.
			canExecuteOkCommand = true;
		}

		/// <summary>
		/// Запустить конфигурирование созданного объекта.
		/// </summary>
		/// <param name="model">Новый объект.</param>
		protected void OpenDetailsWindow(T model)
		{
			// The edit window opens only if the option exists and the user left it ticked.
			if (selectDetailsViewModel != null && selectDetailsViewModel.IsSelectedOption)
			{
				var createCommand = new EditObjectCommand<T> { ParameterType = CommandParameterType.SingleValue };
				createCommand.Execute(model);
			}
		}

		/// <summary>
		/// Отобразить диалог ошибки создания объекта.
		/// </summary>
		/// <param name="errorMessages">Сообщения об ошибках.</param>
		protected void ShowErrorMessage(InformationData[] errorMessages)
		{
			// Each message is followed by a line break, so two messages "A" and "B" give "A\nB\n";
			// an empty array gives an empty text.
			var text = errorMessages.Select(item => item.Message).Aggregate(String.Empty, (current, message) => current + message + Environment.NewLine);
			string title = String.IsNullOrWhiteSpace(dialogTitle) ? Properties.Resources.creationObjectError : dialogTitle;
			CustomMessageBox.Show(text, title);
		}

		/// <summary>
		/// Получить модель домена создаваемого объекта.
		/// </summary>
		/// <returns>Модель домена создаваемого объекта.</returns>
		private static DomainModel GetModelDomainType()
		{
			// Creates a throwaway instance of T only to read its DomainType.
			var model = ModelsFactory.Create<T>();
			DomainModel domainModel = model.DomainType;
			return domainModel;
		}

		/// <summary>
		/// Проверяет, будет ли завершена с успехом основная операция, связанная с создаваемым объектом.
		/// </summary>
		/// <returns>Значение <c>true</c> если основная операция, связанная с создаваемым объектом будет успешно выполнена; в противном случае, <c>false</c>.</returns>
		private bool CanExecuteCreateNetworkObject()
		{
			if (!canExecuteOkCommand)
			{
				return false;
			}

			// Assumes CreateView has already set view; the OK command is wired only after that.
			if (view.GetValidationErrors().Any())
			{
				return false;
			}

			if (!ValidateNodeCoordinator())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Проверяет уникальность имени создаваемого объекта.
		/// </summary>
		/// <returns>Значение <c>true</c> если создаваемый объект обладает уникальным именем; в противном случае, <c>false</c>.</returns>
		private bool CheckNameUniqueness()
		{
			// View-models that are not NetworkObjectViewModel fail the uniqueness check, so
			// creation never proceeds for them.
			if (view is NetworkObjectViewModel networkObjectViewModel)
			{
				return networkObjectViewModel.CheckNameUniquenessWithNotify();
			}

			return false;
		}

		/// <summary>
		/// Создать диалоговое окно с объектом.
		/// </summary>
		/// <returns>Диалоговое окно с объектом.</returns>
		private DialogPageViewModel CreateDialogWindow()
		{
			var dialogPage = new DialogPageViewModel
			{
				Size = new Size(500, 0),
				SizeToContent = SizeToContent.Height,
				CanResize = false,
				ShowMaximizeButton = false,
				ShowMinimizeButton = false
			};
			dialogPage.OkCommand.Name = Properties.Resources.create;
			return dialogPage;
		}

		private T CreateModel()
		{
			var model = ModelsFactory.Create<T>();
			// With no own network, the object is assigned to network Id 1.
			int networkId = (ownNetwork == null) ? 1 : ownNetwork.Id;
			model.NetworkId = networkId;
			model.Name = GetDefaultNameForObject();
			return model;
		}

		private void CreateView(T model, DialogPageViewModel page)
		{
			// Создаем ViewModel
			var viewModelType = GetViewModelType();
			// The view-model type must have a public constructor that takes the copy context;
			// otherwise Activator throws.
			view = Activator.CreateInstance(viewModelType, new object[] { ContextFactory.GetCopyContext(model) }) as DtoObjectViewModel;
			// Pressing Enter in the form triggers the same OK command, which keeps its CanExecute
			// checks.
			view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), page.OkCommand));
			page.ContextView = view;
		}

		/// <summary>
		/// Обработка команды <see cref="DialogPageViewModel.OkCommand"/>.
		/// Создать новый объект.
		/// </summary>
		/// <param name="model">Объект.</param>
		private void ExecuteCreateNetworkObject(T model)
		{
			// A blocked interface rejects creation before the OK lock is taken, so the button
			// stays usable.
			if (ClientGlobalParams.IsInterfaceBlocked)
			{
				ShowMessageBoxAboutBlockedUI();
				return;
			}

			if (!CheckNameUniqueness())
			{
				// A failed name check keeps the dialog open; node templates are applied again to
				// the view.
				ReApplyTemplatesIfNeed();
				return;
			}

			// Locks the OK button before the request is sent; it is unlocked only by a reply to
			// this request or by closing the dialog.
			canExecuteOkCommand = false;

			var actionParameter = GetActionParameter();

			// Если узел, создаем его с шаблонами
			if (view is NetworkNodeViewModel networkNodeViewModel)
			{
				// Template Ids are read in the order of the view's template containers.
				var templateIds =
					networkNodeViewModel.TemplateContainers.Select(x => x.Context.Value.Id).ToList();

				CreateNetworkNodeWithTemplates(model, templateIds, actionParameter);
			}
			else
			{
				requestId = Service.CreateObjects(new List<T> { model }, actionParameter);
			}

			// An empty Guid means no request was registered, so there is nothing to wait for in
			// the cache.
			if (requestId != Guid.Empty)
			{
				RequestIdentifierCache.RequestIdentifiers.Add(requestId);
			}
		}

		/// <summary>
		/// Получить дополнительные параметры для создаваемого объекта.
		/// </summary>
		/// <returns>Дополнительные параметры для создаваемого объекта.</returns>
		private ActionParameter GetActionParameter()
		{
			if (view is IOptionalParametersView optionalParametersView)
			{
				return optionalParametersView.GetOptionalParameters();
			}

			return ActionParameter.None;
		}

		/// <summary>
		/// Получить атрибут <see cref="ObjectOperationModelAttribute"/> для модели вида создаваемого объекта.
		/// </summary>
		/// <returns>atribut <see cref="ObjectOperationModelAttribute"/> для модели вида создаваемого объекта.</returns>
		private ObjectOperationModelAttribute GetObjectOperationModelAttribute()
		{
			var viewModelType = GetViewModelType();
			if (viewModelType == null)
			{
				return null;
			}

			return
				viewModelType.GetCustomAttributes(typeof(ObjectOperationModelAttribute), false)
					.OfType<ObjectOperationModelAttribute>().FirstOrDefault();
		}

		/// <summary>
		/// Повторно применить шаблоны, если необходимо.
		/// </summary>
		private void ReApplyTemplatesIfNeed()
		{
			if (view is NetworkNodeViewModel networkNodeViewModel)
			{
				networkNodeViewModel.ReApplyTemplates();
			}
		}

		/// <summary>
		/// Проверить корректность выбранного координатора узла.
		/// </summary>
		/// <returns>Возвращает <c>True</c> если всё ок с координатором; иначе <c>False</c>.</returns>
		private bool ValidateNodeCoordinator()
		{
			if (view is WorkstationViewModel workstationViewModel)
			{
				// A workstation must have a coordinator selected; Id 0 or below counts as no
				// selection.
				return workstationViewModel.SelectedCoordinatorId > 0;
			}

			if (view is NewCoordinatorViewModel coordinatorViewModel)
			{
				// A coordinator needs a parent coordinator only when created without the VPN
				// server function.
				return !coordinatorViewModel.WithoutVpnServerFunction || (coordinatorViewModel.SelectedCoordinatorId > 0);
			}

			return true;
		}
	}
}
