/*
 * Wraps a System.IO.Packaging package on a stream supplied by the caller, with two parts: an XML
 * header at info/common.xml, held as IncomingPackageInfo in Info, and a payload part at
 * content.dat. Create starts an empty package whose header holds only the package kind. Open reads
 * the header of an existing package and rewinds the stream. Flush rewrites the header part, and
 * GetContent hands out a stream on the payload; both create their part on first use through
 * GetPackagePart. Dispose closes the package, which writes pending part data to the underlying
 * stream.
 */
namespace Lantevan.WinNcc.Contracts.Packages
{
    using System;
    using System.IO;
    using System.IO.Packaging;

    public class IncomingPackage : IDisposable
    {
        /// <summary>
        /// MIME type applied to the payload part only when GetContent has to create it.
        /// </summary>
        public const string ContentType = "application/lantevan.ncc.content";
        public const string ContentTypePrefix = "application/lantevan.ncc.";

        public static readonly Uri ContentUri =
            new Uri("content.dat", UriKind.Relative);

        /// <summary>
        /// Stays null when a derived type uses the protected constructor, which is why Dispose
        /// checks it.
        /// </summary>
        private readonly Package storage;

        /// <summary>
        /// Gives an empty header and no backing package; derived types that override GetContent can
        /// supply content without storage.
        /// </summary>
        protected IncomingPackage()
        {
            Info = new IncomingPackageInfo();
        }

        private IncomingPackage(Stream storageStream)
            : this()
        {
            if (storageStream == null)
            {
                throw new ArgumentNullException("storageStream");
            }

            // The header is read right away, so Info reflects the stored values before any caller
            // touches the package.
            storage = Package.Open(storageStream, FileMode.Open);
            Info = ReadPackageInfo();

            // Вернуть указатель позиции потока в начало.
            storageStream.Position = 0;
        }

        private IncomingPackage(Stream storageStream, IncomingPackageKind packageType)
            : this()
        {
            if (storageStream == null)
            {
                throw new ArgumentNullException("storageStream");
            }

            // FileMode.Create starts an empty package; no header part exists until Flush writes
            // one.
            storage = Package.Open(storageStream, FileMode.Create);

            // Only the kind is set; ContentName, EnvelopeName and SenderAddress keep their
            // defaults until the caller fills them before Flush.
            Info = new IncomingPackageInfo { PackageType = packageType };
        }

        public IncomingPackageInfo Info { get; private set; }

        /// <summary>
        /// Создает экземпляр пакета.
        /// </summary>
        public static IncomingPackage Create(Stream storageStream, IncomingPackageKind packageType)
        {
            return new IncomingPackage(storageStream, packageType);
        }

        /// <summary>
        /// Открывает существующий пакет.
        /// </summary>
        public static IncomingPackage Open(Stream storageStream)
        {
            return new IncomingPackage(storageStream);
        }

        /// <summary>
        /// Записывает в хранилище заголовок пакета.
        /// </summary>
        public void Flush()
        {
            var part = GetPackagePart(IncomingPackageInfo.ContentUri,
                IncomingPackageInfo.ContentType);

            using (var stream = part.GetStream())
            {
                // Truncation matters because the part stream is overwritten from the start; a
                // shorter header would otherwise leave trailing bytes of the previous XML.
                stream.SetLength(0);
                Info.Serialize(stream);
            }
        }

        /// <summary>
        /// Возвращает дескриптор на поток содержимого пакета.
        /// </summary>
        public virtual Stream GetContent()
        {
            // Each call opens a new stream on the same part, and the caller is responsible for
            // disposing it.
            var part = GetPackagePart(ContentUri, ContentType);
            return part.GetStream();
        }

        public void Dispose()
        {
            if (storage != null)
            {
                storage.Close();
            }
        }

        /// <summary>
        /// Возвращает часть пакета.
        /// </summary>
        /// <param name="relativeUri">
        /// Относительный адрес части в пакете.
        /// </param>
        /// <param name="contentType">
        /// MIME-тип части, который можно указать на случай создания части.
        /// </param>
        /// <param name="compression">
        /// Указывает на необходимость использования сжатия.
        /// </param>
        private PackagePart GetPackagePart(
            Uri relativeUri,
            string contentType,
            CompressionOption compression = CompressionOption.Maximum)
        {
            // Turns a relative URI such as content.dat into the absolute part URI /content.dat
            // that the package API expects.
            var uri = PackUriHelper.CreatePartUri(relativeUri);

            // Reading and writing share one get-or-create path; contentType and compression only
            // apply when the part is new, and an existing part keeps its own.
            return storage.PartExists(uri) 
                ? storage.GetPart(uri) 
                : storage.CreatePart(uri, contentType, compression);
        }

        private IncomingPackageInfo ReadPackageInfo()
        {
            var part = GetPackagePart(IncomingPackageInfo.ContentUri,
                IncomingPackageInfo.ContentType);

            using (var stream = part.GetStream())
            {
                return IncomingPackageInfo.Deserialize(stream);
            }
        }
    }
}
