/*
 * Lets the user maintain two lists of strings for a terminal's USB device server: device classes
 * and device identifiers. Every change is pushed back into the TerminalServerSettings object that
 * the supplied delegate returns. Each list gets add, edit and delete commands, all built in
 * InitCommands. Add and edit open a modal dialog whose OK button is enabled only when the editor
 * reports a valid, changed value. Confirmed values are lowercased and rejected if they are already
 * in the list. After each accepted change, the settings list is replaced by a fresh copy of the
 * observable collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.ViewModels.Terminal
{
    /// <summary>
	/// Модель настроек сервера списка USB-устройств
	/// </summary>
	public sealed class TerminalUsbDevicesServerSettingsViewModel : BaseViewModel<TerminalServerSettings>
    {
        #region Private constant fields

        /// <summary>
        /// Cap on the class list, checked by the add command.
        /// </summary>
        private const int MaxClasses = 20;

        /// <summary>
        /// Cap on the identifier list, checked by the add command.
        /// </summary>
        private const int MaxDevices = 20;

        #endregion Private constant fields

        #region Constructors

        /// <summary>
        /// The base context is built over null, so the edited data does not live in Context. It
        /// lives in the object returned by settingsDelegate, which is read here to seed both
        /// collections and again after every change.
        /// </summary>
        public TerminalUsbDevicesServerSettingsViewModel(Func<TerminalServerSettings> settingsDelegate)
            : base(new ModelContextBase<TerminalServerSettings>(null))
        {
            ViewModelTemplate = "TermminalUsbDevicesTemplate";

            Name = Resources.UsbDevices;
            
            // The commands can be built before SettingsDelegate is assigned, because their
            // delegates read it only when they execute.
            this.InitCommands();

            this.SettingsDelegate = settingsDelegate;

            // Both collections are copies taken at construction, so they do not track later
            // changes made to the settings lists elsewhere.
            this.UsbClasses = new ObservableCollection<string>(
                this.SettingsDelegate().UsbClasses);

            this.UsbIdentifiers = new ObservableCollection<string>(
                this.SettingsDelegate().UsbIdentifiers);
        }

        #endregion Constructors

        #region Public properties
        /// <summary>
        /// Commands for the class list, in the order add, edit, delete, filled by InitCommands.
        /// </summary>
        public IList<ICommand> DeviceClassesCommands { get; set; }

        /// <summary>
        /// Commands for the identifier list, in the same add, edit, delete order.
        /// </summary>
        public IList<ICommand> IdentifiersCommands { get; set; }

        /// <summary>
        /// Выбранный класс устройств
        /// </summary>
        public string SelectedDevice { get; set; }

        /// <summary>
        /// Выбранный идентификатор устройства
        /// </summary>
        public string SelectedIdentifier { get; set; }

        /// <summary>
        /// Получает делегат для получения настроек сервера USB-устройств
        /// </summary>
        public Func<TerminalServerSettings> SettingsDelegate { get; private set; }

        /// <summary>
        /// Получает список классов USB-устройств
        /// </summary>
        public ObservableCollection<string> UsbClasses { get; private set; }

        /// <summary>
        /// Получает список идентификаторов USB-устройств
        /// </summary>
        public ObservableCollection<string> UsbIdentifiers { get; private set; }
        #endregion Public properties

        #region Private method
        /// <summary>
        /// Builds a fixed-size, non-resizable dialog around an editor for one class value. The
        /// parameter is the starting value: empty for add, the selected item for edit. Callers
        /// attach their own OK action to the returned page.
        /// </summary>
        private DialogPageViewModel CreateDialogPageViewModelForUsbClass(string parameter)
        {
            var viewModel = new UsbDeviceClassInListViewModel(parameter)
            {
                ViewModelTemplate = "UsbModemClassTemplate"
            };

            var page = new DialogPageViewModel
            {
                Size = new Size(420, 145),
                SizeToContent = SizeToContent.Manual,
                CanResize = false,
                ShowMaximizeButton = false,
                ShowMinimizeButton = false,
                ContextView = viewModel,
                DialogTitle = Resources.UsbClassTitle
            };

            // OK stays disabled while the editor has validation errors or still holds its starting
            // value, so an unchanged value can't be confirmed.
            page.OkCommand.CanExecuteDelegate = o => !viewModel.GetValidationErrors().Any() && viewModel.IsModified();

            return page;
        }

        /// <summary>
        /// Same dialog layout as the class variant, but built around an identifier editor.
        /// </summary>
        private DialogPageViewModel CreateDialogPageViewModelForUsbIdentifier(string parameter)
        {
            var viewModel = new UsbDeviceIdentifierInListViewModel(parameter)
            {
                ViewModelTemplate = "UsbModemIndentifierTemplate"
            };

            var page = new DialogPageViewModel
            {
                Size = new Size(420, 145),
                SizeToContent = SizeToContent.Manual,
                CanResize = false,
                ShowMaximizeButton = false,
                ShowMinimizeButton = false,
                ContextView = viewModel,
                DialogTitle = Resources.UsbClassTitle
            };
            
            page.OkCommand.CanExecuteDelegate = o => !viewModel.GetValidationErrors().Any() && viewModel.IsModified();
            
            return page;
        }

        /// <summary>
		/// Инициализировать команды для класса и идентификаторов устройств
		/// </summary>
		private void InitCommands()
        {
            DeviceClassesCommands = new List<ICommand>();
            DeviceClassesCommands.Add(new DelegateCommand
            {
                Name = Resources.add3,
                ExecuteDelegate = param =>
                {
					// When the list holds 20 or more entries, add is refused before any dialog
					// opens. This also covers a list that arrived from the settings already above
					// the cap.
					if (this.UsbClasses.Count >= MaxClasses)
					{
						CustomMessageBox.Show(Resources.UsbClassCountOutOfBounds);
						
						return;
                    }

                    var page = this.CreateDialogPageViewModelForUsbClass(string.Empty);

                    // Runs when the user confirms. The argument is expected to be the dialog
                    // Window, since it is cast to one to close it.
                    page.OkCommand.ExecuteDelegate = arg =>
                    {
                        var viewModel = (UsbDeviceClassInListViewModel)page.ContextView;

						// Values are stored lowercased, so typing "ABC" when "abc" exists is
						// caught as a duplicate.
						string resultValue = viewModel.CurrentValue.ToLower();
						
						if (this.UsbClasses.Any(x => x == resultValue))
						{
							CustomMessageBox.Show(Resources.UsbClassWithThisValueAlreadyExists);
							
							// Returning without setting DialogResult keeps the dialog open so the
							// user can correct the value.
							return;
						}

                        this.UsbClasses.Add(resultValue);
						this.SelectedDevice = resultValue;

                        ((Window)arg).DialogResult = true;

                        // The settings receive a new list copied from the collection, not the
                        // collection itself.
                        this.SettingsDelegate().UsbClasses = this.UsbClasses.ToList();
                    };

                    var dlgService = new DialogService();
                    dlgService.ShowDialog(page);
                }
            });

            DeviceClassesCommands.Add(new DelegateCommand{
				Name = Resources.Edit6,
				ExecuteDelegate = param =>
				{
					// Opens the editor on the selected class. The command's CanExecute keeps it
					// disabled while nothing is selected.
					var page = this.CreateDialogPageViewModelForUsbClass(this.SelectedDevice);

                    page.OkCommand.ExecuteDelegate = arg =>
                    {
						var viewModel = (UsbDeviceClassInListViewModel)page.ContextView;

						string resultValue = viewModel.CurrentValue.ToLower();
						
						if (this.UsbClasses.Any(x => x == resultValue))
						{
							CustomMessageBox.Show(Resources.UsbClassWithThisValueAlreadyExists);
							
							return;
						}

						// The old entry is removed and the new one appended, so an edited value
						// moves to the end. For example, editing "a" to "d" in [a, b, c] gives [b,
						// c, d].
						this.UsbClasses.Remove(viewModel.InitialValue);
						
                        this.UsbClasses.Add(resultValue);
						this.SelectedDevice = resultValue;

                        ((Window)arg).DialogResult = true;

                        this.SettingsDelegate().UsbClasses = this.UsbClasses.ToList();
                    };

                    var dlgService = new DialogService();
                    dlgService.ShowDialog(page);
				},
				CanExecuteDelegate = param => this.SelectedDevice != null
			});
			
			DeviceClassesCommands.Add(new DelegateCommand
			{
				Name = Resources.delete2,
				ExecuteDelegate = param =>
				{
					// Remove does nothing if the selected value is not in the list, but the
					// settings are rewritten either way.
					this.UsbClasses.Remove(this.SelectedDevice);
					
					this.SettingsDelegate().UsbClasses = this.UsbClasses.ToList();
				},
				CanExecuteDelegate = param => this.SelectedDevice != null
			});

            IdentifiersCommands = new List<ICommand>();

            IdentifiersCommands.Add(
                new DelegateCommand
                {
                    Name = Resources.add3,
                    ExecuteDelegate = param =>
                        {
							// Identifiers are capped at 20 as well, checked only
							// when adding.
							if (this.UsbIdentifiers.Count >= MaxDevices)
							{
								CustomMessageBox.Show(Resources.UsbDeviceCountOutOfBounds);
								
								return;
                            }
							
							// Same flow as adding a class: a bounded count, lowercasing, a
							// duplicate check, then a copy back to the settings.
							var page = this.CreateDialogPageViewModelForUsbIdentifier(string.Empty);

							page.OkCommand.ExecuteDelegate = arg =>
							{
								var viewModel = (UsbDeviceIdentifierInListViewModel)page.ContextView;

								string resultValue = viewModel.CurrentValue.ToLower();
								
								if (this.UsbIdentifiers.Any(x => x == resultValue))
								{
									CustomMessageBox.Show(Resources.UsbIdentifierWithThisValueAlreadyExists);
									
									return;
								}

								this.UsbIdentifiers.Add(resultValue);
								this.SelectedIdentifier = resultValue;

								((Window)arg).DialogResult = true;

								this.SettingsDelegate().UsbIdentifiers = this.UsbIdentifiers.ToList();
							};

							var dlgService = new DialogService();
							dlgService.ShowDialog(page);
                        }
                });

            IdentifiersCommands.Add(
				new DelegateCommand
				{
					Name = Resources.Edit6,
					ExecuteDelegate = param =>
					{
						// Same flow as editing a class: the initial identifier is removed and the
						// new one appended at the end.
						var page = this.CreateDialogPageViewModelForUsbIdentifier(this.SelectedIdentifier);

						page.OkCommand.ExecuteDelegate = arg =>
						{
							var viewModel = (UsbDeviceIdentifierInListViewModel)page.ContextView;

							string resultValue = viewModel.CurrentValue.ToLower();
							
							if (this.UsbIdentifiers.Any(x => x == resultValue))
							{
								CustomMessageBox.Show(Resources.UsbIdentifierWithThisValueAlreadyExists);
								
								return;
							}

							this.UsbIdentifiers.Remove(viewModel.InitialValue);
							
							this.UsbIdentifiers.Add(resultValue);
							this.SelectedIdentifier = resultValue;

							((Window)arg).DialogResult = true;

							this.SettingsDelegate().UsbIdentifiers = this.UsbIdentifiers.ToList();
						};

						var dlgService = new DialogService();
						dlgService.ShowDialog(page);
					},
					CanExecuteDelegate = param => this.SelectedIdentifier != null
				});
			
			IdentifiersCommands.Add(
				new DelegateCommand
				{
					Name = Resources.delete2,
					ExecuteDelegate = param =>
					{
						// Removes the selected identifier, then replaces the settings list with a
						// copy of the collection.
						this.UsbIdentifiers.Remove(this.SelectedIdentifier);
						
						this.SettingsDelegate().UsbIdentifiers = this.UsbIdentifiers.ToList();
					},
					CanExecuteDelegate = param => this.SelectedIdentifier != null
				});
		}

        #endregion Private methods
    }
}
