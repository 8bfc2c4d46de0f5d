/*
 * Deletes the user-to-division registrations selected in a collection view whose context object is
 * either a user or a division. The confirmation texts are chosen by the DomainType of that
 * context. The dialog caption is the current command context's name when one is set. The dialog's
 * DeleteUserDivisionLink option decides whether the single delete request carries
 * ActionParameter.DeleteUserDivisionLink. The request id is stored in requestId; a blocked
 * interface shows a notice instead.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.Properties;
using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда для удаления регистраций пользователей в подразделениях.
    /// </summary>
    public class DeleteUserRegistrationCommand : CommandWithBusyIndication
    {
        public DeleteUserRegistrationCommand()
        {
            ParameterType = CommandParameterType.Collection;
        }

        protected override void ExecuteCommand(object parameter)
        {
            var viewModel = parameter as ICollectionViewModel;
            // This name becomes the dialog caption. When it is null or empty, the generic
            // DeletingLinks caption is used instead.
            var tabName = CommandContext.Name;

            var messageText = null as string;
            var deleteLinkMessageText = null as string;
            // The two checks choose the message pair for a User context or a Division context. For
            // any other domain type, both texts stay null.
            if (viewModel.GetContext<BaseDto>().Value.DomainType == DomainModel.User)
            {
                messageText = Resources.UserWillBeDeletedFromSelectedGroups;
                deleteLinkMessageText = Resources.DeleteUserWithDivisionsLinks;
            }

            if (viewModel.GetContext<BaseDto>().Value.DomainType == DomainModel.Division)
            {
                messageText = Resources.SelectedUsersWillBeDeletedFromDivisions;
                deleteLinkMessageText = Resources.DeleteUsersWithDivisionLinks;
            }

            var viewModelMessageBoxResult = new DeleteUserRegistrationOptionsViewModel
                                                                   {
                                                                       Caption = string.IsNullOrEmpty(tabName) ? Resources.DeletingLinks : tabName,
                                                                       Message = messageText,
                                                                       DeleteLinksMessage = deleteLinkMessageText,
                                                                       ShowAdditionalInfo = true
                                                                   };

            var result = CustomMessageBox.Show(viewModelMessageBoxResult, 400);
            // Any result other than an explicit true leaves the registrations untouched.
            if (result != true)
            {
                return;
            }

            if (!ClientGlobalParams.IsInterfaceBlocked)
            {
                CommandContext.Cursor = Cursors.Wait;
                StartOperation();

                // The option is read from the dialog model after it closes. When it is unset, the
                // request carries ActionParameter.None.
                var actionFlags = viewModelMessageBoxResult.DeleteUserDivisionLink ? ActionParameter.DeleteUserDivisionLink
                                                                                    : ActionParameter.None;

                // Each selected item is cast to UserDivisionRegistrationDto, and Cast throws when
                // the list is built if any item is of another type.
                var objects = viewModel
                    .SelectedItems
                    .Cast<UserDivisionRegistrationDto>()
                    .Select(selectedRegistration => selectedRegistration)
                    .ToList();
                requestId = Service.DeleteObjects(objects, actionFlags);
            }
            else
            {
                ShowMessageBoxAboutBlockedUI();
            }
        }
    }
}
