using System;

using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    /// <summary>
    /// Содержит информацию, необходимую для загрузки файлов.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class LoadInformationAttribute : Attribute
    {
        /// <summary>
        /// Получает или задает имя таблицы, в которую будет производиться загрузка данных.
        /// </summary>
        public string DestinationTableName { get; set; }

        /// <summary>
        /// Получает или задает префикс файла импорта.
        /// </summary>
        public string FilePrefix { get; set; }

        /// <summary>
        /// Получает или задает тип загружаемого файла.
        /// </summary>
        public ImportFileType FileType { get; set; }

        /// <summary>
        /// Получает или задает значение, которое указывает, следует ли проверить наличие загружаемого файла.
        /// </summary>
        public bool IsFileNecessary { get; set; }

        /// <summary>
        /// Получает или задает строку с регулярным выражением, используемым для проверки имени файла. 
        /// </summary>
        public string RegexPatternString { get; set; }

        /// <summary>
        /// Получает или задает значение, которое указывает, следует ли использовать префикс файла, как 
        /// имя загружаемого файла.
        /// </summary>
        public bool UseFilePrefixAsFileName { get; set; }
    }
}
