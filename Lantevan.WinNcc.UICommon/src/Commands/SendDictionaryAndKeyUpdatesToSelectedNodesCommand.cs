/*
 * Sends update dictionaries and keys to the coordinator or workstation nodes selected in a
 * collection view, after a conflict check. ExecuteCommand keeps only the selected nodes whose key
 * summary state is in the allowed list and stores them in two fields, then hands the call on to
 * the base command. OnProgressChanged later picks up the completed conflict check that carries the
 * same request id, asks the user about any conflicts and calls SendDictionaries. SendDictionaries
 * drops nodes with blocking conflicts, asks for the update time and delay, and makes one service
 * request for every node that is left. ExecuteCommand must therefore run before the progress event
 * is handled.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Core.Localization;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.Models;
    using Lantevan.WinNcc.UICommon.Dialogs;
    using Lantevan.WinNcc.UICommon.Enums;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Lantevan.WinNcc.UICommon.ViewModels.Conflicts;
    using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

    /// <summary>
    /// Команда отправки ключей и словарей обновления выбранным узлам
    /// </summary>
    [DefaultContextMenuCommand(
        typeof(CoordinatorDto),
        CommandKeys.SendDictionaryAndkeys,
        DisplayIndex = 4,
        AutomationId = "SendDictionaryAndkeysContextMenuItem",
        AddSeparatorAfterSelf = true,
        ParameterType = CommandParameterType.Collection,
        IsToolBarCommand = false)]
    [DefaultCommand(
        typeof(CoordinatorDto),
        CommandKeys.SendDictionaryAndkeys,
        DisplayIndex = 10,
        AutomationId = "SendDictionaryAndkeysToolBarButton",
        ParameterType = CommandParameterType.Collection,
        IsToolBarCommand = false)]
    [DefaultContextMenuCommand(
        typeof(WorkstationDto),
        CommandKeys.SendDictionaryAndkeys,
        DisplayIndex = 3,
        AutomationId = "SendDictionaryAndkeysContextMenuItem",
        AddSeparatorAfterSelf = true,
        ParameterType = CommandParameterType.Collection,
        IsToolBarCommand = false)]
    [DefaultCommand(
        typeof(WorkstationDto),
        CommandKeys.SendDictionaryAndkeys,
        DisplayIndex = 11,
        AutomationId = "SendDictionaryAndkeysToolBarButton",
        ParameterType = CommandParameterType.Collection,
        IsToolBarCommand = false)]
    public class SendDictionaryAndKeyUpdatesToSelectedNodesCommand : CheckConflictsCommand
    {
        /// <summary>Запрашиваемые статусы состояния обновленных схем</summary>
        private readonly SummaryKeyInfoState[] statuses =
            {
                SummaryKeyInfoState.ReadyToSend,
                SummaryKeyInfoState.NotAccepted,
                SummaryKeyInfoState.CannotBeAccepted,
                SummaryKeyInfoState.Sent,
                SummaryKeyInfoState.NotFormed
            };

        /// <summary>
        /// Отбранные для отправки словарей и ключей обновлений узлы сети
        /// </summary>
        private IEnumerable<NetworkNodeDto> itemsList;

        /// <summary>
        /// Resultant network nodes to send
        /// </summary>
        private List<NetworkNodeDto> itemsToSend;
        
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SendDictionaryAndKeyUpdatesToSelectedNodesCommand"/>
        /// </summary>
        public SendDictionaryAndKeyUpdatesToSelectedNodesCommand()
        {
            // These conflict kinds are set on the base command's ConflictsToExclude list when the
            // command is built, so the setting is in place before any run.
            this.ConflictsToExclude = new[]
                {
                    ConflictTypeNumber.RcuNotSuportedCommands,
                    ConflictTypeNumber.ApplicationMayBreak,
                    ConflictTypeNumber.IdleTimeParameterNotSupported,
                    ConflictTypeNumber.LowControllerMemory,
                    ConflictTypeNumber.UpdateKeyTimeInThePastParameterNotSupported
                };
        }

        /// <summary>
        /// Выполнение команды.
        /// </summary>
        /// <param name="parameter">Параметры команды</param>
        protected override void ExecuteCommand(object parameter)
        {
            // The parameter must be an ICollectionViewModel, which matches the Collection
            // parameter type in the attributes; any other object gives null here and the next line
            // throws.
            var collectionViewModel = parameter as ICollectionViewModel;
            // This is kept as the full selection so that SendDictionaries can compare its count
            // with the nodes actually sent.
            this.itemsList = collectionViewModel.SelectedItems.Cast<NetworkNodeDto>();
            // Only nodes in one of the allowed states are kept; for example, with five nodes
            // selected and three of them in ReadyToSend or Sent, three nodes remain.
            this.itemsToSend = collectionViewModel.SelectedItems.Cast<NetworkNodeDto>().Where(
                networkNodeDtoModel => this.statuses.Contains(networkNodeDtoModel.SummaryKeyInfoState)).ToList();
            // When no node qualifies, the user gets a close-only message and the command stops
            // before any conflict check is requested.
            if (!this.itemsToSend.Any())
            {
                var messageBoxViewModel = new MessageBoxViewModel
                {
                    IsCancelButtonVisible = false,
                    IsNoButtonVisible = true,
                    IsExpanded = true,
                    IsYesButtonVisible = false,
                    Caption = Resources.SendDictionaryAndKey,
                    NoButtonText = Resources.close,
                    Message = Resources.SendingDictionaryAndkeysNetworkNodesCanNotBe
                };
                CustomMessageBox.Show(messageBoxViewModel, 400);
                return;
            }
            
            base.ExecuteCommand(parameter);
        }

        /// <summary>Обработка ответа на запрос проверки конфликтов</summary>
        /// <param name="sender">отправитель</param>
        /// <param name="args">параметры</param>
        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            // Events from other requests, other operation types or unfinished work are ignored, so
            // only this command's own completed conflict check goes on to sending.
            if (args.RequestId == this.requestId && args.WorkState == WorkState.WorkCompleted
                && args.OperationType == LongRunningOperationType.CheckConflicts)
            {
                this.OnOperationDone();
                // The conflicts are turned into a list so that the same set can be checked, shown
                // in the dialog and passed to SendDictionaries.
                var conflicts = this.GetConflicts().ToList();
                if (conflicts.Any())
                {
                    var viewModel = new ConflictsDialogPageViewModel(ConflictCheckType.Dictionary, ConflictCheckReasonType.DictionarySend);
                    ((ConflictsViewModel)viewModel.ContextView).InitConflicts(conflicts);

                    var dialog = this.DialogService.CreateDialog(viewModel);
                    var dialogResult = dialog.ShowDialog(viewModel);
                    // The dialog result is a nullable bool; closing or cancelling gives false or
                    // null, and then nothing is sent.
                    if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
                    {
                        this.SendDictionaries(conflicts);
                    }
                }
                else
                {
                    // With no conflicts an empty list is passed on, so no node is removed for
                    // conflicts.
                    this.SendDictionaries(conflicts);
                }              
            }
        }

        /// <summary>
        /// Send dictionaries and key updates
        /// </summary>
        /// <param name="conflicts">
        /// Conflicts
        /// </param>
        private void SendDictionaries(List<ConflictDto> conflicts)
        {
            // The ids come from the conflicts that ConflictsViewModel treats as blocking; other
            // conflicts leave their node in the send list.
            IEnumerable<int> conflictNodesIds = ConflictsViewModel.GetNodesIdsWithBlockingConflict(conflicts);

            // only non-conflict nodes are considered
            this.itemsToSend = this.itemsToSend.Where(item => !conflictNodesIds.Contains(item.Id)).ToList();

            // If every remaining node had a blocking conflict, the same message as in
            // ExecuteCommand is shown and nothing is sent.
            if (!this.itemsToSend.Any())
            {
                var messageBoxViewModel = new MessageBoxViewModel
                {
                    IsCancelButtonVisible = false,
                    IsNoButtonVisible = true,
                    IsExpanded = true,
                    IsYesButtonVisible = false,
                    Caption = Resources.SendDictionaryAndKey,
                    NoButtonText = Resources.close,
                    Message = Resources.SendingDictionaryAndkeysNetworkNodesCanNotBe
                };
                CustomMessageBox.Show(messageBoxViewModel, 400);
                return;
            }

            var messageBoxViewModels = new SendDictionaryAndKeyUpdatesMessageBoxViewModel();
            // A count message is set only when some selected nodes were dropped; for example, with
            // five nodes selected and two sent, the text names 2 together with the plural form
            // GetPlural picks for that count. When no node was dropped, the view model keeps its
            // own message.
            if (this.itemsList.Count() > this.itemsToSend.Count)
            {
                messageBoxViewModels.Message = string.Format(
                    Resources.SendDictionaryAndkeysWillBeSentTo, 
                    this.itemsToSend.Count, 
                    LocalizationManager.Current.GetPlural(this.itemsToSend.Count, Resources.NetorkNodePlural));
            }

            var result = CustomMessageBox.Show(messageBoxViewModels, 350);
            // Nothing is sent unless the user confirms with a true result.
            if (result.GetValueOrDefault() && result.HasValue)
            {
                // One request carries the update time and delay chosen in the dialog, and these
                // apply to every node in it.
                var requests = new DictionaryRequest
                {
                    UpdateTime = messageBoxViewModels.UpdateTime, 
                    DelayUpdate = messageBoxViewModels.DelayUpdate
                };

                // Each node is copied into a DictionaryNodeDto, with its DomainType stored as
                // DomainModel.
                requests.AddRange(this.itemsToSend.Select(x => new DictionaryNodeDto
                    {
                        Id = x.Id,
                        Name = x.Name,
                        InnerNetworkIdentifier = x.InnerNetworkIdentifier, 
                        DomainModel = x.DomainType
                    }));

                // All the remaining nodes go to the service in this single call.
                this.Service.SendDictionariesAndKeysToNetworkNodes(requests);
            }
        }
    }
}
