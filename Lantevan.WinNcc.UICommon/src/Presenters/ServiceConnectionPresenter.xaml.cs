/*
 * Dialog that asks for a service host name, checks it against IPv4 and DNS-name patterns and tests
 * a connection before accepting it. On Continue the entered name is saved through the connection
 * helper and TestConnection runs. A communication or timeout failure keeps the dialog open. A
 * build-version mismatch closes it with false, and in both cases the previous host name is saved
 * back. Any other result closes it with true.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Lantevan.WinNcc.UICommon.Commands.HelpCommands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    /// <summary>
    /// Interaction logic for ServiceConnectionPresenter.xaml
    /// </summary>
    public partial class ServiceConnectionPresenter : Window
    {
        public static readonly DependencyProperty HostNameProperty =
            DependencyProperty.Register("HostName", typeof(string),
                typeof(ServiceConnectionPresenter), new UIPropertyMetadata(string.Empty));

        private readonly Communication.Client.ClientConnectionHelper helper =
            new Communication.Client.ClientConnectionHelper();

        public ServiceConnectionPresenter()
        {
            ContinueCommand = new RoutedCommand();
            CloseCommand = new RoutedCommand();

            // The commands are created and bound before InitializeComponent, so they already exist
            // when the markup is loaded.
            CommandBindings.Add(new CommandBinding(ContinueCommand, ExecuteContinueCommand,
                                                   CanExecuteContinueCommand));
            CommandBindings.Add(new CommandBinding(CloseCommand, ExecuteCloseCommand));

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, (sender, args) =>
            {
                ShowHelpCommandBase.ShowHelp(HelpNavigator.Topic, "Starting_and_Stopping_Client_App.htm");
            })
                );

            InitializeComponent();
        }

        public RoutedCommand CloseCommand { get; private set; }

        public RoutedCommand ContinueCommand { get; private set; }


        public string HostName
        {
            get { return (string)GetValue(HostNameProperty); }
            set { SetValue(HostNameProperty, value); }
        }


        public string Message { get; private set; }

        private void CanExecuteContinueCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Continue is disabled while HostName is null, empty or whitespace.
            e.CanExecute = !string.IsNullOrWhiteSpace(HostName);
        }

        private void ExecuteCloseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ExecuteContinueCommand(object sender, ExecutedRoutedEventArgs e)
        {
            const string ipPattern =
                @"^(([2]([0-4][0-9]|[5][0-5])|[0-1]?[0-9]?[0-9])[.]){3}(([2]([0-4][0-9]|[5][0-5])|[0-1]?[0-9]?[0-9]))$";
            const string dnsPattern =
                @"^(([a-zA-Z]|[a-zA-Z][a-zA-Z0-9\-]*[a-zA-Z0-9])\.)*([A-Za-z]|[A-Za-z][A-Za-z0-9\-]*[A-Za-z0-9])$";
            if (!Regex.IsMatch(HostName, ipPattern) &&
                !Regex.IsMatch(HostName, dnsPattern))
            {
                MessageBox.Show(Properties.Resources.CheckDnsOrIPCorrectness,
                                Properties.Resources.ApplicationTitle, MessageBoxButton.OK);
                return;
            }
            // Read before the new name is saved, so the old name can be restored when the test
            // fails.
            var testHostName = helper.GetHostName();
            helper.SaveSettings(HostName);
            var result = helper.TestConnection();
            if (result == Communication.Client.TestConnectionResult.CommunicationException ||
                result == Communication.Client.TestConnectionResult.TimeoutException)
            {
                MessageBox.Show(Properties.Resources.connectionFailed,
                                Properties.Resources.ApplicationTitle, MessageBoxButton.OK);
                helper.SaveSettings(testHostName);
            }
            else if (result == Communication.Client.TestConnectionResult.IncorrectBuildVersion)
            {
                MessageBox.Show(
                    string.Format(Properties.Resources.IncorrectBuildVersion, Environment.NewLine),
                    Properties.Resources.ApplicationTitle, MessageBoxButton.OK);
                // Results not named in these branches reach the else and close the dialog with
                // true.
                DialogResult = false;
                helper.SaveSettings(testHostName);
            }
            else
                DialogResult = true;
        }

                /// <summary>
                /// Calls are compiled only when DEBUG is defined; it waits 100 ms on a background
                /// task, then runs ExecuteContinueCommand through DispatcherHelper with null event
                /// args, which that method does not read.
                /// </summary>
                [System.Diagnostics.Conditional("DEBUG")]
                void LoginForDebug()
                {
                    Task.Factory.StartNew(() =>
                        {
                            Thread.Sleep(100);
                            DispatcherHelper.Invoke(new Action(() =>
                            {
                                ExecuteContinueCommand(this, null);
                            }));

                        });
                }
    }
}
