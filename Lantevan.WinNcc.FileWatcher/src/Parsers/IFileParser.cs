namespace Lantevan.WinNcc.FileWatcher.Parsers
{
    /// <summary>
    /// Парсер файлов наблюдаемого каталога
    /// </summary>
    public interface IFileParser
    {
        /// <summary>
        /// Парсит файл и возвращает результат парсинга
        /// </summary>
        /// <param name="filePath">полное имя файла входного потока</param>
        /// <param name="destinationPath">путь назначения</param>
        /// <param name="packagePath">путь, по которому следует создавать пакеты</param>
        /// <returns>результат парсинга файла</returns>
        ParseFileResult ParseFile(string filePath, string destinationPath, string packagePath);
    }
}
