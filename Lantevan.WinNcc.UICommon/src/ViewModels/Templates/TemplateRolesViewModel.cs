/*
 * Backs the roles section of a node template. It lists the section's applied tasks in a checkable
 * collection, lets the user add, replace, edit the properties of and remove roles, and reports the
 * section as invalid when it has no roles or contains expired ones. The constructor builds the
 * Roles collection over a loader that reads RolesSection, registers four commands in
 * Roles.Commands, then runs a first validity check through the service. Each command changes the
 * RolesSection held in Context, sets Roles.NeedsRefresh so the list reloads from that section, and
 * sets IsDirty. The error state lives in HasError, which the constructor, AddRoles and
 * GetValidationErrors each write.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Extensions;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
    /// <summary>
    /// Модель представления разделов шаблона, хранящих данные о ролях. 
    /// </summary>
    public class TemplateRolesViewModel : TemplateSectionViewModel
    {
        /// <summary>
        /// Максимальный уровень доступа к роли.
        /// </summary>
        private const char MaximumPermissionLevel = '2';

        /// <summary>
        /// Роли, для которых недоступен показ допсвойств.
        /// </summary>
        private readonly List<AppliedTaskNumber> restrictedRolesForAdjusting = new List<AppliedTaskNumber>()
        {
            AppliedTaskNumber.SetObjectImportantInfo,
            AppliedTaskNumber.SetDefaultTrafficLimiterThresholds
        };

        /// <summary>
        /// Фабрика страниц для диалоговых окон.
        /// </summary>
        private readonly IDialogPageFactory dialogFactory;
        
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="TemplateRolesViewModel"/>.
        /// </summary>
        /// <param name="context">Контекст модели.</param>
        public TemplateRolesViewModel(IModelContext<TemplateSection> context)
            : base(context)
        {
            CheckIsDirty = null;
            Description = UICommon.Properties.Resources.RolesOfNodes;
            ViewModelTemplate = "TemplateRoleTemplate";
            // The collection is built over a copy context of null because its rows come from the
            // section loader added below, not from the context value.
            Roles = new QueryCollectionViewModel<AppliedTaskDto, QueryObject>(ContextFactory.GetCopyContext(null));
            Roles.UseCheckingBehavior = true;
            Roles.IsSearchPanelEnabled = false;
            Roles.RestoreSelectionAfterUpdate = false;
            // Default loaders are removed first, so the loader over RolesSection added next is the
            // only source of rows.
            Roles.RemoveAllDataLoaders();
            Roles.AddDataLoader(new AppliedTaskForTemplateDataLoader(RolesSection));
            // Hides the NumberOfAvailableLicenses column whenever the collection builds its
            // columns; all other columns keep their state.
            Roles.SetColumnsDelegate = columns =>
            {
                foreach (var column in columns.Where(column => column.Name == "NumberOfAvailableLicenses"))
                {
                    column.SetInvisibleState();
                }
            };
            // Resolved once from the container and used by CreateDialogPageViewModel to build the
            // role properties dialog.
            dialogFactory = ModelsFactory.Container.Resolve<IDialogPageFactory>();
            // The commands are registered in the order add, replace, properties, delete, and that
            // is their order in Roles.Commands.
            InitCommands();
            // Sets HasError before the section is shown, by querying the service for the saved
            // tasks rather than reading the loaded rows.
            ValidateSectionBeforeShowing();
        }

        /// <summary>
        /// Получает или задает признак необходимости удалить данные раздела. 
        /// </summary>
        public bool RemoveAllData
        {
            get
            {
                return Context.Value.RemoveOldData;
            }

            set
            {
                // The equality guard stops an assignment of the current value from marking the
                // section dirty or raising a change notification.
                if (Context.Value.RemoveOldData != value)
                {
                    Context.Value.RemoveOldData = value;
                    IsDirty = true;
                    Notify("RemoveAllData");
                }
            }
        }

        /// <summary>
        /// Получает подчиненную коллекцию ролей. 
        /// </summary>
        public QueryCollectionViewModel<AppliedTaskDto, QueryObject> Roles { get; private set; }

        /// <summary>
        /// Получает подраздел шаблона, содержащий роли.
        /// </summary>
        private RolesSection RolesSection
        {
            get
            {
                // Null when the context value is another TemplateSection type; the members below
                // assume it is a RolesSection.
                return Context.Value as RolesSection;
            }
        }

        /// <summary>
        /// Возвращает ошибки валидации.
        /// </summary>
        /// <returns>Перечень ошибок.</returns>
        public override IEnumerable<string> GetValidationErrors()
        {
            // An iterator, so HasError is recomputed only when a caller enumerates past this
            // point. When the roles list is hidden and an error was already recorded, one entry is
            // yielded before the recheck. The entries carry no text, so callers can only see that
            // an error exists. Example: hidden list, HasError true, still no roles gives two
            // entries.
            if (!Roles.IsVisible && HasError)
            {
                yield return string.Empty;
            }

            // Error when the section holds no roles, or when any row now in the Roles collection
            // is marked invalid.
            HasError = (!RolesSection.Roles.Any() || HasExpiredRoles());
            if (HasError)
            {
                yield return string.Empty;
            }
        }

        /// <summary>
        /// Создает страницу диалогового окна для добавления ролей.
        /// </summary>
        /// <param name="view">Модель представления среди выбранных.</param>
        /// <returns>Страница диалогового окна.</returns>
        private static DialogPageViewModel CreateDialogPageForAddingAppliedTasks(ApplicationTasksForNodeViewModel view)
        {
            // OK stays disabled until at least one task is ticked, so an empty selection never
            // reaches GetSelectedAppliedTasks.
            var dialogPage = new DialogPageViewModel
            {
                StatusView = view.StatusView,
                OkCommand =
                {
                    CanExecuteDelegate = arg => view.SelectedItems != null && view.SelectedItemsCount > 0
                },
                ContextView = view
            };
            return dialogPage;
        }

        /// <summary>
        /// Создает модель представления для добавления ролей.
        /// </summary>
        /// <param name="allowedAppliedTasks">Роли, которые можно добавить.</param>
        /// <returns>Модель представления для добавления ролей.</returns>
        private static ApplicationTasksForNodeViewModel CreateViewForAddingAppliedTasks(AppliedTaskDto[] allowedAppliedTasks)
        {
            var view = new ApplicationTasksForNodeViewModel(ContextFactory.GetCopyContext(null))
            {
                DomainModelToSelectViewModel = DomainModel.AppliedTask
            };
            // Loaders are replaced before Refresh, so the dialog lists only allowedAppliedTasks.
            // Search is turned on here, unlike in the Roles collection.
            view.RemoveAllDataLoaders();
            view.AddDataLoader(new DataLoaderBasedOnCollection<AppliedTaskDto>(allowedAppliedTasks));
            view.Refresh();
            view.UseCheckingBehavior = true;
            view.IsNetworkSelectionEnabled = false;
            view.IsSearchPanelEnabled = true;
            view.OperationDescription = UICommon.Properties.Resources.listOfRolesAllowedToBeAddedToTemplate;
            view.FilterByViewModel = true;

            return view;
        }

        /// <summary>
        /// Получает массив выбранных ролей.
        /// </summary>
        /// <param name="view">Модель представления среди выбранных.</param>
        /// <returns>Массив выбранных ролей.</returns>
        private static AppliedTaskDto[] GetSelectedAppliedTasks(ApplicationTasksForNodeViewModel view)
        {
            // Each selected row's context value is cast to AppliedTaskDto. Enumerable.Cast throws
            // InvalidCastException if a selected value is some other BaseDto.
            return view.SelectedItemContexts
                		          .Select(v => v.GetContext<BaseDto>().Value)
                  		          .Cast<AppliedTaskDto>()
                   		          .ToArray();
        }

        /// <summary>
        /// Добавляет роли в раздел.
        /// </summary>
        /// <param name="roles">Массив из ролей.</param>
        private void AddRoles(AppliedTaskDto[] roles)
        {
            // Each role is added by its id and code. HasError is then cleared without rechecking
            // expiry; the next GetValidationErrors call recomputes it.
            foreach (var role in roles)
            {
                RolesSection.AddRole(role.Id, role.Code, null, null);
            }

            HasError = false;
            // Makes the Roles collection reload through its section loader, so the new roles
            // appear in the list.
            Roles.NeedsRefresh = true;
            IsDirty = true;
        }

        /// <summary>
        /// Создает страницу диалогового окна.
        /// </summary>
        /// <param name="view">Изменяемое представление.</param>
        /// <param name="task">Роль.</param>
        /// <returns>Страница диалогового окна.</returns>
        private DialogPageViewModel CreateDialogPageViewModel(DtoObjectViewModel view, AppliedTaskDto task)
        {
            // The title is formatted with the task name. OK is enabled only while the edited view
            // reports no validation errors, and the view's rules are re-evaluated on each query.
            var dialogPage = dialogFactory.FromViewModel(view);
            dialogPage.DialogTitle = string.Format(Resources.RoleProperties, task.Name);
            dialogPage.OkCommand.CanExecuteDelegate = p => view != null && !view.GetValidationErrors().Any();
            return dialogPage;
        }

        /// <summary>
        /// Создает Dto-модель для отображения представления.
        /// </summary>
        /// <param name="task">Выбранная роль.</param>
        /// <param name="model">Сведения о выбранной роли в шалоне.</param>
        /// <returns>Dto-модель</returns>
        private BaseDto CreateDtoModel(AppliedTaskDto task, RoleElement model)
        {
            // Registering a network node is edited through a NetworkNodeDto that carries the
            // element's terminal settings, when the element has any. Every other task gets a
            // registration dto resolved from the container and filled from the template element.
            if (task.Code == AppliedTaskNumber.RegisterNetworkNode)
            {
                var dto = new NetworkNodeDto();
                var terminal = model.GetTerminalSettings();
                if (terminal != null)
                {
                    dto.SetTerminalWrapper(terminal);
                }

                return dto;
            }

            var dtoModel = ModelsFactory.Container.Resolve<AppliedTaskRegistrationDto>();
            dtoModel.AppliedTaskId = task.Id;
            dtoModel.AppliedTask = GetAppliedTask(task.Id);
            // Must follow the AppliedTask assignment, because DefinePermissionLevel reads
            // dtoModel.AppliedTask.
            dtoModel.PermissionLevel = DefinePermissionLevel(model, dtoModel);
            dtoModel.SpecialSymbol = model.SpecialSymbol;
            dtoModel.AdditionalProperties = model.GetAllAdditionalProperties();
            return dtoModel;
        }

        /// <summary>
        /// Создает страницу диалогового окна.
        /// </summary>
        /// <param name="view">Изменяемое представление.</param>
        /// <returns>Страница диалогового окна.</returns>
        private DialogPageViewModel CreatePageForReplaceCommand(ApplicationTasksForNodeViewModel view)
        {
            // The OK button is relabelled Replace and enabled only when a replacement task is
            // selected.
            var dialogPage = new DialogPageViewModel
            {
                OkCommand =
                        {
                            CanExecuteDelegate = arg => view.SelectedItemsCount > 0
                        },
                ContextView = view,
                StatusView = view.StatusView
            };
            dialogPage.OkCommand.Name = Resources.Replace;
            dialogPage.DialogTitle = Resources.ChooseNetworkObjects;
            dialogPage.OkCommand.CanExecuteDelegate = arg => view.SelectedItemsCount > 0;

            return dialogPage;
        }

        /// <summary>
        /// Создает представление.
        /// </summary>
        /// <param name="task">Выбранная роль.</param>
        /// <param name="dtoModel">Dto-модель.</param>
        /// <returns>Представление.</returns>
        private DtoObjectViewModel CreateViewModel(AppliedTaskDto task, BaseDto dtoModel)
        {
            // Tasks without registration metadata use the generic registration view model.
            // Otherwise the view model type named in the metadata is created by reflection over a
            // copy context of the dto. Activator throws if that type has no matching constructor,
            // and the as-cast yields null if the type is not a DtoObjectViewModel.
            var appliedTaskRegInfo = task.Code.GetAppliedTaskRegistrationAdditionalProperties();
            if (appliedTaskRegInfo == null)
            {
                return new AppliedTaskRegistrationInListViewModel(ContextFactory.GetContextForDto(dtoModel));
            }
            return Activator.CreateInstance(appliedTaskRegInfo.ViewModel, ContextFactory.GetCopyContext(dtoModel)) as DtoObjectViewModel;
        }

        /// <summary>
        /// Определяет уровень разрешения.
        /// </summary>
        /// <param name="model">Сведения о выбранной роли в шаблоне.</param>
        /// <param name="dtoModel">Dto-модель.</param>
        /// <returns>Уровень разрешения.</returns>
        private char? DefinePermissionLevel(RoleElement model, AppliedTaskRegistrationDto dtoModel)
        {
            // RemoteManagementInternalDevices keeps the element's level as it is, null included.
            // Any other task falls back to MaximumPermissionLevel when the element has none.
            // Example: the element level is null and the task is another code, so the result is
            // '2'.
            var permissionLevel = dtoModel.AppliedTask.Code == AppliedTaskNumber.RemoteManagementInternalDevices
                ? model.PermissionLevel
                : (model.PermissionLevel ?? MaximumPermissionLevel);

            // A task that defines no permission levels gets null whatever the element holds.
            // Example: an element level of '1' on a task with zero levels gives null.
            return dtoModel.AppliedTask.PermissionLevels.Count == 0 ? null : permissionLevel;
        }
        
        /// <summary>
        /// Получает перечень ролей, которые могут выполняться для текущего узла.
        /// </summary>
        /// <param name="templateNodeType">Тип текущего узла шаблона.</param>
        /// <param name="existingRoleIds">Идентификаторы уже добавленных ролей.</param>
        /// <param name="newRoles">Новые роли.</param>
        /// <param name="saveData">Сохранять данные.</param>
        /// <returns>Массив из ролей.</returns>
        private AppliedTaskDto[] GetApplicableRoles(TemplateNodeType templateNodeType, int[] existingRoleIds, AppliedTaskDto[] newRoles, bool saveData)
        {
            // Compatibility is checked one role at a time against the existing ids plus the roles
            // already accepted, so two roles that conflict with each other are not both taken.
            // Example: existing [5] and new [7, 9]; 7 is checked against [5], then 9 against [5,
            // 7]. The service is called once per new role.
            var resultingRoleIds = existingRoleIds.ToList();
            var compatibleTasks = new List<AppliedTaskDto>();
            foreach (var role in newRoles)
            {
                if (service.GetAppliedTasksCompatibleWith(templateNodeType, resultingRoleIds, saveData).Any(x => x.Id == role.Id))
                {
                    compatibleTasks.Add(role);
                    resultingRoleIds.Add(role.Id);
                }
            }

            return compatibleTasks.ToArray();
        }
        
        /// <summary>
        /// Получает выбранную для добавления к разделу роль.
        /// </summary>
        /// <param name="appliedTaskId">Идентификатор роли.</param>
        /// <returns>Выбранная роль.</returns>
        private AppliedTaskDto GetAppliedTask(int appliedTaskId)
        {
            // Looks up a single task by id without deep loading. The result is null when the
            // service returns no AppliedTaskDto.
            var query = new QueryObject(DomainModel.AppliedTask);
            query.Filters["Id"] = appliedTaskId;
            query.IsDeepLoad = false;
            query.TakeFirst();

            return service.GetEntityObjectsByQuery(query).OfType<AppliedTaskDto>().FirstOrDefault();
        }

        /// <summary>
        /// Возвращает команду вызова диалога свойств роли.
        /// </summary>
        /// <param name="context">Контекст.</param>
        /// <returns>Команда.</returns>
        private DelegateCommand GetAppliedTaskPropertiesCommand(IViewModel context)
        {
            // The command context is this view model, and the command is enabled only when exactly
            // one role is selected.
            var propertiesCommand = new DelegateCommand
            {
                Name = Resources.Properties2,
                CommandContext = context
            };

            propertiesCommand.CanExecuteDelegate = x => IsSingleRoleSelected(propertiesCommand.CommandContext);
            propertiesCommand.ExecuteDelegate = obj =>
            {
                var viewModel = propertiesCommand.CommandContext as TemplateRolesViewModel;
                var task =
                    viewModel.Roles.SelectedItemContexts.Select(v => v.GetContext<BaseDto>().Value)
                             .OfType<AppliedTaskDto>()
                             .FirstOrDefault();
                // The tasks in restrictedRolesForAdjusting get a notice instead of a dialog,
                // before any dto is built.
                if (restrictedRolesForAdjusting.Contains(task.Code))
                {
                    CustomMessageBox.Show(Resources.ForSelectedRolesNoAdditionalParameters);
                    return;
                }

                var rolesSection = viewModel.Context.Value as RolesSection;
                // The template element is found by matching its Number to the task code. Single
                // throws when no element, or more than one, matches.
                var model = rolesSection.Roles.Single(r => r.Number == task.Code);
                // The dto, view and dialog page are built before the checks below, so a check that
                // stops the command discards them unopened.
                var dtoModel = CreateDtoModel(task, model);
                DtoObjectViewModel view = CreateViewModel(task, dtoModel);

                var dialogPage = CreateDialogPageViewModel(view, task);
                var apilicationTaskAdditionalProperties = task.Code.GetAppliedTaskRegistrationAdditionalProperties();
                // The node type comes from the parent's TemplateContainerDto and decides both the
                // exception below and the domain type used for the metadata check.
                var nodeType = ((viewModel.Parent.GetContext<BaseDto>().Value as TemplateContainerDto).NodeType);
                var taskPermissionLevelsIsEmpty = task.PermissionLevels == null || task.PermissionLevels.Count < 1;
                // These two subscriber-permission tasks on a workstation or endpoint still open
                // the dialog even when they have no permission levels.
                var isTaskWithNoParametersInBothConfigurations =
                    new[]
                        {
                            AppliedTaskNumber.GiveSubscriberPermissionToAccessSubNetwork,
                            AppliedTaskNumber.GiveSubscriberPermissionOnExecutingTaskWithNumpad
                        }.Contains(task.Code) &&
                    (nodeType == TemplateNodeType.Workstation ||
                     nodeType == TemplateNodeType.Endpoint);

                var isRegisterNetworkNodeTask = task.Code == AppliedTaskNumber.RegisterNetworkNode;

                // A task counts as having no properties when it has no registration metadata, or
                // when that metadata does not suit the node's domain type.
                var taskDoesNotHavePropeties = apilicationTaskAdditionalProperties == null ||
                                               !apilicationTaskAdditionalProperties.IsSuitableFor(
                                                   GetDomainTypeByTemplateType(nodeType));

                // The notice appears only when all of these hold: no permission levels, not node
                // registration, not the workstation or endpoint exception, and no suitable
                // properties. Example: a task with no levels on a coordinator whose metadata does
                // not suit Coordinator gets the notice.
                if (taskPermissionLevelsIsEmpty && !isRegisterNetworkNodeTask && !isTaskWithNoParametersInBothConfigurations)
                {
                    if (taskDoesNotHavePropeties)
                    {
                        CustomMessageBox.Show(Resources.ForSelectedRolesNoAdditionalParameters);
                        return;
                    }
                }

                // ShowDialog returns a nullable bool, and null is treated like Cancel, so nothing
                // is written back.
                if (propertiesCommand.DialogService.ShowDialog(dialogPage) ?? false)
                {
                    var registrationDto = dtoModel as AppliedTaskRegistrationDto;
                    // PrepareToSave runs on the dialog's view before any values are read back from
                    // the dto.
                    dialogPage.ContextView.PrepareToSave();
                    if (registrationDto != null)
                    {
                        // The VPN coordinator reset runs before the permission level is read, so
                        // the level stored in the element is the one left after the reset.
                        var vpnCoorinatorView = view as VpnCoorinatorAppliedTaskRegistrationViewModel;
                        if (vpnCoorinatorView != null)
                        {
                            vpnCoorinatorView.ResetPermission();
                        }

                        // The edited level and special symbol are copied back onto the template
                        // element that the dialog was built from.
                        model.PermissionLevel = registrationDto.PermissionLevel;
                        model.SpecialSymbol = registrationDto.SpecialSymbol;

                        var registrationView = view as AppliedTaskRegistrationViewModel;
                        if (registrationView != null)
                        {
                            // Each dynamic property is stored as its ToString text. A null value
                            // would throw NullReferenceException here.
                            foreach (var pair in registrationView.DynamicPropertiesDictionary)
                            {
                                model.SetProperty(pair.Key, pair.Value.ToString());
                            }
                        }
                    }

                    // For node registration, only the terminal wrapper from the edited dto is
                    // written back to the element.
                    if (dtoModel is NetworkNodeDto)
                    {
                        var dto = dtoModel as NetworkNodeDto;
                        model.SetTerminalSettings(dto.TerminalWrapper);
                    }

                    // The section is marked dirty only after OK, and only on the instance taken
                    // from the command context.
                    viewModel.IsDirty = true;
                }
            };

            return propertiesCommand;
        }

        /// <summary>
        /// Возвращает тип предметной области по типу шаблона. 
        /// </summary>
        /// <param name="nodeType">Тип сетевого узла.</param>
        /// <returns>Тип предметной области.</returns>
        private DomainModel GetDomainTypeByTemplateType(TemplateNodeType nodeType)
        {
            // Workstation, endpoint and coordinator map one to one; any other template node type
            // falls back to NetworkNode.
            switch (nodeType)
            {
                case TemplateNodeType.Workstation:
                    return DomainModel.Workstation;
                case TemplateNodeType.Endpoint:
                    return DomainModel.Endpoint;
                case TemplateNodeType.Coordinator:
                    return DomainModel.Coordinator;
                default:
                    return DomainModel.NetworkNode;
            }
        }

        /// <summary>
        /// Получает тип узла.
        /// </summary>
        /// <returns>Тип узла.</returns>
        private dynamic GetNodeType()
        {
            // Read through the dynamic proxy, so the member is resolved at run time; the add
            // command casts the result to TemplateNodeType.
            return Parent.GetContext<BaseDto>().Proxy.NodeType;
        }

        /// <summary>
        /// Проверяет наличие просроченных ролей.
        /// </summary>
        /// <returns>Признак наличия просроченной роли.</returns>
        private bool HasExpiredRoles()
        {
            // Checks only the rows the Roles collection currently holds.
            // ValidateSectionBeforeShowing instead queries the service for the saved ids.
            var filteredRolesList = Roles.FilteredObjects.ToList();
            return filteredRolesList.Any(x => x.DtoProxy.IsValid == false);
        }

        /// <summary>
        /// Инициализирует команду <see cref="add3"/>.
        /// </summary>
        private void InitAddCommand()
        {
            var addCommand = new DelegateCommand();
            addCommand.Name = Resources.add3;
            // No CanExecute delegate is set, so the add command carries no condition of its own.
            addCommand.ExecuteDelegate = arg =>
            {
                var templateNodeType = (TemplateNodeType)GetNodeType();
                var savedTasks = RolesSection.GetAppliedTaskIds();
                // The dialog offers only the tasks that the service reports as compatible with the
                // node type, given the roles already saved.
                var allowedTasks = service.GetAppliedTasksCompatibleWith(templateNodeType, savedTasks, false).ToArray();

                var view = CreateViewForAddingAppliedTasks(allowedTasks);
                var dialogPage = CreateDialogPageForAddingAppliedTasks(view);

                // A double-click in the list runs the dialog's OK command, subject to its
                // CanExecute rule.
                view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick),
                                                            dialogPage.OkCommand));

                if (addCommand.DialogService.ShowDialog(dialogPage) ?? false)
                {
                    var selectedTasks = GetSelectedAppliedTasks(view);
                    // Selections are filtered again one by one, because tasks that each fit the
                    // saved roles can still conflict with each other.
                    var applicableRoles = GetApplicableRoles(templateNodeType, savedTasks, selectedTasks, false);

                    // A notice is shown when some selections were dropped, and the roles that
                    // remain are still added.
                    if (applicableRoles.Length != selectedTasks.Length)
                    {
                        CustomMessageBox.Show(Resources.UnableToAddSomeRoleToTemplate);
                    }

                    AddRoles(applicableRoles);
                }
            };

            Roles.Commands.Add(addCommand);
        }

        /// <summary>
        /// Инициализирует команды.
        /// </summary>
        private void InitCommands()
        {
            InitAddCommand();
            InitReplaceCommand();
            InitPropertiesCommand();
            InitDeleteCommand();
        }

        /// <summary>
        /// Инициализирует команду <see cref="Remove"/>.
        /// </summary>
        private void InitDeleteCommand()
        {
            var deleteCommand = new DelegateCommand();
            deleteCommand.Name = Resources.Remove;
            // A null selection is treated as empty, so the command is disabled rather than
            // throwing.
            deleteCommand.CanExecuteDelegate = o => (Roles.SelectedItemContexts ?? new IViewModel[0]).Any();
            deleteCommand.ExecuteDelegate = o =>
                {
                    // The codes are collected before the confirmation dialog. Codes read through
                    // the dynamic proxy that are not AppliedTaskNumber are dropped by OfType.
                    var rolesIds = Roles.SelectedItemContexts.Select(v =>v.GetContext<BaseDto>().Proxy.Code)
                             .OfType<AppliedTaskNumber>()
                             .ToArray();
                    var dialog = new MessageBoxViewModel
                         {
                             ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
                             Message = Resources.SelectedRolesWillBeDeleted,
                             ShowAdditionalInfo = false,
                             YesButtonText = Resources.delete2,
                             IsCancelButtonVisible = true,
                             IsNoButtonVisible = false
                         };
                    var result = CustomMessageBox.Show(dialog, 400);
                    // A null result or false both cancel, leaving the section unchanged.
                    if (result == null || !(bool)result)
                    {
                        return;
                    }

                    // Roles are removed by task code, one call for each selected row.
                    foreach (var appliedTaskNumber in rolesIds)
                    {
                        RolesSection.RemoveRole(appliedTaskNumber);
                    }

                    Roles.NeedsRefresh = true;
                    IsDirty = true;
                };

            Roles.Commands.Add(deleteCommand);
        }

        /// <summary>
        /// Инициализирует команду <see cref="properties2"/>.
        /// </summary>
        private void InitPropertiesCommand()
        {
            // One command instance is bound to Enter, to double-click and to the command list, so
            // all three share the same enabled rule.
            var command = GetAppliedTaskPropertiesCommand(this);
            Roles.Actions.Add(ActionManager.CreateAction(
                new KeyGesture(Key.Return),
                command,
                this));
            Roles.Actions.Add(ActionManager.CreateAction(
                new MouseGesture(MouseAction.LeftDoubleClick), command, this));
            Roles.Commands.Add(command);
        }

        /// <summary>
        /// Инициализирует команду <see cref="Replace"/>.
        /// </summary>
        private void InitReplaceCommand()
        {
            var replaceCommand = new DelegateCommand
            {
                CommandContext = this,
                Name = UICommon.Properties.Resources.Replace
            };
            // Enabled only when exactly one role is selected, because the replacement applies to a
            // single element.
            replaceCommand.CanExecuteDelegate = p => IsSingleRoleSelected(replaceCommand.CommandContext);
            replaceCommand.ExecuteDelegate = p =>
                {
                    var viewModel = replaceCommand.CommandContext as TemplateRolesViewModel;
                    var taskDto =
                        viewModel.Roles.SelectedItemContexts.Select(v => v.GetContext<BaseDto>().Value)
                                 .OfType<AppliedTaskDto>()
                                 .FirstOrDefault();
                    var viewForSelectingTask = new ApplicationTasksForNodeViewModel(ContextFactory.GetCopyContext(taskDto));
                    // Candidates come from the service for the selected task's id, and only those
                    // marked valid are kept; an empty result ends the command with a notice.
                    var avLicencedRoles =
                        service.GetAvailableRolesToReplace(taskDto.Id).Where(x => x.IsValid);

                    if (!avLicencedRoles.Any())
                    {
                        CustomMessageBox.Show(Resources.RolesToReplaceWithNotFound);
                        return;
                    }

                    viewForSelectingTask.RemoveAllDataLoaders();
                    viewForSelectingTask.AddDataLoader(new DataLoaderBasedOnCollection<AppliedTaskDto>(avLicencedRoles));
                    viewForSelectingTask.DomainModelToSelectViewModel = DomainModel.AppliedTask;
                    // Single selection mode makes SelectedItem the only choice read after OK.
                    viewForSelectingTask.SelectionMode = DataGridSelectionMode.Single;
                    viewForSelectingTask.FilterByViewModel = true;
                    viewForSelectingTask.Refresh();

                    var dialogPage = CreatePageForReplaceCommand(viewForSelectingTask);
                    viewForSelectingTask.Actions.Add(
                        ActionManager.CreateAction(new KeyGesture(Key.Return), dialogPage.OkCommand));
                    viewForSelectingTask.Actions.Add(
                        ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), dialogPage.OkCommand));
                    viewForSelectingTask.OperationDescription =
                        UICommon.Properties.Resources.listOfRolesAllowedToReplaceSelectedRole;

                    if (replaceCommand.DialogService.ShowDialog(dialogPage) ?? false)
                    {
                        // The element is found by its task id and gets only a new AppliedTaskId,
                        // so its permission level, symbol and properties carry over to the
                        // replacement. Single throws unless exactly one element has that id.
                        var appToReplaceWith = viewForSelectingTask.SelectedItem.GetContext<BaseDto>().Value as AppliedTaskDto;
                        var taskToReplace =
                            this.RolesSection.Roles.Single(x => x.AppliedTaskId == taskDto.Id);
                        taskToReplace.AppliedTaskId = appToReplaceWith.Id;

                        Roles.NeedsRefresh = true;
                        IsDirty = true;
                    }
                };

            Roles.Commands.Add(replaceCommand);
        }

        /// <summary>
        /// Проверяет, выбрана ли единственная роль.
        /// </summary>
        /// <param name="context">Контекст.</param>
        /// <returns>Признак выбора роли.</returns>
        private bool IsSingleRoleSelected(IViewModel context)
        {
            // Any context that is null or not this view model type gives false.
            var viewModel = context as TemplateRolesViewModel;
            return viewModel != null && viewModel.Roles.SelectedItemsCount == 1;
        }

        /// <summary>
        /// Выполняет валидацию раздела перед показом.
        /// </summary>
        private void ValidateSectionBeforeShowing()
        {
            // Loads every saved task with one query using an In filter over the section's task
            // ids.
            var query = new QueryObject(DomainModel.AppliedTask);
            query.Filters.AddProperty("Id", RolesSection.Roles.Select(x => x.AppliedTaskId).ToList(), FilterOperator.In);
            var savedAppliedTasksQuery = service.GetEntityObjectsByQuery(query).OfType<AppliedTaskDto>();
            var expiredTasks = savedAppliedTasksQuery.Where(x => !x.IsValid).ToList();

            // An empty section is an error whatever the query returns; otherwise any saved task
            // that the service reports as not valid sets the error.
            HasError = !RolesSection.Roles.Any() || expiredTasks.Any();
        }
    }
}
