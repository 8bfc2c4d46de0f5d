/*
 * Holds the firewall settings for one deployment variant and carries them through both
 * data-contract and XML serialization. Setters of the tracked properties call Notify, which adds
 * the property name to changedProperties and then raises PropertyChanged; ClearChangedProperties
 * and SetChangedProperties reset or replace that set. Equality goes through the virtual IsEqualsTo
 * and the virtual hooks return empty sequences, so subclasses add their own fields and addresses.
 * GetOwnIpLirStrings wraps the subclass hook: it returns the reserved NOPROXY entry when the
 * firewall is off, and otherwise prefixes the hook's strings with the configuration type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.FirewallSettings
{
	/// <summary>
	/// Класс, содержащий данные настроек МЭ для
	/// конкретного варианта развёртывания системы.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://winncc.example")]
	[KnownType(typeof(StaticNATSettings))]
	[KnownType(typeof(DynamicNATSettings))]
	[KnownType(typeof(DynamicNATWithIPListSettings))]
	[KnownType(typeof(CoordinatorFirewallSettings))]
	[KnownType(typeof(DynamicNATCoordinatorSettings))]
	[FirewallSettingsAttribute(NodeType.Workstation, FirewallType.RequestOnIPServer)]
	[FirewallSettingsAttribute(NodeType.WorkstationBehindIPServer, FirewallType.RequestOnIPServer)]
	public class BaseFirewallSettings : BaseDto, INotifyPropertyChanged
	{
		/// <summary>
		/// Значение порта TCP-туннеля по умолчению.
		/// </summary>
		public const int DefaultTcpTunnelPort = 80;

		/// <summary>
		/// Backing delegate for PropertyChanged; the event accessors below change it without a
		/// lock.
		/// </summary>
		private PropertyChangedEventHandler propertyChanged;

		/// <summary>
		/// Конструктор.
		/// </summary>
		internal BaseFirewallSettings()
		{
			// Field initializers run before this body, so this setter's Notify call leaves
			// "FirewallType" in changedProperties on every new instance; ConfigurationType and
			// AdapterIPAddressType are auto-properties and are not recorded.
			this.FirewallType = FirewallType.StaticNAT;
			this.ConfigurationType = ConfigurationType.Any;
			this.AdapterIPAddressType = AdapterIPAddressType.SetOnNode;
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler oldHandler;
				PropertyChangedEventHandler currentHandler = this.propertyChanged;
				// Compare-and-swap loop: if another thread replaced the delegate between the read
				// and CompareExchange, the exchange returns that newer value and the combine is
				// retried, so concurrent subscribers are not lost.
				do
				{
					oldHandler = currentHandler;
					PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler) Delegate.Combine(oldHandler, value);
					currentHandler = Interlocked.CompareExchange(ref this.propertyChanged, newHandler, oldHandler);
				} while (currentHandler != oldHandler);
			}
			remove
			{
				PropertyChangedEventHandler oldHandler;
				PropertyChangedEventHandler currentHandler = this.propertyChanged;
				do
				{
					oldHandler = currentHandler;
					// Delegate.Remove yields null once the last handler is gone; Notify checks for
					// that null.
					PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler) Delegate.Remove(oldHandler, value);
					currentHandler = Interlocked.CompareExchange(ref this.propertyChanged, newHandler, oldHandler);
				} while (currentHandler != oldHandler);
			}
		}

		/// <summary>
		/// Список полей, в которых произошли изменения после последней очистки.
		/// Если ни разу не было обнаружено изменений или список был очищен, список будет пустым.
		/// </summary>
		[DataMember]
		protected HashSet<string> changedProperties = new HashSet<string>();

		/// <summary>
		/// Тип адреса сетевого адаптера, используемого для обмена данными с шаблоном.
		/// </summary>
		[DataMember]
		[XmlElement("adapter-ip-address-type")]
		public AdapterIPAddressType AdapterIPAddressType { get; set; }

		/// <summary>
		/// Коллекция полей, в которых произошли изменения после последней очистки.
		/// </summary>
		public ICollection<string> ChangedProperties
		{
			// Hands out the live set itself, so a reference taken here goes stale after
			// SetChangedProperties assigns a new set.
			get { return this.changedProperties; }
		}

		/// <summary>
		/// Тип конфигурации сетевых настроек.
		/// </summary>
		[DataMember]
		[XmlAttribute("configuration-type")]
		public ConfigurationType ConfigurationType { get; set; }

		/// <summary>
		/// IP-адрес сетевого адаптера,
		/// используемого для обмена внутренними
		/// пакетами шаблона.
		/// </summary>
		[DataMember]
		private string firewallAdapterIpAddress;

		[XmlElement("firewall-adapter-ip-address")]
		public string FirewallAdapterIPAddress
		{
			get
			{
				return this.firewallAdapterIpAddress;
			}
			set
			{
				this.firewallAdapterIpAddress = value;
				// CallerMemberName makes Notify record "FirewallAdapterIPAddress"; it fires even
				// when the value does not change.
				this.Notify();
			}
		}

		/// <summary>
		/// Тип МЭ.
		/// </summary>
		[DataMember]
		private FirewallType firewallType;

		[XmlAttribute("firewall-type")]
		public FirewallType FirewallType
		{
			get
			{
				return this.firewallType;
			}
			set
			{
				this.firewallType = value;
				this.Notify();
			}
		}

		/// <summary>
		/// Тип узла.
		/// </summary>
		[DataMember]
		[XmlAttribute("node-type")]
		public NodeType NodeType { get; set; }

		/// <summary>
		/// TCP-порт туннелирования
		/// внутренних пакетов МЭ.
		/// </summary>
		[DataMember]
		private int tcpTunnelPort = DefaultTcpTunnelPort;

		[XmlAttribute("tcp-tunnel-port")]
		public int TcpTunnelPort
		{
			get
			{
				return this.tcpTunnelPort;
			}
			set
			{
				this.tcpTunnelPort = value;
				this.Notify();
			}
		}

		/// <summary>
		/// Флаг использования МЭ.
		/// </summary>
		[DataMember]
		private bool useFirewall;

		[XmlAttribute("use-firewall")]
		public bool UseFirewall
		{
			get
			{
				return this.useFirewall;
			}
			set
			{
				this.useFirewall = value;
				this.Notify();
			}
		}

		/// <summary>
		/// Флаг использования TCP-туннеля.
		/// </summary>
		[DataMember]
		private bool useTcpTunnel;

		[XmlAttribute("use-tcp-tunnel")]
		public bool UseTcpTunnel
		{
			get
			{
				return this.useTcpTunnel;
			}
			set
			{
				this.useTcpTunnel = value;
				this.Notify();
			}
		}

		/// <summary>
		/// Сбросить список измененных полей
		/// </summary>
		public void ClearChangedProperties()
		{
			this.SetChangedProperties(null);
		}

		public override bool Equals(object obj)
		{
			// Delegates to the virtual IsEqualsTo so subclasses can extend the comparison without
			// overriding Equals.
			return this.IsEqualsTo(obj);
		}

		/// <summary>
		/// Вычислить хэш-код <c>BaseFirewallSettings</c>
		/// </summary>
		/// <returns>Хэш, вычисленный на основе: <c>AdapterIPAddressType</c>, <c>ConfigurationType</c>, <c>NodeType</c></returns>
		public override int GetHashCode()
		{
			// Uses only three fields that IsEqualsTo also compares, so equal objects hash alike;
			// e.g. values 1, 2, 3 give (1*397)^2 = 399, then (399*397)^3 = 158400.
			int hashCode = (int)this.AdapterIPAddressType;
			hashCode = (hashCode * 397) ^ (int)this.ConfigurationType;
			hashCode = (hashCode * 397) ^ (int)this.NodeType;
			return hashCode;
		}

		/// <summary>
		/// Base settings link no nodes; subclasses override this.
		/// </summary>
		public virtual IEnumerable<int> GetLinkedNodesIds()
		{
			yield break;
		}

		public IEnumerable<string> GetOwnIpLirStrings(int nodeId)
		{
			// With the firewall off, the subclass hook is not consulted at all.
			if (!this.UseFirewall)
			{
				// Specify NOPROXY reserved IP-LIR when firewall is disabled.
				yield return "NOPROXY";
				yield break;
			}
			foreach (var section in this.GetOwnIpLirStringsProtected(nodeId))
			{
				// With a non-Any configuration type, a section "abc" becomes the enum name, a
				// colon, then "abc".
				yield return this.ConfigurationType == ConfigurationType.Any
					? section
					: string.Concat(this.ConfigurationType, ":", section);
			}
		}

		public virtual IEnumerable<string> GetPublicIpLirStrings(int nodeId)
		{
			yield break;
		}

		public void SetChangedProperties(IEnumerable<string> properties)
		{
			// Null clears the existing set in place; any other input replaces it with a new set in
			// which duplicate names collapse.
			if (properties == null)
			{
				this.changedProperties.Clear();
				return;
			}
			this.changedProperties = new HashSet<string>(properties.Distinct());
		}

		protected virtual IEnumerable<string> GetOwnIpLirStringsProtected(int nodeId)
		{
			yield break;
		}

		protected virtual bool IsEqualsTo(object obj)
		{
			// The as-cast accepts any subclass, so this base check compares only the fields
			// declared here.
			BaseFirewallSettings other = obj as BaseFirewallSettings;
			if (other == null)
			{
				return false;
			}
			if (this.FirewallType != other.FirewallType)
			{
				return false;
			}
			if (this.ConfigurationType != other.ConfigurationType)
			{
				return false;
			}
			if (this.UseFirewall != other.UseFirewall)
			{
				return false;
			}
			if (this.NodeType != other.NodeType)
			{
				return false;
			}
			// The address is compared only when at least one side is non-empty, so null and ""
			// count as equal, while "a" and null do not.
			if (!string.IsNullOrEmpty(this.FirewallAdapterIPAddress) || !string.IsNullOrEmpty(other.FirewallAdapterIPAddress))
			{
				if (!string.Equals(this.FirewallAdapterIPAddress, other.FirewallAdapterIPAddress))
				{
					return false;
				}
			}
			if (this.AdapterIPAddressType != other.AdapterIPAddressType)
			{
				return false;
			}
			if (this.UseTcpTunnel != other.UseTcpTunnel)
			{
				return false;
			}
			if (this.TcpTunnelPort != other.TcpTunnelPort)
			{
				return false;
			}
			return true;
		}

		protected void Notify([CallerMemberName]string propertyName = null)
		{
			// Guards against an explicit null name, which would otherwise be added to the set and
			// raised.
			if (propertyName == null)
				return;
			// The name is recorded before the event fires, so handlers already see it in
			// ChangedProperties.
			this.changedProperties.Add(propertyName);
			// A local copy keeps a concurrent unsubscribe from nulling the delegate between the
			// check and the call.
			var handler = this.propertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		protected void Notify<T>(Expression<Func<T>> propertyExpression)
		{
			// For () => this.UseFirewall the body is a member access and "UseFirewall" is passed
			// on; any other body shape throws ArgumentException with the body text.
			var propertyMemberExpression = propertyExpression.Body as MemberExpression;
			if (propertyMemberExpression == null)
				throw new ArgumentException(propertyExpression.Body.ToString());
			Notify(propertyMemberExpression.Member.Name);
		}
	}
}
