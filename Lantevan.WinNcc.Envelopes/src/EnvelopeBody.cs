using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Класс заголовка "Тело конверта" 
    /// </summary>
    public class EnvelopeBody : HeaderBase
    {
        /// <summary>
        /// Управляющий байт 
        /// </summary>
        public static readonly string ControlByte = "УПР";

        /// <summary>
        /// Количество файлов 
        /// </summary>
        public const string FilesCount = "ЧФ";

        /// <summary>
        /// Файлы, сформированные для передачи 
        /// </summary>
        private readonly List<FileBody> bodyFiles = new List<FileBody>();

        private readonly bool useFixedFileNameLength;

        /// <summary>
        /// Конструктор класса "EnvelopeBody" для создания тела конверта
        /// </summary>
        /// <param name="files">Коллекция, содержащая имена и содержимое файлов</param>
        /// <param name="useFixedFileNameLength">Флаг, показывающий, будет ли использоваться фиксированная длина имени файла в конверте</param>
        public EnvelopeBody(IDictionary<string, byte[]> files, bool useFixedFileNameLength = false)
            : this()
        {
            this.useFixedFileNameLength = useFixedFileNameLength;

            if (files == null)
            {
                throw new ArgumentNullException("files", Properties.Resources.ListOfFileTransferCanNotBeNull);
            }

            if (files.Count == 0)
            {
                throw new ArgumentException(Properties.Resources.ListOfFileTransferCanNotBeEmpty);
            }

            // Convert.ToInt16 throws OverflowException above 32767 files. The 2-byte result fits
            // the FilesCount field; on a little-endian machine 3 files gives {0x03, 0x00}.
            this[FilesCount] = BitConverter.GetBytes(Convert.ToInt16(files.Count));

            // Files are stored in the dictionary's enumeration order, and that order is the order
            // they are written in.
            foreach (var filesPair in files)
            {
                bodyFiles.Add(new FileBody(filesPair.Key, filesPair.Value, useFixedFileNameLength));
            }
        }

        /// <summary>
        /// Конструктор класса "EnvelopeBody" для создания тела конверта
        /// </summary>
        public EnvelopeBody(Stream stream, bool useFixedFileNameLength = false)
            : this()
        {
            // The flag must be set before LoadFromStream, because each FileBody read depends on
            // it.
            this.useFixedFileNameLength = useFixedFileNameLength;
            LoadFromStream(stream);
        }

        /// <summary>
        /// Конструктор класса "EnvelopeBody" для создания тела конверта
        /// </summary>
        public EnvelopeBody()
        {
            // Fields are declared in stream order: the 1-byte control byte, then the 2-byte file
            // count. base.Size counts only these.
            Fields.Add(new HeaderField { Name = ControlByte, Value = new byte[1] });
            Fields.Add(new HeaderField { Name = FilesCount, Value = new byte[2] });
        }

        /// <summary>
        /// Коллекция, содержащая все файлы, находящиеся в теле конверта 
        /// </summary>
        public IEnumerable<FileBody> BodyFiles
        {
            get
            {
                return bodyFiles;
            }
        }

        /// <summary>
        /// Размер тела конверта. 
        /// </summary>
        public override int Size
        {
            get
            {
                // The total is the header fields plus every file. For example, 3 header bytes plus
                // files of 10 and 20 bytes gives 33.
                return bodyFiles.Sum(item => item.Size) + base.Size;
            }
        }

        #region public methods

        /// <summary>
        /// Загружает тело конверта из потока
        /// </summary>
        /// <param name="stream">Поток, из которого производится заполнение полей тела конверта</param>
        public override void LoadFromStream(Stream stream)
        {
            // Clearing first stops a repeated load from appending to the files read earlier.
            bodyFiles.Clear();           
            
            // The header fields must be read before the files, because the FilesCount they supply
            // decides how many files follow.
            base.LoadFromStream(stream);
            
            // The count is re-read from the field on each pass. A zero or negative value reads no
            // files.
            for (int i = 0; i < BitConverter.ToInt16(this[FilesCount], 0); i++)
            {
                // Each FileBody continues reading from the current stream position, so files must
                // be read in the order they were written.
                var fileBody = new FileBody(stream, useFixedFileNameLength);
                bodyFiles.Add(fileBody);
            }
        }

        /// <summary>
        /// Записывает тело конверта в переданный поток
        /// </summary>
        /// <param name="stream">Поток, в который записывается тело конверта</param>
        public override void WriteToStream(Stream stream)
        {
            // Fields come before files, which mirrors the order LoadFromStream reads them in.
            base.WriteToStream(stream);
            
            foreach (var bodyFile in bodyFiles)
            {
                bodyFile.WriteToStream(stream);
            }
        }

        #endregion
    }
}
