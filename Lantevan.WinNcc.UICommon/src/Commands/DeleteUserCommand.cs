/*
 * Deletes the users selected in a collection view and reports the server's errors and warnings for
 * that deletion in one combined message. The confirmation dialog also offers DeleteSingleNodes,
 * which becomes the ActionParameter.DeleteNetworkNodeOnUser flag on the single delete request. The
 * request id is stored in requestId and also added to the shared RequestIdentifierCache. Server
 * events arrive through OnEventsOccured, and only those with the same request id are examined.
 * Their Error and Warning InformationData messages are joined with line breaks and shown in one
 * dialog with a close button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда для удаления пользователя.
    /// </summary>
    [DefaultCommand(typeof(UserDto), "DeleteUser", "", "",
        AutomationId = "DeleteUserToolBarButton",
        Icon = "imgDelete",
        DisplayIndex = 2,
        ParameterType = CommandParameterType.Collection)]
    [DefaultContextMenuCommand(typeof(UserDto), "delete2", "", "",
        AutomationId = "DeleteUserContextMenuItem",
        Icon = "imgDelete",
        DisplayIndex = 100,
        ParameterType = CommandParameterType.Collection)]
    public class DeleteUserCommand: CommandWithBusyIndication
    {
        public DeleteUserCommand()
        {
            Name = Resources.DeleteUser;
            Icon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgDelete");
            ParameterType = CommandParameterType.Collection;
        }

        protected override void ExecuteCommand(object parameter)
        {
            // DeleteUserOptionsViewModel carries the extra DeleteSingleNodes choice, which is read
            // after the dialog returns.
            var messageBoxModel = new DeleteUserOptionsViewModel
            {
                Caption = Resources.DeletingUsers,
                Message = Resources.SelectedUsersWillBePermanentlyDeleted,
                ShowAdditionalInfo = true
            };

            var result = CustomMessageBox.Show(messageBoxModel, 400);
            if (result != true)
            {
                return;
            }

            // This is reached only after a true result. With the option unset, the request carries
            // ActionParameter.None.
            var actionFlags = messageBoxModel.DeleteSingleNodes ? ActionParameter.DeleteNetworkNodeOnUser : ActionParameter.None;

            var viewModel = parameter as ICollectionViewModel;
            // The selection is copied before the blocked check, so the list is built even in the
            // case where nothing is sent.
            var objects = viewModel.SelectedItems.Cast<BaseDto>().ToList();
            if (!ClientGlobalParams.IsInterfaceBlocked)
            {
                CommandContext.Cursor = System.Windows.Input.Cursors.Wait;
                StartOperation();

                requestId = Service.DeleteObjects(objects, actionFlags);
                // The same id is recorded both in the requestId field and in the shared
                // RequestIdentifierCache collection.
                RequestIdentifierCache.RequestIdentifiers.Add(requestId);
            }
            else
            {
                ShowMessageBoxAboutBlockedUI();
            }
        }

        protected override void OnEventsOccured(object sender, VipNetEventArgs vipNetEventArgs)
        {
            // The base handler runs for every event, before the request id filter below.
            base.OnEventsOccured(sender, vipNetEventArgs);

            // Events belonging to any other request are ignored by the rest of this handler.
            if (requestId != vipNetEventArgs.RequestId)
            {
                return;
            }

            /* При удалении пользователей, от сервера возвращаются сообщения о том, что есть привязанные к пользователям секреты/ АПКШ/ схемы.
             * Сообщения воспринимаются как ошибки и выводятся в виде подробностей об ошибке.
             * Чтобы избежать этой ситуации получаем только данные о сообщениях, обозначающих ошибки.
             * Собираем их в единую коллекцию. Если такие имеются, то выводим одно сообщение с их подробностями.*/
            var errorMessages = GetErrorMessages(vipNetEventArgs);

            // When the matching events hold no Error or Warning messages, no dialog is shown.
            if (errorMessages.Any())
            {
                ShowMessageBox(errorMessages);
            }
        }

        /// <summary>
        /// Агрегирует подробности об ошибках в одно сообщение.
        /// </summary>
        /// <param name="errorMessages">Коллекция сообщений, обозначающих ошибки.</param>
        private static string GetAggregatedInformationMessages(List<InformationData> errorMessages)
        {
            // Aggregate without a seed throws on an empty list, which is why the caller checks
            // Any() first. For example, the messages "A" and "B" become "A" + Environment.NewLine
            // + "B".
            return errorMessages
                .Select(item => item.Message)
                .Aggregate((current, message) => current + Environment.NewLine + message);
        }

        private static List<InformationData> GetErrorMessages(VipNetEventArgs vipNetEventArgs)
        {
            // OfType drops event entries that are not InformationData, and the Where keeps only
            // the Error and Warning types, so other message types are not shown.
            return vipNetEventArgs
                .EventsData
                .OfType<InformationData>()
                .Where(item => (item.MessageType == MessageType.Error) || (item.MessageType == MessageType.Warning))
                .ToList();
        }

        /// <summary>
        /// Показывает сообщение с подробностями об ошибках удаления.
        /// </summary>
        private void ShowMessageBox(List<InformationData> informationMessages)
        {
            // The caption copies the active window's title, or is empty when no window is active.
            var activeWindow = DialogService.GetActiveWindow();
            // The Yes button is hidden and the No button carries the close text. The value
            // returned by Show is not used.
            var messageBoxModel = new MessageBoxViewModel
            {
                IsYesButtonVisible = false,
                NoButtonText = Resources.close,
                Caption = activeWindow != null ? activeWindow.Title : string.Empty,
                Message = GetAggregatedInformationMessages(informationMessages),
            };

            CustomMessageBox.Show(messageBoxModel, 400);
        }
    }
}
