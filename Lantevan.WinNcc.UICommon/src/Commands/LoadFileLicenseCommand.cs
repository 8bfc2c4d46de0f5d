/*
 * Loads a license file chosen by the user and sends it to the server. ExecuteCommand builds a
 * fixed-size dialog around LoadFileLicenseViewModel, and the dialog's OK button, renamed to
 * Refresh, drives the whole flow. That button reads the selected file, runs ShowWarning on the
 * view model's check result and then calls Service.UpdateLicense. If the update succeeds, the user
 * is asked whether to view license details. After that the dialog closes, the main window
 * refreshes and, if the user agreed, ShowLicenseInformation runs.
 */
using System.IO;
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.License;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.UICommon.Commands
{
	/// <summary>
	/// Команда загрузки лицензии из файла
	/// </summary>
	public class LoadFileLicenseCommand : CommandBase
	{
		/// <see cref="CommandBase"/>
		protected override void ExecuteCommand(object parameter)
		{
			var page = new DialogPageViewModel
			{
				Size = new Size(600, 350),
				SizeToContent = System.Windows.SizeToContent.Manual,
				CanResize = false,
				ShowMaximizeButton = false,
				ShowMinimizeButton = false,
				DialogTitle = Properties.Resources.UpdateLicense
			};

			var view = new LoadFileLicenseViewModel(ContextFactory.GetCopyContext(null));
			page.ContextView = view;

			// The accept button is hidden, so the OK delegate below is the only way to apply the
			// license from this dialog.
			page.AcceptCommand.IsVisible = false;

			page.OkCommand.Name = Properties.Resources.Refresh;
			page.OkCommand.ExecuteDelegate = obj =>
			{
				// While the shared interface-blocked flag is set, a message is shown and nothing
				// is read or sent.
				if (ClientGlobalParams.IsInterfaceBlocked)
				{
					ShowMessageBoxAboutBlockedUI();
					return;
				}

				// The file is read before any warning is shown, so an unreadable file fails before
				// the user sees a prompt.
				byte[] licenseContent = File.ReadAllBytes(view.FileLicensePath);

				var licenseFileContainer = new LicenseContent
											   {
												   Content = licenseContent,
												   SessionId = Service.SessionId
											   };

				// If the user declines a conversion warning, the dialog stays open and the server
				// is never called.
				if (!ShowWarning(view.LicenseCheckResult))
				{
					return;
				}

				bool updateSuccessful = Service.UpdateLicense(licenseFileContainer).Success;
				// Because of the short-circuit, the question is asked only after a successful
				// update, while the dialog is still open.
				bool goToLicense = updateSuccessful && AskToShowLicenseInformation();

				if (updateSuccessful)
				{
					CloseDialogWindow();
					RefreshMainWindow();
				}

				if (goToLicense)
				{
					ShowLicenseInformation();
				}
			};
			// Refresh stays disabled until the view model reports that a file has been chosen.
			page.OkCommand.CanExecuteDelegate = arg => view.IsFileLicenseChoose;

			page.HelpTopicIdentifier = "Updating_My_License.htm";

			DialogService.ShowDialog(page);
		}

		private static void CloseDialogWindow()
		{
			// This takes the first CommonDialog that owns no other windows. Setting DialogResult
			// on a modal WPF window closes it.
			var wnd = System.Windows.Application.Current.Windows.OfType<CommonDialog>().FirstOrDefault(w => w.OwnedWindows.Count == 0);
			if (wnd != null)
			{
				wnd.DialogResult = true;
			}
		}

		private static MessageBoxViewModel GetMessageBoxViewModel(LicenseInfoAfterCheck checkResult)
		{
			return new MessageBoxViewModel
			{
				ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
				IsYesButtonVisible = true,
				YesButtonText = Properties.Resources.btnContinue,
				NoButtonText = Properties.Resources.cancel,
				Caption = Properties.Resources.UpdateLicense,
				ShowAdditionalInfo = checkResult.IsMainLicense
			};
		}

		private bool AskToShowLicenseInformation()
		{
			var result = CustomMessageBox.Show(Properties.Resources.ViewInformationAboutLicense, Properties.Resources.UpdateLicense, MessageBoxButton.YesNo);

			return result == true;
		}

		private void RefreshMainWindow()
		{
			var wnd = System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(win => win.DataContext is MainView);
			if (wnd != null)
			{
				var context = wnd.DataContext as MainView;
				if (context != null)
				{
					context.RefreshMainNcc();
				}
			}
		}

		private void ShowLicenseInformation()
		{
			var licenseInfoView = new ShowLicenseInformationCommand
			{
				ParameterType = CommandParameterType.None
			};

			var licenseDto = Service.GetLicensePool();
			var licensePool = new LicensePool(licenseDto);

			// The pool is fetched again after the update, and its hierarchical flag is passed as
			// the command parameter.
			licenseInfoView.Execute(licensePool.IsMainHierarchical);
		}

		private bool ShowWarning(LicenseInfoAfterCheck checkResult)
		{
			// The flags are checked in order. A registration-to-ITC conversion first shows a
			// Continue/Cancel box; declining returns false, and accepting falls through to the
			// network checks.
			if (checkResult.ConversionType.HasFlag(LicenseConversionType.FromRegToItcLicense))
			{
				var model = GetMessageBoxViewModel(checkResult);
				model.Message = checkResult.IsMainLicense ? Properties.Resources.UpdateMainLicenseFromRegToItc : Properties.Resources.FromRegToItclic;
				model.Description = Properties.Resources.FromRegToItclic;
				if (!CustomMessageBox.Show(model, width: 400).Value)
				{
					return false;
				}
			}

			if (checkResult.ConversionType.HasFlag(LicenseConversionType.FromNoHierarchicalToMain))
			{
				// FromNoHierarchicalToMain is tested before the dependent case, so when both flags
				// are set only this question is asked and its answer is returned.
				var result = CustomMessageBox.Show(Properties.Resources.ContinueAfterUpdateNetworkLicenseWillBeMain, Properties.Resources.UpdateLicense, MessageBoxButton.YesNo);
				return result.Value;
			}

			if (checkResult.ConversionType.HasFlag(LicenseConversionType.FromNoHierarchicalToDependent))
			{
				var result = CustomMessageBox.Show(Properties.Resources.ContinueAfterUpdateNetworkLicenseWillBeDependent, Properties.Resources.UpdateLicense, MessageBoxButton.YesNo);
				return result.Value;
			}

			// Reached when no network flag matched, whether or not an ITC warning was shown and
			// accepted.
			return true;
		}
	}
}
