/*
 * Shows the terminal server connection settings held by the terminal wrapper and offers add, edit,
 * set-default and delete commands on them. Each command edits TerminalWrapper.ServerSettings
 * directly and then sets NeedsRefresh so the list is reloaded through the data loader registered
 * in the constructor. Add and edit open a modal dialog built by CreateDialogPageViewModel around a
 * TerminalPropertiesMainViewModel. Edit works on a copy, so a cancelled dialog leaves the list
 * unchanged. The default flag, stored in IsDefaultServer as "on" or "off", goes to the first entry
 * added and to the entry chosen by the default command. A delete that leaves no default passes the
 * flag to the first remaining entry.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Terminal;
    using Lantevan.WinNcc.UICommon.Commands;
    using Lantevan.WinNcc.UICommon.Dialogs;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

    /// <summary>
    ///     Параметры присоединения терминалов.
    /// </summary>
    public class TerminalConnectionParametersViewModel : CollectionViewModelBase<TerminalServerSettings, TerminalServerSettingsInListViewModel>
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="TerminalConnectionParametersViewModel" /> class.
        /// </summary>
        /// <param name="context">
        ///     Модель данных.
        /// </param>
        public TerminalConnectionParametersViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            // Single selection fits the commands, which act only on SelectedItem.
            this.ViewModelTemplate = "TerminalCollectionsTemplate";
            this.SelectionMode = DataGridSelectionMode.Single;
            // The loader gets a lambda, so it reads TerminalWrapper, that is Context.Proxy, each
            // time it loads rather than once at construction.
            this.AddDataLoader(new TerminalServerSettingsDataLoader(() => this.TerminalWrapper));
            this.InitCommands();
            this.IsVisible = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets the terminal wrapper.
        /// </summary>
        /// <value>
        ///     The terminal wrapper.
        /// </value>
        public TerminalWrapper TerminalWrapper
        {
            get
            {
                // Every command reads and changes ServerSettings through this proxy.
                return this.Context.Proxy;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Gets the hash.
        /// </summary>
        /// <returns> Хэш. </returns>
        public override string GetHash()
        {
            // Returns the same fixed string on every call, so all instances share one hash.
            return "{5FA20822-E15D-4F84-8681-CF96621B0734}";
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Создать отображающую модель для модели.
        /// </summary>
        /// <param name="model">Модель.</param>
        /// <returns>Отображающая модель для модели.</returns>
        protected override TerminalServerSettingsInListViewModel CreateViewModelForObject(TerminalServerSettings model)
        {
            // Each settings entry gets its own row view model.
            return new TerminalServerSettingsInListViewModel(model);
        }

        /// <summary>
        ///     Подготовить событие об обновлении модели.
        /// </summary>
        /// <returns>Аргументы события об обновлении модели.</returns>
        protected override CollectionUpdatedEventArgs PrepareUpdateEvent()
        {
            // The event arguments carry only their defaults.
            return new CollectionUpdatedEventArgs();
        }

        private DialogPageViewModel CreateDialogPageViewModel(TerminalServerSettings terminalServerSettings)
        {
            // The lambda captures the given instance, so the dialog's pages edit that object in
            // place; the context's Id is passed on as the network node id.
            var view = new TerminalPropertiesMainViewModel(() => terminalServerSettings, this.Context.Value.Id);
            // Fixed 600 by 490 window with no resizing and no minimize or maximize buttons.
            var result = new DialogPageViewModel
                {
                    Size = new Size(600, 490),
                    SizeToContent = SizeToContent.Manual,
                    CanResize = false,
                    ShowMaximizeButton = false,
                    ShowMinimizeButton = false,
                    ContextView = view,
                    DialogTitle = Resources.ServerConnectionParams2
                };

            // OK stays disabled while any page reports validation errors.
            result.OkCommand.CanExecuteDelegate = o => !view.HasValidationErrors();
            // A user name is required only when a password is set. On success the dialog closes
            // with DialogResult true if the command parameter is the window. Otherwise a message
            // box explains the rule and the dialog stays open.
            result.OkCommand.ExecuteDelegate = o =>
                {
                    if (view.IsUserValid())
                    {
                        var window = o as Window;
                        if (window != null)
                        {
                            window.DialogResult = true;
                        }
                    }
                    else
                    {
                        var messageBoxModel = new MessageBoxViewModel
                        {
                            YesButtonText = Resources.Ok,
                            IsNoButtonVisible = false,
                            Caption = Resources.ServerConnectionParams2,
                            Message = Resources.NameAndPasswordMustBeSet
                        };
                        CustomMessageBox.Show(messageBoxModel);
                    }
                };

            return result;
        }

        private void EnshureDefaultServer()
        {
            // An empty list needs no default.
            if (this.TerminalWrapper.ServerSettings.Count == 0)
            {
                return;
            }

            // If no entry is marked "on", the first becomes default; deleting the default of three
            // entries, for example, makes the first of the remaining two the default.
            if (!this.TerminalWrapper.ServerSettings.Any(x => x.IsDefaultServer == "on"))
            {
                this.TerminalWrapper.ServerSettings.First().IsDefaultServer = "on";
            }
        }

        private void InitCommands()
        {
            this.Commands.Add(
                new DelegateCommand
                    {
                        Name = Resources.add3,
                        ExecuteDelegate = o =>
                            {
                                // получение модели
                                var model = new TerminalServerSettings();

                                // открытие диалога создания параметра
                                var dvm = this.CreateDialogPageViewModel(model);
                                // The new blank settings object joins the list only if the dialog
                                // returned true; a cancelled dialog discards it.
                                var dialogService = new DialogService();
                                var dialogResult = dialogService.ShowDialog(dvm) == true;
                                if (dialogResult)
                                {
                                    this.TerminalWrapper.ServerSettings.Add(model);
                                    if (this.TerminalWrapper.ServerSettings.Count == 1)
                                    {
                                        // The first entry added to an empty list becomes the
                                        // default server.
                                        this.TerminalWrapper.ServerSettings[0].IsDefaultServer = "on";
                                    }

                                    // Makes the collection reload from the wrapper so the change
                                    // shows in the list.
                                    this.NeedsRefresh = true;
                                }
                            }
                    });

            this.Commands.Add(
                new DelegateCommand
                    {
                        Name = Resources.Edit6,
                        ExecuteDelegate = o =>
                            {
                                // SelectedItem is set here because CanExecuteDelegate requires it.
                                var selectedSettings = this.SelectedItem.GetContext<TerminalServerSettings>();

                                // создание "копии" модели
                                var model = (TerminalServerSettings)selectedSettings.Value.GetCopy();

                                // открытие диалога создания параметра
                                var dvm = this.CreateDialogPageViewModel(model);
                                var dialogService = new DialogService();
                                // On OK the entry with the same Id is removed and the edited copy
                                // is added with Add, rather than written into the old object; on
                                // cancel the copy is dropped and the original is untouched.
                                if (dialogService.ShowDialog(dvm) == true)
                                {
                                    var old =
                                        this.TerminalWrapper.ServerSettings.FirstOrDefault(set => set.Id == selectedSettings.Value.Id);
                                    this.TerminalWrapper.ServerSettings.Remove(old);
                                    this.TerminalWrapper.ServerSettings.Add(model);
                                    this.NeedsRefresh = true;
                                }
                            },
                        CanExecuteDelegate = o => this.SelectedItem != null
                    });

            this.Commands.Add(
                new DelegateCommand
                    {
                        Name = Resources.Default2,
                        ExecuteDelegate = o =>
                            {
                                var selectedSettings = this.SelectedItem.GetContext<TerminalServerSettings>();
                                // Every entry is switched off first, so only the selected one ends
                                // up "on".
                                foreach (var terminalServerSettingse in this.TerminalWrapper.ServerSettings)
                                {
                                    terminalServerSettingse.IsDefaultServer = "off";
                                }

                                selectedSettings.Value.IsDefaultServer = "on";
                                this.NeedsRefresh = true;
                            },
                        CanExecuteDelegate = o => this.SelectedItem != null
                    });

            this.Commands.Add(
                new DelegateCommand
                    {
                        Name = Resources.delete2,
                        ExecuteDelegate = o =>
                            {
                                var selectedSettings = this.SelectedItem.GetContext<TerminalServerSettings>();

                                // Only the delete button yields true; cancelling or closing leaves
                                // the list as it is.
                                var result = CustomMessageBox.Show(
                                    new MessageBoxViewModel
                                    {
                                        YesButtonText = Resources.delete,
                                        IsNoButtonVisible = false,
                                        IsCancelButtonVisible = true,
                                        Caption = Resources.ServerConnectionParams,
                                        Message = Resources.SelectedServerConnectionParamsWillBeRemoved
                                    });

                                if (result == true)
                                {
                                    this.TerminalWrapper.ServerSettings.Remove(selectedSettings.Value);
                                    // The default is reassigned after the removal, so a deleted
                                    // default passes to the first remaining entry; the wrapper is
                                    // then marked as changed.
                                    this.EnshureDefaultServer();
                                    this.TerminalWrapper.SetDirty();
                                    this.NeedsRefresh = true;
                                }
                            },
                        CanExecuteDelegate = o => this.SelectedItem != null
                    });
        }

        #endregion
    }
}
