/*
 * Runs the client's startup and shutdown. OnStartup registers client services, applies a culture
 * for the splash screen, shows the splash, checks file integrity and tests the server connection,
 * offering a connection dialog after communication or timeout failures. It then logs the user in,
 * initializes the factory and client service under the login name, and requires a password change
 * and a license where needed. Most refused or failed steps hide the splash and shut down with exit
 * code 1; otherwise a background task queues main-window creation on the dispatcher. The static
 * service field is shared by the startup checks, the license notices and ExitCore, which runs on
 * exit and on session end.
 */
#define CheckIntegrity

using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Lantevan.WinNcc.Communication.Client;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.ModelContracts.WeakEvents;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.UICommon;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Presenters;
using Lantevan.WinNcc.UICommon.Settings;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.WinNcc;
using Unity;
using Microsoft.Win32;
using WinNccResources = Lantevan.WinNcc.WinNcc.Properties.Resources;

namespace UIClient
{
	public partial class App : Application
	{
		/// <summary>
		/// Set in OnStartup after FactoryBuilder.Initialize; the password, license and expiry
		/// checks and ExitCore all use it.
		/// </summary>
		private static IClientService service;
		private string ClientRegistryKey
		{
			get { return @"Software\Microsoft\Windows\CurrentVersion\Uninstall\ViPNet WinNcc Client"; }
		}

		/// <summary>
		/// HideSplashScreen nulls this field, so closing the splash a second time does nothing.
		/// </summary>
		private static SplashScreenPresenter splashScreen;
		/// <summary>
		/// Once AuthenticateUser has created the login dialog, OnActivated raises it instead of
		/// MainWindow.
		/// </summary>
		private LoginPresenter loginWindow;

		protected override void OnActivated(EventArgs e)
		{
			if (loginWindow != null)
			{
				if (!loginWindow.IsActive)
				{
					loginWindow.Activate();
				}
			}
			else
			{
				if (MainWindow != null && !MainWindow.IsActive)
				{
					MainWindow.Activate();
				}
			}
		}

