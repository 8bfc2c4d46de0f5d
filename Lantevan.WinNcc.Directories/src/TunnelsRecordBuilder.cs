/*
 * Turns a node's IP ranges into "S:" records, and publishes a linked node's records by asking for
 * that node's own records. It is registered separately for endpoints and coordinators.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Directories.DataFormation.IpLir.IIpLirRecordBuilders;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Directories
{
    [IpLirBuilder(NodeType = DomainModel.Endpoint)]
    [IpLirBuilder(NodeType = DomainModel.Coordinator)]
    public class TunnelsRecordBuilder : IpLirRecordBuilderBase
    {
        protected override IEnumerable<IplirAdrRecord> GetOwnRecordsForNode(NetworkNodeData node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            const string prefix = "S:";
            var result = new List<IplirAdrRecord>();

            foreach (var ipRange in node.IPRanges)
            {
                // IPLeft L with IPRight R gives "S:L-R"; a null or empty IPRight gives just "S:L".
                // A node with no ranges gives an empty list.
                var ipl = prefix + ipRange.IPLeft;
                if (!String.IsNullOrEmpty(ipRange.IPRight))
                {
                    ipl = ipl + "-" + ipRange.IPRight;
                }
                result.Add(new IplirAdrRecord(node.NetworkAddress, ipl, Contracts.FirewallSettings.ConfigurationType.Any));
            }

            return result;
        }

        protected override IEnumerable<IplirAdrRecord> GetPublicRecordsForNode(NetworkNodeData ownNode, NetworkNodeData linkedNode)
        {
            // ownNode is not consulted; the result depends only on linkedNode.
            return GetOwnRecords(linkedNode);
        }
    }
}
