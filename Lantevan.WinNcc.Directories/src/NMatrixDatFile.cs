/*
 * Builds NMATRIX.DAT as one fixed-size binary buffer: a 4-byte node count, one 8-byte entry per
 * node, then an area that NMatrixBuilder fills. Generate starts from the matrix pairs of a single
 * node, and GenerateForAllNodes from all nodes of the network given at construction. Both size the
 * buffer first, write the count and the entries, and then let the builder fill the area after the
 * entries, using each node's 1-based position.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Directories.Data;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Формирует файл NMatrix.DAT - матрица межузловых связей.
    /// </summary>
    public class NMatrixDatFile : AafRecord
    {
        private readonly NMatrixBuilder builder;

        /// <summary>
        /// Only GenerateForAllNodes reads it.
        /// </summary>
        private readonly int networkId;

        /// <summary>
        /// Создает экземпляр файла NMatrix.DAT
        /// </summary>
        public NMatrixDatFile(NMatrixBuilder builder, int networkId)
        {
            this.networkId = networkId;
            this.builder = builder;
            FileName = "NMATRIX.DAT";
            OrderAAF = OrderDirectoriesFiles.NmatrixDat;
        }

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.NMatrix; }
        }

        public override void Generate(NetworkNode node)
        {
            var matrixPairs = builder.GetNodeMatrixPairForNode(node.Id);
            var nodes = builder.GetNMatrixNodeRecordsByPairs(matrixPairs);
            int linkedNodesCount = nodes.Count;
            // The entry table ends where entry number linkedNodesCount would start: for 3 nodes
            // that is 4 + 8*3 = 28.
            int nodeInfosOffset = GetNodeInfosOffset(linkedNodesCount);
            var sizeArray = GetSizeArray(linkedNodesCount);

            // The length is set before GetBuffer so that every later write by offset falls inside
            // the sized buffer.
            Capacity = nodeInfosOffset + sizeArray;
            SetLength(Capacity);

            var buffer = GetBuffer();

            WriteNodeCounts(buffer, linkedNodesCount);
            var nodeRecordsInNMatrixDat = new Dictionary<NodeMatrixRecord, int>(linkedNodesCount);

            for (int j = 0; j < linkedNodesCount; j++)
            {
                var nodeRecord = nodes[j];
                // Positions are 1-based, so nodes[0] is stored as 1; Add throws if the same record
                // appears twice.
                nodeRecordsInNMatrixDat.Add(nodeRecord, j + 1);
                var offset = GetNodeInfosOffset(j);
                WriteNodeInfo(buffer, offset, nodeRecord);
                builder.FillOwnLinkedInfo(j, nodeInfosOffset, buffer);
            }

            builder.FillNodeMatrixPairForNode(matrixPairs, nodeRecordsInNMatrixDat, nodeInfosOffset, buffer);
        }

        public override void GenerateForAllNodes()
        {
            var nodes = builder.GetNodeMatrixRecordsForAllNodes();
            int linkedNodesCount = nodes.Count;
            int nodeInfosOffset = GetNodeInfosOffset(linkedNodesCount);
            var sizeArray = GetSizeArray(linkedNodesCount);

            Capacity = nodeInfosOffset + sizeArray;
            SetLength(Capacity);

            var buffer = GetBuffer();

            WriteNodeCounts(buffer, linkedNodesCount);
            var nodeRecordsInNMatrixDat = new Dictionary<NodeMatrixRecord, int>(linkedNodesCount);

            for (int j = 0; j < linkedNodesCount; j++)
            {
                var nodeRecord = nodes[j];
                nodeRecordsInNMatrixDat.Add(nodeRecord, j + 1);
                var offset = GetNodeInfosOffset(j);
                WriteNodeInfo(buffer, offset, nodeRecord);
                builder.FillOwnLinkedInfo(j, nodeInfosOffset, buffer);
            }

            builder.FillNodeMatrixPair(networkId, nodeRecordsInNMatrixDat, nodeInfosOffset, buffer);
        }

        private static int GetSizeArray(int countNode)
        {
            // The decimal product avoids int overflow, and it avoids integer division before the
            // rounding up. With 3 nodes, 12/16 = 0.75 gives 1 byte; with 5 nodes, 30/16 gives 2
            // bytes. The result equals n(n+1)/2 bits packed eight per byte.
            return (int)Math.Ceiling(countNode * ((decimal)countNode + 1) / 16);
        }

        private int GetNodeInfosOffset(int nodeNumber)
        {
            int countShortAndNumber = 4;
            int countNodeName = 8;
            // For example, node 0 starts at offset 4 and node 2 at 4 + 16 = 20.
            return countShortAndNumber + countNodeName*nodeNumber;
        }

        private void WriteNodeCounts(byte[] buffer, int countNode)
        {
            // BitConverter uses the machine's byte order, which is little-endian on typical
            // platforms.
            var bytes = BitConverter.GetBytes(countNode);
            bytes.CopyTo(buffer, 0);
        }

        private void WriteNodeInfo(byte[] buffer, int offset, NodeMatrixRecord nodeRecord)
        {
            var bytes = nodeRecord.GetBytes();
            // Entries sit 8 bytes apart, so a record's bytes must fit in 8 or they overlap the
            // next slot.
            bytes.CopyTo(buffer, offset);
        }
    }
}
