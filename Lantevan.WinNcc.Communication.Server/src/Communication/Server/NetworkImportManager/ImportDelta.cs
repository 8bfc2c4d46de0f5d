namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Core;

    /// <summary>
    /// Представляет результат сравнения двух версий одного файла внутренней сети.
    /// </summary>
    public class ImportDelta : IImportDelta
    {
        /// <summary>
        /// Парсеры для каждого типа файла
        /// </summary>
        private static readonly Dictionary<ImportFileType, ImportDeltaRecordParser> fileParsers;

        /// <summary>
        /// Кодировка данных импорта
        /// </summary>
        private static readonly Encoding importEncoding;

        /// <summary>
        /// Инициализирует статические члены класса <see cref="ImportDelta"/>.
        /// </summary>
        static ImportDelta()
        {
            importEncoding = EncodingHelper.GetInternetworkInfoEncoding();
            fileParsers = ImportFileParserHelper.GetFileParsers();
        }

        /// <summary>
        /// Тип файла
        /// </summary>
        private readonly ImportFileType fileType;

        /// <summary>
        /// Предыдущая версия файла
        /// </summary>
        private readonly byte[] prevFile;

        /// <summary>
        /// Текущая версия файла
        /// </summary>
        private readonly byte[] curFile;

        /// <summary>
        /// Представление предыдущей версии файла в структурированном виде
        /// </summary>
        private readonly ParsedImportFile previousParsedFile;

        /// <summary>
        /// Представление текущей версии файла в структурированном виде
        /// </summary>
        private readonly ParsedImportFile currentParsedFile;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="ImportDelta"/>.
        /// </summary>
        /// <param name="fileType">Тип файла.</param>
        /// <param name="prevFile">Предыдущая версия файла.</param>
        /// <param name="curFile">Текущая версия файла.</param>
        public ImportDelta(ImportFileType fileType, byte[] prevFile, byte[] curFile)
        {
            this.fileType = fileType;
            this.prevFile = prevFile;
            this.curFile = curFile;

            this.previousParsedFile = new ParsedImportFile(prevFile, fileParsers[this.fileType]);
            this.currentParsedFile = new ParsedImportFile(curFile, fileParsers[this.fileType]);
        }

        /// <summary>
        /// Проверяет равенство файлов.
        /// </summary>
        /// <returns><b>True</b>, если файлы равны; иначе — <b>False</b>.</returns>
        public bool AreFilesEquals()
        {            
            var prevFileSize = this.prevFile.Length;
            var curFileSize = this.curFile.Length;
            
            // если размеры разные - сразу понятно, что файлы разные.
            if (prevFileSize != curFileSize)
            {
                return false;
            }
            
            if (prevFileSize == 0)
            {
                return true;
            }

            return this.prevFile.SequenceEqual(this.curFile);
        }

        /// <summary>
        /// Возвращает добавленные строки.
        /// </summary>
        /// <returns>Добавленные строки.</returns>
        public IEnumerable<IDictionary<string, string>> GetAddedLines()
        {
            return this.GetStreamsDifference(this.curFile, this.prevFile);
        }

        /// <summary>
        /// Возвращает все строки нового файла. Для файлов dbf – все записи, кроме системной записи (так называемой первой записи во всех dbf, 
        /// содержащей только имена полей).
        /// </summary>
        /// <returns>Все строки нового файла.</returns>
        public IEnumerable<IDictionary<string, string>> GetAllLinesForCurrentFile()
        {
            return this.currentParsedFile.GetAllLines();
        }

        /// <summary>
        /// Возвращает все строки старого файла. Для файлов dbf – все записи, кроме системной записи (так называемой первой записи во всех dbf, 
        /// содержащей только имена полей).
        /// </summary>
        /// <returns>Все строки старого файла.</returns>
        public IEnumerable<IDictionary<string, string>> GetAllLinesForPreviousFile()
        {
            return this.previousParsedFile.GetAllLines();
        }

        /// <summary>
        /// Возвращает содержимое нового файла
        /// </summary>
        /// <returns>Содержимое нового файла</returns>
        public byte[] GetCurrentFileContent()
        {
            return this.curFile;
        }

        /// <summary>
        /// Возвращает содержимое потока в текстовом представлении нового файла.
        /// </summary>
        /// <returns>Содержимое потока в текстовом представлении.</returns>
        public string GetCurrentStreamContent()
        {
            return this.currentParsedFile.GetStreamContent();
        }

        /// <summary>
        /// Возвращает удалённые строки.
        /// </summary>
        /// <returns>Удалённые строки.</returns>
        public IEnumerable<IDictionary<string, string>> GetDeletedLines()
        {
            return this.GetStreamsDifference(this.prevFile, this.curFile);
        }
        
        /// <summary>
        /// Возвращает содержимое старого файла
        /// </summary>
        /// <returns>Содержимое старого файла</returns>
        public byte[] GetPreviousFileContent()
        {
            return this.prevFile;
        }

        /// <summary>
        /// Возвращает содержимое потока в текстовом представлении старого файла.
        /// </summary>
        /// <returns>Содержимое потока в текстовом представлении.</returns>
        public string GetPreviousStreamContent()
        {
            return this.previousParsedFile.GetStreamContent();
        }

        /// <summary>
        /// Возвращает разницу в потоках.
        /// </summary>
        /// <param name="basicContent">Базовый контент.</param>
        /// <param name="comparingContent">Сравниваемый контент.</param>
        /// <returns>Разница.</returns>
        private IEnumerable<Dictionary<string, string>> GetStreamsDifference(byte[] basicContent, byte[] comparingContent)
        {
            if (!this.AreFilesEquals())
            {
                using (var basicStream = new MemoryStream(basicContent))
                using (var comparingStream = new MemoryStream(comparingContent))
                {
                    basicStream.Position = 0;
                    comparingStream.Position = 0;
                    var comparingLines = this.ReadAllLines(comparingStream);
                    using (var basicStreamReader = new StreamReader(basicStream, importEncoding))
                    {
                        var parser = fileParsers[this.fileType];
                        while (basicStreamReader.Peek() > 0)
                        {
                            var str = basicStreamReader.ReadLine();
                            if (comparingLines.Contains(str))
                            {
                                continue;
                            }

                            yield return parser.Parse(str);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Читает все строки потока.
        /// </summary>
        /// <param name="stream">Поток.</param>
        /// <returns>Список строк потока.</returns>
        private List<string> ReadAllLines(Stream stream)
        {
            var comparingLines = new List<string>();
            using (var streamReader = new StreamReader(stream, importEncoding))
            {
                while (streamReader.Peek() > 0)
                {
                    comparingLines.Add(streamReader.ReadLine());
                }
            }

            return comparingLines;
        }
    }
}
