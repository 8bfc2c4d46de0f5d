using System.IO;
using Lantevan.WinNcc.Contracts.Interfaces;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Предоставляет методы для работы с файлами
    /// </summary>
    public class FileManager : IFileManager
    {
        /// <summary>
        /// Очищает директорию
        /// </summary>
        /// <param name="directoryPath">Путь к директории</param>
        public void CleanDirectory(string directoryPath)
        {
            var di = new DirectoryInfo(directoryPath);
            // Files at the top level are deleted first, then each subfolder recursively; the
            // folder itself stays. A missing folder makes GetFiles throw
            // DirectoryNotFoundException.
            foreach (FileInfo file in di.GetFiles())
            {
                file.Delete();
            }
            foreach (System.IO.DirectoryInfo directory in di.GetDirectories())
            {
                directory.Delete(true);
            }
        }

        /// <summary>
        /// Создает директорию
        /// </summary>
        /// <param name="directoryPath">Путь к директории</param>
        public void CreateDirectory(string directoryPath)
        {
            // Directory.CreateDirectory already succeeds on an existing folder and creates missing
            // parents, so this check only skips the call.
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }

        /// <summary>
        /// Создает файл по пути filePath из потока данных stream
        /// </summary>
        /// <param name="stream"> Поток данных</param>
        /// <param name="filePath"> Путь к файлу </param>
        public void CreateFile(Stream stream, string filePath)
        {
            // FileMode.Create truncates an existing file, and FileShare.None blocks other opens
            // until the copy ends.
            using (var fs = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            using (var reader = new BinaryReader(stream))
            {
                // Reads in blocks of up to 4096 bytes; an empty array marks end of stream, so a
                // 10000-byte stream is written as 4096, 4096 and 1808 bytes.
                var buffer = reader.ReadBytes(4096);

                while (buffer.Length > 0)
                {
                    fs.Write(buffer, 0, buffer.Length);

                    buffer = reader.ReadBytes(4096);
                }

                fs.Flush();
            }
        }

        /// <summary>
        /// Удаляет файл
        /// </summary>
        /// <param name="filePath">Путь к файлу</param>
        public void DeleteFile(string filePath)
        {
            // A missing file is not an error; the call then does nothing.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Извлекает из архива файл
        /// </summary>
        /// <param name="archive">Архив</param>
        /// <param name="fileName">Имя файла</param>
        public FileContainer ExtractFile(FileContainer archive, string fileName)
        {
            return ArchiveHelper.ExtractFile(archive, fileName);
        }

        /// <summary>
        /// Проверяет существует ли файл
        /// </summary>
        /// <param name="filePath">Путь к имени файла</param>
        public bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        /// <summary>
        /// Открывает поток для чтения из файла
        /// </summary>
        /// <param name="path">Путь к файлу</param>
        /// <returns>Созданный поток</returns>
        public Stream OpenRead(string path)
        {
            return File.OpenRead(path);
        }

        /// <summary>
        /// Читает из файла все данные
        /// </summary>
        /// <param name="filePath">Путь к файлу</param>
        /// <returns>Массив данных, сохраняемых в файле</returns>
        public byte[] ReadFile(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }

        /// <summary>
        /// Записывает временный файл
        /// </summary>
        /// <param name="content">Содержимое файла</param>
        /// <returns>Имя файла</returns>
        public string WriteTempFile(Stream content)
        {
            // GetTempFileName already creates an empty file; File.Create opens and truncates it
            // instead of making a new one.
            string filePath = Path.GetTempFileName();
            using (FileStream file = File.Create(filePath))
            {
                // Rewinds so the whole stream is written even if it was read before; a stream that
                // cannot seek throws NotSupportedException here.
                content.Seek(0, SeekOrigin.Begin);
                content.CopyTo(file);
            }

            // The caller owns the returned temp file and must delete it.
            return filePath;
        }
    }
}
