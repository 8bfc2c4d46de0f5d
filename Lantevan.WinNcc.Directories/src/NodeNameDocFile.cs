/*
 * Writes nodename.doc once for all nodes: a new NodeNameDocFileBuilder supplies the records, and
 * each is written in the order returned. Only GenerateForAllNodes is overridden.
 */
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Directories
{
    public class NodeNameDocFile : AafRecord
    {
        public NodeNameDocFile()
        {
            FileName = string.Format("nodename.doc");
            OrderAAF = OrderDirectoriesFiles.NodenameDoc;
        }

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.NodeName; }
        }

        public override void GenerateForAllNodes()
        {
            var nodes = new NodeNameDocFileBuilder().GetRecords();
            foreach (NodeNameRecord nametxtRecord in nodes)
            {
                Write(nametxtRecord);
            }
        }
    }
}
