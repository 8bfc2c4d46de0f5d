using System.Collections.Generic;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    /// <summary>
    /// Интерфейс для реализации различных механизмов чтения инкрементального обновления
    /// </summary>
    public interface IImportDelta
    {
        /// <summary>
        /// Возвращает признак того, что файлы текущего инкрементального обновления совпадают
        /// </summary>
        /// <returns></returns>
        bool AreFilesEquals();

        /// <summary>
        /// Возвращает массив блоков данных, которые были добавлены в файл текущего обновления.
        /// </summary>
        /// <returns></returns>
        IEnumerable<IDictionary<string, string>> GetAddedLines();

        /// <summary>
        /// Метод возвращает все блоки файла по текущему обновлению
        /// </summary>
        /// <returns></returns>
        IEnumerable<IDictionary<string, string>> GetAllLinesForCurrentFile();

        /// <summary>
        /// Метод возвращает все блоки файла по предыдущему обновлению
        /// </summary>
        /// <returns></returns>
        IEnumerable<IDictionary<string, string>> GetAllLinesForPreviousFile();

        /// <summary>
        /// Возвращает содержимое текущего файла прочитанное в поток
        /// </summary>
        /// <returns></returns>
        byte[] GetCurrentFileContent();

        /// <summary>
        /// Возвращает содержимое текущего файла прочитанное в строку
        /// </summary>
        /// <returns></returns>
        string GetCurrentStreamContent();

        /// <summary>
        /// Возвращает массив блоков данных, которые были удалены из файла текущего обновления.
        /// </summary>
        /// <returns></returns>
        IEnumerable<IDictionary<string, string>> GetDeletedLines();

        /// <summary>
        /// Возвращает содержимое предыдущего файла прочитанное в поток
        /// </summary>
        /// <returns></returns>
        byte[] GetPreviousFileContent();

        /// <summary>
        /// Возвращает содержимое предыдущего файла прочитанное в строку
        /// </summary>
        /// <returns></returns>
        string GetPreviousStreamContent();
    }
}
