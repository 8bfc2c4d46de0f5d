/*
 * Code-behind for the main window. The constructor registers dialog services, the session log and
 * loaded settings in the shared Unity container, wires the Close and Help commands, and restores
 * saved size, position, state and navigation-bar layout. Geometry changes are copied into
 * WindowSettings as they happen. On closing, they are written to MainWindowSettings.xml together
 * with the navigation list's visible item count and column width. A grid splitter, dragged or
 * moved with the arrow keys, grows or shrinks the navigation list by whole rows.
 * InitializeNetworksList is not called from the constructor and builds the data context
 * separately.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon;
using Lantevan.WinNcc.UICommon.Commands.HelpCommands;
using Lantevan.WinNcc.UICommon.CustomControl;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Settings;
using Lantevan.WinNcc.UICommon.ViewModels;
using Unity;
using Size = System.Drawing.Size;
using SystemInformation = System.Windows.Forms.SystemInformation;

namespace Lantevan.WinNcc.WinNcc {
    public partial class MainWindow : IWinNccWindow {
        #region Constructors

        /// <summary>
        /// The dialog registrations come before InitializeComponent, and the named SessionLog and
        /// Settings instances after it. Settings are loaded from disk before being registered under
        /// the key "Settings".
        /// </summary>
        public MainWindow() {
            Id = WindowManager.MainWindowId;
            ModelsFactory.Container.RegisterInstance<IDialogService>(new DialogService());
            ModelsFactory.Container.RegisterInstance<IDialogPageFactory>(new DialogPageFactory());
            ModelsFactory.Container.RegisterType<IDialog, CommonDialog>();

            InitializeComponent();

            ModelsFactory.Container.RegisterInstance("SessionLog", new SessionLogViewModel());

            var settings = new SettingsManager();
            settings.LoadSettings();
            ModelsFactory.Container.RegisterInstance("Settings", settings);

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (sender, e) => ExecuteClose(sender, e)));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help,
                (sender, args) => {
                    // Help requires the right pane's content to be a ViewModel, and opens only
                    // when its topic identifier is not blank.
                    var content = (sender as MainWindow).rightPane.Content as ViewModel;
                    if (!string.IsNullOrWhiteSpace(content.HelpTopicIdentifier)) {
                        ShowHelpCommandBase.ShowHelp(HelpNavigator.Find, content.HelpTopicIdentifier);
                    }
                }));

            // A default position, based on the XAML width and height, is computed first.
            // LoadWindowSettings then overrides it when saved settings exist.
            CalcWindowPosition();
            LoadWindowSettings();

            // Settings are saved first, then every owned window is closed along with this one.
            Closing += (sender, args) => {
                SaveWindowSettings();
                foreach (Window window in OwnedWindows) {
                    window.Close();
                }
            };

            // These handlers are attached only after LoadWindowSettings has guaranteed that
            // WindowSettings is non-null, which they rely on.
            SizeChanged += ChangeSize;
            StateChanged += ChangeState;
            LocationChanged += ChangeLocation;

            Activated += (sender, args) => DialogBase.SetForegroundWindow(ConverterWindowSettings.Title);
        }

        #endregion

        #region Properties

        public Guid Id { get; set; }
        /// <summary>
        /// Set by InitializeNetworksList from the main view model; false until then.
        /// </summary>
        public bool OwnNetworkContainsObjects { get; set; }

        public MainWindowSettings WindowSettings { get; set; }

        #endregion

        /// <summary>
        /// Each call replaces the DataContext with a freshly initialized MainView.
        /// </summary>
        public void InitializeNetworksList() {
            var mainModel = new MainView();
            mainModel.Initialize();
            OwnNetworkContainsObjects = mainModel.NetworkContainsObjects();
            DataContext = mainModel;
        }

        /// <summary>
        /// WPF only accepts DialogResult on a window shown with ShowDialog and throws otherwise.
        /// </summary>
        public void SetDialogResult(bool? result) {
            DialogResult = result;
        }

        #region Private Methods

        /// <summary>
        /// Restores the navigation column width in pixels and the visible item count, then size,
        /// state and position. WindowActive also calls it on each activation when settings exist.
        /// </summary>
        private void ApplySettings() {
            navigationBarColumn.Width = new GridLength(WindowSettings.OptionsListWidth, GridUnitType.Pixel);

            navList.VisibleItems = WindowSettings.NavigationBarVisibleItemsCount;

            Width = WindowSettings.Width;
            Height = WindowSettings.Height;
            WindowState = WindowSettings.State;
            Left = WindowSettings.Left;
            Top = WindowSettings.Top;
        }

        /// <summary>
        /// With a maximized width of 1920: 960 - (int)(960 - 864.0) = 960 - 96 = 864, which is 45%
        /// of the width. The window is then centred on that point, so it sits slightly left of and
        /// above the screen centre.
        /// </summary>
        private void CalcWindowPosition() {
            var currentWidth = SystemInformation.PrimaryMonitorMaximizedWindowSize.Width;
            var currentHeight = SystemInformation.PrimaryMonitorMaximizedWindowSize.Height;
            var resolutionX = currentWidth / 2 - (int)(currentWidth / 2 - currentWidth * 0.45);
            var resolutionY = currentHeight / 2 - (int)(currentHeight / 2 - currentHeight * 0.45);

            Top = resolutionY - Height / 2;
            Left = resolutionX - Width / 2;
        }

        /// <summary>
        /// Each change handler writes the new value straight into WindowSettings, so the latest
        /// geometry is saved on close.
        /// </summary>
        private void ChangeLocation(object sender, EventArgs e) {
            WindowSettings.Left = Left;
            WindowSettings.Top = Top;
        }

        private void ChangeSize(object sender, SizeChangedEventArgs args) {
            WindowSettings.Height = args.NewSize.Height;
            WindowSettings.Width = args.NewSize.Width;
        }

        private void ChangeState(object sender, EventArgs e) {
            WindowSettings.State = WindowState;
        }

        private void ExecuteClose(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// A downward drag (positive change) shrinks the list. The distance in rows is rounded: 45
        /// px with 20 px rows gives 2.25, which becomes 2. A drag of half a row or less rounds to 0
        /// and is ignored.
        /// </summary>
        private void GridSplitter_DragDelta(object sender, DragDeltaEventArgs args) {
            var shrink = Math.Sign(args.VerticalChange) > 0;

            var rowsDragged = Math.Abs(args.VerticalChange) / navList.ItemHeight;
            var count = Convert.ToInt32(Math.Round(rowsDragged));

            if (count < 1) {
                return;
            }
            SetNavListVisibleItems(shrink, count);
        }

        /// <summary>
        /// Arrow keys move by one row: Up shows one more item, Down one fewer.
        /// </summary>
        private void GridSplitter_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Up) {
                SetNavListVisibleItems(false, 1);
            }
            if (e.Key == Key.Down) {
                SetNavListVisibleItems(true, 1);
            }
        }

        /// <summary>
        /// When the helper returns null, a fresh MainWindowSettings is used and nothing is applied,
        /// so the computed default position stays.
        /// </summary>
        private void LoadWindowSettings() {
            const string fileName = "MainWindowSettings.xml";
            WindowSettings = ApplicationSettingsHelper.LoadSettings<MainWindowSettings>(fileName);
            if (WindowSettings != null) {
                ApplySettings();
            } else {
                WindowSettings = new MainWindowSettings();
            }
        }

        /// <summary>
        /// Copies only the bound the row must move past, the list's min when growing or its max
        /// when shrinking, then sets the row to Auto height.
        /// </summary>
        private void OnNavListSizeChanged(object sender, SizeChangedEventArgs e) {
            if (navigationRow.Height.Value < navList.Height) {
                navigationRow.MinHeight = navList.MinHeight;
            }
            if (navigationRow.Height.Value > navList.Height) {
                navigationRow.MaxHeight = navList.MaxHeight;
            }
            navigationRow.Height = new GridLength(navList.Height, GridUnitType.Auto);
        }

        /// <summary>
        /// Geometry is already current from the change handlers; only the navigation count and the
        /// rendered column width are captured here.
        /// </summary>
        private void SaveWindowSettings() {
            const string fileName = "MainWindowSettings.xml";
            WindowSettings.NavigationBarVisibleItemsCount = navList.VisibleItems;
            WindowSettings.OptionsListWidth = navigationBarColumn.ActualWidth;
            ApplicationSettingsHelper.SaveSettings(WindowSettings, fileName);
        }

        /// <summary>
        /// Growing is clamped at Items.Count: with 10 items, 8 visible and count 3, 8 &gt; 7, so
        /// all 10 are shown. Shrinking subtracts count only if the list stays at least PanelHeight
        /// tall; otherwise it collapses to 0 visible items. The row bounds and height are then
        /// copied from the list, and the items are re-rendered.
        /// </summary>
        private void SetNavListVisibleItems(bool shrink, int count) {
            if (shrink == false) {
                if (navList.VisibleItems <= navList.Items.Count - count) {
                    navList.VisibleItems += count;
                } else {
                    navList.VisibleItems = navList.Items.Count;
                }
            } else {
                if (navList.Height - count * navList.ItemHeight >= navList.PanelHeight) {
                    navList.VisibleItems -= count;
                } else {
                    navList.VisibleItems = 0;
                }
            }
            navigationRow.MaxHeight = navList.MaxHeight;
            navigationRow.MinHeight = navList.MinHeight;
            navigationRow.Height = new GridLength(navList.Height, GridUnitType.Auto);
            navList.Items.Refresh();
        }

        /// <summary>
        /// Re-applies the saved layout on each invocation, once settings exist.
        /// </summary>
        private void WindowActive(object sender, EventArgs e) {
            if (WindowSettings != null) {
                ApplySettings();
            }
        }

        #endregion
    }
}
