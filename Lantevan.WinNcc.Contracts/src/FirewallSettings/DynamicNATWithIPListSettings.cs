/*
 * Dynamic NAT settings that also list the firewall's outer IP addresses. Editing the collection or
 * replacing it raises a notification for IPAddresses. The addresses are published with an ":OUT"
 * suffix, and equality compares the lists regardless of order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Lantevan.WinNcc.Contracts.FirewallSettings
{
	[Serializable]
	[XmlInclude(typeof (DynamicNATSettings))]
	[DataContract(Namespace = Namespaces.WinNccServiceModel)]
	[FirewallSettings(NodeType.Workstation, FirewallType.DynamicNAT)]
	public class DynamicNATWithIPListSettings : DynamicNATSettings, IFirewallSettingsWithOuterIpAddresses
	{
		public DynamicNATWithIPListSettings()
		{
			ipAddresses.CollectionChanged += (s, e) => Notify(() => IPAddresses);
		}



		/// <summary>
		/// IP-адреса, выделенные транзитному фаерволу
		/// </summary>
		private ObservableCollection<string> ipAddresses = new ObservableCollection<string>();
		[XmlArray("ip-addresses")]
		[DataMember]
		public ObservableCollection<string> IPAddresses
		{
			get { return ipAddresses; }
			set
			{
				ipAddresses = value;
				// The replacement collection gets its own handler, so later edits to it still
				// notify.
				ipAddresses.CollectionChanged += (s, e) => Notify(() => IPAddresses);

				Notify("IPAddresses");
			}
		}

		public override IEnumerable<string> GetPublicIpLirStrings(int nodeId)
		{
			return IPAddresses.Select(ipAddress => ipAddress + ":OUT");
		}

		protected override bool IsEqualsTo(object obj)
		{
			var otherSettings = obj as DynamicNATWithIPListSettings;
			if (otherSettings == null)
				return false;

			if (!base.IsEqualsTo(obj))
				return false;

			// Order is ignored. [a, b] vs [b, a] passes because both counts are 2 and the
			// intersection has 2 items, while [a, b] vs [a, c] fails with an intersection of 1.
			if (IPAddresses.Count() != otherSettings.IPAddresses.Count()
				|| IPAddresses.Intersect(otherSettings.IPAddresses).Count() != IPAddresses.Count())
				return false;

			return true;
		}
	}
}
