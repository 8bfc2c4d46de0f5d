/*
 * Builds a semicolon-separated report of the own network's license limits and writes it to a file
 * the user chooses. Executing the command resolves the settings, shows a save dialog that starts
 * in the last used report folder and remembers the chosen folder. It then gathers one property per
 * license entry from four license sources and groups them by category through the base class. The
 * file gets one header row, a heading row per category and one row per entry. Cancelling the
 * dialog ends the command before any license data is read or the folder setting is changed.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.ViewModels.License;
using Unity;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.UICommon.Properties;
using System.Text;
using Lantevan.WinNcc.UICommon.Settings;
using Lantevan.WinNcc.Factories;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда для создании отчета об используемых лицензионных ограничениях своей сети
    /// </summary>
    public class LicenseContraintsForOwnNetworkReportCommand : LicenseReportCommandBase
    {
        #region Поля

        /// <summary>
        /// Keys into each property's Members. Each names one of the four license sources added in
        /// GetPropertyCollection and selects the column written for it.
        /// </summary>
        private readonly string availableColumn = "available";
        private readonly string generalColumn = "general";
        private readonly string ownColumn = "own";
        private readonly string useColumn = "use";

        #endregion

        #region Конструктор

        public LicenseContraintsForOwnNetworkReportCommand()
        {
            // Only these three categories are reported, and their order here is the order of the
            // category blocks in the file.
            categories = new[] { LicenseCategory.NetworkObjectsLimitCount, LicenseCategory.NodeInRolesLimitCount, LicenseCategory.ParametersAdditionRoles };
        }
        #endregion

        #region Методы

        protected override void ExecuteCommand(object parameter)
        {
            var settingsManager = ModelsFactory.Container.Resolve<SettingsManager>("Settings");
            var directory = GetInitialDirectory(settingsManager);

            var saveDialog = CreateSaveFileDialog(directory.FullName);
            if (saveDialog.ShowDialog() != true)
            {
                return;
            }

            // Only the folder of the chosen file is stored, so the next report's dialog opens
            // there.
            settingsManager.LocalSettingsSection.LicenseReportPath = new FileInfo(saveDialog.FileName).DirectoryName;

            List<CustomLicenseProperty> properties = GetPropertyCollection();
            var propertiesByGroups = GetPropertiesByGroups(properties);

            WriteReportToFile(saveDialog, propertiesByGroups);
        }

        /// <summary>
        /// Записывает сформированые строчки в файл
        /// </summary>
        /// <param name="saveDialog">Диалог для сохранения файла с отчетом</param>
        /// <param name="propertiesByGroups">Строки для записи в файл</param>
        private void WriteReportToFile(SaveFileDialog saveDialog, IEnumerable<List<CustomLicenseProperty>> propertiesByGroups)
        {            
            // The second argument, false, replaces any existing file rather than appending to it;
            // the dialog has already asked before overwriting.
            using (var stream = new StreamWriter(saveDialog.FileName, false, Encoding.UTF8))
            {
                // The trailing semicolon makes each row end with an empty field. The header and
                // the property rows share this five-field layout.
                string lineFormat = "{0};{1};{2};{3};{4};";
                stream.WriteLine(lineFormat,
                    Resources.LicenseGroup,
                    Resources.RecordInLicence,
                    Resources.LicenseConstraintsReport,
                    Resources.UsedLicenses,
                    Resources.FreeLicense);

                foreach (var propertiesByGroup in propertiesByGroups)
                {
                    for (int i = 0; i < propertiesByGroup.Count; i++)
                    {
                        // The category name is written once, before the first entry of its group,
                        // as a single-field row. Entry rows then leave the first field empty so
                        // their values line up under the header.
                        if (i == 0)
                        {
                            stream.WriteLine(EnumHelper.GetResourceDescription(propertiesByGroup[i].Category));
                        }
                        stream.WriteLine(lineFormat, 
                            string.Empty, 
                            FormatValue(propertiesByGroup[i], NameColumn), 
                            FormatValue(propertiesByGroup[i], ownColumn), 
                            FormatValue(propertiesByGroup[i], useColumn), 
                            FormatValue(propertiesByGroup[i], availableColumn));
                    }
                }
                
                stream.Flush();
            }
        }


        /// <summary>
        /// Создает диалог окна сохранения файла
        /// </summary>
        /// <param name="initialDirectory">Начальная папка диалога</param>
        /// <returns>Диалог сохранения файла</returns>
        private SaveFileDialog CreateSaveFileDialog(string initialDirectory)
        {
            var saveDialog = new SaveFileDialog()
            {
                InitialDirectory = initialDirectory,
                DefaultExt = "csv",
                CheckPathExists = true,
                AddExtension = true,
                Filter = Resources.fileTypes,
                OverwritePrompt = true,
            };

            // The default file name is the own network number, then _license_report_, then the
            // current local time to the minute as yyyyMMddHHmm. With AddExtension and DefaultExt
            // set, .csv is appended when the user types no extension.
            saveDialog.FileName = string.Format("{0}_license_report_{1}", Service.GetOwnNetwork().Number, DateTime.Now.ToString("yyyyMMddHHmm"));
            return saveDialog;
        }

        /// <summary>
        /// Создает коллекцию кастомных свойств лицензии
        /// </summary>
        /// <returns>Коллекция кастомных свойств лицензии</returns>
        private List<CustomLicenseProperty> GetPropertyCollection()
        {
            List<AppliedTaskDto> lastUpdateQuery = Service.GetEntityObjectsByQuery(new QueryObject(DomainModel.AppliedTask, false, false)).OfType<AppliedTaskDto>().ToList();
            LicenseDto generalLicense = Service.GetGeneralLicense();
            LicenseDto ownLicense = Service.GetOwnLicense();
            LicenseDto licenceValues = Service.GetOwnNetworkAvailableLicenseValues();
            LicenseDto licenceValuesUsed = Service.GetOwnNetworkUsedLicenseValues();

            // When there is no general license, the own license also fills the general column.
            // AllowInfinite is set only for that column.
            var licenseInfo = new List<LicenseInfoDescription>()
            {
                new LicenseInfoDescription(generalLicense ?? ownLicense, LicenseInfoType.None, generalColumn, null, 
                    false, true, false)
                    {
                        AllowInfinite = true
                    },
                new LicenseInfoDescription(ownLicense, LicenseInfoType.None, ownColumn, null, false, true, false),
                new LicenseInfoDescription(licenceValuesUsed, LicenseInfoType.None, useColumn, null, false, true, false),
                new LicenseInfoDescription(licenceValues, LicenseInfoType.None, availableColumn, null, false, true, false)

            };

            var licensePropertyCollection = new LicensePropertyCollection(licenseInfo, lastUpdateQuery, categories);
            // Entries the general license forbids, as decided by IsForbidden, are left out of the
            // report.
            var properties = licensePropertyCollection.Where(x => !IsForbidden(x)).ToList();
            return properties;
        }

        private bool IsForbidden(CustomLicenseProperty x)
        {
            // An entry is forbidden only when its general value is an int equal to 0. A general
            // value of 0 drops the entry, 5 keeps it, and a null or non-int value keeps it too.
            return x.Members[generalColumn] is int && (int)x.Members[generalColumn] == 0;
        }

        #endregion
    }
}
