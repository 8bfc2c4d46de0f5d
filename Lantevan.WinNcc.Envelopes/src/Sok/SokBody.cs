using System;
using System.IO;

namespace Lantevan.WinNcc.Envelopes.Sok
{
    /// <summary>
    /// Представляет класс тела СОК конверта
    /// </summary>
    public class SokBody : HeaderBase
    {
        #region Константы

        /// <summary>
        /// Имя поля, содержащего количество файлов
        /// </summary>
        public const string FilesCount = @"ЧФ";

        /// <summary>
        /// Имя поля, содержащего атрибуты файлов
        /// </summary>
        public const string FileAttributes = @"АТР";

        /// <summary>
        /// Имя поля, содержащего размер файла
        /// </summary>
        public const string FileSize = @"ДФ";

        /// <summary>
        /// Имя поля, содержащего содержимое файла
        /// </summary>
        public const string FileContent = @"ТФ";

        /// <summary>
        /// Имя поля, содержащего имя файла
        /// </summary>
        public const string FileName = @"ИФ";

        /// <summary>
        /// Имя поля, содержащего длину имени файла
        /// </summary>
        public const string FileNameLength = @"ДИФ";

        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        /// <param name="content">Содержимое файла</param>
        /// <param name="fileAttributes">Атрибуты файла</param>
        public SokBody(string fileName, Byte[] content, Byte fileAttributes = 0) : this()
        {
            this[FilesCount] = BitConverter.GetBytes((Int16)1);
            this[FileNameLength] = new [] { (Byte)fileName.Length };
            this[FileName] = TextEncoding.GetBytes(fileName);
            this[FileAttributes] = new[] { fileAttributes };
            this[FileSize] = BitConverter.GetBytes(content.Length);
            this[FileContent] = content;
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="stream">Поток с конвертом</param>
        public SokBody(Stream stream)
            : this()
        {
            LoadFromStream(stream);
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        private SokBody()
        {
            Fields.Add(new HeaderField { Name = FilesCount, Value = new Byte[1] });
            Fields.Add(new HeaderField { Name = FileNameLength, Value = new Byte[1] });
            Fields.Add(new HeaderField { Name = FileName, Value = new Byte[12], IsStringField = true});
            Fields.Add(new HeaderField { Name = FileAttributes, Value = new Byte[1] });
            Fields.Add(new HeaderField { Name = FileSize, Value = new Byte[4] });
            Fields.Add(new HeaderField { Name = FileContent, Value = new Byte[10] });
        }

        #endregion

        #region Публичные методы

        /// <summary>
        /// Загружает объект из потока
        /// </summary>
        /// <param name="stream">Поток, из которого происходит чтение</param>
        public override void LoadFromStream(Stream stream)
        {
            var filesCount = new Byte[2];
            ReadFully(stream, filesCount);

            var fileNameLength = (Byte)stream.ReadByte();
            var fileName = new Byte[fileNameLength];
            ReadFully(stream, fileName);

            var attributes = (Byte)stream.ReadByte();

            var size = new Byte[4];
            ReadFully(stream, size);

            var length = BitConverter.ToInt32(size, 0);
            if (length < 0 || (stream.CanSeek && length > stream.Length - stream.Position))
            {
                throw new InvalidDataException();
            }

            var content = new Byte[length];
            ReadFully(stream, content);

            this[FilesCount] = filesCount;
            this[FileNameLength] = new[] { fileNameLength };
            this[FileName] = fileName;
            this[FileAttributes] = new[] { attributes };
            this[FileSize] = size;
            this[FileContent] = content;
        }

        #endregion

        #region Закрытые методы

        /// <summary>
        /// Читает из потока данные до заполнения буфера или до конца потока
        /// </summary>
        /// <param name="stream">Поток, из которого происходит чтение</param>
        /// <param name="buffer">Буфер для данных</param>
        private static void ReadFully(Stream stream, Byte[] buffer)
        {
            var offset = 0;
            while (offset < buffer.Length)
            {
                var read = stream.Read(buffer, offset, buffer.Length - offset);
                if (read <= 0)
                {
                    break;
                }
                offset += read;
            }
        }

        #endregion
    }
}
