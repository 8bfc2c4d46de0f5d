/*
 * Lets the user pick another user from the same network as a template and request links for the
 * selected user from it. ExecuteCommand counts the other users in that network and shows a notice
 * if there are none. Otherwise it builds a selection view over the same query and wraps it in a
 * dialog, and on confirmation it sends a LinksByTemplateUserRequest to the service. The request id
 * is kept in requestId, so OnProgressChanged reacts only to the completion of that request's
 * link-by-template operation and then calls OnOperationDone.
 */
using System.Windows.Input;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    ///     Создание связей пользователя
    /// </summary>
    [DefaultContextMenuCommand(typeof(UserDto), "SetLinksTemplate", "CommunicationModel",
        EnabledInReadOnlyMode = false, AddSeparatorAfterSelf = true, IsToolBarCommand = false, DisplayIndex = 10)]
    public class CreateUserLinksByTemplateCommand : CommandWithWaitingIndication
    {
        /// <summary>
        ///     .ctor
        /// </summary>
        public CreateUserLinksByTemplateCommand()
        {
            // All is the starting template type. A caller can change DefaultTemplateType after
            // construction, and each new selection view takes its value.
            DefaultTemplateType = LinkTemplateType.All;
        }

        /// <summary>
        ///     Тип шаблона взаимодействия по умолчанию
        /// </summary>
        public LinkTemplateType DefaultTemplateType { get; set; }

        #region overrieds 

        /// <summary>
        ///     Выполнить команду
        /// </summary>
        /// <param name="parameter">Параметр</param>
        protected override void ExecuteCommand(object parameter)
        {
            // A parameter that is not a UserDto gives null here, and the command then does nothing
            // after the model check.
            var dto = parameter as UserDto;
            var model = ModelsFactory.Create<UserDto>();
            var userModel = ModelsFactory.Create<UserDto>();
            // If no model is registered for UserDto, a warning is logged under the Command
            // category and the command ends.
            if (userModel == null)
            {
                WinNccLogger.WriteWarning(string.Format("Не найдена модель для типа объекта {0}", typeof (UserDto)),
                    "Command");
                return;
            }
            if (dto != null)
            {
                // Selects users of the model's domain type, other than the chosen user, in the
                // chosen user's network. The same query later becomes the view's default data
                // loader, so the count and the list use the same conditions.
                var query = new QueryObject(model.DomainType, false, false);
                query.Filters.AddProperty("Id", dto.Id, FilterOperator.NotEquals);
                query.Filters.AddProperty("Network.Id", dto.NetworkId, FilterOperator.Equals);
                
                // A count of zero means there is no other user to take links from, so a message
                // with only a close button is shown instead of an empty dialog.
                if (Service.GetObjectsCountByQuery(query) == 0)
                {
                    // The caption falls back to the MakingLinks resource when the command context
                    // has no name.
                    var title = CommandContext.Name;
                    var msg = new MessageBoxViewModel
                    {
                        IsYesButtonVisible = false,
                        NoButtonText = Resources.close,
                        Caption = string.IsNullOrEmpty(title) ? Resources.MakingLinks : title,
                        Message = Resources.NoUsersToCopyLinks
                    };
                    CustomMessageBox.Show(msg, 400);
                    return;
                }

                var view = CreateNetworkNodesView(dto, query);
                // The view takes the command's read-only state.
                view.ReadOnly = ReadOnly;
                var page = CreateNetworkNodesPage(view);
                // OK closes the dialog with a positive result only while the client interface is
                // not blocked. Otherwise a message about the blocked interface is shown and the
                // dialog stays open.
                page.OkCommand.ExecuteDelegate = o =>
                {
                    if (!ClientGlobalParams.IsInterfaceBlocked)
                        page.SetDialogResut(true);
                    else ShowMessageBoxAboutBlockedUI();
                };
                // Any result other than true, including null, ends the command without sending a
                // request.
                if (DialogService.ShowDialog(page) != true)
                    return;
                SendRequest(view, dto);
            }
        }

        /// <summary>
        /// Обрабатывает событие уведомления об изменении состояния операции
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="args">Аргументы</param>
        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            // The event is handled only if all three hold: it carries the id of the request sent
            // last, it reports completion, and it is a link-by-template operation. Every other
            // progress event is ignored.
            if (args.RequestId != requestId || args.WorkState != WorkState.WorkCompleted ||
                args.OperationType != LongRunningOperationType.LinkByTemplate) return;
            OnOperationDone();
        }

        #endregion

        /// <summary>
        /// OK is enabled only while at least one item is selected in the view. The status view and
        /// title come from the view and resources.
        /// </summary>
        private static DialogPageViewModel CreateNetworkNodesPage(LinkTemplateSelectionViewModel view)
        {
            var page = new DialogPageViewModel
            {
                ContextView = view,
                OkCommand =
                {
                    Name = Resources.add2,
                    CanExecuteDelegate = param => view.SelectedItemsCount > 0
                },
                StatusView = view.StatusView,
                DialogTitle = Resources.ChooseNetworkObjects
            };
            // Enter and a left double-click are both bound to page.OkCommand, so they run the
            // delegate that ExecuteCommand sets on it.
            view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), page.OkCommand));
            view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), page.OkCommand));
            return page;
        }

        private LinkTemplateSelectionViewModel CreateNetworkNodesView(UserDto model, QueryObject query)
        {
            // The view is built for the source user, loads its rows through the query from
            // ExecuteCommand, and starts with DefaultTemplateType.
            var view = new LinkTemplateSelectionViewModel(model)
            {
                Name = string.Format(model.Name),
                TemplateType = DefaultTemplateType,
                QueryOfDefaultDataLoader = query
            };
            //Устанавливает коллекцию колонок на основе объекта ColumnModelCollection.
            if (SetColumns != null)
                view.SetColumnsDelegate = collection => { SetColumns(view.Columns); };
            // Refresh runs only after the query, the template type and the column delegate are
            // set.
            view.Refresh();
            return view;
        }

        private void LinkObjects(LinksByTemplateUserRequest request)
        {
            // Completion is not returned here; it is matched in OnProgressChanged through the
            // request id stored before this call.
            Service.CreateLinksFromTemplate(request);
        }

        private void SendRequest(LinkTemplateSelectionViewModel view, UserDto model)
        {
            // The template id is the Id of the BaseDto in the selected item's context, so a
            // selected item is required. The OK command's count check guards this before the
            // dialog can close.
            var request = new LinksByTemplateUserRequest
            {
                LinkTemplateType = view.TemplateType,
                UserId = model.Id,
                UserTemplateId = view.SelectedItem.GetContext<BaseDto>().Value.Id
            };
            // Stored before the service call, so a completion event for this request can be
            // recognised in OnProgressChanged.
            requestId = request.RequestId;
            LinkObjects(request);
        }
    }
}
