/*
 * Finds the "Import" folder beside the DosNcc database path, groups its files by a network number
 * read from each file name, and loads each group into the repository as an import. DoWork drives
 * the flow: GroupFilePathsByNetworkNumber builds the groups, and CreateImport copies each group
 * into its own subfolder of one shared temporary directory, processes it and marks that network's
 * import as accepted. The temporary directory is removed after all groups are handled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ServerDependencies;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>
    /// Осуществляет записать информации об объектах DosNcc в базу данных WinNcc
    /// </summary>
    public class LoadImportFilesStep : BaseConvertingStep
    {
        private readonly string dosNccPath;

        /// <summary>
        /// Создание экземпляра шага конвертирования загрузки импортов
        /// </summary>
        /// <param name="winNccConnectionString">Строка подключения WinNcc</param>
        /// <param name="licenseContainer">Контейнер лицензий</param>
        /// <param name="localCache">Локальный кэш WinNcc</param>
        /// <param name="dosNccPath">Путь, по которому лежала база DosNcc. Для определения расположения файлов импортов</param>
        public LoadImportFilesStep(string winNccConnectionString, ILicenseContainer licenseContainer, ILocalCache localCache, string dosNccPath)
            : base(winNccConnectionString, licenseContainer, localCache)
        {
            this.dosNccPath = dosNccPath;
        }

        /// <summary>
        /// Осуществляет запись информации об объектах DosNcc в базу данных WinNcc
        /// </summary>
        public override void DoWork()
        {
            // For dosNccPath "D:\Data\Ncc" this yields "D:\Data\Import"; a root path has no
            // parent, so GetParent returns null here.
            string importDirectory = Path.Combine(Directory.GetParent(dosNccPath).FullName, "Import");

            // A missing folder means there is nothing to load, so the step ends without creating
            // anything.
            if (!Directory.Exists(importDirectory))
            {
                return;
            }

            // Only top-level files are listed; names that fit none of the masks are dropped during
            // grouping.
            var fileNames = Directory.EnumerateFiles(importDirectory);
            var filesGroupedByNetworkNumber = GroupFilePathsByNetworkNumber(fileNames);

            // A new GUID-named folder keeps this run's copies apart; each network gets a subfolder
            // inside it.
            var tempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(tempDirectory);

            foreach (var fileGroup in filesGroupedByNetworkNumber)
            {
                CreateImport(fileGroup, tempDirectory, null, fileGroup.Key);
            }

            // A failed delete is only logged, because every import has already been saved by this
            // point.
            try
            {
                Directory.Delete(tempDirectory, true);
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteWarning(ex.Message, "Import");
            }
        }

        /// <summary>
        /// The pattern is case-insensitive, and whitespace in it is ignored. Branches are tried in
        /// order, so a hex form wins over the text-file form: "ab12.trl" gives 0xAB12 = 43794, not
        /// 12. "001A0002.var" gives 0x001A = 26, and "ok15.txt" gives 15.
        /// </summary>
        internal static ILookup<int, string> GroupFilePathsByNetworkNumber(IEnumerable<string> filePaths)
        {
            var fileNameMask = new Regex(
                @"(?ix)
                    ^(?:
                    (?:(?<networkHex>[a-f0-9]{4})[a-f0-9]{4}\.var)
                    |
                    (?:(?<networkHex>[a-f0-9]{4})\.trl)
                    |
                    (?:(?<networkHex>[a-f0-9]{4})_rem\.crl)
                    |
                    (?:(?<networkHex>[a-f0-9]{4})_trl\.p7s)
                    |
                    (?:[a-z]{2}(?<networkDec>\d+)\.[^.]+) # текстовые файлы
                    )
                    $",
                RegexOptions.Compiled);

            var fileNamesAndMatches = from filePath in filePaths
                                      select new
                                      {
                                          filePath,
                                          match = fileNameMask.Match(Path.GetFileName(filePath))
                                      };

            var fileNamesWithNetworkNumber = from fileNameAndMatch in fileNamesAndMatches
                                             where fileNameAndMatch.match.Success
                                             select new
                                             {
                                                 // Only the branch that matched sets its group, so
                                                 // the hex test picks the right parse. A very long
                                                 // decimal run makes Int32.Parse throw
                                                 // OverflowException when ToLookup evaluates the
                                                 // query.
                                                 NetworkNumber = fileNameAndMatch.match.Groups["networkHex"].Success ?
                                                 Int32.Parse(fileNameAndMatch.match.Groups["networkHex"].Value, NumberStyles.HexNumber) : Int32.Parse(fileNameAndMatch.match.Groups["networkDec"].Value, NumberStyles.Integer),
                                                 fileNameAndMatch.filePath
                                             };

            return fileNamesWithNetworkNumber.ToLookup(file => file.NetworkNumber, file => file.filePath);
        }

        /// <summary>
        /// The subfolder is named by the decimal network number. File.Copy does not overwrite, but
        /// all names in a group come from one directory. An unknown network or missing import
        /// content ends the method early and leaves the copies for DoWork to delete.
        /// </summary>
        private void CreateImport(IEnumerable<string> filePaths, string tempDirectory, string envelopeName, int networkNumber)
        {
            var folderAbsolutePath = Path.Combine(tempDirectory, networkNumber.ToString());
            Directory.CreateDirectory(folderAbsolutePath);

            foreach (var path in filePaths)
            {
                File.Copy(path, Path.Combine(folderAbsolutePath, Path.GetFileName(path)));
            }

            using (var repository = RepositoryFactory.CreateWithoutEvents())
            {
                var network = repository.GetNetworkByNumber(networkNumber);
                if (network == null)
                {
                    return;
                }

                (new ImportContentProcessor()).ProcessImportStream(folderAbsolutePath, repository, envelopeName, networkNumber);
                // The processor's changes are saved before the import content is read back for
                // this network.
                repository.Save();

                var importContent = repository.GetImportContent(networkNumber);
                if (importContent == null)
                {
                    return;
                }

                // A network without an Import record gets one that starts with the content's
                // creation date, saved on its own before it is filled in below.
                if (network.Import == null)
                {
                    network.Import = new Import
                    {
                        ChangeStatusDate = importContent.CreationDate
                    };

                    repository.Save(network.Import);
                }

                // The accepted date, processed content, status and status date all come from the
                // same import content, and the last Save writes them together.
                network.Import.LastAcceptedImportCreationDate = importContent.CreationDate;
                network.Import.LastProcessedImportContent = importContent;
                network.Import.SetImportStatus(ImportStatus.Accepted, repository);
                network.Import.ChangeStatusDate = importContent.CreationDate;
                repository.Save();
            }
        }
    }
}
