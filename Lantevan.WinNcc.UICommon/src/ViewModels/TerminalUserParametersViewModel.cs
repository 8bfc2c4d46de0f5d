/*
 * Shows a terminal's user command-line parameters as a single-selection list and lets the user
 * add, edit and delete them through dialogs. A TerminalParametersLoader fills the list. The
 * commands all go through SettingsDelegate, which is called afresh each time, so they act on the
 * current settings object. Each command changes the settings only after OK or confirmation, then
 * sets NeedsRefresh so the list reloads from the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Core.Extensions;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Представление списка параметров командной строки.
    /// </summary>
    public class TerminalUserParametersViewModel : CollectionViewModelBase<TerminalParameter, TerminalParameterInListViewModel>
    {
        /// <summary>
        /// Инициализирует экземпляр класса <see cref="TerminalUserParametersViewModel"/>.
        /// </summary>
        /// <param name="settingsDelegate">
        /// Делегат, возвращающий настройки терминала.
        /// </param>
        public TerminalUserParametersViewModel(Func<TerminalSettingsBase> settingsDelegate)
            : base(ContextFactory.GetCopyContext(), null)
        {
            ViewModelTemplate = "TerminalCollectionsTemplate";
            // Edit and Delete act on the single SelectedItem.
            SelectionMode = DataGridSelectionMode.Single;

            SettingsDelegate = settingsDelegate;

            Name = Resources.Users3;

            // The loader gets the same delegate, so the list is built from the same settings the
            // commands change.
            AddDataLoader(new TerminalParametersLoader(settingsDelegate));

            IsVisible = true;

            InitCommands();
        }

        /// <summary>
        /// Получает делегат, возвращающий настройки терминала.
        /// </summary>
        public Func<TerminalSettingsBase> SettingsDelegate { get; private set; }

        /// <inheritdoc />
        public override string GetHash()
        {
            // Returns the same fixed string for every instance, independent of the list's
            // contents.
            return "{3C54E384-8E15-4C6A-882B-AF8A54B9944C}";
        }

        /// <inheritdoc />
        protected override TerminalParameterInListViewModel CreateViewModelForObject(TerminalParameter model)
        {
            return new TerminalParameterInListViewModel(model);
        }

        /// <inheritdoc />
        protected override CollectionUpdatedEventArgs PrepareUpdateEvent()
        {
            return new CollectionUpdatedEventArgs();
        }

        /// <summary>
        /// Создает модель представления для страницы диалога с предопределенными настройками.
        /// </summary>
        /// <param name="parameter">Параметр.</param>
        /// <returns>Модель представления для страницы диалога.</returns>
        private DialogPageViewModel CreateDialogPageViewModel(TerminalParameter parameter)
        {
            // The row view model is given the current settings' restricted user parameters along
            // with the parameter it edits in place.
            var view = new TerminalParameterInListViewModel(parameter, SettingsDelegate().GetRestrictedUserParameters()) { ViewModelTemplate = "TermminalParameterTemplate" };
            // The title depends on the runtime type of the settings: a session parameter for
            // TerminalSettings, a connection parameter for any other TerminalSettingsBase.
            var dialogPage = new DialogPageViewModel
            {
                Size = new Size(320, 145),
                SizeToContent = SizeToContent.Manual,
                CanResize = false,
                ShowMaximizeButton = false,
                ShowMinimizeButton = false,
                ContextView = view,
                DialogTitle = SettingsDelegate() is TerminalSettings ? Resources.UsersSessionParameter : Resources.UsersConnectionParameter,
            };

            // OK stays disabled while there are validation errors or nothing has changed, so OK
            // cannot be pressed on an existing parameter that was reopened and left unedited.
            dialogPage.OkCommand.CanExecuteDelegate = o => !view.GetValidationErrors().Any() && view.IsModified();
            dialogPage.OkCommand.ExecuteDelegate = arg =>
            {
                // A parameter counts as a duplicate only if both its name and its value match an
                // existing user parameter; the same name with a different value passes. On a
                // duplicate no DialogResult is set, so the dialog stays open.
                if (SettingsDelegate().UserParameters.Any(x => x.Name == parameter.Name && x.Value == parameter.Value))
                {
                    CustomMessageBox.Show(Resources.ParameterWithThisValueAlreadyExists);
                    return;
                }

                ((Window)arg).DialogResult = true;
            };

            return dialogPage;
        }

        /// <summary>
        /// Инициализирует команды для пользовательских параметров.
        /// </summary>
        private void InitCommands()
        {
            Commands.Add(new DelegateCommand
            {
                Name = Resources.add3,
                ExecuteDelegate =
                    obj =>
                        {
                            // The dialog writes into this fresh parameter. It reaches the settings
                            // through SetUserParameter only if the dialog returns true; a null
                            // result counts as cancel.
                            var param = new TerminalParameter();
                            var dialogPage = CreateDialogPageViewModel(param);
                            var dialog = new DialogService();
                            var result = dialog.ShowDialog(dialogPage);
                            if (result ?? false)
                            {
                                SettingsDelegate().SetUserParameter(param);
                                NeedsRefresh = true;
                            }
                        }
            });

            // Edit and Delete are enabled only while a row is selected. Add is always enabled.
            Commands.Add(new DelegateCommand
            {
                Name = Resources.Edit6,
                ExecuteDelegate =
                    obj =>
                        {
                            var paramToDelete = SelectedItem.GetContext<TerminalParameter>().Value;
                            // The dialog edits a copy of the name and value, so cancelling leaves
                            // the selected parameter unchanged.
                            var tmpParam = new TerminalParameter { Name = SelectedItem.GetContext<TerminalParameter>().Value.Name, Value = SelectedItem.GetContext<TerminalParameter>().Value.Value };
                            var dialogPage = CreateDialogPageViewModel(tmpParam);
                            var dialog = new DialogService();
                            var result = dialog.ShowDialog(dialogPage);
                            if (result ?? false)
                            {
                                // On OK the original is removed from TerminalParameters before the
                                // edited copy is set, and then the list is refreshed.
                                SettingsDelegate().TerminalParameters.Remove(paramToDelete);
                                SettingsDelegate().SetUserParameter(tmpParam);
                                NeedsRefresh = true;
                            }
                        },
                CanExecuteDelegate = obj => SelectedItem != null
            });

            Commands.Add(new DelegateCommand
            {
                Name = Resources.delete2,
                ExecuteDelegate =
                    obj =>
                    {
                        var messageBoxOptions = new MessageBoxViewModel
                        {
                            YesButtonText = Resources.delete,
                            IsNoButtonVisible = false,
                            IsCancelButtonVisible = true,
                            Caption = Resources.ServerConnectionParams2,
                            Message = Resources.SelectedParamsWillBeDeleted
                        };

                        var result = CustomMessageBox.Show(messageBoxOptions, 400);
                        
                        // Deletion asks for confirmation first. A null result, such as from
                        // closing the box, counts as cancel.
                        if (result ?? false)
                        {
                            // Removes the parameter object behind the selected row, taken from its
                            // context.
                            SettingsDelegate().TerminalParameters.Remove(SelectedItem.GetContext<TerminalParameter>().Value);
                            NeedsRefresh = true;
                        }
                    },
                CanExecuteDelegate = obj => SelectedItem != null
            });
        }
        }
}
