namespace Lantevan.WinNcc.FileWatcher
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Наблюдатель за каталогом входящих файлов
    /// </summary>
    public interface IFileWatcher
    {
        /// <summary>
        /// Событие: парсинг файла завершен
        /// </summary>
        event EventHandler<FileParsingCompleteEventArgs> OnParsingComplete;

        /// <summary>
        /// Gets пути назначения по тегам парсеров
        /// </summary>
        IReadOnlyDictionary<string, string> DestinationPaths { get; }

        /// <summary>
        /// Запускает наблюдение за каталогом.
        /// </summary>
        void Start(string pathToWatch, string destinationPath, bool useTranspCatalog, string packageDirectory, string corruptedDirectory, IDictionary<string, string> destinationPaths);

        /// <summary>
        /// Останавливает наблюдение
        /// </summary>
        void Stop();
    }
}
