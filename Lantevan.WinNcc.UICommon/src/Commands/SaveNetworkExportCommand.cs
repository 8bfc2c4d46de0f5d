/*
 * Lets the user save the prepared export of one selected network to a local file. The command
 * first checks that the network has an own gateway coordinator number and an export record whose
 * status is not NoExport. It then fetches the export file from the service. The file's name seeds
 * the save dialog, and the dialog opens in the last used folder from settings. If the user
 * confirms, the content stream is copied into the chosen file, the folder is stored back into
 * settings, and the service is told the export was saved.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Presenters;
using Unity;
using Microsoft.Win32;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Settings;
using Lantevan.WinNcc.UICommon.Properties;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Lantevan.WinNcc.UICommon.Commands
{
    [DefaultContextMenuCommand(typeof(NetworkDto), "SaveImportToFile", "", "", DisplayIndex = 5,
        GenericCommandArguments = new Type[] { typeof(NetworkDto) }, ParameterType = CommandParameterType.CollectionSelectedItem,
        EnabledInReadOnlyMode = true, Icon = "imgDetails", AddSeparatorAfterSelf = true)]
    public class SaveNetworkExportCommand : CommandBase
    {
        /// <summary>
        /// Менеджер настроек
        /// </summary>
        private readonly SettingsManager manager = ModelsFactory.Container.Resolve<SettingsManager>("Settings");
       

        protected override void ExecuteCommand(object parameter)
        {
            // The `as` cast turns any parameter that is not a NetworkDto into null, which the next
            // branch logs and ignores.
            var network = parameter as NetworkDto;

            if (network == null)
            {
                WinNccLogger.WriteWarning(
                    "При попытке сохранения МСИ в файл в метод SaveNetworkExportCommand.ExecuteCommand передан null или объект не являющийся NetworkDto",
                    "Export");
                return;
            }
            else
            {
                // The check asks the service for the export record, so a network with nothing to
                // export gets a message and never reaches the dialog.
                if (!CanSaveExportToFile(network))
                {
                    CustomMessageBox.Show(Properties.Resources.NoExport);
                    return;
                }
            }

            var exportDirectory = new DirectoryInfo(manager.LocalSettingsSection.ExportDirectoryPath);

            // При первом запуске задаем начальный каталог, как директорию на рабочем столе, иначе Dialog выдает исключение,
            // если указанная в настройках папка не существует.
            if (!exportDirectory.Exists)
            {
                exportDirectory = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            }

            // The export is fetched before the dialog opens because its Name supplies the default
            // file name; its Content stream is only read if the user confirms.
            var fileStreamData = Service.GetExportFile(network.Number);

            var saveDialog = new SaveFileDialog()
            {
                DefaultExt = "lzh",
                CheckPathExists = true,
                InitialDirectory = exportDirectory.FullName,
                AddExtension = true,
                Filter = Resources.SaveLzhFileTypeDescription,
                OverwritePrompt = true,
                FileName = GetDecimalFileName(fileStreamData.Name)
            };

            // A cancelled or closed dialog returns false or null, which ends the command with
            // nothing written and the settings unchanged.
            if (saveDialog.ShowDialog(DialogService.GetActiveWindow()) != true)
            {
                return;
            }

            var fileName = saveDialog.FileName;

            // The folder is stored before the write, so it is remembered even if writing then
            // fails with access denied.
            manager.LocalSettingsSection.ExportDirectoryPath = new FileInfo(fileName).Directory.FullName;

            try
            {
	            // FileMode.Create truncates an existing file; the dialog's OverwritePrompt has
	            // already asked the user to confirm that.
	            using (var fileStream = File.Open(fileName, FileMode.Create))
	            {
		            fileStreamData.Content.CopyTo(fileStream);
		            fileStream.Flush();
		            fileStream.Close();
	            }
            }
            catch (UnauthorizedAccessException)
            {
                // Only access-denied errors are caught here; other IO exceptions propagate.
                // Returning here also skips NotifyExportSaved.
                CustomMessageBox.Show(Properties.Resources.NetworkInteractionInformationCantBeSaved);
                return;
            }

            // This is reached only after the whole content stream has been copied into the file.
            Service.NotifyExportSaved(network.Number);

        }
        /// <summary>
        /// Возможно ли сохранить данные, представляющие собой интерфейс взаимодействия для сети в формат файла
        /// </summary>
        private bool CanSaveExportToFile(NetworkDto network)
        {
            // Without an own gateway coordinator number the network cannot be exported, whatever
            // its export record says.
            int? ownGatewayCoordinatorNumber = network.OwnGateCoordinator;
            if (!ownGatewayCoordinatorNumber.HasValue)
            {
                return false;
            }

            // Export records are looked up by the network's own Id, and the first ExportDto
            // returned is used.
            var query = new Contracts.QueryObjects.QueryObject(Contracts.DomainModel.Export, false, false);
            query.Filters["Id"] = network.Id;

            var export = Service.GetEntityObjectsByQuery(query).OfType<ExportDto>().FirstOrDefault();
            // A missing export record counts the same as the NoExport status.
            bool visible = export != null && export.ExportStatus != Contracts.ExportStatus.NoExport;

            return visible;
        }

        // Builds the default file name from the first eight hex digits of the name, read as two
        // 4-digit numbers: "00A10B2C" gives 0x00A1 = 161 and 0x0B2C = 2860, so the result is
        // "161-2860.lzh". Anything after the eighth character is dropped.
        private string GetDecimalFileName(string hexadecimalName)
        {
            // Only hexadecimal digits are matched, so int.Parse below accepts both groups.
            var match = Regex.Match(hexadecimalName, @"^(?<from>[0-9A-Fa-f]{4})(?<to>[0-9A-Fa-f]{4})");
            // If the name is shorter than eight characters or starts with a non-hex character, the
            // match fails and the name is used unchanged.
            if (match.Success)
            {
                int from = int.Parse(match.Groups["from"].Value, NumberStyles.HexNumber);
                int to = int.Parse(match.Groups["to"].Value, NumberStyles.HexNumber);

                return string.Format("{0}-{1}.lzh", from, to);
            }
            else
            {
                return hexadecimalName;
            }
        }
    }
}
