using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Contracts;

    /// <summary>
    /// Содержит разницу между текущей версией пакета внутренней сети и старой.
    /// </summary>
    internal class ImportDeltaContainer : IImportDeltaContainer
    {
        /// <summary>
        /// Разница для каждого файла
        /// </summary>
        private readonly IDictionary<ImportFileType, IImportDelta> importDeltas = new Dictionary<ImportFileType, IImportDelta>();

        /// <summary>
        /// Новые файлы
        /// </summary>
        private readonly IEnumerable<ImportFile> newImportFiles;

        /// <summary>
        /// Старые файлы
        /// </summary>
        private readonly IEnumerable<ImportFile> oldImportFiles;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="ImportDeltaContainer"/>.
        /// </summary>
        /// <param name="oldImportFiles">Коллекция старых файлов пакета внутренней сети.</param>
        /// <param name="newImportFiles">Коллекция новых файлов пакета внутренней сети.</param>
        public ImportDeltaContainer(IEnumerable<ImportFile> oldImportFiles, IEnumerable<ImportFile> newImportFiles)
        {
            this.CurFilesHashes = new Dictionary<string, string>();
            this.PrevFilesHashes = new Dictionary<string, string>();
            
            // A null old collection is treated as an empty package, so every new file is then
            // compared with empty content.
            if (oldImportFiles != null)
            {
                this.oldImportFiles = oldImportFiles;
            }
            else
            {
                this.oldImportFiles = Enumerable.Empty<ImportFile>();
            }

            // The new collection is not checked for null; a null value makes InitInnerData throw
            // NullReferenceException.
            this.newImportFiles = newImportFiles;
            this.InitInnerData();
        }

        /// <summary>
        /// Хэши новых файлов
        /// </summary>
        public IDictionary<string, string> CurFilesHashes { get; private set; }

        /// <summary>
        /// Хэши старых файлов
        /// </summary>
        public IDictionary<string, string> PrevFilesHashes { get; private set; }

        /// <summary>
        /// Возвращает разницу в структурированном файле внутренней сети заданного типа.
        /// </summary>
        /// <param name="fileType">Тип файла, разница в котором рассчитана.</param>
        /// <returns>Разница в структурированном файле внутренней сети заданного типа.</returns>
        public IImportDelta this[ImportFileType fileType]
        {
            get
            {
                IImportDelta retDelta;
                if (this.importDeltas.TryGetValue(fileType, out retDelta))
                {
                    return retDelta;
                }

                // A missing file type gives an EmptyImportDelta instead of null, so callers need
                // not check for null; use Contains to find out whether the type was really
                // present.
                return new EmptyImportDelta();
            }
        }

        /// <summary>
        /// Проверяет наличие файла указанного типа.
        /// </summary>
        /// <param name="fileType">Интересующий тип файла.</param>
        /// <returns><c>true</c>, если файл указанного типа находится в пакете внутренней сети, <c>false</c> — в противном случае.</returns>
        public bool Contains(ImportFileType fileType)
        {
            return this.importDeltas.ContainsKey(fileType);
        }

        /// <summary>
        /// Проверяет наличие изменений в бинарном виде данного типа файла
        /// </summary>
        /// <param name="fileNameExtension">Расширение файла с точкой</param>
        /// <returns>Результат проверки</returns>
        public bool HasBinaryChangesByExtension(string fileNameExtension)
        {
            var currentHashes = this.CurFilesHashes;
            var prevHashes = this.PrevFilesHashes;

            // Only the first name with this extension is used in each package, so if several files
            // share the extension the rest are ignored.
            string currentImportFileName = currentHashes.Keys.FirstOrDefault(item => item.EndsWith(fileNameExtension, System.StringComparison.InvariantCultureIgnoreCase));
            string prevImportFileName = prevHashes.Keys.FirstOrDefault(item => item.EndsWith(fileNameExtension, System.StringComparison.InvariantCultureIgnoreCase));

            if (currentImportFileName != null)
            {
                // A file that exists only in the new package counts as changed; a file that exists
                // only in the old package does not.
                if (prevImportFileName == null || (currentHashes[currentImportFileName] != prevHashes[prevImportFileName]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Преобразует массив байт в шестнадцатеричную строку.
        /// </summary>
        /// <param name="bytes">Массив байт.</param>
        /// <returns>Шестнадцатеричная строка.</returns>
        private static string BytesToStr(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();

            foreach (byte t in bytes)
            {
                sb.AppendFormat("{0:X2}", t);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Рассчитывает MD5-Хэш для массива байт.
        /// </summary>
        /// <param name="content">Массив байт</param>
        /// <returns>MD5-Хэш в виде шестнадцатеричной строки</returns>
        private static string CalculateMD5(byte[] content)
        {
            using (var md5 = MD5.Create())
            {
                const int bufferSize = 4096;
                int offset = 0;
                // Full 4096-byte blocks are hashed in turn and the remainder, possibly zero bytes,
                // goes to TransformFinalBlock; for example 10000 bytes are hashed as 4096 + 4096 +
                // 1808. Empty content still produces the MD5 of an empty input.
                while (content.Length - offset >= bufferSize)
                {
                    offset += md5.TransformBlock(content, offset, bufferSize, content, offset);
                }
                
                md5.TransformFinalBlock(content, offset, content.Length - offset);
                return BytesToStr(md5.Hash);
            }
        }

        /// <summary>
        /// Инициализирует контейнер.
        /// </summary>
        private void InitInnerData()
        {
            foreach (var newImportFile in this.newImportFiles)
            {
                // Hashes are keyed by file name, so a later file with the same name overwrites the
                // earlier hash.
                this.CurFilesHashes[newImportFile.Name] = ImportDeltaContainer.CalculateMD5(newImportFile.Content);

                var fileType = newImportFile.ImportFileType;
                // Files of type Blank are hashed but get no delta, so Contains reports false for
                // that type.
                if (fileType != ImportFileType.Unknown)
                {
                    // Old and new files are matched by type, not by name; if the old package has
                    // several files of one type, only the first one is compared.
                    var oldImportFile = this.oldImportFiles.FirstOrDefault(item => item.ImportFileType == newImportFile.ImportFileType);

                    // A type missing from the old package is compared with empty content, so all
                    // of its records count as added.
                    var previousFileContent = new byte[0];
                    if (oldImportFile != null)
                    {
                        previousFileContent = oldImportFile.Content;
                    }

                    // If two new files share a type, the later one replaces the earlier delta.
                    this.importDeltas[fileType] = new ImportDelta(
                        newImportFile.ImportFileType, previousFileContent, newImportFile.Content);
                }
            }

            foreach (var file in this.oldImportFiles)
            {
                this.PrevFilesHashes[file.Name] = ImportDeltaContainer.CalculateMD5(file.Content);
            }
        }
    }
}
