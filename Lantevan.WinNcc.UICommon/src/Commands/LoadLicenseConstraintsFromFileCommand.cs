/*
 * Loads a license file chosen by the user and sends its bytes, tagged with the dependent network's
 * number, to the service for checking. If the service accepts the file, the returned constraints
 * are applied to the dependent-network view model. That view model is either the command parameter
 * itself or the context view of a dialog passed as the parameter. Every outcome, whether success,
 * rejection, wrong network or any exception, ends in a close-only message box built by
 * GetMessageBoxViewModel.
 */
using System.IO;
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.License;
using Microsoft.Win32;

namespace Lantevan.WinNcc.UICommon.Commands
{
	/// <summary>
	///     Load license constraints from license file.
	/// </summary>
	public class LoadLicenseConstraintsFromFileCommand : CommandBase
	{
		/// <summary>
		/// Only its IsSendingRequestToServer flag is read, and the command is disabled while that
		/// flag is set.
		/// </summary>
		private readonly	DistributeLicenseConstraintsViewModel view;
		public LoadLicenseConstraintsFromFileCommand(DistributeLicenseConstraintsViewModel view)
		{
			this.view = view;
		}

		protected override bool CanExecuteCommand(object parameter)
		{
			return !this.view.IsSendingRequestToServer;
		}

		protected override void ExecuteCommand(object parameter)
		{
			// The target is resolved first. A parameter that is neither the view model nor a
			// dialog hosting it in a DialogPageViewModel makes the command return silently.
			var viewModelDependent = parameter as DistributeLicenseConstraintsForDependentNetworkViewModel;
			if (viewModelDependent == null)
			{
				var dialog = parameter as CommonDialog;
				if (dialog == null || !(dialog.ViewModel is DialogPageViewModel))
				{
					return;
				}

				var dependentNetworkViewModel = ((DialogPageViewModel)dialog.ViewModel).ContextView as DistributeLicenseConstraintsForDependentNetworkViewModel;
				if (dependentNetworkViewModel == null)
				{
					return;
				}

				viewModelDependent = dependentNetworkViewModel;
			}

			// This check runs after the parameter is resolved, so an unusable parameter returns
			// without the blocked-interface message.
			if (this.ClientGlobalParams.IsInterfaceBlocked)
			{
				this.ShowMessageBoxAboutBlockedUI();
				return;
			}

			// The first filter entry shows .drametec and .reg files and the second shows all
			// files. CheckFileExists makes the dialog reject names of files that do not exist.
			var app = new OpenFileDialog
						  {
							  AddExtension = true,
							  CheckFileExists = true,
							  Filter = $"{Resources.LicenceFile} (*.drametec,*.reg)|*.drametec;*.reg|{Resources.AllFiles} (*.*)|*.*",
							  Multiselect = false
						  };

			// ShowDialog returns bool?, so both cancel (false) and null end the command here.
			if (app.ShowDialog() != true)
			{
				return;
			}

			try
			{
				// Any exception from reading the file, from the service call or from updating the
				// view model falls into the catch below. It is then reported as a damaged file.
				byte[] content = File.ReadAllBytes(app.FileName);

				var licenseContent = new LicenseContent
										 {
											 Content = content,
											 NetworkNumber = viewModelDependent.NetworkNumber
										 };
				
				this.requestId = licenseContent.RequestId;

				var licenseInfoAfterCheck = Service.GetLicenseConstraints(licenseContent);

                // A null LicenseInfo means the service rejected the file. If it gave no
                // ErrorMessage, the generic download error is shown instead.
                if (licenseInfoAfterCheck.LicenseInfo == null)
				{
                    var errorMessage = licenseInfoAfterCheck.ErrorMessage ?? Resources.DownloadLicenseFileError;
                    var viewModel = GetMessageBoxViewModel(errorMessage, Resources.SelectAnotherFileOrClickButtonAgain);
					CustomMessageBox.Show(viewModel, 400);
					return;
				}

                // An accepted file must also belong to the target network. For example, a file
                // whose info carries network 12, loaded for network 15, is rejected and the
                // constraints stay unchanged.
                if (licenseInfoAfterCheck.LicenseInfo.NetworkInformation.NetworkNumber != viewModelDependent.NetworkNumber)
				{
					var viewModel = GetMessageBoxViewModel(Resources.LicenseFileIsForAnotherViPNetNetwork, Resources.SelectAnotherFile);
					CustomMessageBox.Show(viewModel, 400);
					return;
				}

                viewModelDependent.UpdateLicenseConstraintsForNetwork(licenseInfoAfterCheck.LicenseInfo);

				var messageBoxViewModel = GetMessageBoxViewModel(Resources.DistributionLicenseUploaded, null);
				CustomMessageBox.Show(messageBoxViewModel, 400);
			}
			catch
			{
				var viewModel = GetMessageBoxViewModel(Resources.FileIsDamagedOrDoesNotContainLlicenseInformation, Resources.SelectAnotherFile);
				CustomMessageBox.Show(viewModel, 400);
			}
		}

		/// <summary>
		/// The caption is the title of the first active window, or empty if no window is active.
		/// The description section appears only for a non-empty description, so passing null shows
		/// just the message.
		/// </summary>
		private static MessageBoxViewModel GetMessageBoxViewModel(string message, string description)
		{
			var activeWindow = Application.Current.Windows.Cast<Window>().Where(window => window.IsActive).FirstOrDefault();
			var messageBoxViewModel = new MessageBoxViewModel
										  {
											  ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
											  Caption = activeWindow != null ? activeWindow.Title : string.Empty,
											  Message = message,
											  IsYesButtonVisible = false,
											  NoButtonText = Resources.close
										  };
			if (!string.IsNullOrEmpty(description))
			{
				messageBoxViewModel.ShowAdditionalInfo = true;
				messageBoxViewModel.Description = description;
			}

			return messageBoxViewModel;
		}
	}
}
