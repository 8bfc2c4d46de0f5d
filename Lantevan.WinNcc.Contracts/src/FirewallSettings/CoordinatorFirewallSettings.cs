/*
 * Settings of a transit firewall that is itself a coordinator, used for coordinator, endpoint and
 * workstation nodes. The constructor sets a default disposition and turns the TCP tunnel off. The
 * disposition and port setters raise change notifications by name through the base Notify. The
 * linked coordinator id feeds both GetLinkedNodesIds and the PRID string that
 * GetOwnIpLirStringsProtected emits. IsEqualsTo adds that id and the disposition to the base
 * comparison.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Metadata;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.FirewallSettings
{
    /// <summary>
    /// Настройки транзитного фаервола, который является координатором (версия продукта 4+)
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(BaseFirewallSettings))]
    [FirewallSettings(NodeType.Coordinator, FirewallType.Coordinator)]
    [FirewallSettings(NodeType.Endpoint, FirewallType.Coordinator)]
    [FirewallSettings(NodeType.Workstation, FirewallType.Coordinator)]
    [FirewallSettings(NodeType.WorkstationBehindIPServer, FirewallType.Coordinator)]
    [DataContract(Namespace = Namespaces.WinNccServiceModel)]
    public class CoordinatorFirewallSettings : BaseFirewallSettings
    {
        /// <summary>
        /// A compile-time constant. Unlike the dynamic NAT coordinator settings, this constructor
        /// does not assign it, so Port starts at 0.
        /// </summary>
        [XmlIgnore]
        public const int DefaultPort = 55777;

        /// <summary>
        /// Координатор фаервола, с которым связан
        /// </summary>
        [DataMember]
        [XmlAttribute("firewall-coordinator-id")]
        public int FirewallCoordinatorId { get; set; }

        internal CoordinatorFirewallSettings()
        {
            NetworkNodeDisposition = NetworkNodeDisposition.InOneLocalNetwork;
            UseTcpTunnel = false;
        }

        /// <summary>
        /// Расположение транзитного фаервола
        /// </summary>
        private NetworkNodeDisposition networkNodeDisposition;
        [XmlAttribute("node-disposition")]
        [DataMember]
        public NetworkNodeDisposition NetworkNodeDisposition
        {
            get { return networkNodeDisposition; }
            set
            {
                networkNodeDisposition = value;
                Notify("NetworkNodeDisposition");
            }
        }

        /// <summary>
        /// Порт координатора
        /// </summary>
        [DataMember]
        private uint port;
        [XmlAttribute("port")]
        public uint Port
        {
            get { return port; }
            set
            {
                port = value;
                Notify("Port");
            }
        }

        public override IEnumerable<int> GetLinkedNodesIds()
        {
            // Yields the id even when it is 0, unlike the PRID output below, which skips 0.
            yield return FirewallCoordinatorId;
        }

        protected override IEnumerable<string> GetOwnIpLirStringsProtected(int nodeId)
        {
            // A workstation emits PRID only when a coordinator is linked and that coordinator is
            // not the node being described. For example, FirewallCoordinatorId 12 with nodeId 12
            // yields nothing, while nodeId 7 yields "PRID=12".
            if (NodeType == NodeType.Workstation)
            {
                if (FirewallCoordinatorId != 0 && nodeId != FirewallCoordinatorId)
                {
                    yield return String.Format("PRID={0}", FirewallCoordinatorId);
                }
            }
            else if (
                NodeType == NodeType.Coordinator
                || NodeType == NodeType.Endpoint
                || NodeType == NodeType.WorkstationBehindIPServer
                )
            {
                // The other listed node types need only a nonzero id. Any NodeType not named here
                // yields no strings.
                if (FirewallCoordinatorId != 0)
                {
                    yield return String.Format("PRID={0}", FirewallCoordinatorId);
                }
            }
        }

        protected override bool IsEqualsTo(object obj)
        {
            // Returns false for null or any other type before the casts below run, so those casts
            // cannot fail.
            if ((obj as CoordinatorFirewallSettings) == null)
                return false;

            if (!base.IsEqualsTo(obj))
                return false;

            if (FirewallCoordinatorId != ((CoordinatorFirewallSettings)obj).FirewallCoordinatorId)
                return false;

            if (NetworkNodeDisposition != ((CoordinatorFirewallSettings) obj).NetworkNodeDisposition)
                return false;

            return true;
        }
    }
}
