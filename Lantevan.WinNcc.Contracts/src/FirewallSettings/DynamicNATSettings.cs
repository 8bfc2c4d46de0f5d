/*
 * Settings of a dynamic transit firewall for workstations behind an IP server, and the base for
 * the IP-list and coordinator variants. Each property setter stores its value and raises a change
 * notification by property name. GetOwnIpLirStringsProtected turns the poll period and the routing
 * flag into strings. IsEqualsTo compares disposition, routing flag and poll period after the base
 * comparison.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.Contracts.FirewallSettings
{
    /// <summary>
    /// Настройки динамического транзитного фаервола (версия продукта 5+) 
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(BaseFirewallSettings))]
    [DataContract(Namespace = Namespaces.WinNccServiceModel)]
    [FirewallSettings(NodeType.WorkstationBehindIPServer, FirewallType.DynamicNAT)]
    public class DynamicNATSettings : BaseFirewallSettings
    {
        internal DynamicNATSettings()
        {
            // 25 seconds is the value that GetOwnIpLirStringsProtected treats as implicit, so it
            // emits no TIMEOUT string for it.
            ServerPollPeriod = 25;
            NetworkNodeDisposition = NetworkNodeDisposition.InOneLocalNetwork;
            UseTcpTunnel = false;
        }

        /// <summary>
        /// Расположение этого транзитного фаервола по отношению к входным соединениям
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
        /// Использовать ли для маршрутизации сервер IP-адресов
        /// </summary>
        private bool redirectTrafficThroughIPServer;
        [XmlElement("redirect-traffic-through-ip-server")]
        [DataMember]
        public bool RedirectTrafficThroughIPServer
        {
            get { return redirectTrafficThroughIPServer; }
            set
            {
                redirectTrafficThroughIPServer = value;
                Notify("RedirectTrafficThroughIPServer");
            }
        }

        /// <summary>
        /// Период опроса сервера динамических NAT'ов в секундах
        /// </summary>
        private int serverPollPeriod;
        [DataMember]
        [XmlElement("server-poll")]
        public int ServerPollPeriod
        {
            get { return serverPollPeriod; }
            set
            {
                serverPollPeriod = value;
                Notify("ServerPollPeriod");
            }
        }

        protected override IEnumerable<string> GetOwnIpLirStringsProtected(int nodeId)
        {
            // Only a period other than 25 is written out. For example, 40 yields "TIMEOUT:40"
            // before the DYN entry, while 25 yields the DYN entry alone.
            if (ServerPollPeriod != 25)
            {
                yield return "TIMEOUT:" + ServerPollPeriod;
            }

            // Always the last string: "DYN", or "DYN:SRV" when traffic is redirected through the
            // IP server.
            yield return "DYN" + (RedirectTrafficThroughIPServer ? ":SRV" : string.Empty);
        }

        protected override bool IsEqualsTo(object obj)
        {
            var dynamicNATSettings = obj as DynamicNATSettings;

            // The base comparison runs first, and the fields below are compared only if it passes.
            if (!base.IsEqualsTo(obj))
                return false;

            if (NetworkNodeDisposition != dynamicNATSettings.NetworkNodeDisposition)
                return false;

            if (RedirectTrafficThroughIPServer != dynamicNATSettings.RedirectTrafficThroughIPServer)
                return false;

            if (ServerPollPeriod != dynamicNATSettings.ServerPollPeriod)
                return false;

            return true;
        }
    }
}
