/*
 * Writes a semicolon-separated license distribution report to a file the user picks, remembering
 * the chosen folder in the local settings. GetReportData fetches the general, own and dependant
 * licenses, derives the free part as general minus own minus every dependant, and turns them into
 * report properties in the three categories set by Init. BuildLicenseInfoDescriptionCollection
 * also fills networkColumns, which RenderReportToFile reads to build its column list, so report
 * data must be gathered before rendering. Rows are grouped and each group is written under a
 * category line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.Settings;
using Lantevan.WinNcc.UICommon.ViewModels.License;
using Microsoft.Win32;
using Unity;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts;

using Lantevan.WinNcc.Contracts.Helpers;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class LicenseContraintsForSlaveNetworkReportCommand : LicenseReportCommandBase
    {
        /// <summary>
        /// {0} is the own network number and {1} a twelve-digit yyyyMMddHHmm stamp, so network 12
        /// gives "12_license_distrib_report_" followed by that stamp.
        /// </summary>
        private const string ReportFileNameFormat = "{0}_license_distrib_report_{1}";

        private const string Separator = ";";

        /// <summary>
        /// As a set it holds each network column name once; nothing in this class clears it, so
        /// names added in one execution remain for later executions of the same instance.
        /// </summary>
        private readonly HashSet<string> networkColumns = new HashSet<string>();

        public LicenseContraintsForSlaveNetworkReportCommand()
        {
            Init();
        }

        protected override void ExecuteCommand(object parameter)
        {
            var settings = ModelsFactory.Container.Resolve<SettingsManager>("Settings");

            var initailDirectory = GetInitialDirectory(settings);

            var saveFileDialog = CreateSaveFileDialog(initailDirectory.FullName);

            var saveFileResult = saveFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool; both false and null are treated as a cancel, and
            // nothing is saved.
            if (saveFileResult == false || saveFileResult == null)
            {
                return;
            }

            // Only the folder of the chosen file is stored, not the file name.
            settings.LocalSettingsSection.LicenseReportPath = new FileInfo(saveFileDialog.FileName).DirectoryName;

            List<CustomLicenseProperty> reportData = GetReportData();
            RenderReportToFile(saveFileDialog.FileName, reportData);
        }

        private List<CustomLicenseProperty> GetReportData()
        {
            var appliedTasks = Service.GetEntityObjectsByQuery(new QueryObject(DomainModel.AppliedTask)).OfType<AppliedTaskDto>().ToList();

            LicenseDto generalLicense = Service.GetGeneralLicense();
            LicenseDto ownLicense = Service.GetOwnLicense();
            List<LicenseDto> dependantLicenses = GetDependantLicenses();
            LicenseDto availableLicense = GetAvailableLicense(generalLicense, ownLicense, dependantLicenses);
            List<LicenseInfoDescription> descriptions =
                BuildLicenseInfoDescriptionCollection(generalLicense, availableLicense, dependantLicenses, ownLicense);
            // categories is the array set in Init, restricting the properties to those three
            // license categories.
            var properties = new LicensePropertyCollection(descriptions, appliedTasks, categories);
            var list = properties.Where(IsNotForbidden).ToList();
            return list;
        }

        private void RenderReportToFile(string fileName, List<CustomLicenseProperty> reportData)
        {
            var groupedData = GetPropertiesByGroups(reportData);
            // The name column comes first and is left out of the header by WriteHeader, so its
            // value falls under the RecordInLicence heading.
            var allColumns = new List<string> { NameColumn, Resources.LicenseConstraintsReport, Resources.FreeLicense };
            allColumns.AddRange(networkColumns);
            // The file is overwritten, not appended, and written as UTF-8.
            using (var stream = new StreamWriter(fileName, false, System.Text.Encoding.UTF8))
            {
                WriteHeader(allColumns, stream);

                foreach (var group in groupedData)
                {
                    // Each row is paired with its index in the group, so only index 0 triggers the
                    // category line.
                    var list = group.Select((p, i) => new { Row = p, Index = i }).ToList();
                    list.ForEach(x => WriteReportRow(allColumns, x.Row, stream, x.Index == 0));
                    stream.Flush();
                }

            }
        }

        private void Init()
        {
            categories = new[]
                {LicenseCategory.NetworkObjectsLimitCount, LicenseCategory.NodeInRolesLimitCount, LicenseCategory.ParametersAdditionRoles};
        }

        private SaveFileDialog CreateSaveFileDialog(string initialDirectory)
        {
            var saveFileDialog = new SaveFileDialog
            {
                DefaultExt = "csv",
                CheckPathExists = true,
                InitialDirectory = initialDirectory,
                AddExtension = true,
                Filter = Resources.fileTypes,
                OverwritePrompt = true,
                FileName = string.Format(ReportFileNameFormat, Service.GetOwnNetwork().Number, DateTime.Now.ToString("yyyyMMddHHmm"))
            };
            return saveFileDialog;
        }

        private void WriteReportRow(List<string> columnKeys, CustomLicenseProperty reportRow, StreamWriter stream, bool firstRowInGroup)
        {
            var columns = columnKeys.Select(x => FormatValue(reportRow, x)).ToList();
            if (firstRowInGroup)
            {
                // The category line has the description plus one empty cell per column: with four
                // column keys it is "Cat;;;;", five fields, matching the data rows that gain a
                // leading empty cell below.
                stream.WriteLine(reportRow.Category.GetResourceDescription() + Separator + string.Join(Separator, Enumerable.Repeat(string.Empty, columns.Count)));
            }
            columns.Insert(0, string.Empty);
            string item = string.Join(Separator, columns);
            
            stream.WriteLine(item);
        }

        private void WriteHeader(List<string> headerItems, StreamWriter stream)
        {
            // The header has two fixed names plus every key but the name column, giving as many
            // fields as a data row.
            var columnNames = new List<string>
                {Resources.LicenseGroup, Resources.RecordInLicence};
            columnNames.AddRange(headerItems.Where(x => x != NameColumn));
            var header = string.Join(Separator, columnNames);
            stream.WriteLine(header);
        }

        private List<LicenseInfoDescription> BuildLicenseInfoDescriptionCollection(LicenseDto generalLicense,
            LicenseDto availableLicense, List<LicenseDto> dependantLicenses, LicenseDto ownLicense)
        {
            // The column name is the resource text followed by the network number, and the same
            // text names the column in the report.
            string columnName = Resources.DistributedToNetwork + ownLicense.LicenseInfo.NetworkInformation.NetworkNumber;
            var list = new List<LicenseInfoDescription>
            {
                new LicenseInfoDescription(generalLicense, LicenseInfoType.None, Resources.LicenseConstraintsReport, null, false, true)
                    { AllowInfinite = true },
                new LicenseInfoDescription(availableLicense, LicenseInfoType.None, Resources.FreeLicense, null, false, true)
                    { AllowInfinite = true },
                new LicenseInfoDescription(ownLicense, LicenseInfoType.None, columnName, null, false, true),
            };
            networkColumns.Add(columnName);


            foreach (var dependantLicense in dependantLicenses)
            {
                string networkColumnName =
                    Resources.DistributedToNetwork + dependantLicense.LicenseInfo.NetworkInformation.NetworkNumber;
                networkColumns.Add(networkColumnName);
                list.Add(new LicenseInfoDescription(
                    dependantLicense,
                    LicenseInfoType.Dependent,
                    networkColumnName, null, false, true));
            }
            return list;
        }

        private LicenseDto GetAvailableLicense(LicenseDto generalLicense, LicenseDto ownLicense, List<LicenseDto> dependantLicenses)
        {
            // The free part is a chain of LicenseInfo subtractions, general minus own minus each
            // dependant in turn: with two dependants it is G − O − D1 − D2.
            LicenseInfo available = generalLicense.LicenseInfo - ownLicense.LicenseInfo;
            foreach (var dependantLicense in dependantLicenses)
            {
                available -= dependantLicense.LicenseInfo;
            }
            return new LicenseDto(available);
        }

        private List<LicenseDto> GetDependantLicenses()
        {
            LicensePoolDto licensePool = Service.GetLicensePool();
            List<LicenseDto> dependantNetworkLicenses = licensePool.DependantLicenses.ToList();
            return dependantNetworkLicenses;
        }

        private bool IsNotForbidden(CustomLicenseProperty x)
        {
            // A row is dropped only when its value in the total column is an int equal to zero; a
            // value of 5 or a non-int value keeps the row.
            return !(x.Members[Resources.LicenseConstraintsReport] is int) ||
                   (int)x.Members[Resources.LicenseConstraintsReport] != 0;
        }
    }
}
