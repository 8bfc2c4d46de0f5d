/*
 * Modal progress window for an OperationProgressViewModel, created only through the static Show.
 * Show sets the view model as DataContext, binds the title to its TitleWithPercent, makes the
 * window whose DataContext is a MainView the owner and calls ShowDialog. The Close command ends
 * the dialog with true. OnClosing refuses Alt+F4 and Escape closes while the view model reports
 * the close button disabled.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.CustomControl;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon
{
    public class ProgressMessageBox : DialogBase
    {
        private readonly ICommand cancelCommand;

        private readonly RoutedCommand closeCommand;

        private readonly ShowProgressOperationLogCommand reportCommand;

        static ProgressMessageBox()
        {
            // Makes WPF look up the default style keyed by ProgressMessageBox rather than the base
            // window's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressMessageBox),
                                                                      new FrameworkPropertyMetadata(typeof(ProgressMessageBox)));
        }

        private ProgressMessageBox()
        {
            cancelCommand = new CancelOperationCommand();
            closeCommand = new RoutedCommand();
            reportCommand = new ShowProgressOperationLogCommand();

            // Height can only range from 200 to 205, and resizing is turned off.
            MinHeight = 200;
            MinWidth = 300;
            Width = 475;
            MaxHeight = 205;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            //Buttons add
            //Report button
            CommandBindings.Add(new CommandBinding(ReportCommand));

            //Close button
            CommandBindings.Add(new CommandBinding(CloseCommand, ExecuteCloseCommand));

            //Cancel button
            CommandBindings.Add(new CommandBinding(CancelCommand));
            //Disable X button and Alt+F4
            Loaded += (sender, args) => SetWindowStyle(false, false, false, true);
        }

        public ICommand CancelCommand
        {
            get { return cancelCommand; }
        }

        public RoutedCommand CloseCommand
        {
            get { return closeCommand; }
        }


        public ICommand ReportCommand
        {
            get { return reportCommand; }
        }

        /// <summary>
        /// Shows the progress window for the specified operation modally.
        /// </summary>
        /// <param name="content">The operation progress view model.</param>
        public static bool? Show(OperationProgressViewModel content)
        {
            WinNccLogger.WriteDebug(string.Format("Вызов окна сообщения '{1}' с текстом '{0}'", content.WindowTitle,
                                                  content.InformationHeader), "Presentation");
            // The title binding reads content directly, not through DataContext.
            var msg = new ProgressMessageBox {DataContext = content};
            msg.SetBinding(TitleProperty, new Binding("TitleWithPercent") {Source = content});

            //Устанавливаем владельца
            var mainWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(window =>
                                                                                          window.DataContext is
                                                                                          ViewModels.MainView);

            // Owner stays null when no open window has a MainView data context.
            msg.Owner = mainWindow;
            msg.ShowInTaskbar = false;


            // Blocks until the window closes; the Close command makes this return true.
            return msg.ShowDialog();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Without an OperationProgressViewModel the window always closes normally.
            var modalContent = DataContext as OperationProgressViewModel;

            //Запрет закрытия окна через клавиатуру
            if (((Keyboard.IsKeyDown(Key.RightAlt) || Keyboard.IsKeyDown(Key.LeftAlt)) &&
                 Keyboard.IsKeyDown(Key.F4)) || Keyboard.IsKeyDown(Key.Escape))
            {
                // Disable close button
                if (modalContent != null && (!modalContent.IsCloseButtonEnabled))
                {
                    // Key state separates keyboard closes from others: with Escape or Alt+F4 held
                    // and IsCloseButtonEnabled false the close is cancelled, while the Close
                    // command still closes the dialog when those keys are up.
                    e.Cancel = true;
                    return;
                }
            }

            base.OnClosing(e);
        }

        private void ExecuteCloseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
