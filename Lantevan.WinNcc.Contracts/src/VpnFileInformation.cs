/*
 * Holds the metadata of an exported vpn file, read from and written as an XML root element
 * TrustedNetInfo, with most values as attributes and the comment and software version as child
 * elements. CreateFromStream and CreateFromString parse such XML and return null after logging any
 * failure. Serialize turns the object back into XML text. All three share one static serializer,
 * built once for this type.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Lantevan.WinNcc.Contracts.Properties;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>Информация об экспортированном vpn-файле</summary>
    [Serializable]
    [XmlRoot("TrustedNetInfo")]
    public class VpnFileInformation
    {
        #region Fields

        /// <summary>
        /// Created once when the class is first used and reused by CreateFromStream,
        /// CreateFromString and Serialize.
        /// </summary>
        private static XmlSerializer serializer = new XmlSerializer(typeof(VpnFileInformation));
        /// <summary>
        /// Holds the value already cut to whole seconds and marked as UTC by the setter.
        /// </summary>
        private DateTime creationDateTime;

        #endregion

        #region Properties

        /// <summary>Комментарий</summary>
        [XmlElement("Comment")]
        public string Comment { get; set; }

        /// <summary>Дата формирования списка</summary>
        [XmlAttribute("CreationDateTime", DataType = "dateTime")]
        public DateTime CreationDateTime
        {
            get
            {
                return creationDateTime;
            }

            set
            {
                // Drops everything below a second and sets the kind to Utc without converting the
                // clock values. A local value of 10:15:30.250 is stored as 10:15:30 UTC.
                creationDateTime = new DateTime(
                    value.Year,
                    value.Month,
                    value.Day,
                    value.Hour,
                    value.Minute,
                    value.Second,
                    DateTimeKind.Utc);
            }
        }

        /// <summary>Максимально допустимая версия формата vpn-файла</summary>
        [XmlAttribute("MaxVer")]
        public int MaximumVersion { get; set; }

        /// <summary>Тип сети</summary>
        [XmlAttribute("NetType")]
        public string NetworkType { get; set; }

        /// <summary>Версия ПО, с которой был экспортирован список</summary>
        [XmlElement("Software")]
        public string SoftwareVersion { get; set; }

        /// <summary>Описание версии ПО, с которой был экспортирован список</summary>
        public string SoftwareVersionDescription
        {
            get
            {
                // A null, empty or blank version has no description, so the result is null rather
                // than a formatted message.
                if (string.IsNullOrWhiteSpace(SoftwareVersion))
                {
                    return null;
                }

                // Any of the three exceptions from parsing makes the getter return the raw text.
                // For example, "4" has only one component, so Version throws ArgumentException,
                // while "4.5.1" gets formatted through the resource string.
                try
                {
                    Version version = new Version(SoftwareVersion);
                    return string.Format(Resources.ViPNetNCCVersion, version);
                }
                catch (FormatException)
                {
                    return SoftwareVersion;
                }
                catch (ArgumentException)
                {
                    return SoftwareVersion;
                }
                catch (OverflowException)
                {
                    return SoftwareVersion;
                }
            }
        }

        /// <summary>Номер исходной сети</summary>
        [XmlAttribute("NetFrom")]
        public ushort SourceNetworkNumber { get; set; }

        /// <summary>Номер целевой сети</summary>
        [XmlAttribute("NetTo")]
        public ushort TargetNetworkNumber { get; set; }

        /// <summary>Версия vpn-файла</summary>
        [XmlAttribute("Version")]
        public int Version { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Получить набор данных о версии ViPNetNCC по файлу xml.
        /// </summary>
        /// <param name="xml">Поток с xml-данными.</param>
        /// <returns>Набор данных с информацией о версии ViPNetNCC.</returns>
        public static VpnFileInformation CreateFromStream(Stream xml)
        {
            try
            {
                // Decodes the stream as code page 1251 text before the XML is parsed.
                using (XmlReader reader = XmlReader.Create(new StreamReader(xml, System.Text.Encoding.GetEncoding(1251))))
                {
                    return serializer.Deserialize(reader) as VpnFileInformation;
                }
            }
            catch (Exception e)
            {
                // Any failure is logged under "Export" and null is returned, so callers must check
                // for null. Failures include unreadable XML, a wrong root element and encoding
                // errors.
                WinNccLogger.WriteError(e, "Export");
                return null;
            }
        }

        /// <summary>
        /// Получить набор данных о версии ViPNetNCC по строке.
        /// </summary>
        /// <param name="xml">Строка с xml-данными.</param>
        /// <returns>Набор данных с информацией о версии ViPNetNCC.</returns>
        public static VpnFileInformation CreateFromString(string xml)
        {
            // Blank input returns null at once, without a parse attempt or a log entry.
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }

            try
            {
                using (var reader = new StringReader(xml))
                using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { XmlResolver = null }))
                {
                    return serializer.Deserialize(xmlReader) as VpnFileInformation;
                }
            }
            catch (Exception e)
            {
                WinNccLogger.WriteError(e, "Export");
                return null;
            }
        }

        /// <summary>
        /// Сериализовать текущий набор данных о версии ViPNetNCC.
        /// </summary>
        /// <returns>xml-строка с информацией о версии ViPNetNCC.</returns>
        public string Serialize()
        {
            var sb = new System.Text.StringBuilder();
            // Settings that leave the XML declaration out of the result and drop duplicate
            // namespace declarations.
            var settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                NamespaceHandling = NamespaceHandling.OmitDuplicates,
                Encoding = System.Text.Encoding.GetEncoding(1251)
            };
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // its default xsi and xsd declarations to the root element.
                ns.Add(string.Empty, string.Empty);
                serializer.Serialize(writer, this, ns);
                // Reads the text from the StringBuilder that the writer fills.
                return sb.ToString();
            }
        }

        #endregion
    }
}
