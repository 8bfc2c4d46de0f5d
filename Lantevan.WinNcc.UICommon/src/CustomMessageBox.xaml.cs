/*
 * Shows a modal message window. The static Show overloads that take text build a
 * MessageBoxViewModel from the message, caption and button choice. The overload that takes the
 * model then picks an owner, creates the window, binds help and calls ShowDialog. Results come
 * back as bool?, and null is returned without showing anything when no Application exists.
 */
using Lantevan.WinNcc.UICommon.CustomControl;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Commands.HelpCommands;
using Lantevan.WinNcc.Core;
namespace Lantevan.WinNcc.UICommon
{
    /// <summary>
    /// Выводит сообщение в стандартном виде
    /// </summary>
    public class CustomMessageBox : Window, IWinNccWindow
    {
        /// <summary>
        /// Template for the message area, null by default; Show fills it from the application
        /// resource whose key is the model's ViewModelTemplate, and it stays null when no such
        /// resource is found.
        /// </summary>
        public static readonly DependencyProperty ContextTemplateProperty =
            DependencyProperty.Register(
                "ContextTemplate",
                typeof(DataTemplate),
                typeof(CustomMessageBox),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Инициализирует статические компоненты (свойство зависимости).
        /// </summary>
        static CustomMessageBox()
        {
            // Points WPF at a style keyed by this type, so the window's look comes from that style
            // rather than from the base Window style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomMessageBox), new FrameworkPropertyMetadata(typeof(CustomMessageBox)));
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CustomMessageBox"/>
        /// </summary>
        protected CustomMessageBox()
        {
            // Defaults for every instance: a fresh Id, fixed width and no resizing; with
            // SizeToContent on height the window grows with its content but not beyond 300. Show
            // overwrites Id and Width.
            Id = Guid.NewGuid();
            Width = 400;
            MaxHeight = 300;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.Height;

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Preview rather than bubbling KeyDown, so Escape reaches the window before a focused
            // child can handle it.
            PreviewKeyDown += OnPreviewKeyDown;
        }

        public DataTemplate ContextTemplate
        {
            get { return (DataTemplate)GetValue(ContextTemplateProperty); }
            set { SetValue(ContextTemplateProperty, value); }
        }

        /// <summary>
        /// Отображает окно сообщения
        /// </summary>
        /// <param name="content">Данные для отображения</param>
        /// <returns>Результат диалога</returns>
        public static new bool? Show(MessageBoxViewModel content, double width = 400)
        {
            // content must not be null: its Message and Name are read here before any other check,
            // so a null model throws at this line.
            WinNccLogger.WriteDebug(String.Format("Вызов окна сообщения '{1}' с текстом '{0}'", content.Message, content.Name), "Presentation");
            // С основного потока, есть только в тестах
            if (Application.Current == null)
            {
                return null;
            }

            // Owner is the first active application window, else MainWindow; if both are missing,
            // a window whose DataContext is a MainView is used. It may still be null, giving an
            // unowned window whose title falls back to empty.
            var owner = Application.Current.Windows.Cast<Window>().Where(window => window.IsActive).FirstOrDefault() ??
                        Application.Current.MainWindow;

            if (owner == null)
            {
                owner = Application.Current.Windows.OfType<Window>().Where(window => window.DataContext is MainView).FirstOrDefault();
            }

            // A blank Caption falls back to the owner's title, so Show(message), which passes a
            // null caption, takes the parent's title. Id set here replaces the Guid made by the
            // constructor.
            var customMessageBox = new CustomMessageBox
            {
                Title = string.IsNullOrWhiteSpace(content.Caption) ? (owner != null ? owner.Title : string.Empty) : content.Caption,
                DataContext = content,
                ContextTemplate = Application.Current.TryFindResource(content.ViewModelTemplate) as DataTemplate,
                Owner = owner,
                ShowInTaskbar = false,
                Width = width,
                Icon = content.Icon ?? ResourceHelper.GetResource<ImageSource>("imgApplication_title"),
                Id = content.DialogId
            };

            if (!string.IsNullOrWhiteSpace(content.HelpTopicIdentifier))
            {
                // Bound only when a topic is given; the handler reads content.HelpTopicIdentifier
                // when Help fires, not when it is bound.
                customMessageBox.CommandBindings.Add(
                    new CommandBinding(
                        ApplicationCommands.Help,
                        (object o, ExecutedRoutedEventArgs args) =>
                            ShowHelpCommandBase.ShowHelp(HelpNavigator.Topic, content.HelpTopicIdentifier)));
            }

            // Blocks until the window closes and returns its DialogResult, false after Escape.
            return customMessageBox.ShowDialog();
        }

        /// <summary>
        /// Отображает окно сообщения
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="caption">Заголовок окна</param>
        /// <param name="buttons">Кнопки</param>
        /// <returns>Результат диалога</returns>
        public static new bool? Show(string message, string caption, MessageBoxButton buttons)
        {
            var model = new MessageBoxViewModel
            {
                Message = message,
                Caption = caption
            };


            // Maps the standard button set onto the model's Yes, No and Cancel buttons; YesNo and
            // any other value keep the model's own defaults. For example, OKCancel shows the Yes
            // button as OK and the No button with the localized cancel text.
            switch (buttons)
            {
                case MessageBoxButton.OK:
                    {
                        model.IsNoButtonVisible = false;
                        model.IsCancelButtonVisible = false;
                        model.YesButtonText = "OK";
                        break;
                    }
                case MessageBoxButton.OKCancel:
                    {
                        model.YesButtonText = "OK";
                        model.NoButtonText = Properties.Resources.cancel;
                        break;
                    }
                case MessageBoxButton.YesNoCancel:
                    {
                        model.IsCancelButtonVisible = true;
                        break;
                    }
                case MessageBoxButton.YesNo:
                default:
                    {

                        break;
                    }
            }
            return Show(model);
        }

        /// <summary>
        /// Отображает окно сообщения
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="caption">Заголовок окна</param>
        /// <returns>Результат диалога</returns>
        public static new bool? Show(string message, string caption)
        {
            return Show(message, caption, MessageBoxButton.OK);
        }

        /// <summary>
        /// Отображает окно сообщения
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <returns>Результат диалога</returns>
        public static new bool? Show(string message)
        {
            return Show(message, null, MessageBoxButton.OK);
        }

        /// <summary>
        /// Установка результата работы диалога
        /// </summary>
        /// <param name="result"></param>
        public void SetDialogResult(bool? result)
        {
            // Setting DialogResult closes the window; WPF accepts it only while the window is
            // shown through ShowDialog, which Show uses.
            DialogResult = result;
        }

        /// <summary>
        /// Закрывает окно при нажатие на esc
        /// </summary>
        /// <param name="sender"> объект, источник события</param>
        /// <param name="keyEventArgs"> параметры события KeyEvent</param>
        private void OnPreviewKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs.Key == Key.Escape)
            {
                // Setting DialogResult to false already ends the modal loop, so Escape makes Show
                // return false.
                DialogResult = false;
                Close();
            }
        }

        /// <summary>
        /// Идентификатор окна
        /// </summary>
        public Guid Id { get; set; }

        #region IWinNccWindow

        bool IWinNccWindow.IsActive { get { return IsActive; } }

        /// <summary>
        /// Закрывает текущего окно соощения
        /// </summary>
        void IWinNccWindow.Close()
        {
            Close();
        }
        #endregion
    }
}
