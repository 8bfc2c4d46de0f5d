/*
 * Presents a network node for editing: it keeps the node's network, a snapshot of its original
 * name, and an ordered list of template containers that the user can add, remove and reorder. The
 * constructor loads the network and builds the template commands. Every change to the template
 * list calls the OnTemplatesChanged hook, which derived node types override, and
 * GetOptionalParametersCore lets them add their own action flags. Before saving, a rename of a
 * node whose only user belongs to this node alone can add a flag that asks for the user to be
 * renamed too. Name checks query the service against the network returned by GetOwnNetwork.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.Templates;
using Lantevan.WinNcc.UICommon.Properties;
using DomainModel = Lantevan.WinNcc.Contracts.DomainModel;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Базовая модель представления сущности типа "Узел".
    /// </summary>
    public abstract class NetworkNodeViewModel : NetworkObjectViewModel, IOptionalParametersView
    {
        /// <summary>
        /// Объект типа "Сеть".
        /// </summary>
        protected NetworkDto network;

        /// <summary>
        /// Исходное состояние объекта типа "Узел".
        /// </summary>
        private readonly NetworkNodeDto networkNodeOriginal;

        /// <summary>
        /// Дополнительные параметры, необходимые для правильного выполнения операции.
        /// </summary>
        private ActionParameter optionalParameters;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="NetworkNodeViewModel"/>.
        /// </summary>
        /// <param name="context">Контекст модели представления.</param>
        protected NetworkNodeViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            // The context value must be a NetworkNodeDto; any other type makes this cast throw an
            // InvalidCastException.
            var dto = (NetworkNodeDto)context.Value;
            // The owning network is fetched once by NetworkId, and InnerNetworkId and
            // NodeHasSingleUser read it later.
            network = GetObject<NetworkDto>(dto.NetworkId);
            // Only the name is kept from the original state, because NameIsChanged compares
            // nothing else.
            networkNodeOriginal = new NetworkNodeDto {Name = dto.Name};
            // The template list starts empty, and the choose, delete and move commands all read
            // and change this collection.
            TemplateContainers = new ObservableCollection<TemplateInListViewModel>();
            ChooseTemplatesCommand = CreateChooseTemplatesCommand();
            MoveUpCommand = CreateMoveUpCommand();
            MoveDownCommand = CreateMoveDownCommand();
            DeleteTemplatesCommand = CreateDeleteTemplatesCommand();
        }

        /// <summary>
        /// Команда применения шаблонов к текущей сущности.
        /// </summary>
        public ICommandBase ChooseTemplatesCommand { get; private set; }

        /// <summary>
        /// Получает команду удаления выбранных шаблонов.
        /// </summary>
        public ICommandBase DeleteTemplatesCommand { get; private set; }

        /// <summary>
        /// Внутренний идентификатор узла сети. 
        /// Состоит из двух 16-ричных чисел.
        /// </summary>
        public string InnerNetworkId
        {
            // Both numbers are written as uppercase hex padded to four digits, so Number 26 and
            // identifier 255 give "001A 00FF". A null identifier is formatted as an empty string,
            // which leaves "001A " with a trailing space.
            get { return string.Format("{0:X4} {1:X4}", network.Number, (int?)DtoProxy.InnerNetworkIdentifier); }
        }

        /// <summary>
        /// Команда понижение приоритета шаблона.
        /// </summary>
        public ICommandBase MoveDownCommand { get; private set; }

        /// <summary>
        /// Команда повышение приоритета шаблона.
        /// </summary>
        public ICommandBase MoveUpCommand { get; private set; }

        /// <summary>
        /// Статус обновления ПО.
        /// </summary>
        public string SoftwareUpdateStatus
        {
            get
            {
                // Both the status and its date must be present; if either is null, the property
                // returns an empty string.
                var status = (SoftwareUpdateStatus?)DtoProxy.SoftwareUpdateStatus;
                var updated = (DateTime?)DtoProxy.SoftwareStatusDateUpdated;
                if (status != null && updated != null)
                {
                    var description = status.GetResourceDescription();
                    // The date is written as two-digit day, month and year, then 24-hour time.
                    return string.Format("{0} ({1})", description, updated.Value.ToString("dd.MM.yy HH:mm"));
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Тип обновления ПО.
        /// </summary>
        public string SoftwareUpdateType
        {
            get
            {
                var type = (SoftwareUpdateType?)DtoProxy.SoftwareUpdateType;
                // None counts the same as no value, so nothing is shown for it.
                if (type != null && type != Contracts.SoftwareUpdateType.None)
                {
                    return type.GetResourceDescription();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Версия обновлённого ПО.
        /// </summary>
        public string SoftwareUpdateVersion
        {
            get { return DtoProxy.SoftwareUpdateVersion; }
        }

        /// <summary>
        /// Получает коллекцию контейнеров для шаблонов.
        /// </summary>
        public ObservableCollection<TemplateInListViewModel> TemplateContainers { get; protected set; }

        /// <summary>
        /// Есть ли контейнер с шаблонами.
        /// </summary>
        public bool TemplateContainersExists { get; protected set; }

        /// <summary>
        /// Получает признак того, что имя было изменено.
        /// </summary>
        private bool NameIsChanged
        {
            // Compares the name saved at construction with the current name. Setting the name back
            // to its original value makes this false again.
            get { return networkNodeOriginal.Name != DtoProxy.Name; }
        }

        /// <summary>
        /// Отображает окно сообщения о невалидности имени с указанием конкретной причины.
        /// </summary>
        /// <returns>Возвращает true, если имя объекта Name уникально в рамках родительского объекта. Иначе возвращает false.</returns>
        public override bool CheckNameUniquenessWithNotify()
        {
            // Uniqueness is checked against the network from GetOwnNetwork, not against the node's
            // network field.
            var networkId = ViewModel.service.GetOwnNetwork().Id;
            // The node name must not match another node or network group, and the node's own Id is
            // passed to the service as well.
            if (ViewModel.service.IsNodeOrNetworkGroupNameUniqueInNetwork(DtoProxy.Name, Context.Value.Id, networkId) == false)
            {
                CustomMessageBox.Show(Resources.CannotCreateNodeWithNameBecauseNetworkObjectWithNameAlreadyExists);
                return false;
            }

            // The parameters are compared for equality, so users and divisions are checked only
            // when the combined flags are exactly CreateUserOnNetworkNode. If another flag is also
            // set, for example RenameUserToMatchNetworkNode, this check is skipped.
            if (GetOptionalParameters() == ActionParameter.CreateUserOnNetworkNode &&
                ViewModel.service.IsUserOrDivisionNameUniqueInNetwork(DtoProxy.Name, Context.Value.Id, networkId) == false)
            {
                CustomMessageBox.Show(Resources.CannotCreateUserWithNameBecauseUserWithNameAlreadyExists);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Получение дополнительные параметров, необходимые для правильного выполнения операции.
        /// </summary>
        public ActionParameter GetOptionalParameters()
        {
            // Joins the flags stored by SaveData with the flags from the derived type. With
            // neither set, the result is the enum's default value.
            return optionalParameters | GetOptionalParametersCore();
        }

        /// <summary>
        /// Обновляет конфигурацию устройства.
        /// </summary>
        public void ReApplyTemplates()
        {
            // Calls the change hook without changing the list, so a derived type rebuilds from the
            // templates it already has. The base hook does nothing.
            OnTemplatesChanged();
        }

        /// <summary>
        /// Сохраняет данные сущности в соответствующую модель представления.
        /// </summary>
        public override SaveDataResult SaveData()
        {
            // The question is asked only when the name differs from the original and the node has
            // exactly one user, and that user is linked to exactly one node.
            if (NameIsChanged && NodeHasSingleUser())
            {
                var vm = new MessageBoxViewModel { Message = Resources.RenameUserIfUserIsSingleOnNetworkNode };
                // The dialog returns a nullable result, so closing it without confirming counts
                // the same as declining.
                var res = CustomMessageBox.Show(vm, 400d);
                if (res == true)
                {
                    // The flag is only ever added here and never cleared, so it stays set for
                    // later saves of this instance.
                    optionalParameters |= ActionParameter.RenameUserToMatchNetworkNode;
                }
            }
            // The flag is set before the base save runs, so it is already in GetOptionalParameters
            // while saving goes on.
            return base.SaveData();
        }

        /// <summary>
        /// Получение дополнительных параметров, специфичных для конкретного типа узла.
        /// </summary>
        protected abstract ActionParameter GetOptionalParametersCore();

        /// <summary>
        /// Получение типа узла, к которому применяются шаблоны.
        /// </summary>
        protected abstract TemplateNodeType GetTemplateNodeType();

        /// <summary>
        /// Вызывается при изменении состава шаблонов.
        /// </summary>
        protected virtual void OnTemplatesChanged()
        {
        }

        /// <summary>
        /// Добавляет выбранные шаблоны в "раскрываемый список" шаблонов.
        /// </summary>
        private void AddSelectedTemplates(ChooseObjectsViewModel<TemplateContainerDto, QueryObject> view)
        {
            // Only selected contexts that are TemplateInListViewModel are taken; other context
            // types are skipped silently.
            foreach (var o in view.SelectedItemContexts.OfType<TemplateInListViewModel>())
            {
                var dto = o.Context.Value as TemplateContainerDto;
                // A selection is skipped if its value is not a TemplateContainerDto, if it is
                // invalid, or if a container with the same Id is already in the list.
                if (dto == null || !dto.IsValid || TemplateContainers.Select(x => x.Context.Value.Id).Contains(o.Context.Value.Id))
                {
                    continue;
                }
                // The item is deselected before it joins the list, so it does not arrive selected
                // and enable delete or move at once.
                o.IsSelected = false;
                TemplateContainers.Add(o);
                // The hook runs once for each added template, so adding three templates raises it
                // three times.
                OnTemplatesChanged();
            }
        }

        /// <summary>
        /// Создает команду применения шаблонов к текущей сущности.
        /// </summary>
        private DelegateCommand CreateChooseTemplatesCommand()
        {
            var command = new DelegateCommand();
            command.ExecuteDelegate = o =>
                {
                    var query = new QueryObject(DomainModel.TemplateContainer, false, false);
                    var view = new ChooseObjectsViewModel<TemplateContainerDto, QueryObject>(ContextFactory.GetCopyContext())
                    {
                        QueryOfDefaultDataLoader = query,
                        ViewModelTemplate = "ChooseObjectTemplateWithoutSelector",
                        OperationDescription = Resources.SelectTemplatesThatApplyForNewNetworkNode,
                    };
                    // Data is loaded before the filter is assigned, and the filter then hides
                    // containers already in the list.
                    view.Refresh();
                    view.Filter = delegate(TemplateContainerDto dto)
                        {
                            if (TemplateContainers.Any(x => x.Context.Value.Id == dto.Id))
                            {
                                return false;
                            }

                            // HasFlag needs every bit of this node's type to be set in the
                            // container's NodeType. A container for types A|B matches a node of
                            // type A, but a container for B alone does not.
                            return dto.NodeType.HasFlag(GetTemplateNodeType());
                        };

                    var dialog = new DialogPageViewModel
                                     {
                                         ContextView = view,
                                         StatusView = view.StatusView,
                                         DialogTitle = Resources.ApplyingTemplate
                                     };
                    dialog.OkCommand.Name = Resources.add2;
                    // OK stays disabled until at least one item is selected.
                    dialog.OkCommand.CanExecuteDelegate = o1 => view.SelectedItems != null && view.SelectedItemsCount > 0;
                    // Enter and a left double-click run the same OK command as the button, so its
                    // CanExecute rule applies to them too.
                    view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), dialog.OkCommand));
                    view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), dialog.OkCommand));
                    // Templates are added only when the result is exactly true; Cancel or closing
                    // the dialog adds nothing.
                    bool? res = command.DialogService.ShowDialog(dialog);
                    if (res == true)
                    {
                        AddSelectedTemplates(view);
                    }
                };
            return command;
        }

        /// <summary>
        /// Создает команду удаления выбранных шаблонов.
        /// </summary>
        private ICommandBase CreateDeleteTemplatesCommand()
        {
            // Delete is enabled while at least one template is selected.
            return new DelegateCommand
                       {
                           CanExecuteDelegate = o => TemplateContainers.Count(item => item.IsSelected) != 0,
                           ExecuteDelegate = o =>
                               {
                                   // The selection is copied to an array first, because removing
                                   // items while enumerating the collection's own Where query
                                   // would throw an InvalidOperationException.
                                   var containers = TemplateContainers.Where(item => item.IsSelected).ToArray();
                                   foreach (var container in containers)
                                   {
                                       TemplateContainers.Remove(container);
                                       // As with adding, the hook runs once for each removed item.
                                       OnTemplatesChanged();
                                   }
                               }
                       };
        }

        /// <summary>
        /// Создает команду понижение приоритета шаблона.
        /// </summary>
        private ICommandBase CreateMoveDownCommand()
        {
            return new DelegateCommand
                       {
                           CanExecuteDelegate = o =>
                               {
                                   // Moving needs exactly one selected template; zero or several
                                   // selections disable the command.
                                   if (TemplateContainers.Count(item => item.IsSelected) != 1)
                                   {
                                       return false;
                                   }
                                   int? selectedIndex = GetSelectedIndexTemplate();
                                   // With three templates, index 2 is the last position and cannot
                                   // move down, while index 1 moves to 2.
                                   return selectedIndex != TemplateContainers.Count - 1 || selectedIndex == null;
                               },
                           ExecuteDelegate = o =>
                               {
                                   int? selectedIndex = GetSelectedIndexTemplate();
                                   if (selectedIndex != null)
                                   {
                                       // Moves the item one position toward the end of the list,
                                       // which is what this command treats as lower priority.
                                       TemplateContainers.Move((int)selectedIndex, (int)selectedIndex + 1);
                                       OnTemplatesChanged();
                                   }
                               }
                       };
        }

        /// <summary>
        /// Создает команду повышение приоритета шаблона.
        /// </summary>
        private ICommandBase CreateMoveUpCommand()
        {
            return new DelegateCommand
                       {
                           CanExecuteDelegate = o =>
                               {
                                   if (TemplateContainers.Count(item => item.IsSelected) != 1)
                                   {
                                       return false;
                                   }
                                   int? selectedIndex = GetSelectedIndexTemplate();
                                   // The first item, at index 0, cannot move up; any other single
                                   // selection can.
                                   return selectedIndex != 0 || selectedIndex == null;
                               },
                           ExecuteDelegate = o =>
                               {
                                   int? selectedIndex = GetSelectedIndexTemplate();
                                   if (selectedIndex != null)
                                   {
                                       // Moves the item one position toward the start, so lower
                                       // indexes mean higher priority.
                                       TemplateContainers.Move((int)selectedIndex, (int)selectedIndex - 1);
                                       OnTemplatesChanged();
                                   }
                               }
                       };
        }

        /// <summary>
        /// Returns the index of the first selected template, or null when none is selected. The
        /// move commands rely on their CanExecute checks to ensure the selection is a single item.
        /// </summary>
        private int? GetSelectedIndexTemplate()
        {
            TemplateInListViewModel selectedTemplate = TemplateContainers.FirstOrDefault(item => item.IsSelected);
            return selectedTemplate != null ? TemplateContainers.IndexOf(selectedTemplate) : null;
        }
        /// <summary>
        /// Отобржает ли узел только одного пользователя.
        /// </summary>
        /// <returns></returns>
        private bool NodeHasSingleUser()
        {
            // The first query finds users linked to this node, limited to the node's network.
            var query = new QueryLinkObject
            {
                AssociationType = CrossType.Collective,
                SourceType = DomainModel.User,
                TargetType = DomainModel.NetworkNode,
                IsLinked = true,
                SourceId = ((NetworkNodeDto)Context.Value).Id
            };
            query.Filters["Network.Id"] = network.Id;
            // Results that are not UserDto are dropped before the users are counted.
            var usersOnNetworkNode = ViewModel.service.GetEntityObjectsByQuery(query).OfType<UserDto>();

            // No users, or more than one, ends the check at once.
            if (usersOnNetworkNode.Count() != 1)
            {
                return false;
            }

            var user = usersOnNetworkNode.First();
            // The second query goes the other way and lists the nodes linked to the single user
            // within the same network.
            query = new QueryLinkObject
            {
                AssociationType = CrossType.Collective,
                SourceType = DomainModel.NetworkNode,
                TargetType = DomainModel.User,
                IsLinked = true,
                SourceId = user.Id
            };
            query.Filters["Network.Id"] = network.Id;
            var userNodes = ViewModel.service.GetEntityObjectsByQuery(query);

            // True only when that user is linked to exactly one node, so renaming the user would
            // affect no other node.
            return userNodes.Count() == 1;
        }
    }
}
