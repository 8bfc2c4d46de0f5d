namespace Lantevan.WinNcc.UICommon
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Lantevan.WinNcc.UICommon.Actions;
    using Lantevan.WinNcc.UICommon.Dialogs;
    using Lantevan.WinNcc.UICommon.Helpers;
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
    using System.Windows.Input;
    using Lantevan.WinNcc.UICommon.Commands.HelpCommands;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.Core;


    /// <summary>
    /// Представляет окно общего диалога (без форм для расширенных операций).
    /// </summary>
    public class CommonDialog : DialogBase, IDialog, IWinNccWindow
    {
        private const int DefaultMinWidth = 640;
        private const int DefaultMinHeight = 480;

        /// <summary>
        /// Свойство зависимости <see cref="IsGradientBackground"/>.
        /// </summary>
        public static readonly DependencyProperty IsGradientBackgroundProperty =
            DependencyProperty.Register("IsGradientBackground", typeof(bool), typeof(CommonDialog), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Настройки диалога
        /// </summary>
        private DialogSettings dialogSettings;

        /// <summary>
        /// Инициализирует статические компоненты (свойства зависимости) для <see cref="CommonDialog"/>.
        /// </summary>
        static CommonDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CommonDialog), new FrameworkPropertyMetadata(typeof(CommonDialog)));
        }

        /// <summary>
        /// Инициализирует новый экземпляр <see cref="CommonDialog"/>.
        /// </summary>
        public CommonDialog()
        {
            // ставим иконку по умолчанию.
            Icon = ResourceHelper.GetResource<ImageSource>("imgApplication_title");
        }

        /// <summary>
        /// Показывается ли диалог с эффектом градиента.
        /// </summary>
        public bool IsGradientBackground
        {
            get { return (bool)GetValue(IsGradientBackgroundProperty); }
            set { SetValue(IsGradientBackgroundProperty, value); }
        }

        /// <summary>
        /// Признак того, показывается ли диалог модально.
        /// </summary>
        public bool IsModal { get; private set; }

        /// <summary>
        /// Возвращает текущую модель представления.
        /// </summary>
        public IViewModel ViewModel
        {
            get { return DataContext as IViewModel; }
        }

        /// <summary>
        /// Отобразить диалоговое окно модально.
        /// </summary>
        /// <param name="model">Модель диалогового окна.</param>
        /// <returns>true - если диалоговое окно приняло результат, null, - там, где было необходимо показать модально с кнопками, иначе false.</returns>
        public bool? ShowDialog(DialogPageViewModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            // The model is logged before anything is initialized, so a model whose initialization
            // throws still leaves a trace of which template was requested.
            WinNccLogger.WriteTrace(String.Format("ViewModelTemplate={0}", model.ViewModelTemplate), "Presentation");

            // Initialization must precede setting Owner and showing, because it also resets
            // WindowStartupLocation to CenterOwner and builds the settings object that
            // OnInitialized and OnClosing use.
            InitializeBeforeShow(model);

            // Owner comes from the active window here, while ShowWindow uses the application main
            // window, so a modal dialog centers over whatever window opened it.
            Owner = GetActiveWindow();
            // A dialog with an identifier keeps CenterOwner from initialization, but its saved
            // position may then be applied by the settings object; without an identifier it is
            // centered explicitly.
            if (string.IsNullOrWhiteSpace(model.DialogIdentifier))
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            // IsModal is true only while the modal loop runs, and ShowWindow refuses to run during
            // that time.
            IsModal = true;

            try
            {
                return base.ShowDialog();
            }
            finally
            {
                // Resetting in finally keeps the flag correct even when ShowDialog throws, so the
                // instance is not left marked modal.
                IsModal = false;
            }
        }

        /// <summary>
        /// Показать диалоговое окно немодально.
        /// </summary>
        /// <param name="model">Модель диалогового окна.</param>
        public void ShowWindow(DialogPageViewModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            WinNccLogger.WriteTrace(String.Format("ViewModelTemplate={0}", model.ViewModelTemplate), "Presentation");
            // A window already shown modally cannot also be shown modelessly through this path.
            if (IsModal)
            {
                throw new InvalidOperationException(Properties.Resources.CanNotDisplayModalWindowAsModeless);
            }

            // Showing the same model again skips re-initialization, so the bindings, size and
            // settings from the first show are kept and Enter or Escape actions are not added
            // twice.
            if (DataContext != model)
            {
                InitializeBeforeShow(model);

                Owner = Application.Current.MainWindow;
            }

            Show();
            // Restores a window the user minimized, so calling ShowWindow again brings it back
            // into view.
            WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Отработка события закрытия окна.
        /// </summary>
        /// <param name="e">CancelEventArgs.</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The && binds tighter than ||, so this reads as (Alt and F4) or Escape; a close
            // started by the Escape key alone also counts.
            if (((Keyboard.IsKeyDown(Key.RightAlt)) || (Keyboard.IsKeyDown(Key.LeftAlt))) && Keyboard.IsKeyDown(Key.F4) || Keyboard.IsKeyDown(Key.Escape))
            {
                // Without a visible close button, closes from the keyboard are blocked, but closes
                // from code are not.
                if (!ShowCloseButton)
                {
                    e.Cancel = true;
                    return;
                }
            }

            base.OnClosing(e);

            // Settings are saved only when the window was initialized from a model.
            if (dialogSettings != null)
            {
                dialogSettings.SaveWindowSettings();
            }
        }

        /// <summary>
        /// Отработка события инициализации окна.
        /// </summary>
        /// <param name="e">EventArgs.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // This line dereferences dialogSettings, which only InitializeBeforeShow creates, so
            // the dialog must be initialized from a model before WPF initializes the window.
            this.dialogSettings.LoadWindowSettings();
        }

        private static int SetMinHeight(DialogPageViewModel model)
        {
            // Задание минимальной высоты для диалога
            int height = model.MinHeight;

            // Zero means no minimum was given; a resizable dialog then gets 480 so it cannot be
            // shrunk to nothing, while a fixed-size dialog keeps 0.
            if (model.CanResize && height == 0)
            {
                height = DefaultMinHeight;
            }

            return height;
        }

        private static int SetMinWidth(DialogPageViewModel model)
        {
            // Задание минимальной ширины для диалога
            int width = model.MinWidth;

            // Same rule as for height: a resizable dialog with MinWidth 0 gets 640.
            if (model.CanResize && width == 0)
            {
                width = DefaultMinWidth;
            }

            return width;
        }

        /// <summary>
        /// Заполняет свойства окна, перед конструированием и процедурой показа
        /// </summary>
        /// <param name="model">Модель контекста</param>
        private void InitializeBeforeShow(DialogPageViewModel model)
        {
            // Help bindings are built first; they depend on which child is selected at this
            // moment, not later.
            InitializeCommandBindings(model);

            Id = model.DialogId;

            // Created before DataContext is set, so the settings object sees the model and window
            // before any binding takes effect.
            this.dialogSettings = new DialogSettings(model, this);

            DataContext = model;

            SnapsToDevicePixels = true;

            ShowInTaskbar = false;

            // Задание иконки окна по ссылке
            Icon = ResourceHelper.GetResource<ImageSource>(model.DialogIcon);

            // Базовые размеры
            Width = model.Size.Width;

            MinWidth = SetMinWidth(model);

            Height = model.Size.Height;

            MinHeight = SetMinHeight(model);

            SizeToContent = model.SizeToContent;
            IsEnabled = model.IsEnabled;

            // Всегда старт в центре
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            IsGradientBackground = model.ShowGradientBackground;

            // Управление размером
            ResizeMode = model.CanResize ? ResizeMode.CanResize : ResizeMode.NoResize;

            if (model.UseEnterForOKCommand)
            {
                var keyGesture = new KeyGesture(Key.Return);
                // Enter goes through ActionManager, while Escape below is a plain InputBinding;
                // both are appended to model.Actions, so each call to this method adds another
                // pair.
                model.Actions.Add(ActionManager.CreateAction(keyGesture, model.OkCommand));
            }

            if (model.UseEscapeForCancelCommand)
            {
                var keyGesture = new KeyGesture(Key.Escape);
                var inputBinding = new InputBinding(model.CancelCommand, keyGesture);
                model.Actions.Add(inputBinding);
            }
        }

        private void InitializeCommandBindings(DialogPageViewModel model)
        {
            // Help follows the selected child, then the model itself, then the context view; the
            // first non-blank identifier wins.
            IViewModel currentSelectedChildViewModel = model.Children.FirstOrDefault(m => m.IsSelected);
            string helpTopicIdentifier = currentSelectedChildViewModel != null ? currentSelectedChildViewModel.HelpTopicIdentifier : model.HelpTopicIdentifier;
            if (string.IsNullOrWhiteSpace(helpTopicIdentifier))
            {
                helpTopicIdentifier = GetHelpTopicFromModelContext(model);
            }

            // Existing bindings are only cleared when a topic is found, so a model without help
            // keeps the bindings from a previous show.
            if (!string.IsNullOrWhiteSpace(helpTopicIdentifier))
            {
                // Clearing keeps a single Help binding even when the same window is initialized
                // again.
                this.CommandBindings.Clear();
                this.CommandBindings.Add(
                    new CommandBinding(
                        ApplicationCommands.Help, 
                        (object o, ExecutedRoutedEventArgs args) =>
                            ShowHelpCommandBase.ShowHelp(HelpNavigator.Topic, helpTopicIdentifier)));
            }
        }

        private string GetHelpTopicFromModelContext(DialogPageViewModel model)
        {
            if (model.ContextView == null)
            {
                return string.Empty;
            }

            return model.ContextView.HelpTopicIdentifier;
        }

        #region IDialogLight

        /// <summary>
        /// Завершение диалога.
        /// </summary>
        event EventHandler IDialog.Closed
        {
            add { Closed += value; }
            remove { Closed -= value; }
        }

        /// <summary>
        /// Событие закрытия диалога.
        /// </summary>
        event System.ComponentModel.CancelEventHandler IDialog.Closing
        {
            add { Closing += value; }
            remove { Closing -= value; }
        }

        /// <summary>
        /// Событие загрузки диалога.
        /// </summary>
        event RoutedEventHandler IDialog.Loaded
        {
            add { Loaded += value; }
            remove { Loaded -= value; }
        }

        /// <summary>
        /// Горизонтальная координата верхнего левого угла диалога.
        /// </summary>
        double IDialog.Left
        {
            get { return Left; }
            set { Left = value; }
        }

        /// <summary>
        /// Родительское окно для диалога или <c>null</c>.
        /// </summary>
        Window IDialog.Owner { get { return Owner; } }

        /// <summary>
        /// Вертикальная координата верхнего левого угла диалога.
        /// </summary>
        double IDialog.Top
        {
            get { return Top; }
            set { Top = value; }
        }

        /// <summary>
        /// Возможные состояния окна диалога.
        /// </summary>
        WindowState IDialog.WindowState
        {
            get { return WindowState; }
            set { WindowState = value; }
        }

        /// <summary>
        /// Закрывает диалоговое окно.
        /// </summary>
        void IDialog.Close()
        {
            Close();
        }
        #endregion

        #region IWinNccWindow

        bool IWinNccWindow.IsActive { get { return IsActive; } }
        #endregion
    }
}
