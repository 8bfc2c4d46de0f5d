/*
 * Loads a software update file chosen by the user into the server. ExecuteCommand builds a
 * fixed-size dialog whose OK button is enabled once a file is selected. OnLoadFile then copies the
 * file to a new temp folder and analyses it. It stops if the archive has errors, if the detected
 * type differs from the chosen one and the user declines, or if an update of that type and version
 * already exists on the server. Otherwise it sends the container to the service and closes the
 * dialog.
 */
using System;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Unity;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    ///     Команда загрузки файла обновления ПО Сети ViPNet в БД
    /// </summary>
    public class LoadUpdateAppToServerCommand : CommandBase
    {
        /// <summary>
        /// Resolved from the container when the command object is created. It is used both for the
        /// duplicate check and to send the update.
        /// </summary>
        protected IClientService service = ModelsFactory.Container.Resolve<IClientService>();

        #region Fields

        /// <summary>
        /// Set in CreateDialogWindow and read by the OK enabled check and by OnLoadFile, so
        /// ExecuteCommand must run before either.
        /// </summary>
        private LoadSoftwareUpdateViewModel contextView;
        /// <summary>
        /// Kept so OnLoadFile can close the dialog after a successful send. On every early return
        /// the dialog stays open.
        /// </summary>
        private IDialog dialog;

        #endregion

        #region CommandBase overrides

        /// <summary>
        /// Each run creates a new view and dialog and replaces both fields.
        /// </summary>
        protected override void ExecuteCommand(object parameter)
        {
            var pageView = CreateDialogWindow();
            dialog = DialogService.CreateDialog(pageView);
            dialog.ShowDialog(pageView);
        }

        #endregion

        #region Methods

        private DialogPageViewModel CreateDialogWindow()
        {
            // The view works on a copy context of a new, empty SoftwareUpdateDto.
            contextView =
                new LoadSoftwareUpdateViewModel(
                    ContextFactory.GetCopyContext(new SoftwareUpdateDto()));
            // The dialog has a fixed manual size and no resize, maximize or minimize.
            var newPage = new DialogPageViewModel
            {
                Size = new System.Windows.Size(500, 175),
                SizeToContent = System.Windows.SizeToContent.Manual,
                CanResize = false,
                ShowMaximizeButton = false,
                ShowMinimizeButton = false,
                DialogTitle = Resources.LoadingUpdateFile,
                ContextView = contextView
            };

            newPage.OkCommand.Name = Resources.Ok;
            // OK is enabled only when the selected path is not null, empty or whitespace.
            newPage.OkCommand.CanExecuteDelegate = o => !string.IsNullOrWhiteSpace(contextView.SelectedFile);
            newPage.OkCommand.ExecuteDelegate = OnLoadFile;
            newPage.CancelCommand.IsVisible = true;
            newPage.CancelCommand.Name = Resources.cancel;
            return newPage;
        }

        /// <summary>
        /// Returns true and informs the user when the server already holds an update with the same
        /// type and version, so the caller stops before sending.
        /// </summary>
        private bool ExistsSoftwareUpdate(SoftwareUpdateFileContainer containerToSend)
        {
            var query = new QueryObject(DomainModel.SoftwareUpdate, false, false);
            // The type is filtered by its int value. OnLoadFile sets SelectedSoftwareUpdateType
            // just before this check.
            query.Filters["SoftwareUpdateType"] = (int) containerToSend.SelectedSoftwareUpdateType;
            query.Filters["Version"] = containerToSend.Version;
            var objectFromServer =
                service.GetEntityObjectsByQuery(query).FirstOrDefault();
            if (objectFromServer != null)
            {
                DialogService.ShowMessageBox(Resources.UpdatingSoftwareOfThisVersionHasBeenDownloaded,
                    Resources.SoftwareUpdateViPNetNetwork,
                    System.Windows.MessageBoxButton.OK);
                return true;
            }
            return false;
        }

        private void OnLoadFile(object obj)
        {
            // The analyser works on a copy in a new temp folder, not on the file the user chose.
            var newPath = CopyFileToTempDirectory(contextView.SelectedFile);
            var updateFileInfo = new FileInfo(newPath);
            var analyzer = new SoftwareUpdateAnalyzer();
            var containerToSend = analyzer.AnalyzeSoftwareUpdate(updateFileInfo, contextView.SoftwareUpdateType);
            // Any analysis error is reported as a damaged archive and the upload stops.
            if (containerToSend.Errors.HasErrors())
            {
                CustomMessageBox.Show(Resources.SoftwareUpdateArchiveIsDamaged);
                return;
            }
            // A mismatch needs confirmation. A detected type of None gives the unknown-file-name
            // message; any other detected type gives the other-software message.
            if (containerToSend.PossibleSoftwareUpdateType != contextView.SoftwareUpdateType)
            {
                var message = containerToSend.PossibleSoftwareUpdateType == SoftwareUpdateType.None
                    ? string.Format(Resources.FileNameDoesNotMatchAnyKnownTypeOfUpdateFiles,
                        containerToSend.Name)
                    : Resources.ThisFileContainsUpdateOtherSoftware;

                if (!ShouldLoadAnotherSoftwareType(message))
                    return;
            }
            // After a confirmed mismatch, the type the user chose replaces the detected one.
            containerToSend.SelectedSoftwareUpdateType = contextView.SoftwareUpdateType;
            if (ExistsSoftwareUpdate(containerToSend))
                return;
            service.ProcessSoftwareUpdate(containerToSend);
            dialog.Close();
        }

        private string CopyFileToTempDirectory(string fileName)
        {
            var copiedFile = new FileInfo(fileName);
            // A new GUID-named folder under the temp path keeps copies of files with the same name
            // apart. Overwrite only matters if the name already exists in that folder.
            var insideDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(insideDirectory);
            var newPath = Path.Combine(insideDirectory, copiedFile.Name);
            File.Copy(fileName, newPath, true);
            return newPath;
        }

        private bool ShouldLoadAnotherSoftwareType(string message)
        {
            var msg = new MessageBoxViewModel
            {
                Caption = Resources.SoftwareUpdateViPNetNetwork,
                YesButtonText = Resources.LoadUpdateFile,
                NoButtonText = Resources.close,
                Message = message,
                IsYesButtonVisible = true,
                IsCancelButtonVisible = false,
                IsNoButtonVisible = true,
                ShowAdditionalInfo = false
            };
            // A null result counts as No, so only an explicit Yes continues the upload.
            var result = CustomMessageBox.Show(msg, 400);
            if (result == null)
                return false;
            return result.Value;
        }

        #endregion
    }
}
