/*
 * Edits the aliases held on a user DTO through add, edit and delete commands, each of which opens
 * a dialog or confirmation and then writes its result back through DtoProxy. The UserAliases
 * property builds a fresh UserAliasViewModel wrapper for every alias on each read, so the view
 * updates only when Notify is raised. Incoming events raise the same notification when a composite
 * association event names this object and the alias entity type. Dirty checking looks only at
 * whether "UserAliases" appears in ChangedProperties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель представления редактирования псевдонимов пользователя
    /// </summary>
    public class UserAliasesViewModel : DtoObjectViewModel
    {
        /// <summary>
        /// Инициализирует экземпляр класса <see cref="UserAliasesViewModel"/>
        /// </summary>
        /// <param name="context">Модель, для которой создается представление.</param>
        public UserAliasesViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            ViewModelTemplate = "UserAliasTemplate";
            AddCommand = new DelegateCommand { ExecuteDelegate = OnAddCommand };
            EditCommand = new DelegateCommand { ExecuteDelegate = OnEditCommand, CanExecuteDelegate = OnCanExecuteEdit };
            DeleteCommand = new DelegateCommand { ExecuteDelegate = OnDeleteCommand, CanExecuteDelegate = OnCanExecuteDelete };
            CheckIsDirty = () => ChangedProperties.Any(s => new List<string> { "UserAliases" }.Contains(s));
        }

        /// <summary>
        /// Команда создания псевдонима
        /// </summary>
        public ICommandBase AddCommand { get; set; }

        /// <summary>
        /// Команда удаления псевдонима
        /// </summary>
        public ICommandBase DeleteCommand { get; set; }

        /// <summary>
        /// Команда редактирования псевдонима
        /// </summary>
        public ICommandBase EditCommand { get; set; }

        /// <summary>
        /// Псевдонимы пользователя
        /// </summary>
        public IEnumerable<UserAliasViewModel> UserAliases
        {
            // Each read creates new wrappers, so items selected in the view are not the same
            // instances after a Notify.
            get { return ((IEnumerable<UserAliasDto>)DtoProxy.UserAliases).Select(alias => new UserAliasViewModel(alias)); }
        }

        #region Event Handling

        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // Events that arrive after the context is cleared are ignored, because the check below
            // reads DtoProxy.
            if (Context == null)
            {
                return;
            }

            // One matching event is enough to trigger a refresh, so only the first is taken.
            var compositeEvent = args.EventsData.OfType<CompositeAssociationEventData>().
                FirstOrDefault(x => x.ObjectIdentifiers.Contains(DtoProxy.Id) && x.EntityType == DomainModel.UserAlias);

            if (compositeEvent != null)
            {
                Notify(() => UserAliases);
            }
        }

        #endregion

        #region Command Executions

        private void OnAddCommand(object parameter)
        {
            var dialog = new UserAliasDialogViewModel();

            var model = ModelsFactory.Create<UserAliasDto>();
            var modelView = new UserAliasViewModel(model) { ViewModelTemplate = "UserAliasPresenterTemplate" };

            var userAliases = (IList<UserAliasDto>)DtoProxy.UserAliases;

            // A new alias gets a temporary id. If the smallest existing id is zero or negative it
            // becomes min minus 1: ids 5, -1 and -3 give -4, so unsaved aliases keep distinct ids.
            // If every id is positive, the factory's id stays.
            if (userAliases.Any())
            {
                var min = userAliases.Min(t => t.Id);
                model.Id = min <= 0 ? min - 1 : model.Id;
            }

            // The lambda reads model.Name when it runs, so it checks the name the user typed
            // against every other alias, skipping the one with the same id.
            modelView.CheckUniqueness = () => !userAliases.Any(alias => alias.Name == model.Name && alias.Id != model.Id);

            dialog.ContextView = modelView;
            dialog.DialogTitle = Resources.UserAlias;
            dialog.DialogIcon = "imgUser";
            dialog.CanResize = false;
            dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;

            // The result is a nullable bool, and only an explicit true commits the new alias.
            var result = AddCommand.DialogService.ShowDialog(dialog);
            if (result == true)
            {
                var alias = modelView.Context.Value as UserAliasDto;
                // The alias is added to the list from the proxy, and the list is then assigned
                // back so the change passes through the proxy setter.
                userAliases.Add(alias);

                DtoProxy.UserAliases = userAliases;
            }

            // The view is refreshed even when the dialog is cancelled.
            Notify(() => UserAliases);
        }

        private bool OnCanExecuteDelete(object parameter)
        {
            var selectedAliases = parameter as IList;

            // Delete needs at least one selected item, while edit below needs exactly one.
            return selectedAliases != null && selectedAliases.Count > 0;
        }

        private bool OnCanExecuteEdit(object parameter)
        {
            var selectedAliases = parameter as IList;

            return selectedAliases != null && selectedAliases.Count == 1;
        }

        private void OnDeleteCommand(object parameter)
        {
            var result = CustomMessageBox.Show(Resources.DeleteSelectedAliases, string.Empty, System.Windows.MessageBoxButton.YesNo);
            if (result != true)
            {
                return;
            }

            // The selection is copied into a typed array, so every selected item must be a
            // UserAliasViewModel.
            var aliases = new UserAliasViewModel[((IList)parameter).Count];
            var userAliases = (IList<UserAliasDto>)DtoProxy.UserAliases;

            ((IList)parameter).CopyTo(aliases, 0);

            foreach (var alias in aliases.Select(model => model.Context.Value))
            {
                UserAliasDto range = (UserAliasDto)alias;
                // Aliases are matched by Id rather than by reference, because the wrappers are
                // rebuilt on each read. Ids not found are skipped, and SingleOrDefault throws if
                // two aliases share an id.
                UserAliasDto item = userAliases.SingleOrDefault(x => x.Id == range.Id);

                if (item != null)
                {
                    userAliases.Remove(item);
                }
            }

            DtoProxy.UserAliases = userAliases;

            Notify(() => UserAliases);
        }

        private void OnEditCommand(object parameter)
        {
            // The command can run only with one selected item, which OnCanExecuteEdit enforces.
            var aliasViewModel = (parameter as IList)[0] as UserAliasViewModel;
            var dialog = new UserAliasDialogViewModel();

            var aliasDto = new UserAliasDto
            {
                Name = aliasViewModel.AliasName,
                Id = aliasViewModel.DtoProxy.Id
            };

            // The dialog edits a copy context of a DTO that carries only the name and id, so
            // cancelling leaves the original alias untouched.
            var copyContext = ContextFactory.GetCopyContext(aliasDto);
            var model = new UserAliasViewModel(copyContext)
            {
                ViewModelTemplate = "UserAliasPresenterTemplate",
                CheckUniqueness = () =>
                {
                    IList<UserAliasDto> usersAliases = (IList<UserAliasDto>)DtoProxy.UserAliases;
                    // The alias being edited is excluded from the uniqueness check by its original
                    // id.
                    return !usersAliases.Any(alias => alias.Name == ((UserAliasDto)copyContext.Value).Name && alias.Id != aliasDto.Id);
                }
            };

            dialog.ContextView = model;
            dialog.DialogTitle = Resources.UserAlias;
            dialog.DialogIcon = "imgUser";
            dialog.CanResize = false;
            dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;

            var result = EditCommand.DialogService.ShowDialog(dialog);
            if (result == true)
            {
                // Only the name is written back, through the row's view model, and the proxy list
                // is not reassigned. "UserAliases" is therefore added to ChangedProperties by hand
                // so that CheckIsDirty sees the edit.
                aliasViewModel.AliasName = model.DtoProxy.Name;

                if (!ChangedProperties.Contains("UserAliases"))
                {
                    ChangedProperties.Add("UserAliases");
                }
            }

            Notify(() => UserAliases);
        }

        #endregion
    }
}
