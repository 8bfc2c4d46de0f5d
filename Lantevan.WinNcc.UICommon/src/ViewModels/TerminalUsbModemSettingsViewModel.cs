/*
 * Edits a terminal's USB modem settings: the mode, the PIN, the PIN reset flag and a list of at
 * most ten mobile providers. Every property reads and writes straight through
 * Context.Proxy.TerminalWrapper.UsbModemSettings, so nothing is cached here and changes reach the
 * settings object at once. The constructor builds the provider list view model first. It then
 * registers Add, Edit and Delete commands. Their handlers open a dialog, change
 * UsbModemSettings.Providers only after OK or confirmation, and set ProvidersList.NeedsRefresh so
 * the list reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts.ConfigSettings.Terminal;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Core.Extensions;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.Terminal;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель представления настроек терминала.
    /// </summary>
    public class TerminalUsbModemSettingsViewModel : DtoObjectViewModel
    {
        private static class Names
        {
            /// <summary>
            /// Holds the PinCode property name taken from an expression, so the validation indexer
            /// matches the column name without a hand-typed string and follows a rename of the
            /// property.
            /// </summary>
            public static readonly string PinCode = NameOf<TerminalUsbModemSettingsViewModel>.Property(x => x.PinCode);
        }

        /// <summary>
        /// Upper bound on UsbModemSettings.Providers.Count: with 9 providers another can be added,
        /// and with 10 CanAddProvider is false and ExecuteAddProvider refuses with a message.
        /// </summary>
        private const int MaxProviderCount = 10;

        /// <summary>
        /// Инициализирует новый экземпляр класса 
        /// <see cref="TerminalUsbModemSettingsViewModel"/>.
        /// </summary>
        /// <param name="context">Модель настроек терминала.</param>
        public TerminalUsbModemSettingsViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            ViewModelTemplate = "TerminalSettingsUsbModemTemplate";

            // ProvidersList is created before the commands that read
            // ProvidersList.SelectedProvider are registered.
            InitProvidersList();
            InitCommands();
        }

        /// <summary>
        /// Получает или задает текущий режим модема USB.
        /// </summary>
        public string Mode
        {
            get
            {
                // A null mode is shown as an empty string, which equals the value of the "as
                // marked on terminal" entry in ModemModeList, so that entry is selected when no
                // mode is set.
                return UsbModemSettings.Mode.Value ?? string.Empty;
            }
            set
            {
                UsbModemSettings.Mode.Value = value;
            }
        }

        /// <summary>
        /// Получает список возможных режимов модема USB.
        /// </summary>
        public Dictionary<string, string> ModemModeList
        {
            get
            {
                // Keys are localized display texts and values are what Mode stores: empty, "on" or
                // "off". A new dictionary is built on each read.
                return new Dictionary<string, string>
                {
                    {
                        Resources.AsMarkedOnTerminal, string.Empty
                    },
                    {
                        Resources.on, "on"
                    },
                    {
                        Resources.off, "off"
                    }
                };
            }
        }

        /// <summary>
        /// Получает или задает PIN-код.
        /// </summary>
        public string PinCode
        {
            get
            {
                return UsbModemSettings.Pin.Value;
            }
            set
            {
                UsbModemSettings.Pin.Value = value;
            }
        }

        public int PinCodeMaxLength
        {
            get
            {
                // Matches the upper bound of the \d{4,12} pattern used in the indexer.
                return 12;
            }
        }

        /// <summary>
        /// Список мобильных провайдеров.
        /// </summary>
        public TerminalMobileProvidersCollectionViewModel ProvidersList
        {
            get;
            set;
        }

        /// <summary>
        /// Получает или задает сброс PIN-кода.
        /// </summary>
        public bool ResetPin
        {
            get
            {
                bool result;
                // The flag is kept as a string. TryParse accepts "True" or "false" in any letter
                // case, and null, empty or any other text reads as false.
                if (bool.TryParse(UsbModemSettings.ResetPin.Value, out result))
                {
                    return result;
                }

                return false;
            }
            set
            {
                // bool.ToString writes "True" or "False", which the getter parses back.
                UsbModemSettings.ResetPin.Value = value.ToString();
            }
        }

        private TerminalWrapper TerminalWrapper
        {
            get
            {
                return Context.Proxy.TerminalWrapper;
            }
        }

        private TerminalUsbModemSettings UsbModemSettings
        {
            get
            {
                // Resolved on every access through the context's proxy, so it follows whatever
                // wrapper the context holds at that moment.
                return TerminalWrapper.UsbModemSettings;
            }
        }

        /// <summary>
        /// Метод проверки входных параметров.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                // PinCode
                if (columnName == Names.PinCode && !string.IsNullOrEmpty(PinCode))
                {
                    // An empty or null PIN returns no error, so the PIN is optional. The checks
                    // run in order: too long, too short, then non-digits. For example, "123" gets
                    // the minimum-length message, "12ab" passes both length checks and fails the
                    // pattern, and "123456" passes all three.
                    if (PinCode.Length > PinCodeMaxLength)
                    {
                        return string.Format(Resources.parameterValueLengthExceeds, PinCodeMaxLength);
                    }

                    if (PinCode.Length < 4)
                    {
                        return string.Format(Resources.parameterValueMinLength, 4);
                    }                  

                    if (!new Regex(@"^\d{4,12}$").IsMatch(PinCode))
                    {
                        return Resources.TerminalUsbModemPinIsIncorrect;
                    }
                }
                
                // Null means no error for this column. Other columns are not validated here.
                return null;
            }
        }

        /// <summary>
        /// Проверяет возможность добавления нового мобильного провайдера.
        /// </summary>
        private bool CanAddProvider()
        {
            return UsbModemSettings.Providers.Count < MaxProviderCount;
        }

        /// <summary>
        /// Проверяет возможность удаления мобильного провайдера.
        /// </summary>
        private bool CanDeleteProvider(object obj)
        {
            return ProvidersList.SelectedProvider != null;
        }

        /// <summary>
        /// Проверяет возможность правки мобильного провайдера.
        /// </summary>
        private bool CanEditProvider(object obj)
        {
            return ProvidersList.SelectedProvider != null;
        }

        /// <summary>
        /// Создает модель представления для диалога.
        /// </summary>
        /// <param name="viewModel">Модель представления.</param>
        /// <param name="successDelegate">Делегат, вызываемый после успешного закрытия модели.</param>
        /// <returns>Модель представления для диалога.</returns>
        private DialogPageViewModel CreateDialogPageViewModel(TerminalMobileProviderViewModel viewModel, Action successDelegate)
        {
            // Captured before the dialog opens so OK can tell whether the name changed. An
            // unchanged name skips the duplicate check, so an edited provider does not clash with
            // its own original entry.
            var previousName = viewModel.Name;

            var dialogPage = new DialogPageViewModel
            {
                Size = new System.Windows.Size(525, 340),
                SizeToContent = System.Windows.SizeToContent.Manual,
                CanResize = false,
                ShowMaximizeButton = false,
                ShowMinimizeButton = false,
                ContextView = viewModel,
                DialogTitle = Resources.MobileProvider,                
                OkCommand =
                    {
                        CanExecuteDelegate = o => !viewModel.GetValidationErrors().Any(),
                        ExecuteDelegate = arg =>
                        {
                            // On a duplicate name the handler returns without setting
                            // DialogResult, so the dialog stays open for another name and
                            // successDelegate does not run.
                            if (viewModel.Name != previousName && UsbModemSettings.Providers.Any(x => x.Name == viewModel.Name))
                            {
                                CustomMessageBox.Show(Resources.MobileProviderWithSuchNameAlreadyExists);
                                return;
                            }

                            // The caller's change to Providers runs before the window closes. arg
                            // is the dialog window passed as the command parameter.
                            successDelegate();
                            ((System.Windows.Window)arg).DialogResult = true;
                        }
                    }
            };

            return dialogPage;
        }

        /// <summary>
        /// Добавляет новый мобильный провайдер.
        /// </summary>
        private void ExecuteAddProvider(object obj)
        {
            // The limit is checked when the command runs, not through CanExecuteDelegate, so the
            // Add button stays enabled and the user gets a message instead.
            if (!CanAddProvider())
            {
                CustomMessageBox.Show(Resources.MobileProvidersCountReached);
                return;
            }

            TerminalMobileProviderSettings mobileProvider = new TerminalMobileProviderSettings();
            var viewModel = new TerminalMobileProviderViewModel(mobileProvider) { ViewModelTemplate = "TerminalUsbModemMobileProviderTemplate" };
            var dialogPage = CreateDialogPageViewModel(viewModel, () => 
                {
                    // The new provider is added only after OK. Cancelling leaves Providers
                    // untouched and the object is dropped.
                    UsbModemSettings.Providers.Add(mobileProvider);
                    ProvidersList.NeedsRefresh = true;
                });
            var dialog = new DialogService();
            dialog.ShowDialog(dialogPage);
        }

        /// <summary>
        /// Удаляет выбранный мобильный провайдер.
        /// </summary>
        private void ExecuteDeleteProvider(object obj)
        {
            var messageBoxOptions = new MessageBoxViewModel
                { YesButtonText = Resources.delete, IsNoButtonVisible = false, IsCancelButtonVisible = true, Caption = Resources.MobileProvider, Message = Resources.SelectedMobileProviderWillBeRemoved };
            var result = CustomMessageBox.Show(messageBoxOptions, 400);
            // A null result, such as from closing the box, counts as a refusal.
            if (result ?? false)
            {
                // Removes the settings object behind the selected row, found through its context.
                UsbModemSettings.Providers.Remove(ProvidersList.SelectedProvider.GetContext<TerminalMobileProviderSettings>().Value);
                ProvidersList.NeedsRefresh = true;
            }
        }

        /// <summary>
        /// Редактирует мобильный провайдер.
        /// </summary>
        private void ExecuteEditProvider(object obj)
        {
            var paramToDelete = ProvidersList.SelectedProvider.GetContext<TerminalMobileProviderSettings>().Value;
            // The dialog edits a clone, so cancelling leaves the original provider unchanged.
            var parameterToChange = paramToDelete.Clone();
            var viewModel = new TerminalMobileProviderViewModel(parameterToChange) { ViewModelTemplate = "TerminalUsbModemMobileProviderTemplate" };
            var dialogPage = CreateDialogPageViewModel(viewModel, () =>
                {
                    // On OK the clone replaces the original: the clone is added first, the
                    // original is removed second, and then the list is refreshed.
                    UsbModemSettings.Providers.Add(parameterToChange);
                    UsbModemSettings.Providers.Remove(paramToDelete);
                    ProvidersList.NeedsRefresh = true;
                });
            var dialog = new DialogService();
            dialog.ShowDialog(dialogPage);
        }

        /// <summary>
        /// Инициализирует коллекцию команд.
        /// </summary>
        private void InitCommands()
        {
            // Add has no CanExecuteDelegate. Edit and Delete are enabled only while a provider is
            // selected.
            this.Commands.Add(new DelegateCommand { Name = Resources.add3, ExecuteDelegate = ExecuteAddProvider });
            this.Commands.Add(new DelegateCommand { Name = Resources.Edit6, ExecuteDelegate = ExecuteEditProvider, CanExecuteDelegate = CanEditProvider });
            this.Commands.Add(new DelegateCommand { Name = Resources.delete2, ExecuteDelegate = ExecuteDeleteProvider, CanExecuteDelegate = CanDeleteProvider });
        }

        /// <summary>
        /// Инициализирует список мобильных провайдеров.
        /// </summary>
        private void InitProvidersList()
        {
            ProvidersList = new TerminalMobileProvidersCollectionViewModel(this.Context);
        }
    }
}
