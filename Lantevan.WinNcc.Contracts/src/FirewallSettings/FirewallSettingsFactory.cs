using System;
using System.Linq;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Contracts.FirewallSettings
{
	/// <summary>
	/// Создает настройки МЭ по типу узла и типу МЭ (класс выбирается по <see cref="FirewallSettingsAttribute"/>),
	/// а также читает и записывает их в XML.
	/// </summary>
	public static class FirewallSettingsFactory
	{
		/// <summary>
		/// Создать настройки по умолчанию; TCP-туннель включается там, где он допустим: статический NAT координатора или узла.
		/// </summary>
		/// <param name="nodeType">Тип узла</param>
		/// <param name="firewallType">Тип МЭ</param>
		/// <param name="useUDPTunnel">Использовать МЭ (UDP-туннель)</param>
		public static BaseFirewallSettings Create(NodeType nodeType, FirewallType firewallType, bool useUDPTunnel = true)
		{
			var settings = CreateWithoutTcpTunnel(nodeType, firewallType, useUDPTunnel);
			settings.UseTcpTunnel = firewallType == FirewallType.StaticNAT && (nodeType == NodeType.Coordinator || nodeType == NodeType.Endpoint);
			return settings;
		}

		/// <summary>
		/// Создать настройки по умолчанию без TCP-туннеля.
		/// </summary>
		/// <exception cref="ArgumentException">Для такого сочетания типа узла и типа МЭ нет настроек.</exception>
		public static BaseFirewallSettings CreateWithoutTcpTunnel(NodeType nodeType, FirewallType firewallType, bool useUDPTunnel)
		{
			var type = typeof(BaseFirewallSettings).Assembly.GetTypes()
				.FirstOrDefault(t => typeof(BaseFirewallSettings).IsAssignableFrom(t)
					&& t.GetCustomAttributes(typeof(FirewallSettingsAttribute), false).Cast<FirewallSettingsAttribute>()
						.Any(a => a.NodeType == nodeType && a.FirewallType == firewallType));
			if (type == null)
				throw new ArgumentException(string.Format("{0}, {1}", nodeType, firewallType), "firewallType");

			var settings = (BaseFirewallSettings)Activator.CreateInstance(type, true);
			settings.NodeType = nodeType;
			settings.FirewallType = firewallType;
			settings.UseFirewall = useUDPTunnel;
			settings.UseTcpTunnel = false;
			return settings;
		}

		/// <summary>
		/// Получить независимую копию настроек.
		/// </summary>
		public static BaseFirewallSettings GetCopy(BaseFirewallSettings settings)
		{
			return CreateFromXml(WriteToXml(settings));
		}

		/// <summary>
		/// Прочитать настройки из XML; пустая строка дает null.
		/// </summary>
		public static BaseFirewallSettings CreateFromXml(string xml)
		{
			return string.IsNullOrEmpty(xml) ? null : SerializerHelper.DataContractSerializer.Deserialize<BaseFirewallSettings>(xml);
		}

		/// <summary>
		/// Записать настройки в XML.
		/// </summary>
		public static string WriteToXml(BaseFirewallSettings settings)
		{
			return SerializerHelper.DataContractSerializer.Serialize(settings);
		}

		/// <summary>
		/// Тип МЭ настроек, записанных в XML.
		/// </summary>
		public static FirewallType GetFirewallSettingsFirewallTypeParam(string xml)
		{
			return CreateFromXml(xml).FirewallType;
		}

		/// <summary>
		/// Признак использования МЭ в настройках, записанных в XML.
		/// </summary>
		public static bool GetFirewallSettingsUseFirewallParam(string xml)
		{
			return CreateFromXml(xml).UseFirewall;
		}
	}
}
