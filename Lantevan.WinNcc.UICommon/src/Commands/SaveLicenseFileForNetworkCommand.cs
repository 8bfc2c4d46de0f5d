/*
 * Saves the license files of one dependent network to a folder the user picks. ExecuteCommand
 * first offers to apply unsaved distribution changes, then refuses if the network's license has no
 * distribution of constraints, then asks for the folder. SaveLicenseFileForNetwork fetches the
 * files from the service, writes them into a subfolder named after the network number, and returns
 * a success flag instead of throwing. ShowSaveResultMessageBox turns that flag and a network count
 * into one message. These last two methods are protected so that a command handling several
 * networks at once can reuse them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.License;

using Resources = Lantevan.WinNcc.UICommon.Properties.Resources;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class SaveLicenseFileForNetworkCommand : CommandBase
    {
        #region Overrides of CommandBase

        /// <summary>
        /// The command is enabled only for the distribution view model with a non-null Context,
        /// which ExecuteCommand reads without further checks.
        /// </summary>
        protected override bool CanExecuteCommand(object parameter)
        {
            var model = parameter as DistributeLicenseConstraintsForDependentNetworkViewModel;
            return model != null && model.Context != null;
        }

        protected override void ExecuteCommand(object parameter)
        {
            var model = parameter as DistributeLicenseConstraintsForDependentNetworkViewModel;
            if (model == null)
            {
                return;
            }
            // The network's license is looked up by the network number as a string key, before the
            // change and distribution checks run.
            var license = model.Context.Value.GetLicenses(false)[model.NetworkNumber.ToString()];
            // The apply-changes prompt appears only when the model has changes, and a refused or
            // invalid apply stops the command.
            if (model.HasChanges() && !CheckIfLicenseChangesAreSaved(model))
            {
                return;
            }
            if (!CheckIfLicenseIsDistributed(license))
            {
                return;
            }
            var dlg = new FolderBrowserDialog();
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK && !string.IsNullOrEmpty(dlg.SelectedPath))
            {
                bool saveResult = SaveLicenseFileForNetwork(model.NetworkNumber, dlg.SelectedPath);
                // A count of 1 selects the singular wording of the result message.
                ShowSaveResultMessageBox(saveResult, 1);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Сохранить лицензионный файл на диск.
        /// </summary>
        /// <param name="networkNumber">Номер сети.</param>
        /// <param name="folderPath">Путь к папке, куда нужно сохранить лицензионный файл.</param>
        protected bool SaveLicenseFileForNetwork(int networkNumber, string folderPath)
        {
            var activeWindow = DialogService.GetActiveWindow();
            var caption = activeWindow != null ? activeWindow.Title : string.Empty;
            var networkRequest = new NetworkRequest
                                {
                                    NetworkNumber = networkNumber
                                };
            // The files are requested before the try block, so a failure in this service call
            // reaches the caller instead of returning false.
            FileStreamDataCollection licenseFiles = Service.GetLicenseFile(networkRequest);
            try
            {
                // Files go into a subfolder named after the network number, for example D:\Lic and
                // network 12 give D:\Lic\12.
                string saveFolderPath = Path.Combine(folderPath, networkNumber.ToString());
                if (!Directory.Exists(saveFolderPath))
                {
                    Directory.CreateDirectory(saveFolderPath);
                }
                // If any file lacks content, nothing is written, although the subfolder may
                // already have been created.
                if (licenseFiles.Collection.Any(x => !x.HasContent))
                {
                    CustomMessageBox.Show(string.Format(Resources.UnableToGetLicenseFileForNetwork, networkNumber), caption);
                    return false;
                }
                foreach (var licenseFile in licenseFiles.Collection)
                {
                    string filePath = CombineInsideFolder(saveFolderPath, licenseFile.Name);
                    using (FileStream fileStream = File.Create(filePath))
                    {
                        fileStream.SetLength(0);
                        fileStream.Position = 0;
                        licenseFile.Content.CopyTo(fileStream);
                        fileStream.Flush();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                const string source = "Presentation";
                WinNccLogger.WriteError(ex, source);

                // Unable to save file to disk.
                return false;
            }
        }

        private static string CombineInsideFolder(string folderPath, string name)
        {
            // A name that resolves to the folder itself or outside it throws an IOException. For
            // base D:\Lic\12, the name key.lic gives D:\Lic\12\key.lic and passes, while
            // ..\key.lic gives D:\Lic\key.lic and throws.
            var baseFullPath = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var fullPath = Path.GetFullPath(Path.Combine(baseFullPath + Path.DirectorySeparatorChar, name));
            if (!fullPath.StartsWith(baseFullPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException(string.Format("The name '{0}' points outside of the folder '{1}'.", name, folderPath));
            }
            return fullPath;
        }

        protected void ShowSaveResultMessageBox(bool saveResult, int distributedNetworksCount)
        {
            // Saved with a count of 1 gives LicenseFileIsSaved, saved with any other count gives
            // LicenseFilesAreSaved, failed with 1 gives FailedToSaveLicenseFile, and failed
            // otherwise gives FailedToSaveLicenseFiles.
            string message = saveResult && distributedNetworksCount == 1
                ? Resources.LicenseFileIsSaved
                : (saveResult
                    ? Resources.LicenseFilesAreSaved
                    : (distributedNetworksCount == 1
                        ? Resources.FailedToSaveLicenseFile
                        : Resources.FailedToSaveLicenseFiles));
            CustomMessageBox.Show(message, null);
        }

        /// <summary>
        /// Returns true only when the user chooses to apply, the model passes validation and its
        /// data has been saved.
        /// </summary>
        private bool CheckIfLicenseChangesAreSaved(DistributeLicenseConstraintsForDependentNetworkViewModel model)
        {
            var activeWindow = DialogService.GetActiveWindow();
            var viewModel = new MessageBoxViewModel
            {
                Caption = activeWindow != null ? activeWindow.Title : string.Empty,
                Message = Resources.DistributionOfLicenseConstraintsForNetworkHasBeenChanged,
                YesButtonText = Resources.ApplyChanges,
                NoButtonText = Resources.cancel
            };
            const double width = 400;
            bool? result = CustomMessageBox.Show(viewModel, width);
            // Only an explicit Yes applies the changes; a null result, such as a dialog closed
            // without a button, cancels like No.
            if (result != true)
            {
                return false;
            }
            // Если есть ошибки при вводе информации - не закрываем окно.
            if (model.Validate(true).Any())
            {
                return false;
            }
            // сохраняем данные по лицензии.
            model.SaveData();
            return true;
        }

        /// <summary>
        /// Shows an informational message and returns false when the license has no distribution of
        /// constraints.
        /// </summary>
        private bool CheckIfLicenseIsDistributed(LicenseInfo license)
        {
            // При отсутствии информации по распределению лицензионных ограничений, формируем ошибку и не сохраняем
            if (license.IsLicenseNotDistributed())
            {
                var activeWindow = DialogService.GetActiveWindow();
                var viewModel = new MessageBoxViewModel
                {
                    Caption = activeWindow != null ? activeWindow.Title : string.Empty,
                    Message = Resources.DistributionForNetworkIsNotSetLicense,
                    YesButtonText = Resources.close,
                    IsNoButtonVisible = false
                };
                const double width = 400;
                CustomMessageBox.Show(viewModel, width);
                return false;
            }
            return true;
        }
        #endregion
    }
}
