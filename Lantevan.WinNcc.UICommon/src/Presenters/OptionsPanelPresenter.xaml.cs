/*
 * Code-behind for an options panel that keeps its parent window's size and position in an XML
 * settings file and manages selection in its list of option items. On Loaded it finds the parent
 * window and applies the stored geometry, or records the current geometry if none is stored. Size
 * changes are recorded only after loading ends. When the panel is hidden it saves position, size
 * and list width. The list is kept from losing its selection, and tab view models are told when
 * they gain or lose selection.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.UICommon.Commands.HelpCommands;
using Lantevan.WinNcc.UICommon.CustomControl;
using Lantevan.WinNcc.UICommon.Settings;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    public partial class OptionsPanelPresenter
    {
        /// <summary>
        /// The placeholder takes the view model's settings key, e.g. key "Net" gives
        /// "OptionsPanelSettingsNet.xml".
        /// </summary>
        private const string FileNameFormat = "OptionsPanelSettings{0}.xml";
        /// <summary>
        /// Stays false while stored settings are being applied, so ChangeSize does not record sizes
        /// during loading.
        /// </summary>
        private bool isLoadSettingsOver;
        /// <summary>
        /// Set in the Loaded handler, so the settings methods below need Loaded to have run first.
        /// </summary>
        private Window parentWindow;
        private WindowSettings windowSettings;

        public OptionsPanelPresenter()
        {
            InitializeComponent();
            windowSettings = new WindowSettings();
            SizeChanged += ChangeSize;
            itemsList.SelectionChanged += ItemsListOnSelectionChanged;

            Loaded += (sender, args) =>
            {
                parentWindow = Window.GetWindow(this);
                isLoadSettingsOver = false;
                LoadWindowSettings();
                isLoadSettingsOver = true;
            };

            IsVisibleChanged += (sender, args) =>
            {
                if (!IsVisible)
                {
                    // Only the position is captured here. Width and height are already kept up to
                    // date by ChangeSize.
                    windowSettings.Left = parentWindow.Left;
                    windowSettings.Top = parentWindow.Top;
                    SaveWindowSettings();
                }
            };
        }

        private void ApplySettings()
        {
            parentWindow.Width = windowSettings.Width;
            parentWindow.Height = windowSettings.Height;
            parentWindow.Top = windowSettings.Top;
            parentWindow.Left = windowSettings.Left;
        }

        private void ChangeSize(object sender, SizeChangedEventArgs args)
        {
            if (isLoadSettingsOver)
            {
                windowSettings.Height = parentWindow.Height;
                windowSettings.Width = parentWindow.Width;
            }
        }

        private string GetSettingsFileName()
        {
            var baseViewModel = DataContext as TabbedViewModel;
            // Without a TabbedViewModel the key is empty, so every such panel shares
            // "OptionsPanelSettings.xml".
            return baseViewModel != null
                ? string.Format(FileNameFormat, baseViewModel.SettingsFileKey)
                : string.Format(FileNameFormat, string.Empty);
        }

        private void ItemsListOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Здесь мы перехватываем все нажатия (кроме стрелок вверх и вниз), чтобы не дать пользователю выдрать
            // фокус из списка кнопок Operations, а также нажать клавишу пробел, с которой он может быть активирован,
            // так как в списке кнопок не может быть выбрано ниодной.
            if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Escape)
            {
                e.Handled = true;
            }


            // F1 was already marked handled above, and it opens the help topic of the selected
            // item if that item has one.
            if (e.Key == Key.F1)
            {
                var list = sender as ListBox;

                ViewModel viewModel = list.SelectedItem as ViewModel;
                if (viewModel != null && !string.IsNullOrWhiteSpace(viewModel.HelpTopicIdentifier))
                {
                    ShowHelpCommandBase.ShowHelp(HelpNavigator.Topic, viewModel.HelpTopicIdentifier);
                }
            }
        }

        private void ItemsListOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ListBox) sender).SelectedItem != null)
            {
                ProcessTabViewModelSelectionChanged(e);
            }

            // If a change leaves nothing selected, the first removed item is selected again. The
            // SelectionChanged raised by that assignment then calls OnSelection on the restored
            // item.
            if (((ListBox) sender).SelectedItem == null)
            {
                if (e.RemovedItems.Count > 0)
                {
                    ((ListBox) sender).SelectedItem = e.RemovedItems[0];
                }
            }
        }

        private void LoadWindowSettings()
        {
            // A null result means no stored settings, and the window's current geometry becomes
            // the settings to save later.
            windowSettings = ApplicationSettingsHelper.LoadSettings<WindowSettings>(GetSettingsFileName());
            if (windowSettings != null)
            {
                ApplySettings();
            }
            else
            {
                windowSettings = new WindowSettings();
                SetDefaultSettings();
            }
        }

        private void ProcessTabViewModelSelectionChanged(SelectionChangedEventArgs e)
        {
            // The item losing selection is told first, then the newly selected one. Only items
            // that implement ITabViewModel are notified.
            var lostSelection = e.RemovedItems.OfType<ITabViewModel>().FirstOrDefault();
            if (lostSelection != null)
            {
                lostSelection.OnLostSelection();
            }

            var selectedTabViewModel = itemsList.SelectedItem as ITabViewModel;
            if (selectedTabViewModel != null)
            {
                selectedTabViewModel.OnSelection();
            }
        }

        private void SaveWindowSettings()
        {
            // The list's current rendered width is stored together with the window geometry.
            windowSettings.OptionsListWidth = itemsList.ActualWidth;
            ApplicationSettingsHelper.SaveSettings(windowSettings, GetSettingsFileName());
        }

        private void SetDefaultSettings()
        {
            windowSettings.Width = parentWindow.Width;
            windowSettings.Height = parentWindow.Height;
            windowSettings.Top = parentWindow.Top;
            windowSettings.Left = parentWindow.Left;
        }
    }
}
