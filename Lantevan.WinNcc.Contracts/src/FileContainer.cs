using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Файловый контейнер
    /// </summary>
    [System.ServiceModel.MessageContract]
    [KnownType(typeof(SoftwareUpdateFileContainer))]
    public class FileContainer : System.IDisposable
    {
        /// <summary>
        /// Инициализирует экземпляр класса
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        /// <param name="content">Содержимое файла</param>
        public FileContainer(string fileName, Stream content)
        {
            // The container does not copy the stream; it takes it over, and Close or Dispose
            // closes the caller's stream too.
            Name = fileName;
            Content = content;
        }

        /// <summary>
        /// Содержимое файла
        /// </summary>
        [MessageBodyMember]
        public Stream Content { get; private set; }

        /// <summary>
        /// Имя файла
        /// </summary>
        [MessageHeader]
        public string Name { get; private set; }

        /// <summary>
        /// Закрывает файл
        /// </summary>
        public void Close()
        {
            // Content may be null when the container was built with a null stream; Close and
            // Dispose then do nothing.
            if (Content != null)
            {
                Content.Close();
            }
        }

        /// <summary>
        /// Освобождает ресурсы
        /// </summary>
        public void Dispose()
        {
            if (Content != null)
            {
                // Dispose and Close both end the same stream, so calling both, or either one
                // twice, is allowed by Stream.
                Content.Dispose();
            }
        }
    }
}
