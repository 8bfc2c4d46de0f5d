/*
 * Builds node link matrices for one network or one node. Node pairs are read from the database and
 * either returned as records or written as single bits into a caller's byte buffer. Bit positions
 * follow a packed lower-triangular layout, most significant bit of each byte first, using the
 * caller's map from node to index. Methods that read pairs by node id first refresh the nodes
 * cache from the node list procedure, so ids can be translated into network number and inner
 * identifier.
 */
namespace Lantevan.WinNcc.Directories
{
    using System.Collections.Generic;
    using Stubs.SqlServer;
    using System.Linq;
    using Data;

    public class NMatrixBuilder : DictionaryBuilderBase
    {
        /// <summary>
        /// Node id to network number and inner identifier; FillNodeInfo adds or overwrites entries
        /// but never removes any.
        /// </summary>
        private readonly Dictionary<int, NodeInfo> nodes = new Dictionary<int, NodeInfo>();

        /// <summary>
        /// nodeIndexes maps each node to its matrix index; callers write into buffer starting at
        /// offset, and bits are only ever set, never cleared.
        /// </summary>
        public void FillNodeMatrixPair(int networkId, Dictionary<NodeMatrixRecord, int> nodeIndexes, int offset, byte[] buffer)
        {
            // Refreshed on each call so ids in the pair rows can be translated; an id absent from
            // the node list makes the indexer below throw KeyNotFoundException.
            FillNodeInfo();

            using (var reader = new Reader("Ncc.usp_FillNodeMatrix",  new SqlParameter("@networkId",networkId) ))
            {
                int nodeId1 = reader.GetOrdinal("NodeId1");
                int nodeId2 = reader.GetOrdinal("NodeId2");

                while (reader.Read())
                {
                    var target1 = nodes[reader.GetInt32(nodeId1)];
                    var target2 = nodes[reader.GetInt32(nodeId2)];

                    var matrixPair = new NodeMatrixPairRecord(target1.NetworkNumber, target1.InnerNetworkIdentifier, target2.NetworkNumber, target2.InnerNetworkIdentifier);
                    FillNodeMatrixPairCore(nodeIndexes, buffer, offset, matrixPair);
                }
            }
        }

        /// <summary>
        /// Does the same bit writing as FillNodeMatrixPair for pairs already loaded, for example by
        /// GetNodeMatrixPairForNode; an empty list leaves the buffer untouched.
        /// </summary>
        public void FillNodeMatrixPairForNode(List<NodeMatrixPairRecord> matrixPairRecords, Dictionary<NodeMatrixRecord, int> nodeIndexes, int offset, byte[] buffer)
        {
            foreach (NodeMatrixPairRecord matrixPair in matrixPairRecords)
            {
                FillNodeMatrixPairCore(nodeIndexes, buffer, offset, matrixPair);
            }
        }

        /// <summary>
        /// Sets the diagonal bit for a zero-based index in a layout where row n starts at n(n+1)/2
        /// and includes the diagonal. Example: nodeIndex 3 gives 4*3/2+3 = 9, so byte offset+1 gets
        /// 0x80&gt;&gt;1 = 0x40. The product is computed in long.
        /// </summary>
        public void FillOwnLinkedInfo(int nodeIndex, int offset, byte[] buffer)
        {
            long diagonalIndex = (((long)nodeIndex + 1) * nodeIndex / 2) + nodeIndex;
            int bitMask = (int)(diagonalIndex & 0x0007);
            buffer[offset + (diagonalIndex >> 3)] |= (byte)(0x80 >> bitMask);
        }

        /// <summary>
        /// Collects the distinct nodes of all pairs, judged by NodeMatrixRecord's equality, ordered
        /// by network number and then inner identifier; an empty input gives an empty list.
        /// </summary>
        public List<NodeMatrixRecord> GetNMatrixNodeRecordsByPairs(List<NodeMatrixPairRecord> matrixPairRecords)
        {
            var result =
                matrixPairRecords.Select(x => x.NodeLeft)
                    .Union(matrixPairRecords.Select(x => x.NodeRight))
                    .OrderBy(x => x.NetworkNumber)
                    .ThenBy(x => x.InnerNetworkIdentifier)
                    .ToList();
            return result;
        }

