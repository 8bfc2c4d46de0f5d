namespace Lantevan.WinNcc.FileWatcher
{
    /// <summary>
    /// Конверт анализируется типизированными разборщиками,
    /// после анализа он может вести себя по разному
    /// </summary>
    public class EnvelopeAnalyzerResult
    {
        /// <summary>
        /// Gets or sets действие после разбора
        /// </summary>
        public EnvelopeAnalyzerAction EnvelopeAnalyzerAction { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether анализ конверта был успешен
        /// </summary>
        public bool Success { get; set; }
    }
}
