/*
 * Presents the editable, counted list of system users and watches domain events for user
 * deletions. The constructor configures the view, sets a query over system users and calls
 * Refresh, then attaches actions and commands and stores the id of the current user from
 * service.GetCurrentUser. When an event batch arrives, OnEventsOccured collects the ids of deleted
 * system users. If the current user's id is among them, ProcessDeletedUser shows a notice and
 * shuts the application down. Non-null batches then go on to the base handler.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    ///     Модель списка пользователей.
    /// </summary>
    public class SystemUserListViewModel : CountedCollectionViewModel<SystemUserDto, QueryObject>
    {
        /// <summary>
        /// Read from resources once for the type and returned by Name.
        /// </summary>
        private static readonly string Header = Resources.Accounts;
        /// <summary>
        /// Stays 0 when GetCurrentUser returns null; a deletion then matches only if an event lists
        /// id 0.
        /// </summary>
        private readonly int currentSystemUserId;

        public SystemUserListViewModel()
            : base(ContextFactory.GetCopyContext())
        {
            HelpTopicIdentifier = "User_Accounts.htm";
            SelectionMode = DataGridSelectionMode.Extended;
            ViewModelTemplate = "CommandCollectionTemplate";
            Icon = ResourceHelper.GetResource<ImageSource>("imgSystemUser");
            ReadOnly = false;

            QueryOfDefaultDataLoader = new QueryObject(DomainModel.SystemUser);
            Refresh();

            IsSelected = true;
            Actions = SystemUserActions.Create(this);
            Commands = new List<ICommand>(UICommandManager.SystemUsersCommands);
            ShowItemsContextMenu = true;
            // The current user is fetched only after Refresh has run, so currentSystemUserId still
            // holds 0 during that first load.
            var currentSystemUser = service.GetCurrentUser();
            if (currentSystemUser!=null)
	            currentSystemUserId = currentSystemUser.Id;
        }

        public override string Name
        {
            get { return Header; }
        }

        /// <summary>
        /// Действия при удалении admin-пользователей, данные клиенты должны быть закрыты.
        /// </summary>
        /// <param name="systemUsersId">Коллекция Id system users</param>
        private void ProcessDeletedUser(IEnumerable<int> systemUsersId)
        {
            // For example, with deleted ids [5, 12] and current id 12 the notice is shown and the
            // application closes; with [5] nothing happens.
            if (systemUsersId.Contains(currentSystemUserId))
            {
                var dialog = new MessageBoxViewModel
                {
                    ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
                    IsYesButtonVisible = true,
                    YesButtonText = Resources.Ok,
                    IsCancelButtonVisible = false,
                    IsNoButtonVisible = false,
                    Caption = Resources.NccTitle,
                    Message = Resources.YourAccountWasDeletedByAdmin,
                    Description = Resources.SessionWillBeEnded,
                    ShowAdditionalInfoInExpander = false,
                    ShowAdditionalInfo = true
                };

                CustomMessageBox.Show(dialog, 400d);
                // Closing the whole application ends the session of an account that no longer
                // exists.
                System.Windows.Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Обрабатывает событие об изменении, в пуле событий идентификаторов системы.
        /// </summary>
        /// <param name="sender">Событий издатель.</param>
        /// <param name="args">Аргументы события.</param>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // A null batch returns early, so neither the deletion check nor the base handler runs.
            if (args==null)
            {
                return;
            }
            //Получаем все объекты которые были удалены.
            var deletedSystemUsersId = args.EventsData.OfType<CompositeObjectEventData>()
                .Where(arg => arg.EntityType == DomainModel.SystemUser
                              && arg.EventType == DomainEventType.Deleted)
                              .SelectMany(arg => arg.ObjectIdentifiers)
                              .ToList();
            // ToList evaluates the query once, so Count and the later Contains do not repeat it.
            // For example, two SystemUser Deleted events with ids [3] and [7, 9] give [3, 7, 9].
            if (deletedSystemUsersId.Count > 0)
            {
                ProcessDeletedUser(deletedSystemUsersId);
            }

            // The base handler runs after the deletion check, even when Shutdown has just been
            // called.
            base.OnEventsOccured(sender, args);
        }
    }
}
