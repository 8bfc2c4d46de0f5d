using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Lantevan.WinNcc.Contracts.FirewallSettings
{
	/// <summary>
	/// Настройки статического транзитного фаервола (NAT) со списком внешних адресов.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(BaseFirewallSettings))]
	[DataContract(Namespace = Namespaces.WinNccServiceModel)]
	[FirewallSettings(NodeType.Coordinator, FirewallType.StaticNAT)]
	[FirewallSettings(NodeType.Workstation, FirewallType.StaticNAT)]
	[FirewallSettings(NodeType.WorkstationBehindIPServer, FirewallType.StaticNAT)]
	[FirewallSettings(NodeType.Endpoint, FirewallType.StaticNAT)]
	public class StaticNATSettings : BaseFirewallSettings, IFirewallSettingsWithOuterIpAddresses
	{
		internal StaticNATSettings()
		{
			// The default port is taken from the coordinator settings constant, so both settings
			// types start with the same port.
			Port = CoordinatorFirewallSettings.DefaultPort;
			ipAddresses.CollectionChanged += (s, e) => Notify(() => IPAddresses);
		}

		[DataMember]
		private string fixedIPAddress;
		[XmlElement("fixed-ip-address")]
		public string FixedIPAddress
		{
			get { return fixedIPAddress; }
			set
			{
				fixedIPAddress = value;
				Notify("FixedIPAddress");
			}
		}

		[DataMember]
		private ObservableCollection<string> ipAddresses = new ObservableCollection<string>();
		[XmlArray("ip-addresses")]
		public ObservableCollection<string> IPAddresses
		{
			get { return ipAddresses; }
			set
			{
				ipAddresses = value;
				// The new collection must not be null, because subscribing to it would throw.
				ipAddresses.CollectionChanged += (s, e) => Notify(() => IPAddresses);
				Notify("IPAddresses");
			}
		}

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

		[DataMember]
		private bool useFixedIP;
		[XmlAttribute("use-fixed-ip")]
		public bool UseFixedIP
		{
			get { return useFixedIP; }
			set
			{
				useFixedIP = value;
				Notify("UseFixedIP");
			}
		}

		protected override bool IsEqualsTo(object obj)
		{
			var other = obj as StaticNATSettings;
			if (other == null || !base.IsEqualsTo(obj))
				return false;

			// A null and an empty FixedIPAddress compare equal. The IP lists compare by count and
			// by Except, ignoring order and repeats. For example, {a, a, b} and {a, b, b} both
			// have 3 items with nothing missing, so they are equal.
			return Port == other.Port && UseFixedIP == other.UseFixedIP
				&& string.Equals(FixedIPAddress ?? string.Empty, other.FixedIPAddress ?? string.Empty)
				&& IPAddresses.Count == other.IPAddresses.Count && !IPAddresses.Except(other.IPAddresses).Any();
		}
	}
}
