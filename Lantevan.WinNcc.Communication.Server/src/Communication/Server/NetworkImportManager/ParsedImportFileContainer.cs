namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Edm;

    /// <summary>
    /// Контейнер распарсенных файлов
    /// </summary>
    public class ParsedImportFileContainer
    {
        /// <summary>
        /// Парсеры для файлов классов тех или иных файлов
        /// </summary>
        private static readonly Dictionary<ImportFileType, ImportDeltaRecordParser> fileParsers;

        /// <summary>
        /// Распарсенные файлы
        /// </summary>
        private readonly IDictionary<ImportFileType, ParsedImportFile> parseImportFiles = new Dictionary<ImportFileType, ParsedImportFile>();

        /// <summary>
        /// Статический конструктор
        /// </summary>
        static ParsedImportFileContainer()
        {
            // The parser table is built once per process and shared by all containers.
            fileParsers = ImportFileParserHelper.GetFileParsers();
        }

        /// <summary>
        /// Конструктор 
        /// </summary>
        /// <param name="importFiles">Файлы импорта</param>
        public ParsedImportFileContainer(IEnumerable<ImportFile> importFiles)
        {
            // Файл GatewayImportFile не парсится и отсеивается.
            IEnumerable<ImportFile> usedImportFiles = importFiles.Where(item => item.ImportFileType != ImportFileType.Unknown);
            // A later file of the same type replaces an earlier one rather than throwing.
            foreach (ImportFile importFile in usedImportFiles)
            {
                ImportFileType fileType = importFile.ImportFileType;

                // A type missing from the parser table throws KeyNotFoundException here.
                this.parseImportFiles[fileType] = new ParsedImportFile(importFile.Content, fileParsers[fileType]);
            }
        }

        /// <summary>
        /// Опробовать получить файл
        /// </summary>
        /// <param name="fileType">Тип файла</param>
        /// <returns>Распарсенный файл (если есть)</returns>
        public ParsedImportFile this[ImportFileType fileType]
        {
            get
            {
                // An absent type yields null rather than throwing, unlike direct dictionary
                // access.
                ParsedImportFile importFile;
                this.parseImportFiles.TryGetValue(fileType, out importFile);
                return importFile;
            }
        }

        /// <summary>
        /// Попытаться получить распарсенный файл
        /// </summary>
        /// <param name="fileType">Тип файла</param>
        /// <param name="parsedImportFile">Распарсенный файл</param>
        /// <returns>True - файл получен, false - иначе</returns>
        public bool TryGetValue(ImportFileType fileType, out ParsedImportFile parsedImportFile)
        {
            return this.parseImportFiles.TryGetValue(fileType, out parsedImportFile);
        }
    }
}