        /// <summary>
        /// Rows already carry network numbers and identifiers, so unlike the network-level methods
        /// this needs no nodes cache.
        /// </summary>
        public List<NodeMatrixPairRecord> GetNodeMatrixPairForNode(int nodeId)
        {
            var res = new List<NodeMatrixPairRecord>();
            using (var reader = new Reader("Ncc.usp_FillNodeMatrixForNode", new SqlParameter("@nodeId", nodeId)))
            {
                int networkNumber1 = reader.GetOrdinal("NetworkNumber1");
                int innerNetworkIdentifier1 = reader.GetOrdinal("InnerNetworkIdentifier1");
                int networkNumber2 = reader.GetOrdinal("NetworkNumber2");
                int innerNetworkIdentifier2 = reader.GetOrdinal("InnerNetworkIdentifier2");

                while (reader.Read())
                {
                    int net1 = reader.GetInt32(networkNumber1);
                    int identifier1 = reader.GetInt32(innerNetworkIdentifier1);
                    int net2 = reader.GetInt32(networkNumber2);
                    int identifier2 = reader.GetInt32(innerNetworkIdentifier2);

                    res.Add(new NodeMatrixPairRecord(net1, identifier1, net2, identifier2));
                }
            }
            return res;
        }

        /// <summary>
        /// Same query and id translation as FillNodeMatrixPair, but the pairs are collected instead
        /// of written as bits.
        /// </summary>
        public IList<NodeMatrixPairRecord> GetNodeMatrixPairRecordsByNetwork(int networkId)
        {
            var result = new List<NodeMatrixPairRecord>();
            FillNodeInfo();

            using (var reader = new Reader("Ncc.usp_FillNodeMatrix", new SqlParameter("@networkId", networkId)))
            {
                int nodeId1 = reader.GetOrdinal("NodeId1");
                int nodeId2 = reader.GetOrdinal("NodeId2");

                while (reader.Read())
                {
                    var target1 = nodes[reader.GetInt32(nodeId1)];
                    var target2 = nodes[reader.GetInt32(nodeId2)];

                    var matrixPair = new NodeMatrixPairRecord(target1.NetworkNumber, target1.InnerNetworkIdentifier, target2.NetworkNumber, target2.InnerNetworkIdentifier);
                    result.Add(matrixPair);
                }
            }

            return result;
        }

        public IList<NodeMatrixRecord> GetNodeMatrixRecordsForAllNodes()
        {
            var result = new List<NodeMatrixRecord>();

            // One record per row for every node, kept in read order.
            using (var reader = new Reader("Ncc.usp_FillNodeMatrixForAllNodes"))
            {
                int networkNumber = reader.GetOrdinal("NetworkNumber");
                int innerNetworkIdentifier = reader.GetOrdinal("InnerNetworkIdentifier");

                while (reader.Read())
                {
                    int net = reader.GetInt32(networkNumber);
                    int identifier = reader.GetInt32(innerNetworkIdentifier);

                    var matrixPair = new NodeMatrixRecord(net, identifier);
                    result.Add(matrixPair);
                }
            }

            return result;
        }

        /// <summary>
        /// Pairs whose nodes are missing from nodeIndexes are skipped silently. Indexes here are
        /// treated as one-based, and the diagonal is excluded. Example: indexes 3 and 1 give
        /// 3*2/2+1-1 = 3, which sets 0x10 in byte 0.
        /// </summary>
        private static void FillNodeMatrixPairCore(Dictionary<NodeMatrixRecord, int> nodeIndexes, byte[] buffer, int offset, NodeMatrixPairRecord matrixPair)
        {
            int index1;
            int index2;
            if (!nodeIndexes.TryGetValue(matrixPair.NodeLeft, out index1) || !nodeIndexes.TryGetValue(matrixPair.NodeRight, out index2))
            {
                return;
            }

            long diagonalIndex;
            // The larger index picks the row, so the order of the two nodes in the pair does not
            // matter.
            if (index1 < index2)
            {
                // The long cast keeps index*(index-1) from overflowing int for large indexes.
                diagonalIndex = ((long)index2 * (index2 - 1) / 2) + index1 - 1;
            }
            else
            {
                diagonalIndex = ((long)index1 * (index1 - 1) / 2) + index2 - 1;
            }

            // Byte within the region starting at offset; the low three bits pick the bit, counted
            // down from 0x80.
            long position = diagonalIndex >> 3;
            int bitMask = (int)(diagonalIndex & 0x0007);
            buffer[offset + position] |= (byte)(0x80 >> bitMask);
        }

        private void FillNodeInfo()
        {
            // Ordinals are looked up once before the loop, and a later row for the same node id
            // overwrites the earlier one.
            using (var reader = new Reader("Ncc.usp_GetNodesForNMatrix"))
            {
                int node = reader.GetOrdinal("NodeId");
                int network = reader.GetOrdinal("NetworkNumber");
                int inner = reader.GetOrdinal("InnerNetworkIdentifier");
                while (reader.Read())
                {
                    int nodeId = reader.GetInt32(node);
                    NodeInfo record = new NodeInfo
                                          {
                                              InnerNetworkIdentifier = reader.GetInt32(inner),
                                              NetworkNumber = reader.GetInt32(network)
                                          };
                    nodes[nodeId] = record;
                }
            }
        }

        private class NodeInfo
        {
            public int InnerNetworkIdentifier { get; set; }

            public int NetworkNumber { get; set; }
        }
    }
}
