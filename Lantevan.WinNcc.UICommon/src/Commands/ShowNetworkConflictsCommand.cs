/*
 * Runs the base network conflict check and, when the long-running operation completes, shows the
 * result. If any conflict comes back, a conflicts dialog opens; otherwise a message says nothing
 * was found. ConflictGatewayPersetKeysGuids is listed in ConflictsToExclude for the check, and the
 * command can run only once the own network has been created.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Conflicts;

namespace Lantevan.WinNcc.UICommon.Commands
{
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Команда, проверяющая наличие конфликтов.
    /// </summary>
    public class ShowNetworkConflictsCommand : CheckConflictsCommand
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ShowNetworkConflictsCommand"/>.
        /// </summary>
        public ShowNetworkConflictsCommand()
        {

            ConflictsToExclude = new List<ConflictTypeNumber>
                                     {
                                         ConflictTypeNumber.ConflictGatewayPersetKeysGuids,
                                     };
        }

        /// <summary>
        /// Определяет возможность вызова команды проверки конфликтов.
        /// </summary>
        /// <param name="parameter">Класс с параметрами вызова данной команды.</param>
        /// <returns>Возможность вызова команды.</returns>
        protected override bool CanExecuteCommand(object parameter)
        {
            return ClientGlobalParams.IsOwnNetworkCreated;
        }

        /// <summary>
        /// A progress event passes only when it belongs to this request, reports WorkCompleted and
        /// is a CheckConflicts operation; any other event returns.
        /// </summary>
        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            if (args.RequestId != requestId)
            {
                return;
            }

            if (args.WorkState != WorkState.WorkCompleted)
            {
                return;
            }

            if(args.OperationType != LongRunningOperationType.CheckConflicts)
            {
                return;
            }

            // OnOperationDone runs before the results are read, whatever the outcome.
            OnOperationDone();
            // ToList evaluates GetConflicts once, for both the Any test and InitConflicts.
            var conflicts = GetConflicts().ToList();

            if (conflicts.Any())
            {
                // The dialog's ContextView is cast to ConflictsViewModel and filled with the
                // conflicts before the dialog is shown.
                var conflictsViewModel = new ConflictsDialogPageViewModel(ConflictCheckType.Network, ConflictCheckReasonType.None);

                ((ConflictsViewModel)conflictsViewModel.ContextView).InitConflicts(conflicts);

                var dialog = DialogService.CreateDialog(conflictsViewModel);
                dialog.ShowDialog(conflictsViewModel);
            }
            else
            {
                // The message box shows only a Close button.
                var viewModel = new MessageBoxViewModel
                {
                    Caption = Resources.CheckingNetworkConfiguration,
                    YesButtonText = Resources.close,
                    IsNoButtonVisible = false,
                    Message = Resources.NoConflictsOrIncompleteDataWereFound
                };
                CustomMessageBox.Show(viewModel, 400);
            }
        }
    }
}
