/*
 * Takes an archived import envelope and stores its files as an ImportContent record for one
 * network. The archive is copied to a temporary file and extracted into a fresh temporary
 * directory, which is deleted afterwards. The gateway (gt*.way) and VPN (*.vpn) files are read
 * into an ImportInfo; a network number above zero selects the MFTP path, anything else the user
 * path. Every top-level file is then loaded and typed by its name. File types missing from this
 * import are copied from the network's last processed import, and the new record replaces any
 * stored one. The static type-to-attribute map is built once and shared by type detection, the
 * mandatory-file check and the merge.
 */
namespace Lantevan.WinNcc.DosNccConverter
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Attributes;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.NativeInterop;

    #endregion

    /// <summary>
    /// Сервис обработки содержимого импорта.
    /// </summary>
    public class ImportContentProcessor
    {
        #region Constants

        /// <summary>
        /// Константа для поиска файла со сведениями о межсетевых шлюзах.
        /// </summary>
        private const string GatewayFilePattern = @"^gt[0-9]+\.way";

        /// <summary>
        /// Константа для поиска файла со сведениями о межсетевых шлюзах по маске.
        /// </summary>
        private const string GatewaySearchFilePattern = "gt*.way";

        /// <summary>
        /// Регулярное выражение для поиска данных о секции NetworkLink.
        /// </summary>
        private const string NetworkPattern =
@"(?<N>([Nn]){1})\s+(?<NetworkNumber>[0-9]+)\r\n(?<S>([Ss]){1})\s+(?<CoordinatorNumber>[0-9]+)\r\n(?<L>([Ll]){1})\s+(?<CoordinatorId>[0-9]+)\r\n(?<E>([Ee]){1})\s+(?<CoordinatorName>(.+))";

        /// <summary>
        /// Константа для поиска VPN-файлов.
        /// </summary>
        private const string VpnSearchFilePattern = "*.vpn";

        #endregion

        #region Static Fields

        /// <summary>
        /// Словарь, содержащий соответствие между типом файла и атрибутом.
        /// </summary>
        private static readonly Dictionary<ImportFileType, ImportFileTypeAttribute> attributeMappings = new Dictionary
            <ImportFileType, ImportFileTypeAttribute>();

        /// <summary>
        /// Внутренняя кодировка межсетевой информации.
        /// </summary>
        private static readonly Encoding internetworkInfoEncoding = EncodingHelper.GetInternetworkInfoEncoding();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Инициализирует статические данные.
        /// </summary>
        static ImportContentProcessor()
        {
            // Maps every ImportFileType value to the ImportFileTypeAttribute on its enum field, or
            // to null when the field has none; every later lookup skips null entries, so an
            // unattributed type is never matched by name, required or copied forward.
            Type type = typeof(ImportFileType);

            foreach (ImportFileType value in Enum.GetValues(type).OfType<ImportFileType>())
            {
                ImportFileTypeAttribute attribute =
                    type.GetField(value.ToString()).GetCustomAttributes(typeof(ImportFileTypeAttribute), false)
                        .OfType<ImportFileTypeAttribute>()
                        .FirstOrDefault();

                attributeMappings[value] = attribute;
            }
        }
        #endregion

        #region Interface

        /// <summary>
        /// Обрабатывает импорт с заданным файловым потоком.
        /// </summary>
        /// <param name="importStream">
        /// Файловый поток импорта.
        /// </param>
        /// <param name="repository">
        /// Репозиторий.
        /// </param>
        /// <param name="envelopeName">
        /// Имя конверта с импортом.
        /// </param>
        /// <param name="networkNumber">
        /// Номер сети.
        /// </param>
        /// <returns>
        /// Информация об обработанном импорте.
        /// </returns>
        public ImportInfo ProcessImportStream(
            Stream importStream, IEntityRepository repository, string envelopeName, int networkNumber = 0)
        {
            // The stream is written to a temporary file and extracted into a new temporary
            // directory, and processing runs on that directory.
            string unpackPath = this.UnpackImport(importStream);
            try
            {
                // Returns null when the import is rejected by the content checks; in that case
                // nothing is saved to the repository.
                return this.ProcessImportDirectory(unpackPath, repository, envelopeName, networkNumber);
            }
            finally
            {
                // A failure to delete the extracted directory is logged under "Import" and
                // swallowed, so it can neither replace the returned result nor hide an exception
                // thrown by processing.
                try
                {
                    Directory.Delete(unpackPath, true);
                }
                catch (Exception exception)
                {
                    WinNccLogger.WriteError(exception, "Import");
                }
            }
        }

        /// <summary>
        /// Обрабатывает импорт с заданным файловым потоком.
        /// </summary>
        /// <param name="path">
        /// Путь к архиву с импортом.
        /// </param>
        /// <param name="repository">
        /// Репозиторий.
        /// </param>
        /// <param name="envelopeName">
        /// Имя конверта с импортом.
        /// </param>
        /// <param name="networkNumber">
        /// Номер сети.
        /// </param>
        /// <returns>
        /// Информация об обработанном импорте.
        /// </returns>
        public ImportInfo ProcessImportStream(
            string path, IEntityRepository repository, string envelopeName = null, int networkNumber = 0)
        {
            // A GUID-named path under the temp folder is handed to Archiver.Archive together with
            // the source path; the file at that path is then opened and passed to the stream
            // overload.
            string destinationPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Archiver.Archive(path, destinationPath);

            // The stream overload sets Position to 0, which works here because a FileStream opened
            // from disk is seekable; the file stays open until processing has finished.
            using (FileStream stream = File.OpenRead(destinationPath))
            {
                return this.ProcessImportStream(stream, repository, envelopeName, networkNumber);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Определяет тип файла импорта по его имени.
        /// </summary>
        /// <param name="fileName">Имя файла (с расширением).</param>
        /// <param name="networkNumber">Номер сети.</param>
        /// <returns>Тип файла.</returns>
        private ImportFileType CalculateFileType(string fileName, int networkNumber)
        {
            // Compares the name, ignoring case, with each attribute's FileNameFormat after the
            // network number is put in place of {0}, taking the first hit in Enum.GetValues order.
            // With a format such as "ab{0}.dat" and network 12, the name "AB12.DAT" matches.
            var fileTypeInfo = Enum.GetValues(typeof(ImportFileType))
                .OfType<ImportFileType>().Select(value =>
                    {
                        ImportFileTypeAttribute attribute = attributeMappings[value];
                        if (attribute == null)
                        {
                            return null;
                        }

                        return new { FileType = value, attribute.FileNameFormat };
                    }).FirstOrDefault(
                        type =>
                        type != null
                        && fileName.Equals(
                            string.Format(type.FileNameFormat, networkNumber),
                            StringComparison.InvariantCultureIgnoreCase));

            if (fileTypeInfo != null)
            {
                return fileTypeInfo.FileType;
            }

            // When no attributed format matches, the type falls back to the extension mapping,
            // which yields Unknown for unrecognised extensions.
            return this.GetFileFormatByExtension(fileName);
        }

        /// <summary>
        /// Выполняет получение информации об импорте (проверяет наличие обязательных файлов,
        /// получает дату создания импорта и прочее).
        /// </summary>
        /// <param name="importPath">Путь, где хранится импорт.</param>
        /// <param name="networkNumber">Номер сети.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Информация об импорте.</returns>
        private ImportInfo CheckAndGetImportContent(string importPath, int networkNumber, IEntityRepository repository)
        {
            // A positive network number comes from the caller and marks an MFTP exchange; zero or
            // a negative value means a user import whose network is read from the files
            // themselves.
            bool oursExchange = networkNumber > 0;

            if (oursExchange)
            {
                return this.CheckAndGetMFTPImportInfo(importPath, networkNumber);
            }

            return this.CheckAndGetUserImportInfo(importPath, repository);
        }

        /// <summary>
        /// Выполняет получение информации об обмене в рамках МФТП.
        /// </summary>
        /// <param name="importPath">Путь, где хранится импорт.</param>
        /// <param name="networkNumber">Номер сети.</param>
        /// <returns>Информация об импорте.</returns>
        private ImportInfo CheckAndGetMFTPImportInfo(string importPath, int networkNumber)
        {
            // No mandatory-file check is made on this path, and the network number always comes
            // from the argument, never from the gateway or VPN file.
            var result = new ImportInfo { NetworkNumber = networkNumber, LoadType = LoadType.MFTP };

            GatewayInfo gatewayInfo = this.GetGatewayInformation(importPath);
            VpnFileInformation vpnFileInformation = this.GetVpnFileInformation(importPath);
            this.FillGatewayInformation(gatewayInfo, result);
            this.FillVpnInformation(vpnFileInformation, result);

            // The network number is passed on so that the creation date can come from the DT file
            // named after this network.
            DateTime? creationDate = this.GetImportCreationDate(gatewayInfo, vpnFileInformation, importPath, networkNumber);
            if (!creationDate.HasValue)
            {
                // A null result stops ProcessImportDirectory before anything is read from or
                // written to the repository.
                WinNccLogger.WriteError("В межсетевой информации нет информации о времени формирования. Межсетевая информация не может быть принята.", "Import");
                return null;
            }

            result.CreationTime = creationDate.Value;            

            return result;
        }

        /// <summary>
        /// Выполняет получение информации об пользовательском импорте.
        /// </summary>
        /// <param name="importPath">Путь, где хранится импорт.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Информация об импорте.</returns>
        private ImportInfo CheckAndGetUserImportInfo(string importPath, IEntityRepository repository)
        {
            // The mandatory check runs before any other file is read; the reason for a failure is
            // logged inside the check.
            if (!this.CheckMandatoryFiles(importPath))
            {
                return null;
            }

            var result = new ImportInfo { LoadType = LoadType.User };
            GatewayInfo gatewayInfo = this.GetGatewayInformation(importPath);
            VpnFileInformation vpnFileInformation = this.GetVpnFileInformation(importPath);
            this.FillGatewayInformation(gatewayInfo, result);
            this.FillVpnInformation(vpnFileInformation, result);
            // Both info objects may be null, and GetNetworkNumber then yields 0.
            result.NetworkNumber = this.GetNetworkNumber(gatewayInfo, vpnFileInformation);

            // The network number is left at its default of 0, so the date lookup takes the user
            // branch: the VPN time if present, otherwise the gateway file's time, and the DT file
            // is never read.
            DateTime? creationDate = this.GetImportCreationDate(gatewayInfo, vpnFileInformation, importPath);
            if (!creationDate.HasValue)
            {
                WinNccLogger.WriteError("В межсетевой информации нет информации о времени формирования. Межсетевая информация не может быть принята.", "Import");
                return null;
            }

            result.CreationTime = creationDate.Value;

            // Only user imports set this flag; MFTP imports keep the true set by the ImportInfo
            // constructor.
            result.ImportToOurNetwork = this.GetImportToOurNetworkProperty(importPath, vpnFileInformation, repository);

            return result;

        }

        private bool CheckImportNetwork(string importPath, IEntityRepository repository)
        {
            // Takes the first uc*.txt in the top directory; if there is none, FirstOrDefault gives
            // null and File.Exists(null) is false, so the import counts as addressed to our
            // network.
            string ucFile = Directory.GetFiles(importPath, "uc*.txt", SearchOption.TopDirectoryOnly).FirstOrDefault();
            if (!File.Exists(ucFile))
            {
                return true;
            }

            // FileShare.None makes the open fail if any other handle on the file is open.
            using (StreamReader reader = new StreamReader(File.Open(ucFile, FileMode.Open, FileAccess.Read, FileShare.None)))
            {
                string firstLine = reader.ReadLine();
                if (String.IsNullOrEmpty(firstLine))
                {
                    // Any first line this check cannot read, whether empty, missing or without
                    // exactly two identifiers, is treated as addressed to our network.
                    return true;
                }

                // Matches are non-overlapping runs of eight hex digits, so two separate 8-digit
                // tokens give two matches, a single 16-digit run also gives two, and a 24-digit
                // run gives three and falls through to true.
                Regex regex = new Regex("[0-9A-Fa-f]{8}");
                MatchCollection matches = regex.Matches(firstLine);

                if (matches.Count != 2)
                {
                    return true;
                }

                int firstNetworkNumber = DosNccFieldParser.GetNetworkNumberByInnerNetworkId(matches[0].Value);
                int secondNetworkNumber = DosNccFieldParser.GetNetworkNumberByInnerNetworkId(matches[1].Value);

                int ourNetworkNumber = repository.GetOwnNetwork().Number;

                // True when either identifier's network number equals the repository's own network
                // number.
                return firstNetworkNumber == ourNetworkNumber || secondNetworkNumber == ourNetworkNumber;
            }
        }

        /// <summary>
        /// Выполняет проверку наличия обязательных для загрузки файлов.
        /// </summary>
        /// <param name="importPath">Путь, где хранится импорт.</param>
        /// <returns>Признак наличия обязательных файлов.</returns>
        private bool CheckMandatoryFiles(string importPath)
        {
            // Collects the name formats of all attributed types flagged as mandatory.
            List<string> mandatoryFiles =
                attributeMappings.Where(pair => pair.Value != null && pair.Value.IsMandatory).Select(
                    pair => pair.Value.FileNameFormat).ToList();
            string[] files = Directory.GetFiles(importPath);

            foreach (string fileMask in mandatoryFiles)
            {
                // Each format becomes a case-insensitive regex by replacing {0} with ".*"; the
                // rest is used as regex text without escaping or anchoring, so "ab{0}.dat" becomes
                // "ab.*.dat", where each dot matches any character and the match may sit anywhere
                // in the name.
                int count = files.Count(@file => Regex.IsMatch(Path.GetFileName(@file), fileMask.Replace("{0}", ".*"), RegexOptions.IgnoreCase));
                // Each mandatory format needs exactly one matching file: zero logs the
                // missing-files message, two or more log the duplicate message, and the first
                // failing format ends the check.
                if (count != 1)
                {
                    WinNccLogger.WriteError(count < 1 ? "В импорте отсутствуют обязательные файлы" : "В импорте присутствуют обязательные файлы одного типа", "Import");
                    return false;
                }
            }

            return true;
        }

        private ImportInfo ConcatImports(
            ImportContent lastProcessedImportContent,
            List<ImportFile> importFiles,
            ImportInfo importInfo,
            IEntityRepository repository,
            string envelopeName)
        {
            // Gateway data missing from this import, meaning a blank name or a number or
            // identifier below 1, is inherited from the last processed import of the same network.
            if (lastProcessedImportContent != null)
            {
                importInfo.GatewayName = string.IsNullOrWhiteSpace(importInfo.GatewayName)
                                             ? lastProcessedImportContent.GatewayName
                                             : importInfo.GatewayName;
                importInfo.GatewayNumber = importInfo.GatewayNumber < 1
                                               ? lastProcessedImportContent.GatewayNumber
                                               : importInfo.GatewayNumber;
                importInfo.GatewayIdentifier = importInfo.GatewayIdentifier < 1
                                                   ? lastProcessedImportContent.GatewayIdentifier
                                                   : importInfo.GatewayIdentifier;
            }

            // Any stored content for the network is deleted before the new record is saved.
            ImportContent importContent = repository.GetImportContent(importInfo.NetworkNumber);
            if (importContent != null)
            {
                repository.Delete(importContent);
            }

            ImportContent content = new ImportContent
                {
                    CreationDate = importInfo.CreationTime,
                    GatewayIdentifier = importInfo.GatewayIdentifier,
                    GatewayName = importInfo.GatewayName,
                    GatewayNumber = importInfo.GatewayNumber,
                    NetworkNumber = importInfo.NetworkNumber,
                    LoadType = importInfo.LoadType,
                    EnvelopeName = envelopeName,
                    Comment = importInfo.Comment,
                    Version = importInfo.Version,
                    Software = importInfo.SoftwareVersion
                };

            // The merged list holds files copied from the last import first, then this import's
            // files, and each one is added to the new record.
            this.MergeImportFilesWithLastImport(importFiles, lastProcessedImportContent).ForEach(content.AddImportFile);

            repository.Save(content);

            // The returned info carries any gateway values inherited above.
            return importInfo;
        }

        /// <summary>
        /// Выполняет заполнение модели файла импорта данными о сетевом шлюзе.
        /// </summary>
        /// <param name="gatewayInfo">Информация о сетевом шлюзе.</param>
        /// <param name="importInfo">Информация об импорте.</param>
        private void FillGatewayInformation(GatewayInfo gatewayInfo, ImportInfo importInfo)
        {
            if (gatewayInfo == null)
            {
                return;
            }

            // A gateway file whose text did not match NetworkPattern still gives a GatewayInfo, so
            // whatever defaults it holds are copied here; blank or below-1 values are later
            // replaced from the previous import in ConcatImports.
            importInfo.GatewayNumber = gatewayInfo.GatewayNumber;
            importInfo.GatewayIdentifier = gatewayInfo.GatewayIdentifier;
            importInfo.GatewayName = gatewayInfo.GatewayName;
        }

        /// <summary>
        /// Выполняет заполнение модели файла импрота данными о VPN.
        /// </summary>
        /// <param name="vpnFileInformation">Информация о VPN.</param>
        /// <param name="importInfo">Информация об импорте.</param>
        private void FillVpnInformation(VpnFileInformation vpnFileInformation, ImportInfo importInfo)
        {
            if (vpnFileInformation != null)
            {
                importInfo.Version = vpnFileInformation.Version;
                importInfo.SoftwareVersion = vpnFileInformation.SoftwareVersionDescription;
                importInfo.Comment = vpnFileInformation.Comment;
            }
        }

        /// <summary>
        /// Выполняет определение типа файла по расширению.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        /// <returns>Тип файла.</returns>
        private ImportFileType GetFileFormatByExtension(string fileName)
        {
            // GetExtension returns an empty string for a name without an extension, which falls to
            // Unknown; lowercasing makes "Report.VPN" map to Vpn.
            switch ((Path.GetExtension(fileName) ?? string.Empty).ToLower())
            {
                case ".var":
                    return ImportFileType.Variant;
                case ".vpn":
                    return ImportFileType.Vpn;
                case ".drametec":
                    return ImportFileType.LicenseItc;
                default:
                    return ImportFileType.Unknown;
            }
        }

        /// <summary>
        /// Получает информацию о сетевом шлюзе.
        /// </summary>
        /// <param name="importPath">Путь, где хранится импорт.</param>
        /// <returns>Информацию о сетевом шлюзе.</returns>
        private GatewayInfo GetGatewayInformation(string importPath)
        {
            // The file-system mask gt*.way is loose, so the regex narrows it to names starting
            // with "gt" followed by digits and ".way", ignoring case: "GT12.WAY" passes, "gtx.way"
            // does not.
            Regex gatewayFileRegex = new Regex(GatewayFilePattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            string gatewayFile = Directory.GetFiles(importPath, GatewaySearchFilePattern, SearchOption.TopDirectoryOnly)
                .FirstOrDefault(@file => gatewayFileRegex.IsMatch(Path.GetFileName(@file)));
            if (gatewayFile == null || !File.Exists(gatewayFile))
            {
                return null;
            }

            var result = new GatewayInfo();

            // The file is decoded with the internetwork encoding shared by the class, not the
            // reader's default.
            using (var streamReader = new StreamReader(gatewayFile, internetworkInfoEncoding))
            {
                string fileContent = streamReader.ReadToEnd();

                // NetworkPattern needs four lines in a row starting with N, S, L and E, separated
                // by CRLF; for example "N 12\r\nS 3\r\nL 45\r\nE Main" gives network 12, gateway
                // number 3, identifier 45 and name "Main". A file with bare LF line ends does not
                // match.
                Match networkMatch = Regex.Match(fileContent, NetworkPattern);
                if (networkMatch.Success)
                {
                    // Convert.ToInt32 throws OverflowException if a digit run exceeds the int
                    // range.
                    result.NetworkNumber = Convert.ToInt32(networkMatch.Groups["NetworkNumber"].Value);
                    result.GatewayNumber = Convert.ToInt32(networkMatch.Groups["CoordinatorNumber"].Value);
                    result.GatewayIdentifier = Convert.ToInt32(networkMatch.Groups["CoordinatorId"].Value);
                    // The name group stops at a line feed but can hold a trailing carriage return,
                    // which Trim removes.
                    result.GatewayName = networkMatch.Groups["CoordinatorName"].Value.Trim();
                    // The creation time is taken from the file system entry of the extracted file,
                    // not from the file's text, and is set only when the pattern matched.
                    result.CreationTime = File.GetCreationTime(gatewayFile);
                }
            }

            return result;
        }

        /// <summary>
        /// Вычисляет дату создания импорта.
        /// </summary>
        /// <param name="gatewayInfo">Информация о сетевом шлюзе.</param>
        /// <param name="vpnFileInformation">Информация о VPN.</param>
        /// <param name="importPath">Путь к конверту.</param>
        /// <param name="networkNumber">Номер сети.</param>
        /// <returns>Дата создания.</returns>
        private DateTime? GetImportCreationDate(
            GatewayInfo gatewayInfo, VpnFileInformation vpnFileInformation, string importPath, int networkNumber = 0)
        {
            // Sources are tried in a fixed order: the VPN creation time in either mode; otherwise,
            // for MFTP only, the DT file of the network; otherwise, for user imports only, the
            // gateway file time. If none applies, null is returned and the caller rejects the
            // import.
            DateTime? creationDate = default(DateTime?);
            // For network 7 this is "DT7.DAT" inside the import directory.
            string dtPath = Path.Combine(importPath, string.Format("DT{0}.DAT", networkNumber));
            LoadType loadType = networkNumber > 0 ? LoadType.MFTP : LoadType.User;

            if (vpnFileInformation != null)
            {
                creationDate = vpnFileInformation.CreationDateTime;
            }
            else if (File.Exists(dtPath) && loadType == LoadType.MFTP)
            {
                // The BinaryReader closes this stream when it is disposed.
                FileStream stream = File.Open(dtPath, FileMode.Open, FileAccess.Read, FileShare.None);
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Reads the first four bytes as a little-endian Int32 and converts them with
                    // DosTimeHelper; a file shorter than four bytes throws EndOfStreamException.
                    creationDate = DosTimeHelper.GetWindowsTime(reader.ReadInt32(), true);
                }
            }
            else if (gatewayInfo != null && loadType == LoadType.User)
            {
                creationDate = gatewayInfo.CreationTime;
            }

            return creationDate;
        }

        /// <summary>
        /// Выполняет получение файлов, содержащихся внутри конверта.
        /// </summary>
        /// <param name="importPath">Путь, где хранится импорт.</param>
        /// <param name="networkNumber">Номер сети.</param>
        /// <returns>Файлы, содержащиеся внутри конверта.</returns>
        private List<ImportFile> GetImportFiles(string importPath, int networkNumber)
        {
            var result = new List<ImportFile>();
            // Every top-level file is included, the gateway, VPN and uc files as well, and each
            // one's whole content is held in memory.
            string[] files = Directory.GetFiles(importPath);

            foreach (var file in files)
            {
                var importFile = new ImportFile { ImportFileType = this.CalculateFileType(Path.GetFileName(file), networkNumber), Name = Path.GetFileName(file) };
                using (var stream = File.Open(file, FileMode.Open, FileAccess.Read))
                {
                    // The buffer is sized to the file length, with the length cast to int.
                    byte[] content = new byte[stream.Length];
                    stream.Read(content, 0, (int)stream.Length);
                    importFile.Content = content;
                }

                result.Add(importFile);
            }

            return result;
        }

        /// <summary>
        /// Выполняет получение свойства, определяющего, что конверт адресован непосредственно нам.
        /// </summary>
        /// <param name="importPath">Путь, где хранится импорт.</param>
        /// <param name="vpnInfo">Информация о VPN.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Свойство, определяющее, что конверт адресован непосредственно нам.</returns>
        private bool GetImportToOurNetworkProperty(string importPath, VpnFileInformation vpnInfo, IEntityRepository repository)
        {
            var ownNetwork = repository.GetOwnNetwork();

            // When a VPN file is present, its target network alone decides; otherwise the uc file
            // check decides.
            if (vpnInfo != null)
            {
                return ownNetwork.Number == vpnInfo.TargetNetworkNumber;
            }

            return this.CheckImportNetwork(importPath, repository);
        }

        /// <summary>
        /// Получает последнюю загруженную информацию об импорте из сети.
        /// </summary>
        /// <param name="networkNumber">Номер сети.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns> Информация об импорте из сети. </returns>
        private ImportContent GetLastProcessedImportContent(int networkNumber, IEntityRepository repository)
        {
            // Null comes back when the network is unknown to the repository or has no Import
            // record.
            var network = repository.GetNetworkByNumber(networkNumber);
            if (network != null)
            {
                if (network.Import != null)
                {
                    return network.Import.LastProcessedImportContent;
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Выполняет вычисление номера сети.
        /// </summary>
        /// <param name="gatewayInfo">Информация о сетевом шлюзе.</param>
        /// <param name="vpnFileInformation">Информация о VPN.</param>
        /// <returns>Номер сети.</returns>
        private int GetNetworkNumber(GatewayInfo gatewayInfo, VpnFileInformation vpnFileInformation)
        {
            // The VPN source network takes priority over the gateway network; with neither file
            // the result is 0.
            if (vpnFileInformation != null)
            {
                return vpnFileInformation.SourceNetworkNumber;
            }

            if (gatewayInfo != null)
            {
                return gatewayInfo.NetworkNumber;
            }

            return 0;
        }

        /// <summary>
        /// Получает информацию о VPN.
        /// </summary>
        /// <param name="importPath">Путь, где хранится импорт.</param>
        /// <returns>Информация о VPN.</returns>
        private VpnFileInformation GetVpnFileInformation(string importPath)
        {
            // On Windows, a mask whose extension has exactly three characters also matches longer
            // extensions starting with it, such as ".vpnx"; the first file returned is used.
            string vpnFile =
                Directory.GetFiles(importPath, VpnSearchFilePattern, SearchOption.TopDirectoryOnly).FirstOrDefault();

            if (vpnFile == null || !File.Exists(vpnFile))
            {
                return null;
            }

            using (var stream = new FileStream(vpnFile, FileMode.Open))
            {
                return VpnFileInformation.CreateFromStream(stream);
            }
        }

        /// <summary>
        /// Объединяет файлы импорта с предыдущим импортом.
        /// </summary>
        /// <param name="importFiles">Файлы импорта.</param>
        /// <param name="lastProcessedImportContent">Предыдущий импорт.</param>
        /// <returns>Импорт, содержащий объединенные файлы импорта.</returns>
        private List<ImportFile> MergeImportFilesWithLastImport(
            List<ImportFile> importFiles, ImportContent lastProcessedImportContent)
        {
            // Without a previous import or its file list, the new files are returned unchanged.
            if (lastProcessedImportContent == null || lastProcessedImportContent.ImportFiles == null)
            {
                return importFiles;
            }

            List<ImportFile> lastProcessedImportFiles = lastProcessedImportContent.ImportFiles.ToList();

            // Selects types the previous import had, other than Unknown, UC and Vpn, that this
            // import lacks; Except also removes duplicates. For example, if the previous import
            // held Variant and LicenseItc and the new one has Variant, only LicenseItc is carried
            // over.
            List<ImportFileType> typesToCopy =
                lastProcessedImportFiles.Where(
                    oldImport =>
                    oldImport.ImportFileType != ImportFileType.Unknown &&
                    oldImport.ImportFileType != ImportFileType.UC &&
                    oldImport.ImportFileType != ImportFileType.Vpn).Select(
                        oldImport => oldImport.ImportFileType).Except(
                            importFiles.Select(newImport => newImport.ImportFileType)).ToList();

            var correctedImports = new List<ImportFile>();

            foreach (var importFileType in typesToCopy)
            {
                // A type without an attribute is not copied, even if the previous import held it.
                ImportFileTypeAttribute importFileTypeAttribute = attributeMappings[importFileType];

                if (importFileTypeAttribute != null)
                {
                    ImportFile foundFile = lastProcessedImportFiles.FirstOrDefault(
                        importFile => importFile.ImportFileType == importFileType);
                    if (foundFile != null)
                    {
                        // The copy shares the previous file's byte array, because the array
                        // reference is assigned, and is flagged as copied from the previous
                        // import.
                        var correctedImport = new ImportFile
                            {
                                ImportFileType = importFileType,
                                Content = foundFile.Content,
                                IsCopiedFromPreviousImport = true,
                                Name = foundFile.Name
                            };

                        correctedImports.Add(correctedImport);
                    }
                }
            }

            // Copied files come before the new ones in the result.
            return correctedImports.Concat(importFiles).ToList();
        }

        private ImportInfo ProcessImportDirectory(
            string importPath, IEntityRepository repository, string envelopeName, int networkNumber = 0)
        {
            // В результат запишется дата создания, версия ПО и прочее из некоторых файлов импорта.
            ImportInfo importInfo = this.CheckAndGetImportContent(importPath, networkNumber, repository);
            if (importInfo == null)
            {
                return null;
            }

            // File types are matched using the network number held in the import info: the
            // argument for MFTP, the one read from the files for user imports.
            List<ImportFile> importFiles = this.GetImportFiles(importPath, importInfo.NetworkNumber);
            ImportContent lastProcessedImportContent = this.GetLastProcessedImportContent(importInfo.NetworkNumber, repository);

            // Если какие-то файлы импорта отсутствуют, то добавляем их значения из предыдущего загруженного импорта.
            return this.ConcatImports(lastProcessedImportContent, importFiles, importInfo, repository, envelopeName);
        }

        /// <summary>
        /// Returns the path of the extracted directory, which the caller deletes.
        /// </summary>
        private string UnpackImport(Stream stream)
        {
            string archivePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            using (FileStream fileStream = File.Open(archivePath, FileMode.Create))
            {
                // Rewinding means the whole stream is copied whatever its position was, and a
                // stream that cannot seek throws NotSupportedException here.
                stream.Position = 0;
                stream.CopyTo(fileStream);
                // The using block closes the file after flushing, so the extractor reads a
                // complete, unlocked archive.
                fileStream.Flush();
            }

            // Files are extracted into a second fresh directory, separate from the archive file.
            string unpackPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            ArchiveHelper.ExtractArchive(archivePath, unpackPath);

            return unpackPath;
        }
        #endregion
    }
}
