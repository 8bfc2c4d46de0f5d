namespace Lantevan.WinNcc.FileWatcher
{
    using System;

    /// <summary>
    /// Действие с файлом конверта после его разбора
    /// </summary>
    [Flags]
    public enum EnvelopeAnalyzerAction
    {
        /// <summary>
        /// Ничего не делать: файл может разобрать другой парсер
        /// </summary>
        DoNothing = 1,

        /// <summary>
        /// Удалить файл
        /// </summary>
        Delete = 2,

        /// <summary>
        /// Перенести файл в каталог битых конвертов
        /// </summary>
        SaveAsCorrupted = 4
    }
}
