/*
 * Login dialog that takes a user name and password, passes them to the connection helper and sets
 * DialogResult to true on success. Failed attempts are counted, and a rejected login or an
 * existing user session at three or more attempts blocks Continue for forty seconds. A one-second
 * timer counts the block down on the Continue button. The block start time is written to a file,
 * so a dialog opened again within forty seconds resumes the block for the remaining seconds. The
 * last successful user name is stored and loaded back into the form.
 */
using System;
using System.Security;
using System.Timers;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Lantevan.WinNcc.Communication.Client;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.UICommon.Commands.HelpCommands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Timer = System.Timers.Timer;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    /// <summary>
    /// Логика взаимодействия для LoginPresenter.xaml
    /// </summary>
	public partial class LoginPresenter : IWinNccWindow
    {
		/// <summary>
		///  Имя пользователя. Попадает в свойство AuthInfo.User при подключении к
		/// серверу. Используется при аутентификации
		/// </summary>
		public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string), typeof(Window));
		/// <summary>
		/// Block length in seconds, and also how long a saved block start time stays in force after
		/// the dialog is opened again.
		/// </summary>
		private readonly int defaultTimeout = 40;
		private readonly ClientConnectionHelper helper = new ClientConnectionHelper();
		private readonly int maxLoginAttempts = 3;
		/// <summary>
		/// File that holds the block start time. LoadSettings reads it back into
		/// timeOfLastFailedAttempts.
		/// </summary>
		private const string FileTimeOfLastFailedAttempts = "TimeOfLastFailedAttempts.dat";
        private Timer blockTimer;
        private bool isBlockContinueCommandByFailedAttempts;
        private int loginAttemptsCount;
        private DateTime timeOfLastFailedAttempts;
        /// <summary>
        /// Seconds left in the current block. BlockContinueExecution reads it to build the message,
        /// and the timer decrements it.
        /// </summary>
        private int timeout;

        /// <summary>
        ///Инициализирует новый экземпляр класса.
        /// </summary>
        public LoginPresenter()
        {
			Id = Guid.NewGuid();
            ContinueCommand = new RoutedCommand();
            CloseCommand = new RoutedCommand();
            this.CommandBindings.Add(new CommandBinding(ContinueCommand, this.ExecuteContinueCommand, this.CanExecuteContinueCommand));
            this.CommandBindings.Add(new CommandBinding(CloseCommand, this.ExecuteCloseCommand));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, (sender, args) => { ShowHelpCommandBase.ShowHelp(HelpNavigator.Topic, "Starting_and_Stopping_Client_App.htm"); }));
            InitializeComponent();
            // Must run before BlockContinueExecutionIfNeeded, which checks the failure time that
            // this call loads.
            LoadSettings();
            // With a login already filled in, focus goes straight to the password box.
            if (string.IsNullOrEmpty(LoginBlock.Text))
            {
                LoginBlock.Focus();
            }
            else
            {
                PasswordBlock.Focus();
            }

            // Can throw ApplicationException from the constructor when the system clock is earlier
            // than the saved block time.
            BlockContinueExecutionIfNeeded();
        }

		/// <summary>Получает интерфейс команды.</summary>
		/// <returns>
		///Свойство CloseCommand устанавливается в конструкторе LoginPresenter.
		/// </returns>
		public RoutedCommand CloseCommand { get; private set; }

		/// <summary>
		///Получает интерфейс команды.
		/// </summary>
		/// <returns>
		///Свойство ContinueCommand устанавливается в конструкторе LoginPresenter.
		/// </returns>
		public RoutedCommand ContinueCommand { get; private set; }

		/// <summary>
		///Идентификатор окна.
		/// </summary>
		public Guid Id { get; set; }

		/// <summary>
		/// Имя пользователя. Используется при аутентификации. Возвращает строку содержащую текст вне зависимости от регистра
		/// </summary>
		public string UserNameInvariantCase
        {
            // A null name stays null; CanExecuteContinueCommand treats that the same as empty.
            get { return UserName == null ? null : UserName.ToLowerInvariant(); }
        }

        private string UserName
        {
            get
            {
                return (string)this.GetValue(UserNameProperty);
            }
            set
            {
                this.SetValue(UserNameProperty, value);
            }
        }

		/// <summary>
		/// Метод устанавливает свойство <c>DialogResult</c>.
		/// </summary>
		/// <param name="result">Значения, которые возвращаются из метода <c>ShowDialog</c>.</param>
		public void SetDialogResult(bool? result)
		{
			// Setting DialogResult on a window shown with ShowDialog also closes it.
			DialogResult = result;
		}

		private void BlockContinueExecution()
        {
            isBlockContinueCommandByFailedAttempts = true;
            // System.Timers.Timer raises Elapsed on a pool thread, so every change to the button
            // and the flag goes through Dispatcher.Invoke.
            blockTimer = new Timer(1000);
            blockTimer.Elapsed += (sender, args) =>
                {
                    timeout--;
                    // With timeout 40, ticks show 39 down to 1 on the button. At 0 the timer
                    // stops, the attempt count resets and the flag clears.
                    // InvalidateRequerySuggested makes WPF query CanExecute again so Continue
                    // becomes enabled.
                    if (timeout <= 0)
					{
						blockTimer.Stop();
						loginAttemptsCount = 0;
                        this.Dispatcher.Invoke(() =>
						{
                            this.ContinueButton.Content = Properties.Resources.btnContinue;
							this.isBlockContinueCommandByFailedAttempts = false;
							CommandManager.InvalidateRequerySuggested();
						});
                        return;
					}

                    this.Dispatcher.Invoke(() => { this.ContinueButton.Content = string.Format(Properties.Resources.Continue, timeout); });
                };

            blockTimer.Start();
            // The timer is already running, so the countdown continues while this modal message is
            // open.
            var message = Properties.Resources.TooMuchAuthAttemptions + Environment.NewLine + string.Format(Properties.Resources.TooMuchAuthAttemptions2, timeout);
			MessageBox.Show(message, Properties.Resources.ApplicationTitle, MessageBoxButton.OK);
		}

        private void BlockContinueExecutionIfNeeded()
        {
            var now = DateTime.Now;
            if (now < timeOfLastFailedAttempts)
            {
                throw new ApplicationException(Properties.Resources.SystemTimeError);
            }

            // Example: a block saved 15 seconds ago gives interval 15 and timeout 40 - 15 = 25, so
            // a 25-second block starts. With no saved time the field holds DateTime.MinValue, the
            // interval is huge and nothing is blocked.
            var interval = DateTime.Now - timeOfLastFailedAttempts;
            if (interval.TotalSeconds < defaultTimeout)
            {
                timeout = defaultTimeout - (int)interval.TotalSeconds;
                BlockContinueExecution();
            }
        }

        private void CanExecuteContinueCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Continue is enabled only with a non-blank name, a password of at least six
            // characters and no active block.
            e.CanExecute = !string.IsNullOrWhiteSpace(UserNameInvariantCase)
                           && PasswordBlock.SecurePassword.Length >= 6
                           && !isBlockContinueCommandByFailedAttempts;
        }

        private void CommandBinding_OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Replaces the whole password with the clipboard text and then empties the clipboard.
            // Handled stops the command's own execution.
            PasswordBlock.Password = Clipboard.GetText();
            Clipboard.Clear();
            e.Handled = true;
        }

        private void ExecuteCloseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ExecuteContinueCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Counted before the outcome is known, so communication failures also raise the count.
            // Example: a lost connection, then one wrong password, makes the count 2; the next
            // wrong password reaches 3 and starts a block.
            loginAttemptsCount++;
            string error;
	        var result = helper.Login(helper.GetHostName(), UserNameInvariantCase.ToLowerInvariant(), PasswordBlock.SecurePassword, out error);
            // An existing session counts toward the block like a rejected login, but the password
            // is kept.
            if (result == TestConnectionResult.UsersSesionExists)
            {
                MessageBox.Show(Properties.Resources.AccountIsCurrentlyUsed, Properties.Resources.ApplicationTitle, MessageBoxButton.OK);
                if (loginAttemptsCount >= maxLoginAttempts)
                {
                    // The block start time is saved so that reopening the dialog within forty
                    // seconds resumes the block for the time left.
                    ApplicationSettingsHelper.SaveBinarySettings<object>(DateTime.Now, FileTimeOfLastFailedAttempts);
                    timeout = defaultTimeout;
                    BlockContinueExecution();
                }

                return;
            }
            // A connection error only reports the problem; it never starts a block at this point.
            if (result == TestConnectionResult.CommunicationException)
            {
                MessageBox.Show(Properties.Resources.connectionFailed, Properties.Resources.ApplicationTitle, MessageBoxButton.OK);
				return;
            }
            if (result != TestConnectionResult.Success)
            {
                MessageBox.Show(Properties.Resources.LoginOrPasswordIsIncorrect, Properties.Resources.ApplicationTitle, MessageBoxButton.OK);
                if (loginAttemptsCount >= maxLoginAttempts)
                {
                    ApplicationSettingsHelper.SaveBinarySettings<object>(DateTime.Now, FileTimeOfLastFailedAttempts);
                    timeout = defaultTimeout;
                    BlockContinueExecution();
                }
                // Clears the password and selects the login text so both can be typed again.
                PasswordBlock.Clear();
				LoginBlock.Focus();
                LoginBlock.SelectAll();
                return;
            }
            // Only a successful login resets the count and stores the user name for the next
            // start.
            loginAttemptsCount = 0;
            SaveSettings();
            DialogResult = true;
        }

		/// <summary>
		///Загружает настройки последнего успешного подключения для заполнения полей формы при следующем запуске.
		/// </summary>
		private void LoadSettings()
        {
            var login = ApplicationSettingsHelper.LoadSettings<string>(ApplicationSettingsHelper.LoginSettingFileName);
            if (login != null)
            {
                UserName = login;
            }

            // A missing file leaves the field at its default value, which produces no block.
            var timeOfLastFailedAttempts = ApplicationSettingsHelper.LoadBinarySettings<object>(FileTimeOfLastFailedAttempts);
            if (timeOfLastFailedAttempts != null)
            {
                this.timeOfLastFailedAttempts = (DateTime)timeOfLastFailedAttempts;
            }
        }

		/// <summary>
		/// The Conditional attribute drops every call to this method from builds without DEBUG.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private void LoginForDebug(string password)
		{
			Task.Factory.StartNew(() =>
			{
				System.Threading.Thread.Sleep(500);
				// After a 500 ms delay on a background task, the password is filled in and
				// Continue runs on the dispatcher with null arguments, bypassing
				// CanExecuteContinueCommand.
				DispatcherHelper.Invoke(new Action(() =>
				{
					PasswordBlock.Password = password;
					ExecuteContinueCommand(this, null);
				}), DispatcherPriority.Normal);
			});
		}

		/// <summary>
		/// Save current connection settings for using when next start.
		/// </summary>
		private void SaveSettings()
        {
			ApplicationSettingsHelper.SaveSettings(UserName, ApplicationSettingsHelper.LoginSettingFileName);
		}

		/// <summary>
		/// Forwards the window's own active state through the IWinNccWindow interface.
		/// </summary>
		bool IWinNccWindow.IsActive
		{
			get { return IsActive; }
		}

		void IWinNccWindow.Close()
		{
			// Forwards to Window.Close, which the IWinNccWindow member hides.
			this.Close();
		}
	}
}
