/*
 * Reads the tunnel rows of one node and turns each into a NodeTunRecord with the tunneled node's
 * id, inner network id, network number and tunnel count. The reader comes from the base class
 * helper with the node id as parameter, ordinals are looked up once, and records keep row order.
 */
namespace Lantevan.WinNcc.Directories
{
    using System.Collections.Generic;

    public class NodeTunBuilder : DictionaryBuilderBase
    {
        public List<NodeTunRecord> FillNodeMap(int nodeId)
        {
            var tunRecords = new List<NodeTunRecord>();

            // An empty result set gives an empty list.
            using (var reader = CreateReader("Ncc.usp_FillNodeTun", nodeId))
            {
                int nId = reader.GetOrdinal("NodeId");
                int innerId = reader.GetOrdinal("InnerNetworkId");
                int netNumber = reader.GetOrdinal("NetworkNumber");
                int count = reader.GetOrdinal("TunnelsCount");

                while (reader.Read())
                {
                    int nodeIdValue = reader.GetInt32(nId);
                    int innerIdValue = reader.GetInt32(innerId);
                    int networkNumber = reader.GetInt32(netNumber);
                    int countValue = reader.GetInt32(count);

                    tunRecords.Add(CreateTun(nodeIdValue, innerIdValue, networkNumber, countValue));
                }
            }

            return tunRecords;
        }

        /// <summary>
        /// The network number is stored as NetworkId and the tunnel count as Tunnels.
        /// </summary>
        private NodeTunRecord CreateTun(int tunneledNodeId, int innerNetworkId, int networkNumber, int tunnelsCount)
        {
            var map = new NodeTunRecord
                          {
                              Id = tunneledNodeId,
                              InsideNetworkId = innerNetworkId,
                              NetworkId = networkNumber,
                              Tunnels = tunnelsCount
                          };
            return map;
        }
    }
}
