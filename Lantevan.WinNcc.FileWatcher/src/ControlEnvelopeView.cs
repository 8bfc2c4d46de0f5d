namespace Lantevan.WinNcc.FileWatcher
{
    using System.Collections.Generic;
    using System.IO;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Envelopes;

    /// <summary>
    /// Представление управляющего конверта
    /// </summary>
    public class ControlEnvelopeView : CommonEnvelopeView<ControlEnvelope>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlEnvelopeView"/> class.
        /// </summary>
        /// <param name="envelope">управляющий конверт</param>
        public ControlEnvelopeView(ControlEnvelope envelope)
            : base(envelope)
        {
        }

        /// <summary>
        /// Gets файлы в теле конверта
        /// </summary>
        public IEnumerable<FileBody> Files
        {
            get { return ((EnvelopeBody)this.Envelope.Body).BodyFiles; }
        }

        /// <summary>
        /// Возвращает имя файла из тела конверта (кодировка 866)
        /// </summary>
        /// <param name="file">файл в теле конверта</param>
        /// <returns>имя файла</returns>
        public static string GetFileName(FileBody file)
        {
            return HeaderBase.TextEncoding.GetString(file[FileBody.FileName]);
        }

        /// <summary>
        /// Создает файловый контейнер с содержимым файла из тела конверта
        /// </summary>
        /// <param name="file">файл в теле конверта</param>
        /// <returns>файловый контейнер</returns>
        public static FileContainer CreateFileContainer(FileBody file)
        {
            return new FileContainer(GetFileName(file), new MemoryStream(file[FileBody.Body]));
        }
    }
}
