using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
	/// <summary>
	/// Базовый класс конвертера LIR строк настроек фаервола для координатора
	/// </summary>
	public abstract class CoordinatorFirewallSettingsConverterBase : IplirStringConverterBase
	{
		/// <summary>
		/// Нулевой IP-адрес
		/// </summary>
		const string ZeroIpAddress = "0.0.0.0";

		/// <summary>
		/// Создает настройки фаервола для динамического NAT
		/// </summary>
		/// <returns></returns>
		protected abstract DynamicNATSettings CreateDynamicFirewallSettings();

		/// <summary>
		/// Получает базовые настройки фаервола для координатора
		/// </summary>
		/// <param name="node">Узел для которого необходимо получить настройки</param>
		/// <param name="createNewSettings">
		/// Флаг, позволяющий указать, что при отсутствии настроек фаервола для координатора в узле, необъодимо создать новые
		/// настройки
		/// </param>
		/// <returns></returns>
		protected abstract BaseFirewallSettings GetBaseCoordinatorFirewallSettings(NetworkNode node, bool createNewSettings);

		/// <summary>
		/// Получает настройки координатора
		/// </summary>
		/// <param name="node">Узел для которого необходимо получить данные</param>
		/// <returns></returns>
		protected abstract FirewallSettings GetCoordinatorFirewallSettings(NetworkNode node);

		protected CoordinatorFirewallSettingsConverterBase(IEnumerable<string> patterns) : base(patterns)
		{}

		/// <summary>
		/// Обрабатывает строки LIR-файла.
		/// </summary>
		/// <param name="stringsToParse">Строки для обработки</param>
		/// <param name="node">Сетевой узел для которого необходимо обработать строки</param>
		/// <param name="repository">Репозиторий для работы с источником данных</param>
		protected void ParseStringsCore(IEnumerable<string> stringsToParse, NetworkNode node, IEntityRepository repository,
			bool mergingFlag)
		{
			// A DYN record switches the whole set to the dynamic NAT branch: every other record is
			// read against dynamic settings and the static branch below is never reached.
			if (stringsToParse.Any(s => Regex.IsMatch(s, @"^(?<Kgroup>K[0-1]:)?(?<Type>DYN(?=:|$)):?(?<SRV>SRV)?$", RegexOptions.IgnoreCase)))
			{
				// Only the first DYN record is applied; a second matching record stays in the list
				// and falls through the record checks below.
				var matchDyn = stringsToParse.FirstOrDefault(s => Regex.IsMatch(s, @"^(?<Kgroup>K[0-1]:)?(?<Type>DYN(?=:|$)):?(?<SRV>SRV)?$",
					RegexOptions.IgnoreCase));
				var stringsToParseWithoutDyn = ProcessDynamicNat(stringsToParse, node, repository, matchDyn);
				// The DYN record is dropped so it cannot be matched again as a timeout or address
				// record in the loop.
				stringsToParseWithoutDyn.Remove(matchDyn);

				foreach (var record in stringsToParseWithoutDyn)
				{
					if (Regex.IsMatch(record, @"(?<Kgroup>K[0-1]:)?PRID=(?<ParentId>[0-9A-Fa-f]{8})", RegexOptions.IgnoreCase))
					{
						// Passes false so an existing node without coordinator settings is not
						// given new ones here; the DYN settings written above are expected to be
						// found instead.
						ProcessPrIdString(node, record, repository, false);
					}
					else if (Regex.IsMatch(record, @"(?<Kgroup>K[0-1]:)?(?<Type>TIMEOUT):(?<Timeout>[0-9].+)", RegexOptions.IgnoreCase))
					{
						ProcessTimeoutString(node, record, repository);
					}
					else if (Regex.IsMatch(record, @"[Ee]:(?<ip>\d{1,3}(?:\.\d{1,3}){3})-0\.0\.0\.0(?::(?<port>(OUT|out|\d{1,5})))?(?<FIX>:FIX)?", RegexOptions.IgnoreCase))
					{
						ProcessOwnAddressesFromRouting(node, record, repository);
					}
					else if (Regex.IsMatch(record, @"(?<ip>\d{1,3}(?:\.\d{1,3}){3})(?::(?<port>(OUT|out|\d{1,5})))", RegexOptions.IgnoreCase))
					{
						// Any record containing ip:port anywhere reaches this branch, including
						// ones with a K prefix or a trailing :FIX.
						ProcessOwnIpAddressesDynamic(node, record, repository);
					}
				}
				return;
			}

			if (stringsToParse.Any(s=>Regex.IsMatch(s, @"(?<Kgroup>K[0-1]:)?PRID=(?<ParentId>[0-9A-Fa-f]{8})", RegexOptions.IgnoreCase)))
			{
				// Uses the default createNewSettings = true, so a node without coordinator
				// settings gets new ones.
				ProcessPrIdString(node, stringsToParse.First(s => Regex.IsMatch(s, @"(?<Kgroup>K[0-1]:)?PRID=(?<ParentId>[0-9A-Fa-f]{8})",
					RegexOptions.IgnoreCase)), repository);
				if (stringsToParse.Any(s => Regex.IsMatch(s, @"[Ee]:(?<ip>\d{1,3}(?:\.\d{1,3}){3})-0\.0\.0\.0(?::(?<port>(OUT|out|\d{1,5})))?(?<FIX>:FIX)?", RegexOptions.IgnoreCase)))
				{
					ProcessOwnAddressesFromRouting(node, stringsToParse.First(s => Regex.IsMatch(s, @"[Ee]:(?<ip>\d{1,3}(?:\.\d{1,3}){3})-0\.0\.0\.0(?::(?<port>(OUT|out|\d{1,5})))?(?<FIX>:FIX)?", RegexOptions.IgnoreCase)), repository);
				}
				return;
			}

			// Only the first E:<own>-<inner> record is applied as static NAT; it runs before the
			// loop so that the loop's ip:port records add to the settings it wrote.
			var matchA = stringsToParse.Select(s => Regex.Match(s, @"[Ee]:(?<OwnIp>\d{1,3}(?:\.\d{1,3}){3})-(?<InnerIp>\d{1,3}(?:\.\d{1,3}){3})(?::(?<Port>(OUT|\d{1,5}|out)))?(?<FIX>:FIX)?",
				RegexOptions.IgnoreCase)).FirstOrDefault(m => m.Success);
			// Regex.Match never returns null, so this test is always true; records that did not
			// match are rejected in ValidateAddressesFromRouting through match.Success.
			if (matchA!=null)
			{
				ProcessOwnAddressesFromRoutingStatic(node, matchA.Value, repository);
			}
			foreach (var record in stringsToParse)
			{
				// Anchored at both ends, so only a whole record of the form [K0:|K1:]ip:port[:FIX]
				// counts here; the unescaped dots match any character.
				if (Regex.IsMatch(record, @"^(?<Kgroup>K[0-1]:)*(?<Ip>[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}):(?<Port>([0-9]{1,5}|OUT|out))(?<FIX>:FIX)?$", RegexOptions.IgnoreCase))
				{
					ProcessOwnIpAddressesStatic(node, record, repository);
				}
				else if (Regex.IsMatch(record, @"(?<Kgroup>K[0-1]:)*(?<Type>DNS)://(?<DNS>[^:]+):?(?<Port>([0-9]{1,5}|OUT|out))?", RegexOptions.IgnoreCase))
				{
					//Открытие порта 55777 UDP.
					ProcessDNS(node, record, repository);
				}
				else if (Regex.IsMatch(record, @"^TCPVPN:(?<Port>[0-9]{1,5})", RegexOptions.IgnoreCase))
				{
					//Открытие порта PORT TCP
					ProcessTcpTunnelSetting(node, record, repository);
				}
			}
		}


		/// <summary>
		/// Обработка строки, описывающей порт TCP для туннелирования
		/// </summary>
		/// <param name="node">Узел сети, для которого обрабатывается строка</param>
		/// <param name="stringToParse">Разбираемая строка</param>
		/// <param name="repository">Источник данных</param>
		private void ProcessTcpTunnelSetting(NetworkNode node, string stringToParse, IEntityRepository repository)
		{
			// The pattern is anchored only at the start, so "TCPVPN:443xyz" still yields port 443.
			var tcpTunnelMatch = Regex.Match(stringToParse, @"^TCPVPN:(?<Port>[0-9]{1,5})", RegexOptions.IgnoreCase);

			//Открытие порта PORT TCP
			if (tcpTunnelMatch.Success)
			{
				var portStr = tcpTunnelMatch.Groups["Port"].Value;
				var firewallSettings = GetBaseCoordinatorFirewallSettings(node, false);
				int tcpTunnelPort;
				// Accepts 1..65535 only; 0 or a five-digit value above UInt16.MaxValue (for
				// example 70000) is skipped without a warning.
				if (int.TryParse(portStr, out tcpTunnelPort) && tcpTunnelPort > 0 && tcpTunnelPort <= UInt16.MaxValue)
				{
					firewallSettings.TcpTunnelPort = tcpTunnelPort;
					firewallSettings.UseTcpTunnel = true;
					// Settings are saved only when the port is valid, so an invalid port leaves
					// UseTcpTunnel unchanged.
					node.SetFirewallSettings(firewallSettings,repository,false);
					repository.Save();
				}
			}
		}

		/// <summary>
		/// Обрабатывает строки с префиксом PRID=
		/// </summary>
		/// <param name="node">Узел для которого разбираются строки</param>
		/// <param name="record">Разбираемая строка</param>
		/// <param name="repository">Источник данных для обновления записей</param>
		private void ProcessPrIdString(NetworkNode node, string record, IEntityRepository repository, bool createNewSettings = true)
		{

			var matchB = Regex.Match(record, @"(?<Kgroup>K[0-1]:)?PRID=(?<ParentId>[0-9A-Fa-f]{8})",
				RegexOptions.IgnoreCase);
			if (matchB.Success)
			{
				var fieldString = matchB.Groups["ParentId"].Value;
				// The 8 hex digits of PRID hold two 4-character fields: the first four give the
				// network number, the last four the site inside it, so "0001000A" is split into
				// "0001" and "000A".
				var netNumber = DosNccFieldParser.ConvertToInteger(fieldString, 0, 4);
				var siteNumber = DosNccFieldParser.ConvertToInteger(fieldString, 4, 4);
				NetworkNode root = null;
				var net = repository.GetNetworkByNumber(netNumber);
				if (net != null)
				{
					root = repository.GetNetworkNodeByInnerNetworkId(net.Number, siteNumber);
				}
				// Both an unknown network and an unknown site inside it end here with the same
				// warning, and the node is left unchanged.
				if (root == null)
				{
					WinNccLogger.WriteWarning(
						String.Format("Не найден узел c идентификтором {0}, являющийся сервером соединений.",
							MessageBuilder.Quote(fieldString)), "Import");
					return;
				}
				var firewallSettings = GetBaseCoordinatorFirewallSettings(node, createNewSettings);
				// The parent connection server id goes to a different property depending on the
				// settings type; for any other type only UseFirewall is set.
				if (firewallSettings is CoordinatorFirewallSettings)
				{
					((CoordinatorFirewallSettings) firewallSettings).FirewallCoordinatorId = root.Id;
				}
				else if (firewallSettings is DynamicNATCoordinatorSettings)
				{
					((DynamicNATCoordinatorSettings) firewallSettings).InputConnectionsCoordinatorId = root.Id;
				}
				firewallSettings.UseFirewall = true;
				SetSettingsForNetworkNode(node, firewallSettings, record, repository,false);
			}
		}

		/// <summary>
		/// Sets ServerPollPeriod from the trailing digits of a TIMEOUT record; a record without
		/// them leaves the period unchanged.
		/// </summary>
		private void SetTimeoutValue(string record, DynamicNATSettings settings)
		{
			// Обработка таймаута жизни сессии в случае настроек динамического NAT:
			// K1:TIMEOUT:20256 - разница между приемами ответов от сервера, не используется (Задача 4 в TFS).
			// K1:DYN:TIMEOUT:20256 - время жизни NAT-сессии, настройка для этого координатора с модификацией DynamicNAT,параметр - ServerPollPeriod
			// K1:DYN:SRV:TIMEOUT:20256 - аналогично предыдущему для подключения к IP серверу, параметр - ServerPollPeriod
			var regex = new Regex(@"TIMEOUT:(?<timeout>\d+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
			// The pattern needs the digits at the very end, so "TIMEOUT:20s" does not match and
			// nothing is logged.
			var match = regex.Match(record);
			if (match.Success)
			{
				int seconds;
				// TryParse fails only on overflow here, such as a value above Int32.MaxValue,
				// since the group holds digits only.
				if (Int32.TryParse(match.Groups["timeout"].Value, out seconds))
				{
					settings.ServerPollPeriod = seconds;
				}
				else
				{
					WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.General,
						ConverterMessageType.Warning, Resources.TimeoutIsNotNumber));
				}
			}
		}

		/// <summary>
		/// Записывает настройки фаервола для координатора в случае обработки
		/// записи в формате E:<o-ip>-0.0.0.0[:<port>[:FIX]]
		/// </summary>
		/// <param name="node">Узел в котором записываются настройки</param>
		/// <param name="innerIp">Внутренний IP-адрес координатора, полученный из записи LIR</param>
		/// <param name="ownIp">Внешний IP-адрес координатора, полученный из записи LIR</param>
		/// <param name="port">
		/// Порт координатора, возможно целочисленное значение или OUT, полученный из записи LIR. null в случае если
		/// записи не содержит ссылку на порт.
		/// </param>
		/// <param name="fix">Флаг FIX</param>
		/// <returns>Настройки фаервола для станции с учетом разбираемой записи</returns>
		private BaseFirewallSettings MakeStaticNatFirewallSettingsForAddressesFromRouting(NetworkNode node, string innerIp,
			string ownIp, string port, string fix)
		{
			// The external address is written before the type check, so it is applied even when
			// the existing firewall type is kept.
			var firewallSettings = GetCoordinatorFirewallSettings(node).Settings;
			firewallSettings.FirewallAdapterIPAddress = ownIp;
			// Settings of any type other than None are returned with only the external address
			// changed; port, inner address and FIX are not applied to them.
			if (firewallSettings.FirewallType != FirewallType.StaticNAT)
			{
				return firewallSettings;
			}
			firewallSettings.UseFirewall = true;
			firewallSettings.AdapterIPAddressType = AdapterIPAddressType.IPAddress;
			// This cast assumes settings of type None are StaticNATSettings; any other runtime
			// type throws InvalidCastException.
			var staticNat = (StaticNATSettings) firewallSettings;
			if (!String.IsNullOrWhiteSpace(port))
			{
				// "OUT" maps to port 55777; a numeric value above UInt32 range is impossible since
				// the pattern allows at most 5 digits.
				staticNat.Port = String.Equals(port, "OUT", StringComparison.OrdinalIgnoreCase)
					? 55777
					: Convert.ToUInt32(port);
			}
			if (innerIp == ZeroIpAddress)
			{
				return firewallSettings;
			}
			staticNat.IPAddresses.Add(innerIp);
			// FIX makes the inner address the fixed address as well as adding it to the list.
			if (!String.IsNullOrWhiteSpace(fix))
			{
				staticNat.UseFixedIP = true;
				staticNat.FixedIPAddress = innerIp;
			}
			return firewallSettings;
		}


		/// <summary>
		/// Обработка строки DNS.
		/// </summary>
		/// <param name="node">Узел сети, для которого обрабатывается строка</param>
		/// <param name="stringToParse">Обрабатываемая строка</param>
		/// <param name="repository">Источник данных</param>
		private void ProcessDNS(NetworkNode node, string stringToParse, IEntityRepository repository)
		{
			var match = Regex.Match(stringToParse, @"(?<Kgroup>K[0-1]:)*(?<Type>DNS)://(?<DNS>[^:]+):?(?<Port>([0-9]{1,5}|OUT|out))?",
					RegexOptions.IgnoreCase);
			var portString = match.Groups["Port"].Value;
			// A missing port and "OUT" both give 55777.
			var port = (String.IsNullOrWhiteSpace(portString) || String.Equals(portString, "OUT", StringComparison.OrdinalIgnoreCase)
				? 55777
				: UInt32.Parse(portString));
			// The "as" cast yields null for settings that are not StaticNATSettings, and the record
			// is then skipped with a warning.
			var firewallSettings = GetCoordinatorFirewallSettings(node).Settings as StaticNATSettings;
			if (firewallSettings == null)
			{
				WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.General, ConverterMessageType.Warning,
					String.Format(Resources.NcorrectFirewallConfigurationForCoordinator, node.Name)));
				return;
			}

			firewallSettings.Port = port;
			firewallSettings.UseFirewall = true;
			SetSettingsForNetworkNode(node, firewallSettings, stringToParse, repository, false);
			repository.Save();
		}


		/// <summary>
		/// Обработка строки настройки динамического NAT.
		/// </summary>
		/// <param name="node">Узел сети, для которого обрабатывается строка</param>
		/// <param name="stringsToParse">Обрабатываемая строка</param>
		/// <param name="repository">Источник данных</param>
		private List<string> ProcessDynamicNat(IEnumerable<string> stringsToParse, NetworkNode node, IEntityRepository repository,
			string stringDyn)
		{
			var firewallSettings = CreateDynamicFirewallSettings();
			// Traffic goes through the IP server only when the DYN record contains ":SRV", for
			// example "K1:DYN:SRV".
			firewallSettings.RedirectTrafficThroughIPServer = stringDyn.IndexOf(":SRV", StringComparison.OrdinalIgnoreCase) != -1;
			SetSettingsForNetworkNode(node, firewallSettings, stringDyn, repository, false);
			repository.Save();
			// Returns a new list so the caller can remove the DYN record without touching the
			// caller's sequence.
			var stringsToParseWithoutDyn = stringsToParse.ToList();
			return stringsToParseWithoutDyn;
		}

		/// <summary>
		/// Обрабатывает записи IP-адресов станций, полученные явно из маршрутов
		/// </summary>
		/// <param name="node">Обрабатываемый узел</param>
		/// <param name="record">запись</param>
		/// <param name="repository">Репозиторий</param>
		private void ProcessOwnAddressesFromRouting(NetworkNode node, string record, IEntityRepository repository)
		{
			var match = Regex.Match(record,
				@"[Ee]:(?<ip>\d{1,3}(?:\.\d{1,3}){3})-0\.0\.0\.0(?::(?<port>(OUT|out|\d{1,5})))?(?<FIX>:FIX)?",
				RegexOptions.IgnoreCase);
			var ownIp = match.Groups["ip"].Value;
			var port = match.Groups["port"].Value;
			// A missing port and "OUT" both give 55777; FIX is matched but not used in this
			// branch.
			var portNumber = (String.IsNullOrWhiteSpace(port)
				? CoordinatorFirewallSettings.DefaultPort
				: String.Equals(port, "OUT", StringComparison.OrdinalIgnoreCase)
					? CoordinatorFirewallSettings.DefaultPort
					: uint.Parse(port));
			// The external address is added to the node's own addresses unless it is already
			// there.
			var newIpList = WriteOwnIpAddressForAddressesFromRouting(node, ownIp);
			var firewallSettings =  GetCoordinatorFirewallSettings(node).Settings;
			if (firewallSettings is DynamicNATCoordinatorSettings)
			{
				(firewallSettings as DynamicNATCoordinatorSettings).Port = portNumber;
			}
			else if (firewallSettings is CoordinatorFirewallSettings)
			{
				(firewallSettings as CoordinatorFirewallSettings).Port = portNumber;								
			}
			firewallSettings.FirewallAdapterIPAddress = ownIp;
			firewallSettings.AdapterIPAddressType = AdapterIPAddressType.IPAddress;
			// Addresses are written before the settings, and both are saved together below.
			node.SetIpAddresses(newIpList, repository);

			SetSettingsForNetworkNode(node, firewallSettings,String.Empty, repository,false);
			repository.Save();
		}

		/// <summary>
		/// Обрабатывает записи IP-адресов станций, полученные явно из маршрутов
		/// </summary>
		/// <param name="node">Обрабатываемый узел</param>
		/// <param name="record">Запись LIR-файла для разбора</param>
		/// <param name="repository">Репозиторий</param>
		private void ProcessOwnAddressesFromRoutingStatic(NetworkNode node, string record, IEntityRepository repository)
		{
			var objectEventProxy = new ObjectEventProxy(node.Name, node.NetworkAddress, DomainModel.Coordinator);
			var regex = new Regex(
				@"[Ee]:(?<OwnIp>\d{1,3}(?:\.\d{1,3}){3})-(?<InnerIp>\d{1,3}(?:\.\d{1,3}){3})(?::(?<Port>(OUT|\d{1,5}|out)))?(?<FIX>:FIX)?",
				RegexOptions.IgnoreCase | RegexOptions.Compiled);
			var match = regex.Match(record);
			// Stops with a warning for workstations, unmatched records, and coordinators whose
			// firewall type is neither DynamicNAT nor None.
			if (!ValidateAddressesFromRouting(node, record, match)) return;

			var ownIp = match.Groups["OwnIp"].Value;
			var innerIp = match.Groups["InnerIp"].Value;
			var port = match.Groups["Port"].Value;
			var fix = match.Groups["FIX"].Value;

			var newIpList = WriteOwnIpAddressForAddressesFromRouting(node, ownIp);
			var firewallSettings = MakeStaticNatFirewallSettingsForAddressesFromRouting(node, innerIp, ownIp, port, fix);
			node.SetIpAddresses(newIpList, repository);
			SetSettingsForNetworkNode(node, firewallSettings,String.Empty, repository,false);

			repository.Save();

			WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.General, ConverterObjectType.IplirRecord, null,
				ConverterObjectType.Network, String.Format(Resources.CoordinatorFor, node.Name), objectEventProxy));
		}

		/// <summary>
		/// Обрабатывает записи IP-адресов станций определённые c использованием динамического NAT
		/// </summary>
		/// <param name="node">Обрабатываемый узел</param>
		/// <param name="stringToParse">Запись LIR-файла для разбора</param>
		/// <param name="repository">Репозиторий</param>
		private void ProcessOwnIpAddressesDynamic(NetworkNode node, string stringToParse, IEntityRepository repository)
		{
			var match = Regex.Match(stringToParse, @"(?<ip>\d{1,3}(?:\.\d{1,3}){3})(?::(?<port>(OUT|out|\d{1,5})))", RegexOptions.IgnoreCase);
			// The "as" cast yields null for non-dynamic settings, which makes the Add below throw
			// NullReferenceException.
			var firewallSettings = GetCoordinatorFirewallSettings(node).Settings as DynamicNATCoordinatorSettings;
			// Only the address is used; the port group is matched but ignored, and no duplicate
			// check is made.
			firewallSettings.IPAddresses.Add(match.Groups["ip"].Value);

			SetSettingsForNetworkNode(node, firewallSettings, stringToParse, repository, false);
			repository.Save();
		}

		/// <summary>
		/// Обрабатывает записи IP-адресов станций, которые заранее должны были быть созданы в NCC
		/// </summary>
		/// <param name="node">Обрабатываемый узел</param>
		/// <param name="stringToParse">Запись LIR-файла для разбора</param>
		/// <param name="repository">Репозиторий</param>
		private void ProcessOwnIpAddressesStatic(NetworkNode node, string stringToParse, IEntityRepository repository)
		{
			var match = Regex.Match(stringToParse, @"^(?<Kgroup>K[0-1]:)*(?<Ip>[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}):(?<Port>([0-9]{1,5}|OUT|out))(?<FIX>:FIX)?$",
				RegexOptions.IgnoreCase);
			var firewallSettings = GetCoordinatorFirewallSettings(node).Settings as StaticNATSettings;
			if (firewallSettings == null)
			{
				WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.General, ConverterMessageType.Warning,
					String.Format(Resources.NcorrectFirewallConfigurationForCoordinator, node.Name)));
				return;
			}
			firewallSettings.UseFirewall = true;
			var portString = match.Groups["Port"].Value;
			// For "OUT" the existing port is kept unchanged, unlike the DNS and routing records
			// which map OUT to 55777.
			if (!String.Equals(portString, "OUT", StringComparison.OrdinalIgnoreCase))
				firewallSettings.Port = Convert.ToUInt32(portString);
			if (!String.IsNullOrWhiteSpace(match.Groups["FIX"].Value))
			{
				firewallSettings.UseFixedIP = true;
				firewallSettings.FixedIPAddress = match.Groups["Ip"].Value;
			}
			// Adds the address only if absent, so a repeated record does not duplicate it.
			if (!firewallSettings.IPAddresses.Contains(match.Groups["Ip"].Value))
				firewallSettings.IPAddresses.Add(match.Groups["Ip"].Value);

			SetSettingsForNetworkNode(node, firewallSettings, stringToParse, repository, false);
			repository.Save();
		}

		/// <summary>
		/// Обрабатывает запись с настройкой таймаута
		/// </summary>
		/// <param name="node">Обрабатываемый узел</param>
		/// <param name="record">Запись LIR-файла для разбора</param>
		/// <param name="repository">Репозиторий</param>
		private void ProcessTimeoutString(NetworkNode node, string record, IEntityRepository repository)
		{
			// Nothing is saved when the timeout is refused for a non-dynamic firewall type.
			if (!SetTimeout(node, record, repository)) return;
			repository.Save();
		}

		/// <summary>
		/// Устанавливает таймаут через репозиторий
		/// </summary>
		/// <param name="node">Узел для которого устанавливается таймаут</param>
		/// <param name="record">Запись LIR-файла для разбора</param>
		/// <param name="repository">Репозиторий</param>
		private bool SetTimeout(NetworkNode node, string record, IEntityRepository repository)
		{
			// TIMEOUT is applied only to DynamicNAT settings; every other type is refused with a
			// warning and returns false.
			var firewallSettings = GetCoordinatorFirewallSettings(node);
			// В случае любого firewall кроме Dynamic NAT необходимо добавить предупреждение в журнал о невозможности разбора записи.
			if (firewallSettings.Settings.FirewallType != FirewallType.DynamicNAT)
			{
				WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.General, ConverterMessageType.Warning,
					Resources.RecordTypeTIMEOUTIsValidForSitesNotHavingTypeOfMSIOtherThanDynamicNAT));
				return false;
			}
			var settings = firewallSettings.Settings as DynamicNATSettings;
			SetTimeoutValue(record, settings);

			firewallSettings.SetSettings(settings, node, repository);
			return true;
		}

		/// <summary>
		/// Валидирует запись для выбора IP3 из маршрутов
		/// </summary>
		/// <param name="node">Обрабатываемый узел</param>
		/// <param name="record">Запись LIR-файла для разбора </param>
		/// <param name="match">Обработанное регулярное выражение</param>
		/// <returns></returns>
		private bool ValidateAddressesFromRouting(NetworkNode node, string record, Match match)
		{
			var objectEventProxy = new ObjectEventProxy(node.Name, node.NetworkAddress, DomainModel.Coordinator);
			// проверка того, что например E:ip-0.0.0.0, и также IP адрес станции на которой происходит сейчас Import
			// станция NCC, но программа FireWall
			if (!match.Success || node is Workstation)
			{
				WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Warning,
					ConverterObjectType.IplirRecord, MessageBuilder.Quote(record), null, objectEventProxy));
				return false;
			}

			var firewallSettings = GetCoordinatorFirewallSettings(node).Settings;
			// проверка того что тип FireWall на сайте координатора - Динамический NAT и None
			// перед заданием адреса межсетевого экрана проверяется его тип станции
			if ((firewallSettings.FirewallType != FirewallType.DynamicNAT) &&
				(firewallSettings.FirewallType != FirewallType.StaticNAT))
			{
				WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.General, ConverterMessageType.Warning,
					String.Format(Resources.NcorrectFirewallConfigurationForCoordinator, node.Name), objectEventProxy));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Записывает в узел IP-адрес
		/// </summary>
		/// <param name="node">Узел в который необхомидо записать IP-адрес</param>
		/// <param name="ownIp">Внешний IP-адрес узла</param>
		/// <returns>Список IP-адресов и IP-маркеров станции с учетом текущей записи</returns>
		private IEnumerable<OwnIPAddress> WriteOwnIpAddressForAddressesFromRouting(NetworkNode node, string ownIp)
		{
			var ownIPAdress = new OwnIPAddress(ownIp);
			// Builds a new list from the node's current addresses, so the node is not changed
			// until SetIpAddresses is called.
			var ipList = node.IpAdresses.Select(ip => new OwnIPAddress(ip.Value)).ToList();
			if (!ipList.Any(ip => ip.Value == ownIp))
			{
				ipList.Add(ownIPAdress);
			}
			return ipList;
		}

	}
}
