/*
 * Saves the content of the envelope in the selected journal row into a folder the user picks.
 * ExecuteCommand reads the envelope and transport names from the row, shows a folder dialog that
 * starts at the remembered export path, and stores the new choice back into local settings.
 * SaveEnvelopeRecordContent then creates a subfolder named after the envelope and writes each file
 * returned by the service into it. Every target path goes through CombineInsideFolder, so a name
 * that resolves outside its folder raises an IOException. Any failure is logged and reported in a
 * message box instead of being thrown to the caller.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.UICommon.Settings;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Journals;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Factories;
using Unity;
using Resources = Lantevan.WinNcc.UICommon.Properties.Resources;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class SaveEnvelopeRecordContentCommand : CommandBase
    {
        /// <summary>
        /// Получает менеджер, который управляет настройками, хранимыми в базе данных.
        /// </summary>
        private readonly SettingsManager manager = ModelsFactory.Container.Resolve<SettingsManager>("Settings");

        #region Methods

        /// <summary>
        /// The command is enabled only for a JournalRowDtoProxy row; any other parameter disables
        /// it.
        /// </summary>
        protected override bool CanExecuteCommand(object parameter)
        {
            return parameter is JournalRowDtoProxy;
        }

        protected override void ExecuteCommand(object parameter)
        {
            // The row is held as dynamic, so EnvelopeName and TransportName are bound at run time,
            // outside the try block below.
            dynamic dynamicRowModel = parameter as JournalRowDtoProxy;
            if (dynamicRowModel == null)
            {
                return;
            }
            // Получаем путь к папке экпорта (папка сохранения по-умолчанию)
            var pathToEnvelopeFolder = manager.LocalSettingsSection.ExportEnvelopePath;
            var folderBrowserDialog = new FolderBrowserDialog { SelectedPath = pathToEnvelopeFolder };
            DialogResult dialogResult = folderBrowserDialog.ShowDialog();
            if (dialogResult == DialogResult.OK && !string.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
            {
                // The chosen folder is stored before saving, so the dialog opens there next time
                // even if the save fails.
                manager.LocalSettingsSection.ExportEnvelopePath = folderBrowserDialog.SelectedPath;
                SaveEnvelopeRecordContent(
                    dynamicRowModel.EnvelopeName,
                    dynamicRowModel.TransportName,
                    folderBrowserDialog.SelectedPath);
            }
        }

        /// <summary>
        /// Отображает информацию об успешном сохранении архива конвертера.
        /// </summary>
        /// <param name="caption">Заголовок сообщения.</param>
        private static void ShowSuccessMessage(string caption)
        {
            var viewModel = new MessageBoxViewModel
                                {
                                    YesButtonText = Resources.close,
                                    Message = Resources.FilesOfConverterSavedSuccessfully,
                                    Caption = caption,
                                    IsNoButtonVisible = false
                                };
            const double width = 400;
            CustomMessageBox.Show(viewModel, width);
        }

        private void SaveEnvelopeRecordContent(string envelopeName, string envelopeTransportName, string folderPath)
        {
            var activeWindow = DialogService.GetActiveWindow();
            // With no active window the messages get an empty caption.
            var caption = activeWindow != null ? activeWindow.Title : string.Empty;
            try
            {
                // The envelope name becomes a subfolder, for example folder C:\Out and envelope E1
                // give C:\Out\E1.
                var envelopeFolderPath = CombineInsideFolder(folderPath, envelopeName);
                if (!Directory.Exists(envelopeFolderPath))
                {
                    Directory.CreateDirectory(envelopeFolderPath);
                }
                // The transport name is converted to StringMetadata, and its Value is what the
                // service uses to find the files.
                var files = Service.GetEnvelopeRecordContent(((StringMetadata)envelopeTransportName).Value);
                foreach (var fileStreamData in files)
                {
                    // A file name that resolves outside the envelope folder throws here, which
                    // ends the loop and goes to the error message.
                    var filePath = CombineInsideFolder(envelopeFolderPath, fileStreamData.Name);
                    using (var fileStream = File.Create(filePath))
                    {
                        fileStream.SetLength(0);
                        fileStream.Position = 0;
                        // CopyTo copies from the content stream's current position to its end.
                        fileStreamData.Content.CopyTo(fileStream);
                        fileStream.Flush();
                    }
                }
                // The success message appears only after every returned file has been written.
                ShowSuccessMessage(caption);
            }
            catch (Exception ex)
            {
                // The exception is logged and the user gets a generic failure message; files
                // written before the failure stay on disk.
                const string source = "Presentation";
                WinNccLogger.WriteError(ex, source);
                var message = Resources.failedToSaveFilesOfConverter;
                CustomMessageBox.Show(message, caption);
            }
        }

        /// <summary>
        /// Both paths are made absolute, so relative parts are resolved first. For base C:\Out, the
        /// name a.txt gives C:\Out\a.txt and is accepted. The name ..\x resolves to C:\x, which
        /// neither equals C:\Out nor starts with C:\Out\, so it throws. A name that resolves to the
        /// folder itself, such as ".", passes the equality test. Both comparisons ignore case.
        /// </summary>
        private static string CombineInsideFolder(string folderPath, string name)
        {
            var baseFullPath = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var fullPath = Path.GetFullPath(Path.Combine(baseFullPath + Path.DirectorySeparatorChar, name));
            if (!string.Equals(fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), baseFullPath, StringComparison.OrdinalIgnoreCase)
                && !fullPath.StartsWith(baseFullPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException(string.Format("The name '{0}' points outside of the folder '{1}'.", name, folderPath));
            }
            return fullPath;
        }

        #endregion
    }
}
