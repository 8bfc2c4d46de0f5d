/*
 * Network node contract with addresses, DNS and WINS data, software update status and
 * configuration settings. Terminal settings have no serialized member of their own.
 * TerminalWrapper parses them on first access from the ViPNetTerminal configuration entry, or
 * creates an empty wrapper, and caches the result. SetTerminalWrapper then copies values into that
 * cached object instead of replacing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Edm.Entities;

namespace Lantevan.WinNcc.Contracts.Dto
{
	[DataContract(Namespace = "http://winncc.example")]
	[DtoValidationOptions(DomainModel.NetworkNode)]
	[DtoDomainType(DomainType = DomainModel.NetworkNode)]
	public class NetworkNodeDto : LinkableObjectWithIdentifierDto
	{
		/// <summary>
		/// True for new instances; a deserialized instance takes its value from the payload,
		/// because the serializer skips field initializers.
		/// </summary>
		private bool isOn = true;
		/// <summary>
		/// Cache filled on the first TerminalWrapper read. It is not serialized and is never reset
		/// here, so later changes to ConfigurationSettings do not refresh it.
		/// </summary>
		private TerminalWrapper terminalSettingsWrapper;

		public NetworkNodeDto()
		{
			IPAddresses = new List<OwnIPAddressDto>();
			DnsNames = new List<DnsNameDto>();
			ConfigurationSettings = new List<ConfigurationSettingsForNetworkNodeDto>();
			DnsServers = new List<DnsWinsServerDto>();
			WinsServers = new List<DnsWinsServerDto>();
		}

		[DataMember]
		public List<ConfigurationSettingsForNetworkNodeDto> ConfigurationSettings { get; set; }

		[DataMember]
		public List<DnsNameDto> DnsNames { get; set; }

		[DataMember]
		public DnsResolving DnsResolving { get; set; }

		/// <summary>
		/// DNS-серверы, вторичные (дополнительные) относительно сегментов серверов
		/// </summary>
		[DataMember]
		public List<DnsWinsServerDto> DnsServers { get; set; }

		[DataMember]
		public List<OwnIPAddressDto> IPAddresses { get; set; }

		[DataMember]
		public bool IsOn
		{
			get { return isOn; }
			set { isOn = value; }
		}

		[DataMember]
		public DateTime LastStateChange { get; set; }

		[DataMember]
		public string MftpAddress { get; set; }

		[DataMember]
		public string NetworkAddress { get; set; }

		[DataMember]
		public string SMTPAddress { get; set; }

		[DataMember]
		public DateTime? SoftwareStatusDateUpdated { get; set; }
		[DataMember]
		public SoftwareUpdateStatus? SoftwareUpdateStatus { get; set; }
		[DataMember]
		public SoftwareUpdateType? SoftwareUpdateType { get; set; }
		[DataMember]
		public string SoftwareUpdateVersion { get; set; }
		[DataMember]
		public SummaryKeyInfoState SummaryKeyInfoState { get; set; }

		/// <summary>
		/// Parses the Settings of the first ViPNetTerminal entry with CreateFromXml. If
		/// ConfigurationSettings is null or holds no such entry, a new wrapper is created instead.
		/// Any and FirstOrDefault use the same predicate, so FirstOrDefault cannot return null
		/// here.
		/// </summary>
		public TerminalWrapper TerminalWrapper
		{
			get
			{
				if (terminalSettingsWrapper == null)
				{
					if (ConfigurationSettings != null)
					{
						if (ConfigurationSettings.Any(set => set.SettingsType == ConfigSettingsType.ViPNetTerminal))
						{
							terminalSettingsWrapper = TerminalWrapper.CreateFromXml(
								ConfigurationSettings.FirstOrDefault(set => set.SettingsType == ConfigSettingsType.ViPNetTerminal).Settings);
						}
					}
					// Also reached when CreateFromXml returned null, so a failed parse falls back
					// to a new wrapper.
					if (terminalSettingsWrapper == null)
					{
						terminalSettingsWrapper = TerminalWrapper.CreateNewWrapper();
					}
				}
				return terminalSettingsWrapper;
			}
		}

		[DataMember]
		public bool UseDnsNames { get; set; }

		[DataMember]
		public bool UseFirewall { get; set; }

		[DataMember]
		public bool UseMftpAddress { get; set; }

		[DataMember]
		public bool UseSMTPAddress { get; set; }

		/// <summary>
		/// Сервера WINS, вторичные (дополнительные) относительно сегментов серверов
		/// </summary>
		[DataMember]
		public List<DnsWinsServerDto> WinsServers { get; set; }

		/// <summary>
		/// Reading TerminalWrapper first triggers the lazy load, so a parsed ViPNetTerminal entry
		/// is overwritten field by field. A null wrapper argument throws at the first dereference.
		/// Nothing here writes the result back into ConfigurationSettings.
		/// </summary>
		public void SetTerminalWrapper(TerminalWrapper wrapper)
		{
			TerminalWrapper.TerminalSettings = wrapper.TerminalSettings;
			TerminalWrapper.UsbModemSettings = wrapper.UsbModemSettings;
			TerminalWrapper.WebProxySettings = wrapper.WebProxySettings;
			// Clear followed by AddRange keeps the existing list object. ServerSettings must be
			// non-null on both wrappers.
			TerminalWrapper.ServerSettings.Clear();
			TerminalWrapper.ServerSettings.AddRange(wrapper.ServerSettings);
		}
	}
}
