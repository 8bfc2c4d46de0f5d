/*
 * Writes a coordinator's NODEn.MAP: a 36-byte header with linked-node and coordinator counts, then
 * the NodeMapBuilder records sorted by NodeMapRecord.CompareMapData, then 4-byte pair records from
 * NodeMapGraph. The file name depends on the node, so Generate sets it.
 */
using System;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    using System.Runtime.InteropServices;

    public class NodeMapFile : AafRecord
    {
        private readonly NodeMapGraph graph;
        private readonly int networkId;
        private readonly NodeMapBuilder nodeMap;

        public NodeMapFile(NodeMapGraph graph, NodeMapBuilder nodeMap, int networkId)
        {
            this.networkId = networkId;
            this.nodeMap = nodeMap;
            this.graph = graph;
            OrderAAF = OrderDirectoriesFiles.NodeMap;
        }

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.NodeMap; }
        }

        public override void Generate(NetworkNode node)
        {
            // Only coordinators are handled here; any other node type makes this cast throw.
            var coordinator = (Coordinator) node;
            FileName = string.Format("NODE{0:d}.MAP", coordinator.NumberInsideNetwork);

            var nodeMapRecords = nodeMap.FillNodeMap(coordinator.Id);

            // When there are several records, one is left out of the count: 5 records give 4, and
            // 0 or 1 give 0. Counts above 65535 throw OverflowException.
            var linkedNodesCount = Convert.ToUInt16(nodeMapRecords.Count > 1 ? nodeMapRecords.Count - 1 : 0);
            var coordinatorsCount = nodeMap.GetCountIntCoordinator(networkId);

            var bytes = FormatHeader(linkedNodesCount, coordinatorsCount);
            Write(bytes, 0, bytes.Length);

            nodeMapRecords.Sort(NodeMapRecord.CompareMapData);

            foreach (var mapRecord in nodeMapRecords)
            {
                bytes = mapRecord.GetBytes(Encoding);
                Write(bytes, 0, bytes.Length);
            }

            var records = graph.GetRecords(coordinator);
            foreach (var coordinatorsRecord in records)
            {
                bytes = coordinatorsRecord.GetBuffer();
                Write(bytes, 0, bytes.Length);
            }
        }

        private byte[] FormatHeader(ushort linkedNodesCount, ushort coordinatorsCount)
        {
            var buffer = new byte[36];
            Array.Copy(Encoding.GetBytes("NAMS.MAP"), 0, buffer, 0, 8);
            Array.Copy(BitConverter.GetBytes(0x00010002), 0, buffer, 8, 4);
            Array.Copy(BitConverter.GetBytes(1), 0, buffer, 12, 4);
            Array.Copy(BitConverter.GetBytes(0), 0, buffer, 16, 4);
            // Bytes 20 to 31 are never written and stay zero in the new array.
            Array.Copy(BitConverter.GetBytes(linkedNodesCount), 0, buffer, 32, 2);
            Array.Copy(BitConverter.GetBytes(coordinatorsCount), 0, buffer, 34, 2);
            return buffer;
        }
    }

    /// <summary>
    /// Packs two 16-bit numbers into one int through overlapping fields. On a little-endian machine
    /// GetBuffer yields numberSM in the first two bytes and linkNumberSM in the next two.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct NodeMapCoordinatorsRecord
    {
        [FieldOffset(0)]
        private readonly int result;

        [FieldOffset(0)]
        private readonly short numberSM;

        [FieldOffset(2)]
        private readonly short linkNumberSM;

        public NodeMapCoordinatorsRecord(int numberSM, int linkNumberSM)
        {
            // A struct constructor must assign result as well, and the writes that follow
            // overwrite its bytes. The short casts keep only the low 16 bits of each argument.
            result = 0;
            this.numberSM = (short)numberSM;
            this.linkNumberSM = (short)linkNumberSM;
        }

        public byte[] GetBuffer()
        {
            return BitConverter.GetBytes(result);
        }
    }
}
