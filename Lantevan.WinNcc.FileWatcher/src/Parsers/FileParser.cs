namespace Lantevan.WinNcc.FileWatcher.Parsers
{
    using Lantevan.WinNcc.Core;

    using Utils;

    /// <summary>
    /// Базовый файл-парсер, разбирающий текущий файл
    /// </summary>
    public abstract class FileParser : IFileParser
    {
        /// <summary>
        /// Gets DirectoryName
        /// </summary>
        protected string DirectoryName { get; private set; }
        
        /// <summary>
        /// Gets FileToParse
        /// </summary>
        protected string FileToParse { get; private set; }

        /// <summary>
        /// Gets PackagePath
        /// </summary>
        protected string PackagePath { get; private set; }

        /// <summary>
        /// Парсит файл и возвращает результат парсинга
        /// </summary>
        /// <param name="filePath">полное имя файла входного потока</param>
        /// <param name="destinationPath">путь назначения</param>
        /// <param name="packagePath">путь, по которому следует создавать пакеты</param>
        /// <returns>результат парсинга файла</returns>
        public ParseFileResult ParseFile(string filePath, string destinationPath, string packagePath)
        {
            // Даем заранее все переменные экземпляра, чтобы они были доступны во время разбора
            this.DirectoryName = destinationPath;
            // The paths are stored before Parse runs, so derived parsers can read them through
            // properties; this also makes an instance unsafe to share between two parses at once.
            this.FileToParse = filePath;
            this.PackagePath = packagePath;

            return this.Parse();
        }

        /// <summary>
        /// Парсинг и сразу же разбор - если файл - конверт - и анализ контрольного кода
        /// </summary>
        /// <returns>результат обработки конверта</returns>
        protected abstract ParseFileResult Parse();

        /// <summary>
        /// Делает запись в лог об ошибке
        /// </summary>
        /// <param name="message">текст сообщения</param>
        /// <param name="category">категория записи в журнале</param>
        protected void LogParseError(string message, string category = "ReceiveEnvelopes")
        {
            WinNccLogger.WriteWarning(message, category);
        }

        /// <summary>
        /// Делает запись в лог с информацией
        /// </summary>
        /// <param name="message">текст сообщения</param>
        /// <param name="category">категория записи в журнале</param>
        protected void LogParseInfo(string message, string category = "ReceiveEnvelopes")
        {
            WinNccLogger.WriteDebug(message, category);
        }
    }
}
