/*
 * Reads the node map rows of one node and the coordinator count of a network through the base
 * class's reader and scalar helpers. FillNodeMap resolves each column's ordinal once, reads every
 * row into typed values and turns each row into a NodeMapRecord through CreateNode, in read order.
 */
namespace Lantevan.WinNcc.Directories
{
    using System.Collections.Generic;
    using Stubs.SqlServer;

    public class NodeMapBuilder : DictionaryBuilderBase
    {
        public List<NodeMapRecord> FillNodeMap(int nodeId)
        {
            var nodeMaps = new List<NodeMapRecord>();

            // The node id goes to CreateReader as the procedure's parameter; an empty result
            // yields an empty list.
            using (var reader = CreateReader("Ncc.usp_FillNodeMap", nodeId))
            {
                int nId = reader.GetOrdinal("NodeId");
                int innerId = reader.GetOrdinal("InnerNetworkId");
                int netNumber = reader.GetOrdinal("NetworkNumber");
                int name = reader.GetOrdinal("Name");
                int numberOnCoordinator = reader.GetOrdinal("NumberOnCoordinator");
                int coordId = reader.GetOrdinal("CoordinatorId");
                int number = reader.GetOrdinal("NumberInsideNetwork");
                int type = reader.GetOrdinal("StationType");

                while (reader.Read())
                {
                    int nodeIdValue = reader.GetInt32(nId);
                    int innerIdValue = reader.GetInt32(innerId);
                    int networkNumber = reader.GetInt32(netNumber);
                    string nameValue = reader.GetString(name);
                    int numberOnCoordinatorValue = reader.GetInt32(numberOnCoordinator);
                    int coordinatorIdValue = reader.GetInt32(coordId);
                    int numberInsideNetworkValue = reader.GetInt32(number);
                    // StationType is read with GetInt16 and kept as a short in the record.
                    short stationType = reader.GetInt16(type);

                    NodeMapRecord map = CreateNode(nodeIdValue, innerIdValue, networkNumber, nameValue, numberOnCoordinatorValue,
                                             coordinatorIdValue, numberInsideNetworkValue, stationType);
                    nodeMaps.Add(map);
                }
            }

            return nodeMaps;
        }

        /// <summary>
        /// The int result is cast to ushort; in an unchecked context values above 65535 wrap, so
        /// 70000 becomes 4464.
        /// </summary>
        public ushort GetCountIntCoordinator(int networkId)
        {
            return (ushort)this.ExecuteScalar<int>("Ncc.usp_GetAmountOfCoordinators", networkId, "@networkId");
        }

        /// <summary>
        /// The network number is stored in NetworkId, and the coordinator's number inside the
        /// network in CoordinatorNumberInNetwork.
        /// </summary>
        private NodeMapRecord CreateNode(int nodeId, int innerNetworkId, int networkNumber, string name, int numberOnCoordinator, int coordinatorId, int numberInsideNetwork, short stationType)
        {
            var map = new NodeMapRecord
                          {
                              Id = nodeId,
                              InnerNetworkId = innerNetworkId,
                              NetworkId = networkNumber,
                              Name = name,
                              NumberOnCoordinator = numberOnCoordinator,
                              CoordinatorId = coordinatorId,
                              CoordinatorNumberInNetwork = numberInsideNetwork,
                              StationType = stationType
                          };
            return map;
        }
    }
}
