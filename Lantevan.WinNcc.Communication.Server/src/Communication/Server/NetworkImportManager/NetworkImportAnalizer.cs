/*
 * Checks and reads the files in an import directory for a network channel.
 * FindImportInformationInFiles finds a gt<digits>.way file and parses its N, S, L and E lines into
 * an ImportInfo. GetImportFormationTime reads the import time from DT<number>.DAT, or falls back
 * to the gt file's creation time. PrimaryValidation checks for the required .txt files, then
 * checks that the exported network differs from the own network, then cross-checks the bc, nn and
 * gt files against each other. It returns the first error message it finds, or null. All text
 * reads share one encoding.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    /// <summary>
    /// Класс предназначен для работы с данными, необходимыми для проведения импорта
    /// </summary>
    public class NetworkImportAnalizer : IDisposable
    {
        /// <summary>
        /// One encoding shared by every text read of the bc, nn and gt files.
        /// </summary>
        private static readonly Encoding ImportEncoding = EncodingHelper.GetInternetworkInfoEncoding();

        /// <summary>
        /// Anchored only at the start and used case-insensitively: "GT15.way" matches, "gtx.way"
        /// does not.
        /// </summary>
        private const string FilePattern = @"^gt[0-9]+\.way";
        /// <summary>
        /// Expects four consecutive CRLF-separated lines: N with the network number, S with the
        /// coordinator number, L with the coordinator id, and E with the rest of the line as the
        /// name. For example, "N 15\r\nS 3\r\nL 1024\r\nE Gate one" gives 15, 3, 1024 and "Gate
        /// one". Lines separated by a bare LF do not match.
        /// </summary>
        private const string NetworkPattern = @"(?<N>([Nn]){1})\s+(?<NetworkNumber>[0-9]+)\r\n(?<S>([Ss]){1})\s+(?<CoordinatorNumber>[0-9]+)\r\n(?<L>([Ll]){1})\s+(?<CoordinatorId>[0-9]+)\r\n(?<E>([Ee]){1})\s+(?<CoordinatorName>(.+))";
        /// <summary>
        /// Coarse filter for the directory search; FilePattern then checks that only digits follow
        /// "gt".
        /// </summary>
        private const string SearchFilePattern = "gt*.way";

        private readonly IEntityRepository repository;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="repository">репозиторий для работы с данными</param>
        public NetworkImportAnalizer(IEntityRepository repository)
        {
            // The analyzer takes over the repository, because Dispose disposes it.
            this.repository = repository;
        }

        /// <summary>
        /// Выполняет анализ данных, необходимых для проведения импорта
        /// </summary>
        /// <param name="directoryPath">Путь до папки с данными</param>
        public ImportInfo FindImportInformationInFiles(string directoryPath)
        {
            // Throws FileNotFoundException when no gt file exists; a parse failure throws a plain
            // Exception.
            string networkInfoFileName = GetImportInfoFileName(directoryPath);
            return ParseImportInfoFile(networkInfoFileName);
        }

        public DateTime GetImportFormationTime(string directoryPath, string networkNumber)
        {
            // For network 15 this looks for DT15.DAT.
            var dtFileName = Path.Combine(directoryPath, string.Format(@"DT{0}.DAT", networkNumber));
            if (System.IO.File.Exists(dtFileName))
            {
                FileStream stream = System.IO.File.Open(dtFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.None);
                using (var binaryReader = new BinaryReader(stream))
                {
                    // Only the first four bytes are read, so a shorter file makes ReadInt32 throw
                    // EndOfStreamException. Disposing the reader also closes the stream.
                    return DosTimeHelper.GetWindowsTime(binaryReader.ReadInt32(), false);
                }
            }
            else
            {
                var gtFileName = Path.Combine(directoryPath, string.Format("gt{0}.way", networkNumber));
                if (System.IO.File.Exists(gtFileName))
                {
                    // Used only when the DT file is absent: the file system creation time of
                    // gt<number>.way.
                    return System.IO.File.GetCreationTime(gtFileName);
                }
                throw new FileNotFoundException(Resources.CouldNotFindFilesNeededToDetermineArrivalOfImports);
            }
        }

        public string PrimaryValidation(string directoryPath, int exportNetworkNumber, int ownNetworkNumber, LoadType loadType)
        {
            string errorMessage = null;
            // Returns at the first missing required file, so the message names only one path.
            foreach (var item in ConvertersCache.Instance.Where(item => item.Value.IsFileNecessary))
            {
                // For export network 7 and a cache key K, the expected file is K7.txt in
                // directoryPath.
                string path = Path.Combine(directoryPath, string.Format("{0}{1}{2}", item.Key, exportNetworkNumber, ".txt"));
                if (!File.Exists(path))
                {
                    errorMessage = string.Format(Resources.AtGatewayOfInformationRequiredFileNotFound, path);
                    return errorMessage;
                }
            }
            // CheckFiles runs only when the network numbers differ; null from both checks means
            // validation passed.
            errorMessage = CheckTrustedNetworkNumber(exportNetworkNumber, ownNetworkNumber) ?? 
                           CheckFiles(directoryPath, exportNetworkNumber, loadType);
            return errorMessage;
        }

        private static string CheckFiles(string directoryPath, int exportNetworkNumber, LoadType loadType)
        {
            var files = Directory.GetFiles(directoryPath);
            
            // Single throws if no bc file for this network exists, or if more than one name
            // matches when case is ignored.
            var bcFile = files.Single(file => Path.GetFileName(file).Equals(string.Format("bc{0}.txt", exportNetworkNumber), StringComparison.OrdinalIgnoreCase));
            var bcFileContent = System.IO.File.ReadAllText(bcFile, ImportEncoding);
            // A case-sensitive search for "0004", then whitespace, then eight uppercase hex
            // digits; group 1 holds those digits.
            var bcMatch = Regex.Match(bcFileContent, "(?-i)0004\\s+([\\dA-F]{8})");

            if (bcMatch.Success)
            {
                var nnFile = files.Single(file => Path.GetFileName(file).Equals(string.Format("nn{0}.txt", exportNetworkNumber), StringComparison.OrdinalIgnoreCase));
                var nnFileContent = System.IO.File.ReadAllText(nnFile, ImportEncoding);
                // The eight hex digits taken from the bc file must appear somewhere in the nn file
                // text.
                if (!nnFileContent.Contains(bcMatch.Groups[1].Value))
                {
                    return Resources.AtGatewayOfInformationThereIsNoNetworkNodeThatIsRegisteredAsNCC;
                }

                var gtFile = files.Single(file => Path.GetFileName(file).Equals(string.Format("gt{0}.way", exportNetworkNumber), StringComparison.OrdinalIgnoreCase));
                var gtFileContent = System.IO.File.ReadAllText(gtFile, ImportEncoding);
                // In multiline mode this takes the number after the first line starting with "S "
                // in the gt file.
                var gtMatch = Regex.Match(gtFileContent, "(?m)^S\\s(\\d+)");

                // Builds a 16-digit uppercase hex key from the export network and the S number;
                // network 5 and S 12 give "00000005000C0000", which must occur in the nn text.
                // int.Parse throws on values outside int range.
                if (!gtMatch.Success || !nnFileContent.Contains(String.Format("0000{0:X4}{1:X4}0000", exportNetworkNumber, int.Parse(gtMatch.Groups[1].Value))))
                {
                    return Resources.InFirewallIsNoInformationAboutGatewayCoordinator;
                }

                var dtPath = Path.Combine(directoryPath, string.Format("DT{0}.DAT", exportNetworkNumber));
                // The DT file is required only for MFTP loads; other load types pass without it.
                if (loadType == LoadType.MFTP && !File.Exists(dtPath))
                {
                    return Resources.AtGatewayOfInformationNoInformationAboutTimeOfFormationOfImport;
                }
            }
            else
            {
                return Resources.NoNetworkNodeRegisteredAsNetworkControlCenter;
            }

            return null;
        }

        private static string GetImportInfoFileName(string directoryPath)
        {
            // The compiled regex is built again on every call.
            var pattern = new Regex(FilePattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            var dirInfo = new DirectoryInfo(directoryPath);
            var fileNames = dirInfo.GetFiles(SearchFilePattern, SearchOption.TopDirectoryOnly);
            foreach (FileInfo file in fileNames)
            {
                if (pattern.IsMatch(file.Name))
                {
                    // Returns the first match in the order GetFiles yields and ignores any other
                    // gt files.
                    return file.FullName;
                }
            }
            throw new FileNotFoundException(Resources.CanNotFindFileWithInformationOnNetworkChannel);
        }

        private static string ReadTextFileContent(string networkInfoFilePath)
        {
            // Reads the whole file using the shared import encoding.
            using (var reader = new StreamReader(networkInfoFilePath, ImportEncoding))
            {
                return reader.ReadToEnd();
            }
        }

        private string CheckTrustedNetworkNumber(int trustedNetworkNumber, int ownNetworkNumber)
        {
            // Equal numbers produce a message formatted with both of them; otherwise the result is
            // null.
            if (trustedNetworkNumber == ownNetworkNumber)
            {
                return string.Format(Resources.UmberTrustedNetworkCoincidesWithNumberOfItsNetwork, trustedNetworkNumber, ownNetworkNumber);
            }

            return null;
        }

        //преобразуема полученную строку в объект
        private ImportInfo ParseImportInfoFile(string networkInfoFilePath)
        {
            string fileContent = ReadTextFileContent(networkInfoFilePath);
            var pattern = new Regex(NetworkPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // An empty file and a failed match both end in the exception below.
            if (!string.IsNullOrEmpty(fileContent))
            {
                Match match = pattern.Match(fileContent);
                if (match.Success)
                {
                    // Convert.ToInt32 throws OverflowException for numbers outside int range. Trim
                    // removes the trailing CR and spaces that the name group captures.
                    return new ImportInfo
                    {
                        NetworkNumber = Convert.ToInt32(match.Groups["NetworkNumber"].Value),
                        FileName = networkInfoFilePath,
                        GatewayNumber = Convert.ToInt32(match.Groups["CoordinatorNumber"].Value),
                        GatewayIdentifier = Convert.ToInt32(match.Groups["CoordinatorId"].Value),
                        GatewayName = match.Groups["CoordinatorName"].Value.Trim(),
                    };
                }
            }

            throw new Exception(Resources.FailedToParseCInformationOnNetworkChannel);
        }

        /// <summary>
        /// Освобождает занятые ресурсы
        /// </summary>
        public void Dispose()
        {
            // The null check lets the analyzer be built with a null repository.
            if (repository != null)
            {
                repository.Dispose();
            }
        }
    }
}
