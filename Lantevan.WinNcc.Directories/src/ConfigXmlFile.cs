/*
 * Produces config.xml for a network node: the node's terminal settings are turned into an XML
 * string, copied through an XmlWriter into a memory stream, and the resulting bytes go to Write in
 * one call. GetConfigXmlData owns the stream and the writer, and AddTerminalSettings fills the
 * writer.
 */
using Lantevan.WinNcc.Directories.DataFormation;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    using System.Xml;
    using System.IO;
    using System.Text;
    using Contracts.Enumerations;

    public class ConfigXmlFile : AafRecord
    {
        public ConfigXmlFile()
        {
            FileName = "config.xml";
        }

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.ConfigXml; }
        }

        public override void Generate(NetworkNode node)
        {
            var configXmlData = GetConfigXmlData(node);
            Write(configXmlData, 0, configXmlData.Length);
        }


        private void AddTerminalSettings(XmlWriter writer, NetworkNode node)
        {
            var terminalSettings = TerminalSettingsHelper.GetSettingsForNetworkNode(node);

            using (var xmlReader = XmlReader.Create(new StringReader(terminalSettings.SaveToXml())))
            {
                // The reader has not been advanced yet, so WriteNode copies every node up to the
                // end of input; false stops attributes that only have DTD or schema defaults from
                // being added.
                writer.WriteNode(xmlReader, false);
            }
        }

        private byte[] GetConfigXmlData(NetworkNode node)
        {
            using (var ms = new MemoryStream())
            {
                var xmlSettings = new XmlWriterSettings();
                // Encoding.UTF8 carries a byte-order mark, so the output begins with one.
                xmlSettings.Encoding = Encoding.UTF8;

                using (var xmlWriter = XmlWriter.Create(ms, xmlSettings))
                {
                    AddTerminalSettings(xmlWriter, node);
                    xmlWriter.Flush();
                }

                return ms.ToArray();
            }
        }
    }
}
