namespace Lantevan.WinNcc.FileWatcher.Parsers
{
    /// <summary>
    /// Результат подготовки пакета к отправке.
    /// </summary>
    public class PackageToSendResult
    {
        /// <summary>
        /// Gets or sets путь к созданному пакету
        /// </summary>
        public string CreatedFilePath { get; set; }

        /// <summary>
        /// Gets or sets путь к файлу пакета
        /// </summary>
        public string PackageFilePath { get; set; }
    }
}
