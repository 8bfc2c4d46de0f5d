/*
 * Writes a node's NODE*.TUN: the tunnel records from NodeTunBuilder, then a closing TUNNEL.REG
 * line that holds GetImito as eight uppercase hex digits.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    public class NodeTunFile : AafRecord
    {
        private readonly NodeTunBuilder nodeTunReference;

        public NodeTunFile(NodeTunBuilder nodeTunReference)
        {
            this.nodeTunReference = nodeTunReference;
            OrderAAF = OrderDirectoriesFiles.NodeTun;
        }

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.NodeTun; }
        }

        public override void Generate(NetworkNode node)
        {
            // Coordinators are named by their decimal number inside the network, so 5 gives
            // NODE5.TUN. Other nodes use InnerNetworkIdentifier as four uppercase hex digits, so
            // 0x1A gives NODE001A.TUN.
            if (node is Coordinator)
            {
                var coordinator = ((Coordinator)node);
                FileName = string.Format("NODE{0:d}.TUN", coordinator.NumberInsideNetwork);
            }
            else
            {
                FileName = string.Format("NODE{0:X4}.TUN", node.InnerNetworkIdentifier);
            }

            var records = nodeTunReference.FillNodeMap(node.Id);
            foreach (var nodeTunRecord in records)
            {
                Write(nodeTunRecord);
            }
            Write(string.Format("TUNNEL.REG={0:X8}", GetImito()));
        }
    }
}
