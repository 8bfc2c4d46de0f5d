/*
 * Builds address records for a node from its addresses, all with ConfigurationType.Any. For its
 * own node, a non-coordinator with a server IP address gets one "IPID=" record. Coordinators and
 * nodes without that address get none. For a linked node, the MFTP address comes first when it is
 * set, followed by every other entry in IPAddresses. A node with an empty IPAddresses publishes
 * nothing, even when it has an MFTP address.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Directories.DataFormation.IpLir.IIpLirRecordBuilders
{
    [IpLirBuilder(NodeType = Contracts.DomainModel.Coordinator | Contracts.DomainModel.Workstation | Contracts.DomainModel.Endpoint)]
    public class IpAddrRecordBuilder : IpLirRecordBuilderBase
    {
        protected override IEnumerable<IplirAdrRecord> GetOwnRecordsForNode(NetworkNodeData node)
        {
            var result = new List<IplirAdrRecord>();
            if (!node.IsCoordinator && node.ServerIPAddress != null)
            {
                // Each value is written as at least four upper-case hex digits, so NetworkNumber
                // 6699 and InnerNetworkIdentifier 3 give "IPID=1A2B0003".
                result.Add(new IplirAdrRecord(node.NetworkAddress,
                    string.Format("IPID={0:X4}{1:X4}",
                        node.ServerIPAddress.NetworkNumber, node.ServerIPAddress.InnerNetworkIdentifier),
                    Contracts.FirewallSettings.ConfigurationType.Any));
            }
            return result;
        }

        protected override IEnumerable<IplirAdrRecord> GetPublicRecordsForNode(NetworkNodeData ownNode, NetworkNodeData linkedNode)
        {
            // The method is an iterator, so this check runs on the first enumeration rather than
            // at the call.
            if (linkedNode == null)
            {
                throw new ArgumentNullException("linkedNode");
            }

            if (linkedNode.IPAddresses.Any())
            {
                if (linkedNode.MftpAddress != null)
                {
                    yield return new IplirAdrRecord(
                        linkedNode.NetworkAddress,
                        linkedNode.MftpAddress,
                        Contracts.FirewallSettings.ConfigurationType.Any);
                }

                // Entries equal to MftpAddress are dropped so it is not published twice; when
                // MftpAddress is null every address passes.
                var ipsWithoutMftpAddress = linkedNode.IPAddresses
                    .Where(ip => linkedNode.MftpAddress == null || ip != linkedNode.MftpAddress);

                foreach (var ip in ipsWithoutMftpAddress)
                {
                    yield return new IplirAdrRecord(
                        linkedNode.NetworkAddress,
                        ip,
                        Contracts.FirewallSettings.ConfigurationType.Any);
                }
            }
        }
    }
}
