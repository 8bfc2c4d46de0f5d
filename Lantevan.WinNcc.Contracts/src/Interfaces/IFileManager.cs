using System.IO;

namespace Lantevan.WinNcc.Contracts.Interfaces
{
    /// <summary>
    /// Менеджер файлов.
    /// </summary>
    public interface IFileManager
    {
        /// <summary>
        /// Очищает указанную директорию.
        /// </summary>
        /// <param name="directoryPath">Путь к очищаемой директории.</param>
        void CleanDirectory(string directoryPath);

        /// <summary>
        /// Создает указанную директорию.
        /// </summary>
        /// <param name="directoryPath">Путь к создаваемой директории.</param>
        void CreateDirectory(string directoryPath);

        /// <summary>
        /// Создает файл по указанному пути.
        /// </summary>
        /// <param name="stream">Поток данных файла.</param>
        /// <param name="filePath">Путь к файлу.</param>
        void CreateFile(Stream stream, string filePath);

        /// <summary>
        /// Удаляет файл по указанному пути.
        /// </summary>
        /// <param name="filePath">Путь к файлу.</param>
        void DeleteFile(string filePath);

        /// <summary>
        /// Извлекает файл из содержимого архива.
        /// </summary>
        /// <param name="archive">Архив</param>
        /// <param name="fileName">Название файла.</param>
        FileContainer ExtractFile(FileContainer archive, string fileName);

        /// <summary>
        /// Проверяет наличие файла.
        /// </summary>
        /// <param name="filePath">Абсолютный путь к файлу.</param>
        /// <returns>True - если файл существует.</returns>
        bool FileExists(string filePath);

        /// <summary>
        /// Opens the file at the given path for reading and returns it as a stream. The interface
        /// has no method to close it, so the caller owns the stream and must dispose it. Use this
        /// for large files; ReadFile instead loads the whole content into memory at once.
        /// </summary>
        Stream OpenRead(string path);

        /// <summary>
        /// Чтение файла.
        /// </summary>
        /// <param name="filePath">Абсолютный путь к файлу.</param>
        /// <returns>Содержимое файла.</returns>
        byte[] ReadFile(string filePath);

        /// <summary>
        /// Создает временный файл с указанным содержимым.
        /// </summary>
        /// <param name="content">Содержимое файла.</param>
        /// <returns>Путь к созданному временному файлу.</returns>
        string WriteTempFile(Stream content);
    }
}
