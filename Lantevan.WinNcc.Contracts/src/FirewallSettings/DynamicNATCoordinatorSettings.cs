/*
 * Dynamic NAT settings for coordinator and endpoint nodes. On top of the IP-list settings, they
 * add a port and the id of the coordinator that takes input connections. The constructor sets a
 * poll period of 25, port 55777 and a default disposition. The string output combines the
 * inherited strings, an adapter address rule and a PRID entry. Equality adds the input-connections
 * coordinator id to the base comparison.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Lantevan.WinNcc.Contracts.FirewallSettings
{
	[Serializable]
	[XmlInclude(typeof (DynamicNATWithIPListSettings))]
	[DataContract(Namespace = Namespaces.WinNccServiceModel)]
	[FirewallSettings(NodeType.Coordinator, FirewallType.DynamicNAT)]
	[FirewallSettings(NodeType.Endpoint, FirewallType.DynamicNAT)]
	public class DynamicNATCoordinatorSettings : DynamicNATWithIPListSettings
	{
		[XmlIgnore]
		public const int DefaultPort = 55777;

		internal DynamicNATCoordinatorSettings()
		{
			ServerPollPeriod = 25;
			Port = DefaultPort;
			NetworkNodeDisposition = NetworkNodeDisposition.InOneLocalNetwork;
		}


		/// <summary>
		/// Порт координатора
		/// </summary>
		[DataMember]
		private uint port;
		[DataMember]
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

		/// <summary>
		/// Id координатора, с которым будут связываться через входные соединения
		/// </summary>
		[DataMember]
		[XmlElement("input-connections-coordinator-id")]
		public int InputConnectionsCoordinatorId { get; set; }



		public override IEnumerable<int> GetLinkedNodesIds()
		{
			// Yields 0 when no coordinator is set.
			yield return InputConnectionsCoordinatorId;
		}

		protected override IEnumerable<string> GetOwnIpLirStringsProtected(int nodeId)
		{
			// The inherited strings (TIMEOUT and DYN) are skipped for the two workstation node
			// types, but the adapter and PRID entries below are still produced.
			if (NodeType != NodeType.Workstation && NodeType != NodeType.WorkstationBehindIPServer)
			{
				foreach (string ipLirString in base.GetOwnIpLirStringsProtected(nodeId))
					yield return ipLirString;
			}

			if (AdapterIPAddressType == AdapterIPAddressType.IPAddress && !String.IsNullOrEmpty(FirewallAdapterIPAddress))
			{
				yield return String.Format("E:{0}-0.0.0.0:OUT", FirewallAdapterIPAddress);
			}

			if (InputConnectionsCoordinatorId != 0)
			{
				yield return String.Format("PRID={0}", InputConnectionsCoordinatorId);
			}
		}

		protected override bool IsEqualsTo(object obj)
		{
			var settings = obj as DynamicNATCoordinatorSettings;
			if (settings == null)
				return false;

			if (!base.IsEqualsTo(obj))
				return false;

			if (InputConnectionsCoordinatorId != settings.InputConnectionsCoordinatorId)
				return false;

			return true;
		}
	}
}
