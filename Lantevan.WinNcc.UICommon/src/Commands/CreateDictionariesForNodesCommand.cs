/*
 * Lets the user create dictionaries for selected coordinators and workstations, but only after a
 * conflict check. ExecuteCommand stores the selection and hands off to the inherited conflict
 * check. OnProgressChanged waits for that check's completion event, shows any conflicts in a
 * dialog, then calls CreateDictionariesForNodes. That method narrows the stored selection to nodes
 * whose summary key info is not formed and which have no blocking conflict, asks for confirmation,
 * and sends one CreateDictionariesRequest with their ids. The selectedItems field carries the
 * selection across the wait, so ExecuteCommand must run before the completion event is handled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.EventHandling.Common;
using System.Linq;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Conflicts;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда формирования словарей для сетевых узлов контекстного меню координатора.
    /// </summary>
    [DefaultContextMenuCommand(typeof(CoordinatorDto), "createDictionaries", AutomationId = "CreateCoordinatorDictionariesContextMenuItem", DisplayIndex = 3, ParameterType = CommandParameterType.Collection)]
    /// <summary>
    /// Команда формирования словарей для сетевых узлов панели инструментов сетевого координатора.
    /// </summary>
    [DefaultCommand(typeof(CoordinatorDto), "createDictionaries", AutomationId = "CreateCoordinatorDictionariesToolBarButton", DisplayIndex = 10, ParameterType = CommandParameterType.Collection, IsToolBarCommand = false)]
    /// <summary>
    /// Команда формирования словарей для сетевых узлов контекстного меню рабочей станции.
    /// </summary>
    [DefaultContextMenuCommand(typeof(WorkstationDto), "createDictionaries", AutomationId = "CreateCoordinatorDictionariesContextMenuItem", DisplayIndex = 2, ParameterType = CommandParameterType.Collection, IsToolBarCommand = false)]
    /// <summary>
    /// Команда формирования словарей для сетевых узлов панели инструментов рабочей станции.
    /// </summary>
    [DefaultCommand(typeof(WorkstationDto), "createDictionaries", AutomationId = "CreateWorkstationDictionariesToolBarButton", DisplayIndex = 11, ParameterType = CommandParameterType.Collection, IsToolBarCommand = false)]
    public class CreateDictionariesForNodesCommand : CheckConflictsCommand

    {
        /// <summary>
        /// Selection captured by ExecuteCommand and read later by CreateDictionariesForNodes. If
        /// execution stops at the blocked-interface check, it keeps whatever value it had before.
        /// </summary>
        private IList selectedItems;

        public CreateDictionariesForNodesCommand()
        {
            // Sets the inherited ConflictsToExclude list to the two conflict types
            // NccHasNoSummaryKeysInBase and NodeHasNoKeyInBase.
            ConflictsToExclude = new[]
            {
                ConflictTypeNumber.NccHasNoSummaryKeysInBase,
                ConflictTypeNumber.NodeHasNoKeyInBase,
            };
        }


        /// <summary>
        /// Выполнение логики команды.
        /// </summary>
        protected override void ExecuteCommand(object parameter)
        {
            if (ClientGlobalParams.IsInterfaceBlocked)
            {
                ShowMessageBoxAboutBlockedUI();
                return;
            }

            // The selection is stored before the base check starts. The check's result arrives
            // later through OnProgressChanged, which no longer has the parameter.
            selectedItems = (parameter as ICollectionViewModel).SelectedItems as IList;

            base.ExecuteCommand(parameter);
        }

        /// <summary>
        /// Обработчик изменения прогресса операции.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="args">Объект, содержащий параметры метода.</param>
        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            // Only the completion event of this command's own conflict check counts. Progress
            // events for other requests, unfinished states or other operation types are ignored.
            var finished = args.RequestId == requestId
                && args.WorkState == WorkState.WorkCompleted
                && args.OperationType == LongRunningOperationType.CheckConflicts;

            if (!finished)
                return;


            OnOperationDone();
            // Materialised once with ToList, so the list shown in the dialog is the same one
            // passed on for filtering.
            var conflicts = GetConflicts().ToList();
            if (conflicts.Any())
            {
                var vm = new ConflictsDialogPageViewModel(ConflictCheckType.Dictionary, ConflictCheckReasonType.DictionaryCreate);
                ((ConflictsViewModel)vm.ContextView).InitConflicts(conflicts);

                var wnd = DialogService.CreateDialog(vm);
                var dialogResult = wnd.ShowDialog(vm);
                // Only an explicit true from the conflicts dialog continues. False or null ends
                // here without creating anything.
                if (dialogResult == true)
                    CreateDictionariesForNodes(conflicts);
            }
            else
            {
                // With no conflicts the empty list goes through, so no node is left out as
                // conflicting.
                CreateDictionariesForNodes(conflicts);
            }
        }

        /// <summary>
        /// Создаем словари для сетевых узлов
        /// </summary>
        /// <param name="conflicts">Найденные конфликты.</param>
        private void CreateDictionariesForNodes(IEnumerable<ConflictDto> conflicts)
        {
            // Ids of nodes that carry a blocking conflict. These nodes are dropped from the
            // request even when the user accepted the conflicts dialog.
            var conflictNodesIds = ConflictsViewModel.GetNodesIdsWithBlockingConflict(conflicts);
            var nullKeyInCoordStatus = SummaryKeyInfoState.NotFormed;
            Func<NetworkNodeDto, bool> nodesWithNullKeyInCoordStatus = node => node.SummaryKeyInfoState == nullKeyInCoordStatus;

            // Every selected item must be a NetworkNodeDto, since Cast throws on any other type.
            // For example, a selection of A (NotFormed, no conflict), B (NotFormed, blocking
            // conflict) and C (another state) yields only A.
            var nonEmptyNodes = selectedItems.Cast<NetworkNodeDto>().Where(nodesWithNullKeyInCoordStatus).Where(x => !conflictNodesIds.Contains(x.Id)).ToList();

            // When filtering leaves nothing, an information box with only a close button is shown
            // and no request is sent.
            if (!nonEmptyNodes.Any())
            {
                var model = new MessageBoxViewModel
                {
                    IsCancelButtonVisible = false,
                    IsYesButtonVisible = false,
                    IsNoButtonVisible = true,
                    IsExpanded = true,
                    Caption = Resources.creationOfDictionaries,
                    NoButtonText = Resources.close,
                    Message = Resources.thereAreNoNodesForWhichDictionariesHaveToBeCreated

                };

                CustomMessageBox.Show(model, 400);

                return;
            }

            var viewModelCreateNormalDictionaries = new MessageBoxViewModel
            {
                IsCancelButtonVisible = false,
                IsNoButtonVisible = true,
                IsExpanded = true,
                Caption = Resources.creationOfDictionaries,
                YesButtonText = Resources.createDictionaries,
                NoButtonText = Resources.cancel,
                Message = Resources.dictionariesWillBeCreatedForSelectedNetworkNodes
            };

            var res = CustomMessageBox.Show(viewModelCreateNormalDictionaries, 400);
            // The request is sent only on an explicit true. Its ids follow the order of the
            // filtered nodes.
            if (res == true)
            {
                var request = new CreateDictionariesRequest();
                request.AddRange(nonEmptyNodes.Select(x => x.Id));

                Service.CreateDictionaries(request);
            }
        }
    }
}
