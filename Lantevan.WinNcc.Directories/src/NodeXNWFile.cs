/*
 * Writes NODEn.XNW for a coordinator or a workstation: a NamsHeaderNodeXNW header whose channel
 * count equals the number of records from NodeXnwBuilder, followed by each record encoded with the
 * record's Encoding.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Directories.DataFormation;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Формирует файл NodeX.XNW - файл, содержащий описания СЭК с которыми взаимоствует узел, 
    /// а так же описание каждого СЭК виде записи о каждом СЭК.
    /// </summary>
    public class NodeXNWFile : AafRecord
    {
        private readonly NodeXnwBuilder xnwBuilder;

        /// <summary>
        /// Создает экземпляр файла NodeX.XNW
        /// </summary>
        public NodeXNWFile(NodeXnwBuilder xnwBuilder)
        {
            OrderAAF = OrderDirectoriesFiles.NodeXnw;
            this.xnwBuilder = xnwBuilder;
        }

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.NodeXnw; }
        }

        public override void Generate(NetworkNode node)
        {
            // A workstation takes its coordinator's number, so both resolve to the same NODEn.XNW;
            // a node of neither type makes the Workstation cast throw.
            if (node is Coordinator)
            {
                var coordinator = ((Coordinator)node);
                FileName = string.Format("NODE{0:d}.XNW", coordinator.NumberInsideNetwork);
            }
            else
            {
                var chackPoint = (Workstation)node;
                var coordinator = chackPoint.Coordinator;
                FileName = string.Format("NODE{0:d}.XNW", coordinator.NumberInsideNetwork);
            }
            var records = xnwBuilder.FillXnwForNode(node.Id);

            // The count is cast to short, so it must stay within 32767 to be stored correctly at
            // header offset 32.
            var nams = new NamsHeaderNodeXNW(node) { NetChannelsCount = (short)records.Count() };
            var bytes = nams.GetBuffer();
            Write(bytes, 0, bytes.Length);

            foreach (var record in records)
            {
                bytes = record.GetBytes(Encoding);
                Write(bytes, 0, bytes.Length);
            }
        }
    }
}
