/*
 * Main-window view model that loads server state, builds the navigation children and reacts to
 * server events. The constructor loads the NCC applied task, checks server status to set the
 * initial interface block, and records whether the own network has node links. It also creates two
 * selection commands and the window title. Initialize rebuilds the network list and the three
 * children in a fixed order: own network, trusted networks, administration. The commands select
 * children by that index. Weak, block, progress and generic events go to handlers that toggle
 * GlobalParams interface blocks, show or close the single blocking dialog kept in a field, show
 * progress windows once per request id through RequestIdentifierCache, and show server messages
 * grouped by type.
 */
using System;
using Lantevan.WinNcc.Communication.Client;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts.WeakEvents;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Unity;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель главного окна.
    /// </summary>
    public class MainView : DtoObjectViewModel
    {
        /// <summary>
        /// Блокирующий диалог.
        /// </summary>
        private IDialog blockingDialog;

        /// <summary>
        /// Сервис диалогов.
        /// </summary>
        private IDialogService dialogService;

        /// <summary>
        /// Модель задачи NCC.
        /// </summary>
        private AppliedTaskDto nccTaskDto;

        /// <summary>
        /// Список крманд панели инструментов.
        /// </summary>
        private readonly List<ICommand> toolbarCommands = new List<ICommand>();

        /// <summary>
        /// Список сетей.
        /// </summary>
        private ObservableCollection<NetworkDto> networks = new ObservableCollection<NetworkDto>();

        /// <summary>
        /// Модель с информацией о состоянии приложения.
        /// </summary>
        private IViewModel statusBarViewModel;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public MainView()
            : base(ContextFactory.GetContextForDto(null))
        {
            // The NCC task is loaded first because ProcessOwnNetworkCreated later reads
            // nccTaskDto.Id. CheckServerStatus sets the initial block state before any child
            // exists.
            InitializeNccAppliedTask();
            CheckServerStatus();
            // The own network counts as created only when at least one node link exists in it, as
            // counted by NetworkContainsObjects.
            GlobalParams.IsOwnNetworkCreated = NetworkContainsObjects();
            SelectNetworkCommand = new DelegateCommand
            {
                ParameterType = CommandParameterType.None,
                ExecuteDelegate = o =>
                {
                    // The parameter is parsed from its string form, so only "true" or "false" in
                    // any letter case is accepted. Any other text throws, and so does a null
                    // parameter.
                    bool forOwn = Boolean.Parse(o.ToString());
                    if (forOwn)
                    {
                        // Index 0 is the own-network child and index 1 the trusted-networks child,
                        // in the order BuildContent adds them. This command depends on Initialize
                        // having built them.
                        Children[0].IsSelected = true;
                    }
                    else
                    {
                        Children[1].IsSelected = true;
                    }
                },
            };
            SelectAdministrationCommand = new DelegateCommand
            {
                ParameterType = CommandParameterType.None,
                ExecuteDelegate = param =>
                {
                    // The count check makes the command do nothing until the administration child
                    // exists at index 2.
                    if (Children.Count >= 3)
                    {
                        Children[2].IsSelected = true;
                    }
                },
            };
            // With a current user, the user's name is formatted into the title resource. With
            // none, the plain application title is used.
            var systemUserDto = service.GetCurrentUser();
            if (systemUserDto != null)
            {
                Title = string.Format(Resources.ViPNetAdministratorNCC, systemUserDto.Name);
            }
            else
            {
                Title = Resources.ApplicationTitle;
            }
            // IsMainNcc is computed last and raises its own change notification.
            RefreshMainNcc();
        }

        /// <summary>
        /// Признак того, что это главный NCC.
        /// </summary>
        public bool IsMainNcc
        {
            // Set only by RefreshMainNcc, which also raises the property notification.
            get;
            private set;
        }
        
        /// <summary>
        /// Список сетей.
        /// </summary>
        public ObservableCollection<NetworkDto> Networks
        {
            // LoadNetworks replaces the whole collection instead of refilling it. Bindings
            // therefore pick up a new list only through the Networks notification it raises.
            get { return networks; }
        }

        /// <summary>
        /// Команда для выбора администрирования.
        /// </summary>
        public ICommand SelectAdministrationCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Команда выбора сети.
        /// </summary>
        public ICommand SelectNetworkCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Модель представления для статус-бара.
        /// </summary>
        public IViewModel StatusBarViewModel
        {
            get { return statusBarViewModel; }
        }

        /// <summary>
        /// Заголовок.
        /// </summary>
        public string Title
        {
            get;
            private set;
        }

        /// <summary>
        /// Сервис диалогов
        /// </summary>
        protected IDialogService DialogService
        {
            get
            {
                // Resolved from the factory container on first access and then cached in the
                // field. ShowBlockingDialog uses it.
                if (dialogService == null)
                {
                    dialogService = ModelsFactory.Container.Resolve<IDialogService>();
                }
                return dialogService;
            }
        }

        /// <summary>
        /// Инициализировать модель.
        /// </summary>
        public void Initialize()
        {
            // The service cache is cleared first so the networks and children are rebuilt from
            // fresh data. Children is emptied so that repeated calls do not add a second set of
            // the three children.
            service.ClearCache();
            Children.Clear();
            LoadNetworks();
            BuildContent();
        }

        /// <summary>
        /// Есть ли связи в собственной сети.
        /// </summary>
        /// <returns>Есть ли связи в сети.</returns>
        public bool NetworkContainsObjects()
        {
            // Counts NetworkNodesLink entities filtered by the own network's id.
            QueryObject queryObject = new QueryObject
                                      {
                                          TargetType = DomainModel.NetworkNodesLink
                                      };

            // With no own network, id 1 is used. Example: own network Id 5 gives the filter
            // Network.Id = 5; a count of 3 returns true and a count of 0 returns false.
            int networkId = service.GetOwnNetwork() == null ? 1 : service.GetOwnNetwork().Id;

            queryObject.Filters["Network.Id"] = networkId;

            int count = service.GetObjectsCountByQuery(queryObject);

            return count > 0;
        }

        /// <summary>
        /// Обработать сообщение о событии.
        /// </summary>
        /// <param name="managerType">Тип менеджера событий.</param>
        /// <param name="sender">Источник сообщения о событии.</param>
        /// <param name="e">Шаблон сообщения о событии, из которого можно получить данные о произошедшем событии.</param>
        /// <returns>Удалось ли обработать событие.</returns>
        public override bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Arguments that are not VipNetEventArgs skip the inner block but still pass through
            // ProcessErrors, which ignores null, and on to the base handler.
            var eventArgs = e as VipNetEventArgs;
            if (eventArgs != null)
            {
                // A service-stopped event short-circuits the method: it shows the session-abort
                // error and returns false without calling the base handler.
                if (eventArgs.EventsData.OfType<ServiceStopedEventData>().Any())
                {
                    ShowSessionAbortError();
                    return false;
                }
                // The own-network recount runs before the cache check, so it also happens for
                // requests already recorded.
                ProcessOwnNetworkCreated(managerType, eventArgs);
                // A request id already in RequestIdentifierCache, added by OnProgressChanged,
                // counts as handled. The method returns true and skips information messages,
                // errors and the base handler.
                if (IsRequestCached(managerType, eventArgs))
                {
                    return true;
                }

                // Only the first Information message's text is shown, after the active window's
                // dialog result is set to true. ProcessErrors ignores the Information type, so the
                // text is not shown twice.
                if (eventArgs.EventsData.OfType<InformationData>().Any(
                    message => message.MessageType == MessageType.Information))
                {
                    var dialogService = new DialogService();
                    dialogService.SetDialogResultForActiveWindow(true);
                    var message = eventArgs.EventsData.OfType<InformationData>().FirstOrDefault(
                        infoMessage => infoMessage.MessageType == MessageType.Information).Message;

                    CustomMessageBox.Show(message, Resources.ServerInformationMessage);
                }
            }
            // Runs even when eventArgs is null; ProcessErrors checks for that itself.
            ProcessErrors(managerType, eventArgs);

            return base.ReceiveWeakEvent(managerType, sender, e);
        }

        /// <summary>
        /// Обновить признак главного NCC 
        /// </summary>
        public void RefreshMainNcc()
        {                                   
            // IsMainNcc is false when there is no own license; otherwise it comes from the license
            // info's IsMain.
            var license = service.GetOwnLicense();
            IsMainNcc = license != null && license.LicenseInfo.IsMain();
            Notify(() => IsMainNcc);                      
        }

        /// <summary>
        /// Обработчик события о блокировании операции.
        /// </summary>
        /// <param name="sender">Источник сообщения о событии.</param>
        /// <param name="args">Данные о происшедшем событии.</param>
        protected override void OnBlockOperationOccured(object sender, BlockOperationEventArgs args)
        {
            // An empty session id marks a server-wide block, which BlockHandler handles. A block
            // from another session locks the NCC interface, except for the two application-update
            // types, which unlock it. A block from this session unlocks it.
            if (args.SessionId == Guid.Empty)
            {
                BlockHandler(args.BlockOperationType);
            }
            else
            {
                if (service.SessionId != args.SessionId)
                {
                    if (args.BlockOperationType == BlockOperationType.AppReplacingUpdating ||
                        args.BlockOperationType == BlockOperationType.UpdatingApplication)
                    {
                        GlobalParams.SetInterfaceBlock(false, InterfaceBlockType.Ncc);
                    }
                    else
                    {
                        GlobalParams.SetInterfaceBlock(true, InterfaceBlockType.Ncc);
                    }
                }
                else
                {
                    GlobalParams.SetInterfaceBlock(false, InterfaceBlockType.Ncc);
                }
            }
        }

        /// <summary>
        /// Обработчик события о событии.
        /// </summary>
        /// <param name="sender">Источник сообщения о событии.</param>
        /// <param name="args">Данные о происшедшем событии.</param>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // Only a composite event with entity type None clears the service cache. Composite
            // events for concrete entity types are ignored here.
            if (args.EventsData
                .OfType<BaseCompositeEvent>()
                .Any(compositeEvent => compositeEvent.EntityType == DomainModel.None))
            {
                service.ClearCache();
            }
        }

        /// <summary>
        /// Обработчик события о прогрессе.
        /// </summary>
        /// <param name="sender">Источник сообщения о событии.</param>
        /// <param name="args">Данные о происшедшем событии.</param>
        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            // Progress is shown for this session, or for a server-check broadcast with an empty
            // session id. Only the first WorkStarted message per RequestId opens a window. The id
            // is added to the cache so that later duplicates, and IsRequestCached, see it.
            if (args.SessionId == service.SessionId || 
                (args.SessionId == Guid.Empty && args.OperationType == LongRunningOperationType.ChekingServer))
            {
                if (!RequestIdentifierCache.RequestIdentifiers.Contains(args.RequestId) &&
                    args.WorkState == WorkState.WorkStarted)
                {
                    RequestIdentifierCache.RequestIdentifiers.Add(args.RequestId);
                    WinNccLogger.WriteDebug(
                        string.Format(
                            "MainView :: Получено сообщение о начале длительной операции." +
                            "OperationType : {{{0}}} SessionId : {{{1}}} RequestId : {{{2}}}", args.OperationType,
                            args.SessionId, args.RequestId), "Presentation");

                    // The window is shown through DispatcherHelper at Normal priority, with a
                    // model built from the event arguments.
                    DispatcherHelper.Invoke(
                                        (Action<OperationProgressViewModel>)ShowProgressWindow,
                                        DispatcherPriority.Normal,
                                        OperationProgressViewModel.Create(args));
                }
            }

            // For another session's debug-connection operations, the blocking dialog opens on
            // WorkStarted and closes on WorkCompleted. Other work states change nothing.
            if (args.SessionId != service.SessionId)
            {
                if(args.OperationType == LongRunningOperationType.OpenDebugConnection ||
                    args.OperationType == LongRunningOperationType.GetDebugConnectionStatistics)
                {
                    if(args.WorkState == WorkState.WorkStarted)
                    {
                        ShowBlockingDialog();
                    }
                    if(args.WorkState == WorkState.WorkCompleted)
                    {
                        CloseBlockingDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Отобразить окно, показывающее прогресс.
        /// </summary>
        /// <param name="progressViewModel">Модель окна прогресса.</param>
        private static void ShowProgressWindow(OperationProgressViewModel progressViewModel)
        {
            // A null model is ignored and no window is shown.
            if (progressViewModel != null)
            {
                ProgressMessageBox.Show(progressViewModel);
            }
        }

        /// <summary>
        /// Отобразить окно с информацией об аварийной остановке сессии.
        /// </summary>
        private static void ShowSessionAbortError()
        {
            // The request manager is disposed right after it shows the error.
            using (var manager = new RequestManager())
            {
                manager.ShowSessionAbortError();
            }
        }
        
        /// <summary>
        /// Обработчик сообщения о блокировании/разблокировании
        /// </summary>
        /// <param name="blockOperationType"></param>
        private void BlockHandler(BlockOperationType blockOperationType)
        {
            // These six types mean the blocking operation has ended. For the three listed in
            // WaitingAfterBackupingCompleted the thread pauses first. Then the KCA block is
            // lifted, the dialog is closed, and the session-abort error is shown if the current
            // user no longer exists. Example: BackupingCompleted gives an 8000 ms pause, a KCA
            // unblock and a closed dialog.
            if (blockOperationType == BlockOperationType.InstallingUpdatesFromFile ||
                blockOperationType == BlockOperationType.BackupingCompleted ||
                blockOperationType == BlockOperationType.RestoringCompleted ||
                blockOperationType == BlockOperationType.Completed ||
                blockOperationType == BlockOperationType.UpdatingApplication ||
                blockOperationType == BlockOperationType.AppReplacingUpdating)
            {
                WaitingAfterBackupingCompleted(blockOperationType);
                GlobalParams.SetInterfaceBlock(false, InterfaceBlockType.Kca);
                CloseBlockingDialog();
                if (!service.EnsureCurrentUserExists())
                {
                    ShowSessionAbortError();
                }
            }
            else
            {
                // KcaModifyData blocks only the KCA interface. Any other type except None opens
                // the blocking dialog, and None blocks the NCC interface.
                if (blockOperationType == BlockOperationType.KcaModifyData)
                {
                    GlobalParams.SetInterfaceBlock(true, InterfaceBlockType.Kca);
                }
                else
                {
                    if (blockOperationType != BlockOperationType.None)
                    {
                        ShowBlockingDialog();
                    }
                    else
                    {
                        GlobalParams.SetInterfaceBlock(true, InterfaceBlockType.Ncc);
                    }
                }
            }
        }

        /// <summary>
        /// Построить администрирование.
        /// </summary>
        private void BuildAdministration()
        {
            // Third child, at index 2, created unselected; SelectAdministrationCommand selects it.
            var childViewModel = new AdministrationViewModel
                                 {
                                     Icon = ResourceHelper.GetResource<ImageSource>("imgAdministration"),
                                     Name = Resources.Administration,
                                     ViewTemplateNameLeft = "AdministrationLeftTemplate"
                                 };
            AddChildView(childViewModel);
        }

        /// <summary>
        /// Построить основную часть модели.
        /// </summary>
        private void BuildContent()
        {
            // The call order fixes the Children indices used by SelectNetworkCommand and
            // SelectAdministrationCommand. The status bar model is created after the children.
            BuildOwnNetwork();
            BuildTrustedNetworks();
            BuildAdministration();
            SetStatusBarViewModel();
        }

        /// <summary>
        /// Построить собственную сеть.
        /// </summary>
        private void BuildOwnNetwork()
        {
            // The true argument builds the own-network list; it starts selected, so it is the
            // initial view.
            var childViewModel = new NetworksListViewModel(true)
                                 {
                                     ViewTemplateNameLeft = "OwnNetworkLeftTemplate",
                                     Name = Resources.OwnNetwork,
                                     Icon = ResourceHelper.GetResource<ImageSource>("imgOwnNetwork"),
                                     IsSelected = true
                                 };
            AddChildView(childViewModel);
        }

        /// <summary>
        /// Построить доверенные сети.
        /// </summary>
        private void BuildTrustedNetworks()
        {
            // The false argument builds the trusted-networks list, which is marked read-only.
            var childViewModel = new NetworksListViewModel(false)
                                 {
                                     Icon = ResourceHelper.GetResource<ImageSource>("imgTrustedNetwork"),
                                     Name = Resources.TrustedNetworks,
                                     ViewTemplateNameLeft = "TrustedNetworksLeftTemplate",
                                     ReadOnly = true
                                 };
            AddChildView(childViewModel);
        }

        /// <summary>
        /// Проверить состояние сервера.
        /// </summary>
        private void CheckServerStatus()
        {
            // The NCC interface is blocked unless the server reports one of five finishing types.
            // BlockHandler then applies its own rules to the same type. Example: None blocks the
            // NCC interface here and BlockHandler blocks it again. UpdatingApplication unblocks
            // NCC here, and BlockHandler lifts the KCA block and closes the dialog.
            ServerStatusDto serverStatusDto = service.CheckServerStatus();
            GlobalParams.SetInterfaceBlock(
                                       BlockOperationType.AppReplacingUpdating != serverStatusDto.BlockOperationType &&
                                       BlockOperationType.BackupingCompleted != serverStatusDto.BlockOperationType &&
                                       BlockOperationType.RestoringCompleted !=
                                       serverStatusDto.BlockOperationType &&
                                       BlockOperationType.UpdatingApplication !=
                                       serverStatusDto.BlockOperationType &&
                                       BlockOperationType.InstallingUpdatesFromFile !=
                                       serverStatusDto.BlockOperationType, InterfaceBlockType.Ncc);
            BlockHandler(serverStatusDto.BlockOperationType);
        }

        /// <summary>
        /// Закрыть блокирующее окно.
        /// </summary>
        private void CloseBlockingDialog()
        {
            // A null dialog is skipped, so the method can be called when no dialog was ever shown.
            if (blockingDialog != null)
            {
                blockingDialog.Close();
            }
        }

        /// <summary>
        /// Инициализировать модель NCC задачи.
        /// </summary>
        private void InitializeNccAppliedTask()
        {
            // Single throws if no applied task, or more than one, has the NCC code. The
            // constructor fails in either case.
            QueryObject queryObject = new QueryObject(DomainModel.AppliedTask, false, false)
                                      {
                                          IsDeepLoad = false
                                      };
            queryObject.Filters["Code"] = AppliedTaskNumber.Ncc;

            nccTaskDto = service.GetEntityObjectsByQuery(queryObject).OfType<AppliedTaskDto>().Single();
        }

        /// <summary>
        /// Уже был получен запрос?
        /// </summary>
        /// <param name="managerType">Тип менеджера событий.</param>
        /// <param name="eventArgs">Данные о происшедшем событии.</param>
        /// <returns>Был ли получен ранее запрос.</returns>
        private bool IsRequestCached(Type managerType, VipNetEventArgs eventArgs)
        {
            // The cache is checked only for SpecificEventProviderEventManager events from this
            // session, or for empty-session broadcasts that carry a ServerAvailability message.
            // Everything else returns false.
            if ((eventArgs != null) && (managerType == typeof(SpecificEventProviderEventManager)))
            {
                if ((service.SessionId == eventArgs.SessionId || (eventArgs.SessionId == Guid.Empty &&
                eventArgs.EventsData.OfType<InformationData>().Any(ed => ed.MessageType == MessageType.ServerAvailability))))
                {
                    return RequestIdentifierCache.RequestIdentifiers.Contains(eventArgs.RequestId);                                        
                }
            }
            return false;
        }

        /// <summary>
        /// Загрузить список сетей.
        /// </summary>
        private void LoadNetworks()
        {
            var queryObject = new QueryObject
                              {
                                  TargetType = DomainModel.Network,
                                  IsDeepLoad = false
                              };
            // Every result is cast to NetworkDto, so an entity of any other type throws here.
            var networkDtos = service.GetEntityObjectsByQuery(queryObject).Cast<NetworkDto>().ToList();
            // The collection is replaced rather than changed in place. "CurrentNetwork" is
            // notified by name along with Networks.
            networks = new ObservableCollection<NetworkDto>(networkDtos);

            Notify("CurrentNetwork");
            Notify(() => Networks);
        }

        /// <summary>
        /// Обработать ошибку.
        /// </summary>
        /// <param name="managerType">Тип менеджера событий.</param>
        /// <param name="eventArgs">Данные о происшедшем событии.</param>
        private void ProcessErrors(Type managerType, VipNetEventArgs eventArgs)
        {
            // Uses the same session and manager filter as IsRequestCached, so errors are shown
            // only for this session or for server-availability broadcasts.
            if ((eventArgs != null) && (managerType == typeof(SpecificEventProviderEventManager)))
            {
                if ((service.SessionId == eventArgs.SessionId || (eventArgs.SessionId == Guid.Empty &&
                eventArgs.EventsData.OfType<InformationData>().Any(ed => ed.MessageType == MessageType.ServerAvailability))))
                {
                    // InformationData is grouped by message type, and each group's texts are
                    // joined with CRLF, so each type gets at most one box. Example: two Error
                    // messages "A" and "B" give one box reading "A", line break, "B". Aggregate
                    // has no seed, which works because every group has at least one item.
                    IEnumerable<MessagePair<MessageType, string>> messages =
                        eventArgs.EventsData.OfType<InformationData>().GroupBy(msg => msg.MessageType).Select(
                            group => new MessagePair<MessageType, string>(group.Key, group.Select(grp => grp.Message).Aggregate((data, next) => data + "\r\n" + next)));
                    foreach (var kvp in messages)
                    {
                        switch (kvp.Key)
                        {
                            // Information messages are shown by ReceiveWeakEvent, so nothing is
                            // done for them here.
                            case MessageType.Information:
                                break;
                            case MessageType.OperationCanceled:
                            case MessageType.Error:
                            case MessageType.ExternalApplicationError:
                            case MessageType.License:       
                            case MessageType.ServerAvailability:
                            case MessageType.LdapConnectionError:
                                // The busy indicator is suppressed and the cursor override is
                                // reset before the message box opens.
                                GlobalParams.CanShowBusyIndicatorWindow = false;
                                var viewModel = new MessageBoxViewModel
                                {
                                    Message = kvp.Message,
                                    IsNoButtonVisible = false,
                                    YesButtonText = Resources.close
                                };
                                Mouse.OverrideCursor = null;
                                CustomMessageBox.Show(viewModel, 400);
                                break;
                        }
                    }
                    // The busy indicator is re-enabled after the loop, even when no box was shown.
                    GlobalParams.CanShowBusyIndicatorWindow = true;
                }
            }
        }

        /// <summary>
        /// Обработать создание собственной сети.
        /// </summary>
        /// <param name="managerType">Тип менеджера событий.</param>
        /// <param name="eventArgs">Данные о происшедшем событии.</param>
        private void ProcessOwnNetworkCreated(Type managerType, VipNetEventArgs eventArgs)
        {
            // eventArgs is not null-checked here; the only caller invokes this inside its own null
            // check.
            if (managerType == typeof(SpecificEventProviderEventManager))
            {
                // The own-network flag is recounted in three cases. The first is an applied-task
                // registration association that includes the NCC task's id. The second is a
                // deleted Network. The third is a completed UpdateNccTask or
                // GetDebugConnectionStatistics operation.
                if (eventArgs.EventsData.OfType<CompositeAssociationEventData>().Any(i => i.AssociationType == AssociationType.AppliedTaskRegistration && 
                    i.EntityType == DomainModel.AppliedTask && i.ObjectIdentifiers.Contains(nccTaskDto.Id)) ||
                    eventArgs.EventsData.OfType<CompositeObjectEventData>().Any(i => i.EventType == DomainEventType.Deleted && i.EntityType == DomainModel.Network) ||
                    eventArgs.EventsData.OfType<ProgressChangedEventData>().Any(i => (i.OperationType == LongRunningOperationType.UpdateNccTask ||
                    i.OperationType == LongRunningOperationType.GetDebugConnectionStatistics) && 
                    i.WorkState == WorkState.WorkCompleted))
                {
                    GlobalParams.IsOwnNetworkCreated = NetworkContainsObjects();
                }
            }
        }

        /// <summary>
        /// Задать модель для статус-бара.
        /// </summary>
        private void SetStatusBarViewModel()
        {
            // The status bar receives a copy context built from the own network, then the property
            // change is announced.
            statusBarViewModel = new StatusBarViewModel(ContextFactory.GetCopyContext(service.GetOwnNetwork()));
            Notify(() => StatusBarViewModel);
        }

        /// <summary>
        /// Отобразить блокирующее окно.
        /// </summary>
        private void ShowBlockingDialog()
        {
            // Any dialog already held is closed first, so the field tracks one dialog at a time.
            CloseBlockingDialog();

            var dialogViewModel = new BlockDialogPageViewModel();
            blockingDialog = DialogService.CreateDialog(dialogViewModel);
            blockingDialog.ShowDialog(dialogViewModel);
        }
        
        /// <summary>
        /// Ждать завершения после операции резервного копирования
        /// </summary>
        /// <param name="blockOperationType"></param>
        private void WaitingAfterBackupingCompleted(BlockOperationType blockOperationType)
        {
            // Only these three types pause the calling thread, for 8000 ms. Every other type
            // returns at once.
            if (blockOperationType == BlockOperationType.RestoringCompleted ||
                blockOperationType == BlockOperationType.BackupingCompleted ||
                blockOperationType == BlockOperationType.Completed)
            {
                Thread.Sleep(8000);
            }
        }
    }
}
