/*
 * Describes drametec.xml but leaves its whole content to the injected DrametecXmlBuilder, which
 * receives this record along with the node and writes into it.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Directories.DataFormation;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    public class DrametecXmlFile : AafRecord
    {
        private readonly DrametecXmlBuilder drametecXmlBuilder;

        public DrametecXmlFile(DrametecXmlBuilder drametecXmlBuilder)
        {
            FileName = "drametec.xml";
            this.drametecXmlBuilder = drametecXmlBuilder;
        }

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.drametecXml; }
        }

        public override void Generate(NetworkNode node)
        {
           drametecXmlBuilder.Build(this, node);
        }
    }
}
