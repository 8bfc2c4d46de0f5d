using System;
using System.IO;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Файл находящийся в теле конверта
    /// </summary>
    public sealed class FileBody : HeaderBase
    {

        #region public constants
        /// <summary>
        /// Поле, обозначающее тело файла, находящегося в конверте
        /// </summary>
        public static readonly string Body = "ТФ";

        /// <summary>
        /// Поле, обозначающее длину файла
        /// </summary> 
        public static readonly string FileLength = "ДФ";

        /// <summary>
        /// Поле, обозначающее имя файла
        /// </summary>
        public static readonly string FileName = "ИФ";

        /// <summary>
        /// Поле, обозначающее длину имени файла
        /// </summary>
        public static readonly string FileNameLength = "ДИФ";

        /// <summary>
        /// Поле, обозначающее флаг перезаписи
        /// </summary>
        public static readonly string RewriteFlag = "ФП";
        #endregion

        /// <summary>
        /// Фиксированная длина имени файла
        /// </summary>
        private const byte DefaultFileNameLength = 12;

        /// <summary>
        /// Флаг, показывающий, используется ли фиксированная длина имени файла в конверте
        /// </summary>
        private readonly bool useFixedFileNameLength;

        /// <summary>
        /// Файл находящийся в теле конверта
        /// </summary>
        /// <param name="useFixedFileNameLength">Флаг, показывающий, будет ли использоваться фиксированная длина имени файла в конверте</param>
        public FileBody(bool useFixedFileNameLength = false) {
            this.useFixedFileNameLength = useFixedFileNameLength;
            Fields.Add(new HeaderField { Name = FileNameLength, Value = new byte[1] });
            Fields.Add(new HeaderField { Name = FileName, Value = new byte[DefaultFileNameLength], IsFixedSize = useFixedFileNameLength, IsStringField = true });
            Fields.Add(new HeaderField { Name = RewriteFlag, Value = new byte[1] });
            Fields.Add(new HeaderField { Name = FileLength, Value = new byte[4] });
            Fields.Add(new HeaderField { Name = Body, Value = new byte[0] });
        }

        /// <summary>
        /// Файл находящийся в теле конверта
        /// </summary>
        public FileBody(Stream stream, bool useFixedFileNameLength = false)
            : this(false) {
            this.useFixedFileNameLength = useFixedFileNameLength;
            LoadFromStream(stream);
        }

        /// <summary>
        /// Конструктор класса "FileBody"
        /// </summary>
        /// <param name="fileName">Имя файла, передаваемого в теле конверта</param>
        /// <param name="body">Содержимое файла</param>
        /// <param name="useFixedFileNameLength">Флаг, показывающий, будет ли использоваться фиксированная длина имени файла в конверте</param>
        public FileBody(string fileName, byte[] body, bool useFixedFileNameLength = false)
            : this(useFixedFileNameLength) {
            SetProperty(FileNameLength, useFixedFileNameLength ? DefaultFileNameLength : Convert.ToByte(fileName.Length));
            SetProperty(FileLength, body.Length);
            SetProperty(FileName, fileName);
            this[Body] = body;
        }

        #region public methods

        /// <summary>
        /// Загружает тело файла из потока
        /// </summary>
        /// <param name="stream">Поток, из которого производится заполнение полей конверта</param>
        public override void LoadFromStream(Stream stream)
        {
            foreach (var fileBodyField in Fields)
            {
                var value = fileBodyField.Value;
                var offset = 0;
                while (offset < value.Length)
                {
                    var read = stream.Read(value, offset, value.Length - offset);
                    if (read <= 0)
                    {
                        throw new EndOfStreamException();
                    }
                    offset += read;
                }

                if (fileBodyField.Name == FileNameLength)
                {
                    var fileNameLength = useFixedFileNameLength ? DefaultFileNameLength : this[FileNameLength][0];
                    this[FileName] = new byte[fileNameLength];
                }

                if (fileBodyField.Name == FileLength)
                {
                    var fileLength = BitConverter.ToInt32(this[FileLength], 0);
                    this[Body] = new byte[fileLength];
                }
            }
        }
        #endregion
    }
}