		/// <summary>
		/// When the app loses focus, an open calendar popup is closed so it is not left floating.
		/// Only the first Popup found in the main window's visual tree is checked, and errors are
		/// logged rather than thrown.
		/// </summary>
		protected override void OnDeactivated(EventArgs e)
		{
			try
			{
				if (MainWindow != null)
				{
					var popup = VisualHelper.FindVisualChild<Popup>(MainWindow);
					if (popup != null)
					{
						if (popup.Child is System.Windows.Controls.Calendar)
						{
							popup.IsOpen = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				WinNccLogger.WriteError(ex, "Presentation");
			}

			base.OnDeactivated(e);
		}

		protected override void OnExit(ExitEventArgs e)
		{
			ExitCore();

			base.OnExit(e);
		}

		protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
		{
			// Session end runs the same cleanup as a normal exit.
			ExitCore();

			base.OnSessionEnding(e);
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			ModelsFactory.Container.RegisterInstance(new ClientGlobalParams());
			ServiceLocator.Current.RegisterInstance<IClientConfigurator>(new ClientConfigurator());
			ServiceLocator.Current.RegisterInstance<IRequestManager>(new RequestManager());
			ServiceLocator.Current.RegisterType<IInstallationDateHelper, ClientInstallationDateHelper>();

			// A random fallback instance name. The login name replaces it, so it stays a GUID only
			// when the connection test returns a result the switch does not handle.
			var instanceName = Guid.NewGuid().ToString();

			// Installed before the splash so that dispatcher exceptions during startup are logged
			// and shown.
			InitExceptionHadling();
			SetCultureInfoForSplachScreen();
			ShowSplashScreen();

			// This call exists only while the CheckIntegrity symbol defined at the top of the file
			// is set. On failure it clears intergityCheckPassed and requests shutdown, so startup
			// has to stop here.
			CheckIntegrity();

			if (!intergityCheckPassed)
				return;

			ClientConnectionHelper connectionHelper = new ClientConnectionHelper();
			TestConnectionResult isGoodConnection = connectionHelper.TestConnection();

			switch (isGoodConnection)
			{
				case TestConnectionResult.IncorrectBuildVersion:
					{
						// The server culture is applied before the version mismatch message is
						// built.
						GetCurrentCultureFromServer(connectionHelper);
						var version = Assembly.GetExecutingAssembly().GetName().Version;
						var message = string.Format(WinNccResources.IncorrectVersionOfServer, version, connectionHelper.ServerVersion);
						MessageBox.Show(message, WinNccResources.ApplicationTitle, MessageBoxButton.OK);
						HideSplashScreen();
						Shutdown(1);
						return;
					}
				case TestConnectionResult.Success:
					{
						GetCurrentCultureFromServer(connectionHelper);
						instanceName = AuthenticateUser();
						if (instanceName == null)
						{
							return;
						}
						break;
					}
				case TestConnectionResult.CommunicationException:
				case TestConnectionResult.TimeoutException:
					{
						// After a communication or timeout failure the user can pick another
						// server. Cancelling ends the app; otherwise the culture and login steps
						// run as on success.
						if (!ShowConnectionDialog())
						{
							HideSplashScreen();
							Shutdown(1);
							return;
						}
						GetCurrentCultureFromServer(connectionHelper);
						instanceName = AuthenticateUser();
						if (instanceName == null)
						{
							return;
						}
						break;
					}
			}

			// The login name becomes the instance name for both the factory and the client
			// service, so this must follow authentication.
			FactoryBuilder.Initialize(instanceName);
			service = ModelsFactory.Container.Resolve<IClientService>();
			service.Initialize(instanceName);

			// Must follow factory initialization, since it resolves the event provider from the
			// container.
			RegisterDtoContextUpdater();

			var isPasswordChangeSuccess = ChangePasswordIfRequired();
			// A null result counts as failure, the same as false.
			if (isPasswordChangeSuccess == false || isPasswordChangeSuccess == null)
			{
				HideSplashScreen();
				Shutdown(1);
				return;
			}

			var isLicenseLoadSuccess = LoadLicenseIfRequired();
			if (isLicenseLoadSuccess == false || isLicenseLoadSuccess == null)
			{
				HideSplashScreen();
				Shutdown(1);
				return;
			}

			// Lets OnStartup return; ShowMainWindow then marshals window creation back onto the UI
			// thread.
			Task.Factory.StartNew(() => ShowMainWindow());
		}

		/// <summary>
		/// Registers one DtoContextUpdater in the container and subscribes it to the event provider
		/// through SpecificEventProviderEventManager.
		/// </summary>
		private static void RegisterDtoContextUpdater()
		{
			var officeNotifier = ModelsFactory.Container.Resolve<ISpecificEventProvider>();

			var contextUpdater = new DtoContextUpdater();
			ModelsFactory.Container.RegisterInstance(contextUpdater);

			SpecificEventProviderEventManager.AddListener(officeNotifier, contextUpdater);
		}

		/// <summary>
		/// If the dialog returns false, shuts down with code 1 and returns null; any other result
		/// returns the invariant-case user name.
		/// </summary>
		private string AuthenticateUser()
		{
			loginWindow = new LoginPresenter();
			loginWindow.Owner = MainWindow;
			if (loginWindow.ShowDialog() == false)
			{
				HideSplashScreen();
				Shutdown(1);
				return null;
			}
			return loginWindow.UserNameInvariantCase;
		}

		/// <summary>
		/// Picks plural forms matching the day count for both the remaining word and the day word.
		/// For example, 3 picks the forms for 3, which then fill LicenseExpirationRemainings
		/// together with the number.
		/// </summary>
		private string BuildLicenseExpireMessage(int daysToExpired)
		{
			var localizedPlural = LocalizationManager.Current.GetPlural(daysToExpired, WinNccResources.DaysPlural);
			var remainsPlural = LocalizationManager.Current.GetPlural(daysToExpired, WinNccResources.RemainsPlural);

			return string.Format(WinNccResources.LicenseExpirationRemainings, remainsPlural, daysToExpired, localizedPlural);
		}

		/// <summary>
		/// Returns false when there is no current user and true when no change is required;
		/// otherwise returns the change-password dialog's result, which may be null.
		/// </summary>
		private bool? ChangePasswordIfRequired()
		{
			var user = service.GetCurrentUser();
			if (user == null)
			{
				return false;
			}

			if (!user.ShouldChangePasswordAfterAuthorisation)
			{
				return true;
			}

			var changePasswordWindow = new ChangePasswordPresenter
			{
				Owner = MainWindow,
			};

			return changePasswordWindow.ShowDialog();
		}

		/// <summary>
		/// Shown only when the own network has no objects; the dialog hides its accept, cancel and
		/// OK buttons and sizes to its content.
		/// </summary>
		private void CheckAndShowFirstStartDialog(MainWindow mainWindow)
		{
			if (mainWindow.OwnNetworkContainsObjects)
			{
				return;
			}

			var dialogService = ModelsFactory.Container.Resolve<IDialogService>();
			var viewModel = new DialogPageViewModel
			{
				ContextView = new FirstStartViewModel(),
				DialogTitle = WinNccResources.StartingWithNcc,
				CanResize = false,
				ShowMaximizeButton = false,
				ShowMinimizeButton = false,
			};
			viewModel.AcceptCommand.IsVisible = false;
			viewModel.CancelCommand.IsVisible = false;
			viewModel.OkCommand.IsVisible = false;
			viewModel.SizeToContent = SizeToContent.WidthAndHeight;
			viewModel.HelpTopicIdentifier = "Starting_Client_Application.htm";

			dialogService.ShowDialog(viewModel);
		}

		/// <summary>
		/// There are two bands that do not overlap, so at most one box appears. From 1 up to
		/// LicenseNearExpirationDayCount days, the remaining-days warning appears (for example, 5
		/// days when the limit is at least 5); zero or negative shows the expired message.
		/// </summary>
		private void CheckAndShowLicenseExpiredMessage()
		{
			var info = service.GetLicenseValidationInfo();
			int daysToExpired = info.DaysToExpire;
			if (daysToExpired <= LicenseConstants.LicenseNearExpirationDayCount && daysToExpired > 0)
			{
				CustomMessageBox.Show(BuildLicenseExpireMessage(daysToExpired), WinNccResources.LicenseDeadline);
			}

			if (daysToExpired <= 0)
			{
				CustomMessageBox.Show(WinNccResources.LicenseIsExpired, WinNccResources.LicenseDeadline);
			}
		}

		private void CheckAndShowLicenseObjectExpirationMessage()
		{
			var message = service.CheckLicenseObjectsExpiration();
			if (message != null)
			{
				CustomMessageBox.Show(message, WinNccResources.LicenseDeadline);
			}
		}

		/// <summary>
		/// Compares the install directory against ClientCheckSum.crg. On a mismatch it logs, tells
		/// the user to reinstall and shuts down with the default exit code.
		/// </summary>
		[Conditional("CheckIntegrity")]
		private void CheckIntegrity()
		{
			if (!HashProvider.CheckIntegrity(AppDomain.CurrentDomain.BaseDirectory, "ClientCheckSum.crg"))
			{
				var exception = new BusinessRuleException(WinNccResources.FilesAreCorruptedTryToReinstall);
				WinNccLogger.WriteError(exception, "Check Integrity");
				MessageBox.Show(WinNccResources.FilesAreCorruptedTryToReinstall, WinNccResources.Ncc2, MessageBoxButton.OK);
				intergityCheckPassed = false;
				HideSplashScreen();
				Shutdown();
			}
		}

		/// <summary>
		/// Starts true, and only CheckIntegrity sets it false; OnStartup reads it right after the
		/// check.
		/// </summary>
		private bool intergityCheckPassed = true;

		/// <summary>
		/// All steps share one try block, so a failure in Logout skips disposing the publisher and
		/// saving settings; the error is only logged.
		/// </summary>
		private void ExitCore()
		{
			try
			{
				service.Logout();

				var publisher = ModelsFactory.Container.Resolve<IEventSource>() as IDisposablePublisher;
				if (publisher != null)
				{
					publisher.Dispose();
				}
				SaveLocalSettings();
			}
			catch (Exception ex)
			{
				WinNccLogger.WriteError(ex, "ServerInteraction");
			}
		}

		/// <summary>
		/// Saves the server's LCID for the next splash screen, then makes it the default culture.
		/// Any failure is logged and the current culture stays.
		/// </summary>
		private void GetCurrentCultureFromServer(ClientConnectionHelper service)
		{
			try
			{
				int lcid = service.GetCultureLCID();
				SaveCultureInfoFromServer(lcid);
				var ServiceCulture = new CultureInfo(lcid);
				CultureHelper.SetDefaultCulture(ServiceCulture);
			}
			catch (Exception)
			{
				WinNccLogger.WriteError("Не удалось получить локаль с сервера", "ServerInteraction");
			}
		}

		private void HideSplashScreen()
		{
			if (splashScreen == null)
			{
				return;
			}

			splashScreen.Close();
			splashScreen = null;
		}

		/// <summary>
		/// Marks each dispatcher exception handled so the app keeps running, and shows the
		/// innermost exception's message. For example, a wrapper around a timeout shows the timeout
		/// text.
		/// </summary>
		private void InitExceptionHadling()
		{
			DispatcherUnhandledException += (sender, args) =>
			{
				args.Handled = true;
				var exception = args.Exception;
				while (exception.InnerException != null)
				{
					exception = exception.InnerException;
				}

				WinNccLogger.WriteError(exception, "Presentation");
				CustomMessageBox.Show(exception.Message, WinNccResources.UnexpectedError);
			};
		}

		/// <summary>
		/// Returns true when a license already exists; otherwise returns the load-license dialog's
		/// result.
		/// </summary>
		private bool? LoadLicenseIfRequired()
		{
			var license = service.GetOwnLicense();
			if (license != null)
			{
				return true;
			}

			var loadLicenseWindow = new LoadLicenseFilePresenter
			{
				Owner = MainWindow
			};

			return loadLicenseWindow.ShowDialog();
		}

		/// <summary>
		/// Keeps the other saved splash settings and replaces only the LCID.
		/// </summary>
		private void SaveCultureInfoFromServer(int lcid)
		{
			var splachSettings = ApplicationSettingsHelper.LoadSettings<SplashScreenSettings>(ApplicationSettingsHelper.SplashScreenSettings);

			if (splachSettings == null)
			{
				splachSettings = new SplashScreenSettings();
			}
			splachSettings.Lcid = lcid;
			ApplicationSettingsHelper.SaveSettings(splachSettings, ApplicationSettingsHelper.SplashScreenSettings);
		}

		private void SaveLocalSettings()
		{
			var settingsManager = ModelsFactory.Container.Resolve<SettingsManager>("Settings");
			settingsManager.SaveSettings(SettingsType.Local);
		}

		/// <summary>
		/// A missing Culture value defaults to 0, which means no culture is set. A non-numeric
		/// value makes int.Parse throw.
		/// </summary>
		private bool SetCultureFromSubKey(RegistryKey key)
		{
			var subKey = key.OpenSubKey(ClientRegistryKey);
			if (subKey != null)
			{
				var keyValue = subKey.GetValue("Culture", 0).ToString();
				var lcid = int.Parse(keyValue);
				if (lcid == 0)
				{
					return false;
				}

				var installerCulture = new CultureInfo(lcid);
				CultureHelper.SetDefaultCulture(installerCulture);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Culture priority: first the LCID saved from the server on an earlier run, then the
		/// installer's Culture value in the 32-bit registry view, then the 64-bit view.
		/// </summary>
		private void SetCultureInfoForSplachScreen()
		{
			var splachSettings = ApplicationSettingsHelper.LoadSettings<SplashScreenSettings>(ApplicationSettingsHelper.SplashScreenSettings);

			if (splachSettings != null)
			{
				var serviceCulture = new CultureInfo(splachSettings.Lcid);
				CultureHelper.SetDefaultCulture(serviceCulture);
			}
			else
			{
				using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
				{
					if (SetCultureFromSubKey(baseKey))
						return;
				}

				using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
				{
					SetCultureFromSubKey(baseKey);
				}
			}
		}

		/// <summary>
		/// A fresh ClientConnectionHelper is used only to prefill the host name. When the dialog is
		/// not confirmed, the presenter's message is shown, if it has one, before returning false.
		/// </summary>
		private bool ShowConnectionDialog()
		{
			var serviceConnectionPresenter = new ServiceConnectionPresenter();
			var connection = new ClientConnectionHelper();
			serviceConnectionPresenter.HostName = connection.GetHostName();
			serviceConnectionPresenter.Owner = MainWindow;
			bool? connectionResult = serviceConnectionPresenter.ShowDialog();

			if (connectionResult == true)
			{
				return true;
			}

			if (!string.IsNullOrWhiteSpace(serviceConnectionPresenter.Message))
			{
				var totalMessage = string.Format(WinNccResources.ApplicationWillBeClosed2, serviceConnectionPresenter.Message, Environment.NewLine);
				MessageBox.Show(totalMessage, WinNccResources.ServerError);
			}

			return false;
		}

		/// <summary>
		/// Runs on the background task. The catch covers only queuing the work; exceptions inside
		/// the queued lambda reach the DispatcherUnhandledException handler instead.
		/// </summary>
		private void ShowMainWindow()
		{
			try
			{
				Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
				{
					var mainWindow = new MainWindow();
					mainWindow.InitializeNetworksList();
					mainWindow.Show();
					HideSplashScreen();

					// The license and first-start notices appear only after the main window is
					// shown and the splash is closed.
					CheckAndShowLicenseExpiredMessage();
					CheckAndShowLicenseObjectExpirationMessage();
					CheckAndShowFirstStartDialog(mainWindow);
				}));
			}
			catch (Exception ex)
			{
				WinNccLogger.WriteFatal(ex, "ServerInteraction");
				Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
					{
						HideSplashScreen();
						MessageBox.Show(WinNccResources.ApplicationWillBeClosed, WinNccResources.ServerError);
						Shutdown();
					}));
			}
		}

		/// <summary>
		/// Shown before the integrity and connection checks so it stays visible while they run.
		/// </summary>
		private void ShowSplashScreen()
		{
			splashScreen = new SplashScreenPresenter();
			splashScreen.SplashImage = ResourceHelper.GetResource<ImageSource>("imgSplashScreen");
			splashScreen.Show();
		}
	}
}
