using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    /// <summary>
    /// Интерфейс для работы с классом, содержащим информацию об обновлении
    /// </summary>
    public interface IImportDeltaContainer
    {

        /// <summary>
        /// Словарь, c ключом - тип файла и значением - его хэшом
        /// </summary>
        IDictionary<string, string> CurFilesHashes { get; }

        /// <summary>
        /// Словарь, c ключом - тип файла и значением - его хэшом
        /// </summary>
        IDictionary<string, string> PrevFilesHashes { get; }

        /// <summary>
        /// Индексатор класса
        /// </summary>
        /// <param name="fileType">тип файла обновления</param>
        /// <returns>Инкрементальное обновление</returns>
        IImportDelta this[ImportFileType fileType] { get; }

        /// <summary>
        /// Проверяет наличие касса инкрементального обновления определенного типа
        /// </summary>
        /// <param name="fileType">тип инкрементального обновления</param>
        /// <returns>признак наличия класса инкрементального обновления определенного типа</returns>
        bool Contains(ImportFileType fileType);

        /// <summary>
        /// Проверяет наличие в обновлении файлов с определенным расширением
        /// и то, что для этих файлов были изменения бинарного контента
        /// </summary>
        /// <param name="fileNameExtension">расширение файла</param>
        /// <returns>признак наличия в обновлении файлов с определенным расширением
        /// для которых были изменения бинарного контента</returns>
        bool HasBinaryChangesByExtension(string fileNameExtension);
    }
}
