namespace Lantevan.WinNcc.FileWatcher
{
    /// <summary>
    /// Результат разбора файла
    /// </summary>
    public class ParseFileResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether разбор прошел успешно
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets действие с файлом после разбора
        /// </summary>
        public EnvelopeAnalyzerAction EnvelopeAnalyzerAction { get; set; }

        /// <summary>
        /// Gets or sets путь к созданному файлу
        /// </summary>
        public string CreatedFilePath { get; set; }

        /// <summary>
        /// Gets or sets путь к созданному пакету
        /// </summary>
        public string PackageFilePath { get; set; }

        /// <summary>
        /// Неуспешный результат разбора
        /// </summary>
        /// <param name="action">действие с файлом</param>
        /// <returns>результат разбора</returns>
        public static ParseFileResult Failed(EnvelopeAnalyzerAction action)
        {
            return new ParseFileResult { Success = false, EnvelopeAnalyzerAction = action };
        }
    }
}
