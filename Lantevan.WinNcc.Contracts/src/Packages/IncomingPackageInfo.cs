/*
 * Holds the package header, written as XML under the PackageInfo root with one element per
 * property. IncomingPackage stores it in the part named by ContentUri and ContentType.
 */
namespace Lantevan.WinNcc.Contracts.Packages
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    [XmlRoot("PackageInfo")]
    public class IncomingPackageInfo
    {
        public const string ContentType = "application/lantevan.ncc.package-info";

        public static readonly Uri ContentUri = new Uri("info/common.xml", UriKind.Relative);

        /// <summary>
        /// Built once and shared by every instance, so the serializer for this type is not
        /// regenerated on each call.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(IncomingPackageInfo));

        [XmlElement("ContentName")]
        public string ContentName { get; set; }

        [XmlElement("EnvelopeName")]
        public string EnvelopeName { get; set; }

        [XmlElement("PackageType")]
        public IncomingPackageKind PackageType { get; set; }

        [XmlElement("SenderAddress")]
        public long SenderAddress { get; set; }

        /// <summary>
        /// Создает экземпляр заголовка пакета из указанного потока.
        /// </summary>
        public static IncomingPackageInfo Deserialize(Stream stream)
        {
            // Reads from the stream's current position; the cast matches the type the serializer
            // was built for.
            return (IncomingPackageInfo)Serializer.Deserialize(stream);
        }

        /// <summary>
        /// Записывает заголовок в поток.
        /// </summary>
        public void Serialize(Stream stream)
        {
            // Writes from the current position without truncating, so IncomingPackage.Flush clears
            // the part first.
            Serializer.Serialize(stream, this);
        }
    }
}
