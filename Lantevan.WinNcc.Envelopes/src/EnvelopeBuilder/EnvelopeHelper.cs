/*
 * Creates envelope file names and unpacks control envelope bodies to disk. Name creation is
 * serialized through one lock object and seeded with the current millisecond. Unpack creates the
 * target directory, then writes each body file under its name decoded from code page 866, passing
 * every path through GetPathInsideDirectory; any exception is logged and turned into a false
 * result.
 */
using System;
using System.IO;
using System.Text;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.NativeInterop;

namespace Lantevan.WinNcc.Envelopes.EnvelopeBuilder
{
    public static class EnvelopeHelper
    {
        #region private fields
        /// <summary>
        /// Объект блокировки генератора имен конвертов
        /// </summary>
        private static object nameLock = new object();
        #endregion

        #region public static methods
        /// <summary>
        /// Метод для получения нового имени конверта
        /// </summary>
        public static string CreateUniqueEnvelopeName()
        {
            // The seed is DateTime.Now.Millisecond, so it only ranges from 0 to 999; the lock
            // stops concurrent callers from entering the native call at the same time.
            lock(nameLock)
            {
                return ItcsApiWrapper.GenerateRandomNccEnvelopeFileName((UInt32) DateTime.Now.Millisecond);
            }
        }

        /// <summary>
        /// Распаковывает тело управляющего конверта в файлы
        /// </summary>
        /// <param name="controlEnvelope">Управляющий конверт</param>
        /// <param name="directoryName">Директория, в которую будут записаны файлы управляющего конверта</param>
        /// <returns>Результат выполнения операции</returns>
        public static bool Unpack(ControlEnvelope controlEnvelope, string directoryName)
        {
            try
            {
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                // If Body is not an EnvelopeBody, the cast gives null and the resulting exception
                // ends in false; files written before a failure stay on disk.
                foreach (var envelopeBodyFile in (controlEnvelope.Body as EnvelopeBody).BodyFiles) {
                    var fileName = Encoding.GetEncoding(866).GetString(envelopeBodyFile[FileBody.FileName]);
                    using (var fileStream = File.Create(GetPathInsideDirectory(directoryName, fileName))) {
                        fileStream.Write(envelopeBodyFile[FileBody.Body], 0, envelopeBodyFile[FileBody.Body].Length);
                        fileStream.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "SendEnvelopes");
                return false;
            }
            return true;
        }
        #endregion

        #region private static methods
        /// <summary>
        /// Возвращает полный путь к файлу внутри указанной директории
        /// </summary>
        /// <param name="directoryName">Директория</param>
        /// <param name="fileName">Имя файла</param>
        /// <returns>Полный путь к файлу</returns>
        private static string GetPathInsideDirectory(string directoryName, string fileName)
        {
            // Trimming and then appending one separator makes the prefix check exact: C:\out\ and
            // C:\out both become C:\out\, so a sibling such as C:\outside never matches.
            var basePath = Path.GetFullPath(directoryName).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            // Example: the name ..\a.txt resolves above the directory and fails the prefix test;
            // an empty name resolves to the directory itself, has equal length, and is also
            // rejected.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) || fullPath.Length == basePath.Length)
            {
                throw new IOException(string.Format("Имя файла '{0}' указывает за пределы директории '{1}'", fileName, directoryName));
            }
            return fullPath;
        }
        #endregion
    }
}
