/*
 * Holds the raw bytes of one import file and decodes them with one shared static encoding, either
 * as whole text or line by line. GetAllLines hands each decoded line to the supplied record parser
 * and yields the resulting field dictionary, while GetStreamContent returns all the text at once.
 * Each call opens a new stream over the same array, so calls are independent and can be repeated.
 */
namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    using Lantevan.WinNcc.Core;

    /// <summary>
    /// Распарсенный файл
    /// </summary>
    public class ParsedImportFile
    {
        #region Поля

        /// <summary>
        /// Кодировка файлов импорта
        /// </summary>
        private static readonly Encoding importEncoding = EncodingHelper.GetInternetworkInfoEncoding();

        /// <summary>
        /// Парсер разделяемых значений
        /// </summary>
        private readonly ImportDeltaRecordParser importDeltaRecordParser;

        /// <summary>
        /// Содержимое файла
        /// </summary>
        private readonly byte[] importFileContent; 

        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="importFileContent">Содержимое файла</param>
        /// <param name="parser">Распарсер переданного файла</param>
        public ParsedImportFile(byte[] importFileContent, ImportDeltaRecordParser parser)
        {
            // A null content becomes an empty array, so both readers see an empty stream instead
            // of failing; the parser is stored as given.
            this.importFileContent = importFileContent ?? new byte[0];
            this.importDeltaRecordParser = parser;
        } 
        #endregion

        #region Свойства

        /// <summary>
        /// Содержимое
        /// </summary>
        public byte[] Content
        {
            get
            {
                return this.importFileContent;
            }
        }

        #endregion

        #region Методы

        /// <summary>
        /// Получить все строки файла
        /// </summary>
        /// <returns>Словари значений полей</returns>
        public IEnumerable<Dictionary<string, string>> GetAllLines()
        {
            using (MemoryStream memoryStream = new MemoryStream(this.importFileContent))
            {
                memoryStream.Position = 0;
                using (StreamReader reader = new StreamReader(memoryStream, importEncoding))
                {
                    // Peek returns -1 once the data is used up, which ends the loop.
                    while (reader.Peek() > 0)
                    {
                        string line = reader.ReadLine();
                        // As an iterator, this parses lazily while the caller enumerates; both
                        // streams stay open until enumeration finishes or the enumerator is
                        // disposed.
                        yield return this.importDeltaRecordParser.Parse(line);
                    }
                }
            }
        }

        /// <summary>
        /// Получить содержимое
        /// </summary>
        /// <returns>Текст</returns>
        public string GetStreamContent()
        {
            using (MemoryStream stream = new MemoryStream(this.importFileContent))
            {
                stream.Position = 0;
                using (StreamReader reader = new StreamReader(stream, importEncoding))
                {
                    // Decodes the whole array with the import encoding; an empty array gives an
                    // empty string.
                    return reader.ReadToEnd();
                }
            }
        } 

        #endregion
    }
}
