/*
 * Lets the user choose where the export archive is written in the network-interaction export
 * wizard. Each time the page loads, ExportFilePath is set to a default path, unless the user has
 * already confirmed a file in the save dialog. The default is the last export directory from local
 * settings plus a name built from the context's OwnNetworkNumber and Number. Validate probes the
 * path by making sure its directory exists, then by creating and deleting a new file or opening an
 * existing one for writing, and shows any failure in a message box. Moving to the next page stores
 * the chosen file's directory in local settings as the next default directory.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
    using System;
    using System.IO;
    using System.Windows.Media;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Settings;
    using Lantevan.WinNcc.Factories;
    using Lantevan.WinNcc.UICommon.Commands;
    using Lantevan.WinNcc.UICommon.Helpers;
    using Lantevan.WinNcc.UICommon.Settings;

    using Unity;
    using Microsoft.Win32;

    using Properties;

    public class NetworkInteractionChooseExportPathPageViewModel : WizardPageViewModel
    {
        /// <summary>
        /// Resolved by the name "Settings" when the page is constructed. It supplies the default
        /// export directory and persists the chosen one.
        /// </summary>
        private readonly SettingsManager manager = ModelsFactory.Container.Resolve<SettingsManager>("Settings");

        /// <summary>
        /// Stays true until the user confirms a file in the save dialog. While it is true, every
        /// page load overwrites ExportFilePath with the generated default.
        /// </summary>
        private bool isDefaultFilePath = true;

        public NetworkInteractionChooseExportPathPageViewModel()
        {
            this.HelpTopicIdentifier = "Initiating_Partner_Network_Connection.htm";
            this.ViewModelTemplate = "NetworkInteractionChooseExportPathTemplate";
            this.PageTitle = Resources.SelectFileForSavingInternetworkInformation;
            this.Description = string.Format(
                Resources.SelectFolderAndFileNameInWhichWillBeSavedInternetworkInformation);
            this.PageIcon = ResourceHelper.GetResource<ImageSource>("imgCreateNetworkInteraction");
            this.ChooseFileCommand = new DelegateCommand();
            this.ChooseFileCommand.ExecuteDelegate = this.ChooseFile;
        }

        public DelegateCommand ChooseFileCommand { get; private set; }

        /// <summary>
        /// Casts the shared wizard context, so the page only works when it is hosted with an export
        /// context.
        /// </summary>
        public NetworkInteractionWizardContextForExport Context
        {
            get
            {
                return (NetworkInteractionWizardContextForExport)this.PageContext;
            }
        }

        /// <summary>
        /// Only the directory is remembered, not the file name; for example, C:\Exports\12-34.lzh
        /// stores C:\Exports.
        /// </summary>
        public override void BeforeMoveToNextPage()
        {
            var selectedFile = new FileInfo(this.Context.ExportFilePath);
            var lastDirectory = selectedFile.Directory.FullName;
            this.manager.LocalSettingsSection.ExportDirectoryPath = lastDirectory;
            this.manager.SaveSettings(this.manager.LocalSettingsSection);
        }

        /// <summary>
        /// Returns true only when every check passes without throwing. A null or empty path makes
        /// the FileInfo constructor throw an ArgumentException. A DirectoryNotFoundException from
        /// CheckIfDirectoryExists reaches the general handler, which shows its message.
        /// </summary>
        public override bool Validate()
        {
            var messageBox = new ValidationErrorMessageBoxViewModel();
            messageBox.Caption = Resources.settingInternetworkInteraction;
            messageBox.ShowAdditionalInfo = true;
            messageBox.YesButtonText = Resources.close;
            try
            {
                var fileInfo = new FileInfo(this.Context.ExportFilePath);

                // Runs before the existence test, so a missing directory is reported by its own
                // message instead of as a failure inside Create.
                this.CheckIfDirectoryExists(fileInfo);

                if (!fileInfo.Exists)
                {
                    this.CheckCreateFileRights(fileInfo);
                }
                else
                {
                    this.CheckModifyFileRights(fileInfo);
                }

                return true;
            }
            catch (ArgumentException)
            {
                messageBox.Errors.Add(Resources.InputAnotherPathAndNameForSavingExport);
                messageBox.Message = Resources.InputInvalidPathOrFileName;
                CustomMessageBox.Show(messageBox, 400);
            }
            catch (UnauthorizedAccessException)
            {
                messageBox.Errors.Add(Resources.CheckPermissionsOnWritingOrSelectAnotherFolder);
                messageBox.Message = Resources.FileCantBeSavedBySpecifiedPath;
                CustomMessageBox.Show(messageBox, 400);
            }
            catch (Exception ex)
            {
                messageBox.Message = Resources.ProcessError;
                messageBox.Errors.Add(ex.Message);
                CustomMessageBox.Show(messageBox, 400);
            }

            return false;
        }

        /// <summary>
        /// For example, an OwnNetworkNumber of 12 and a Number of 34 give 12-34.lzh inside
        /// ExportDirectoryPath.
        /// </summary>
        protected override void OnPageLoadedProtected()
        {
            if (this.isDefaultFilePath)
            {
                var fileName = string.Format(
                    "{0}-{1}.lzh",
                    this.Context.OwnNetworkNumber,
                    this.Context.Number);
                this.Context.ExportFilePath = Path.Combine(this.manager.LocalSettingsSection.ExportDirectoryPath, fileName);
            }
        }

        /// <summary>
        /// Proves that a file can be created by making an empty one. The finally block deletes it
        /// so the probe leaves nothing behind, even if Create or Close throws. It is only called
        /// when the file did not exist before.
        /// </summary>
        private void CheckCreateFileRights(FileInfo fileInfo)
        {
            try
            {
                var fileStream = fileInfo.Create();
                fileStream.Close();
            }
            finally
            {
                if (System.IO.File.Exists(fileInfo.FullName))
                {
                    System.IO.File.Delete(fileInfo.FullName);
                }
            }
        }

        /// <summary>
        /// Only the default export folder is created automatically, matched by exact string
        /// equality of FullName. Any other missing directory raises a DirectoryNotFoundException
        /// that names the path.
        /// </summary>
        private void CheckIfDirectoryExists(FileInfo fileInfo)
        {
            var directoryInfo = fileInfo.Directory;
            if (!directoryInfo.Exists &&
                directoryInfo.FullName ==
                ApplicationCatalogConstants.DefaultExportFolder)
            {
                directoryInfo.Create();
            }
            else if (!directoryInfo.Exists)
            {
                throw new DirectoryNotFoundException(
                    string.Format(Resources.DirectoryForSavingExportIsNotExist, directoryInfo.FullName));
            }
        }

        /// <summary>
        /// OpenWrite does not truncate, so closing the stream at once tests write access without
        /// changing the file's content.
        /// </summary>
        private void CheckModifyFileRights(FileInfo fileInfo)
        {
            var fileStream = fileInfo.OpenWrite();
            fileStream.Close();
        }

        /// <summary>
        /// The dialog opens in the directory of the current path and suggests the same generated
        /// name as the default. Only a confirmed choice replaces the path and stops later loads
        /// from restoring the default.
        /// </summary>
        private void ChooseFile(object parameter)
        {
            var dialog = new SaveFileDialog
            {
                AddExtension = true,
                OverwritePrompt = true,
                InitialDirectory = Path.GetDirectoryName(this.Context.ExportFilePath),
                Filter = Resources.ExportFileTypes,
                FileName = string.Format(
                    "{0}-{1}.lzh",
                    this.Context.OwnNetworkNumber,
                    this.Context.Number)
            };
            var result = dialog.ShowDialog();

            if (result != null && result.GetValueOrDefault())
            {
                this.Context.ExportFilePath = dialog.FileName;
                this.isDefaultFilePath = false;
            }
        }
    }
}
