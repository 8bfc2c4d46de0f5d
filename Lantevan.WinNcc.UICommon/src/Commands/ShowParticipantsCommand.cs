/*
 * Opens a modal dialog that lists the participants of a selected journal row. It builds a
 * participant list that cannot be searched or selected, titles it with the event type when the row
 * has one, fills it through a loader created from the row id, and wraps it in a dialog page that
 * has only a close button.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Helpers;
    using Lantevan.WinNcc.UICommon.Comparers;
    using Lantevan.WinNcc.UICommon.Dialogs;
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
    using Lantevan.WinNcc.UICommon.ViewModels.Journals;

    /// <summary>
    /// Команда отображения участников события.
    /// </summary>
    public class ShowParticipantsCommand : CommandBase
    {
        /// <inheritdoc />
        protected override bool CanExecuteCommand(object parameter)
        {
            var selectedItem = parameter as JournalRowDtoProxy;
            return selectedItem != null;
        }

        /// <summary>
        /// Необходимое действие.
        /// </summary>
        /// <param name="parameter">Выбранная запись</param>
        protected override void ExecuteCommand(object parameter)
        {
            // Declared dynamic, so Properties and Id below are resolved at run time; any parameter
            // that is not a JournalRowDtoProxy becomes null, and the command then does nothing.
            dynamic dtoProxy = parameter as JournalRowDtoProxy;
            if (dtoProxy == null)
            {
                return;
            }

            string title = Properties.Resources.participantsOfEvent;
            // Rows without an EventType property keep the generic title; otherwise the event
            // type's resource description is inserted into the second title format.
            if (dtoProxy.Properties.ContainsKey("EventType"))
            {
                title = string.Format(
                    Properties.Resources.participantsOfEvent2,
                    EnumHelper.GetResourceDescription(dtoProxy.Properties["EventType"].GetValue()));
            }

            var eventParticipantListModel =
                new CollectionViewModel<EventParticipantDto>(
                    ContextFactory.GetCopyContext(),
                    typeof(AuditJournalParticipantInListViewModel))
                {
                    Name = title,
                    GetHashStringDelegate = () => "4EB85F83-4892-4E80-95BF-68D778497C4E",
                    IsSearchPanelEnabled = false,
                    IsSelectionEnabled = false
                };
            
            // The loader is created from the row id, cast to int.
            eventParticipantListModel.AddDataLoader(
                new EventParticipantDataLoader((int)dtoProxy.Id));
            
            var page = new DialogPageViewModel
                           {
                               ContextView = eventParticipantListModel,
                           };

            // Only the cancel command stays visible, and it is relabelled as close.
            page.OkCommand.IsVisible = false;
            page.CancelCommand.Name = Properties.Resources.close;

            page.DialogTitle = title;
            // This is the same identifier string that the list's hash-string delegate returns
            // above.
            page.DialogIdentifier = "4EB85F83-4892-4E80-95BF-68D778497C4E";

            page.MinWidth = 600;
            page.MinHeight = 400;

            var dialog = DialogService.CreateDialog(page);
            dialog.ShowDialog(page);
        }
    }
}
