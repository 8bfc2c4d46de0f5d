/*
 * A wizard page for choosing which users go into a network interaction export. Its list reads from
 * Context.CurrentUsersCollection. The add and remove commands change that collection and then set
 * NeedsRefresh so the list reloads from it. Users offered for adding are those the service reports
 * as registered on the nodes in Context.CurrentNetworkNodesCollection, minus those already listed.
 * Leaving the page in either direction asks the service which current nodes have no registered
 * users, removes them from the node collection and raises NetworkNodesHaveBeenUpdated. On every
 * load after the first, a message appears if UsersHaveBeenUpdated is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.ModelContracts;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
    /// <summary>
    /// Модель представления страницы указания пользователей
    /// </summary>
    public class NetworkInteractionChooseUsersForExportPageViewModel : WizardPageViewModel
    {
        /// <summary>
        /// Заголовок диалогов
        /// </summary>
        private readonly string DialogTitle = Resources.settingInternetworkInteraction;

        /// <summary>
        /// Хеш код выборки пользователей с заполнением окна
        /// </summary>
        private const string HashCodeStringForUsers = "7F1D3974-D260-47AC-8F07-92633E31BF94";

        /// <summary>
        /// Хеш код выборки пользователей для добавлений
        /// </summary>
        private const string HashCodeStringForAddedUsers = "088C15DA-923E-4B58-BFAA-732DE7693F3C";

        /// <summary>
        /// Признак инициализации страницы
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// Команда добавления пользователя
        /// </summary>
        private readonly DelegateCommand addUserCommand = new DelegateCommand { Name = Resources.add3, ParameterType = CommandParameterType.None};

        /// <summary>
        /// Команда убирания пользователя
        /// </summary>
        private readonly DelegateCommand deleteUserCommand = new DelegateCommand { Name = Resources.Remove, ParameterType = CommandParameterType.None};

        /// <summary>
        /// Конструктор
        /// </summary>
        public NetworkInteractionChooseUsersForExportPageViewModel()
        {
            this.HelpTopicIdentifier = "Initiating_Partner_Network_Connection.htm";
            this.PageTitle = Resources.SpecifyUsersOfYourNetworkViPNet;
            this.Description = Resources.AddInListUsersOfYourNetworkWhichWillBeAvailableForEstablishing;
            this.PageIcon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgCreateNetworkInteraction");

            // The collection is created before InitCommands and SetColumns run, because both
            // assign properties on it.
            this.ExportedObjects = new CollectionViewModel<UserDto>(ContextFactory.GetCopyContext(), null);
            this.ExportedObjects.UseCheckingBehavior = true;

            this.ExportedObjects.GetHashStringDelegate = () => HashCodeStringForUsers;
            this.ViewModelTemplate = "ChooseExportedObjectsTemplate";

            this.SetColumns(this.ExportedObjects);

            // Must follow the creation of ExportedObjects, since InitCommands assigns
            // ExportedObjects.Commands.
            this.InitCommands();
        }

        /// <summary>
        /// Контекст выбора экспорта
        /// </summary>
        public NetworkInteractionWizardContextForExport Context
        {
            get
            {
                // PageContext must be a NetworkInteractionWizardContextForExport; any other type
                // makes this cast throw InvalidCastException.
                return (NetworkInteractionWizardContextForExport)PageContext;
            }
        }

        /// <summary>
        /// Выгружаемые объекты
        /// </summary>
        public CollectionViewModel<UserDto> ExportedObjects { get; private set; }
        

        #region Реализация методов WizardViewModelBase

        /// <inheritdoc />
        public override void BeforeMoveToNextPage()
        {
            // Going forward and going back run the same node cleanup, so empty nodes are pruned
            // whichever way the user leaves.
            this.BeforeLeavePage();
        }

        /// <inheritdoc />
        public override void BeforeMoveToPreviousPage()
        {
            this.BeforeLeavePage();
        }

        /// <inheritdoc />
        protected override void OnPageLoadedProtected()
        {
            // The loaders are replaced on every load, so the list always reads the context's
            // current user collection rather than one captured earlier.
            this.ExportedObjects.RemoveAllDataLoaders();
            this.ExportedObjects.AddDataLoader(new CommonDataLoaderBasedOnCollection<UserDto>(Context.CurrentUsersCollection));
            this.ExportedObjects.NeedsRefresh = true;

            // On the first load the flag is only cleared, so a change made before the page was
            // ever shown produces no message.
            if (!isInitialized)
            {
                isInitialized = true;
                Context.UsersHaveBeenUpdated = false;
                return;
            }

            // On later loads the message appears once, and resetting the flag keeps it from
            // repeating on the next load.
            if (Context.UsersHaveBeenUpdated)
            {
                var messageBoxVM = new MessageBoxViewModel
                {
                    Caption = this.DialogTitle,
                    YesButtonText = Resources.close,
                    IsNoButtonVisible = false,
                    Message = Resources.ListOfUsersUpdatedInConformityWithChangesInListOfNetworkNodes
                };

                CustomMessageBox.Show(messageBoxVM, 400);
                Context.UsersHaveBeenUpdated = false;
            }
        }

        #endregion

        /// <summary>
        /// Подготовка страницы к выходу
        /// </summary>
        private void BeforeLeavePage()
        {
            var comparer = new NetworkObjectDtoEqualityComparer();

            // The service receives the current user ids and node ids and returns ids of nodes
            // without registered users. The own gate coordinator and the NCC are filtered out, so
            // they are never removed here. For example, if it returns {7, OwnGateCoordinatorId},
            // only node 7 is dropped.
            var nodesWithoutRegisteredUsers =
                    ViewModel.service.GetNetworkNodesWithoutRegisteredUsers(
                        Context.CurrentUsersCollection.Select(item => item.Id),
                        Context.CurrentNetworkNodesCollection.Select(item => item.Id))
                        .Where(id => id != Context.OwnGateCoordinatorId && id != Context.NccId)
                        .ToList();

            // Materialized with ToList before the loop below, so the collection is not changed
            // while a lazy query over it is still being enumerated.
            var networkNodesToDelete =
                        Context.CurrentNetworkNodesCollection
                                .Where(item => nodesWithoutRegisteredUsers.Contains(item.Id))
                                .ToList();

            // The previous node snapshot and the update flag change only when at least one node
            // was removed; otherwise leaving the page has no effect on the context.
            if (networkNodesToDelete.Any())
            {
                foreach (var networkNode in networkNodesToDelete)
                {
                    Context.CurrentNetworkNodesCollection.Remove(networkNode);
                }

                // After pruning, the previous node collection is replaced with a copy of the
                // current contents, so the two match.
                Context.PreviousNetworkNodesCollection.Clear();
                Context.PreviousNetworkNodesCollection.AddRange(Context.CurrentNetworkNodesCollection);

                Context.NetworkNodesHaveBeenUpdated = true;
            }
        }

        /// <summary>
        /// Проверить возможно ли удалить пользователя
        /// </summary>
        /// <param name="parameter">Параметр</param>
        /// <returns>Возможно ли удалить пользователя</returns>
        private bool CanExecuteDeleteUser(object parameter)
        {
            // Delete is enabled only while at least one row of the page's list is selected.
            return this.ExportedObjects.SelectedItemsCount > 0;
        }

        /// <summary>
        /// Выполнить добавление пользователя
        /// </summary>
        /// <param name="parameter">Параметры</param>
        private void ExecuteAddUser(object parameter)
        {
            // The loader wraps GetUsersToAdd and is checked before any dialog opens. When no
            // candidates remain, the user gets a message instead of an empty chooser.
            var loader = new CommonDataLoaderBasedOnDelegate<UserDto>()
            {
                InnerDelegate = GetUsersToAdd
            };

            if (!loader.HasAnyObject())
            {
                var messageBoxVM = new MessageBoxViewModel
                {
                    Caption = this.DialogTitle,
                    YesButtonText = Resources.close,
                    IsNoButtonVisible = false,
                    Message = Resources.allUsersAreAlreadyAddedInList
                };

                CustomMessageBox.Show(messageBoxVM, 400);
                return;
            }

            // The chooser uses the same column layout as the page's list.
            var chooseObjectViewModel = new ChooseObjectsViewModelBase<UserDto>(ContextFactory.GetCopyContext())
            {
                OperationDescription = Resources.SelecteUsersToBeAddedInList,
                HelpText = Resources.YouCanSelectOnlyUsersWhichAddedOnSelectedForLinkingNodes
            };
            chooseObjectViewModel.AddDataLoader(loader);
            chooseObjectViewModel.UseCheckingBehavior = true;
            chooseObjectViewModel.GetHashStringDelegate = () => HashCodeStringForAddedUsers;

            SetColumns(chooseObjectViewModel);

            DialogPageViewModel dialogVM = new DialogPageViewModel()
            {
                DialogTitle = this.DialogTitle,
                ContextView = chooseObjectViewModel,
                StatusView = chooseObjectViewModel.StatusView
            };

            // OK stays disabled until something is checked, so confirming always adds at least one
            // user.
            dialogVM.OkCommand.CanExecuteDelegate += o => chooseObjectViewModel.SelectedItemsCount > 0;
            dialogVM.OkCommand.Name = Resources.add2;

            // ShowDialog returns a nullable bool, and only an explicit true adds users; cancelling
            // or closing the dialog leaves the context unchanged.
            if (dialogService.ShowDialog(dialogVM) == true)
            {
                // New users go into the context collection, not into the list itself. The refresh
                // flag makes the list reload them through its loader.
                Context.CurrentUsersCollection.AddRange(chooseObjectViewModel.SelectedItems.OfType<UserDto>());
                this.ExportedObjects.NeedsRefresh = true;
            }
        }

        /// <summary>
        /// Выполнить удаление пользователя
        /// </summary>
        /// <param name="parameter">Параметры</param>
        private void ExecuteDeleteUser(object parameter)
        {
            // The selection is copied into an array once. That array is what gets matched against
            // the context after the selection is cleared below.
            UserDto[] selectedUsers = ExportedObjects.SelectedItems.OfType<UserDto>().ToArray();

            var messageBoxVM = new MessageBoxViewModel
            {
                Caption = this.DialogTitle
            };

            // With nothing selected, the method returns without any dialog.
            if (selectedUsers.Any())
            {
                messageBoxVM.YesButtonText = Resources.removeFromList;
                messageBoxVM.NoButtonText = Resources.cancel;
                messageBoxVM.Message = Resources.SelectedUsersWillBeDeletedFromList;

                var dialogResult = CustomMessageBox.Show(messageBoxVM, 400);
                // Any result other than true, including a closed dialog, cancels without changes.
                if (dialogResult != true)
                {
                    return;
                }

                // Selection is cleared only on the filtered items before the matching users are
                // removed.
                foreach (var item in ExportedObjects.FilteredObjects)
                {
                    item.IsSelected = false;
                }

                var userComparer = new NetworkObjectDtoEqualityComparer();

                // Users are matched with NetworkObjectDtoEqualityComparer rather than by
                // reference, so the context's own instances are found even when the selected
                // objects are different instances that the comparer treats as equal.
                var usersToDelete =
                        Context.CurrentUsersCollection
                                .Where(user => selectedUsers.Contains(user, userComparer))
                                .ToList();

                foreach (var user in usersToDelete)
                {
                    Context.CurrentUsersCollection.Remove(user);
                }

                ExportedObjects.NeedsRefresh = true;
            }
        }

        /// <summary>
        /// Инициализация команд
        /// </summary>
        private void InitCommands()
        {
            this.addUserCommand.ExecuteDelegate = this.ExecuteAddUser;
            // Add is always enabled; the case where nothing is left to add is handled inside
            // ExecuteAddUser.
            this.addUserCommand.CanExecuteDelegate = (o) => true;

            this.deleteUserCommand.ExecuteDelegate = this.ExecuteDeleteUser;
            this.deleteUserCommand.CanExecuteDelegate = this.CanExecuteDeleteUser;

            this.ExportedObjects.Commands = new List<ICommand>
            {
                this.addUserCommand,
                this.deleteUserCommand
            };
        }

        /// <summary>
        /// Установить колонки
        /// </summary>
        /// <param name="collectionViewModel">Модель представления колекции</param>
        private void SetColumns(CollectionViewModel<UserDto> collectionViewModel)
        {
            // Only a delegate is installed here; the collection invokes it with its columns. The
            // name column is always shown and cannot be hidden. The network id and description
            // columns start hidden but the user can show them. All other columns are hidden,
            // cannot be shown and are left out of the context menu.
            collectionViewModel.SetColumnsDelegate = (columns) =>
            {
                foreach (var item in columns)
                {
                    if (item.Name == "ObjectName")
                    {
                        item.TemplateName = "UserNameTemplate";
                        item.DisplayIndex = 1;
                        item.IsVisible = true;
                        item.CanChangeVisibility = false;
                    }

                    else if (item.Name == "InnerNetworkId")
                    {
                        item.DisplayIndex = 2;
                        item.CanChangeVisibility = true;
                        item.IsVisible = false;
                    }

                    else if (item.Name == "ObjectDescription")
                    {
                        item.DisplayIndex = 3;
                        item.IsVisible = false;
                        item.CanChangeVisibility = true;
                    }
                    else
                    {
                        item.ShowInContextMenu = false;
                        item.IsVisible = false;
                        item.CanChangeVisibility = false;
                    }
                }
            };
        }

        /// <summary>
        /// Получить пользователей, которых можно добавить в сетевое взаимодействие
        /// </summary>
        /// <returns>Пользователи для добавления</returns>
        private IEnumerable<UserDto> GetUsersToAdd()
        {
            // The candidates are users the service reports for the ids of the nodes currently in
            // the context.
            var users = ViewModel.service
                .GetUsersRegistredOnNetworkNodes(Context.CurrentNetworkNodesCollection
                .Select(item => item.Id));

            var searchComparer = new NetworkObjectDtoEqualityComparer();

            // Except drops users already in the context, matched by the comparer, and also
            // collapses duplicates. It is deferred, so the context collection is read when the
            // loader enumerates the result.
            var result = users.Except(Context.CurrentUsersCollection, searchComparer);

            // Cast yields UserDto; an element of another type would throw during enumeration.
            return result.Cast<UserDto>();
        }
    }
}
