using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Directories.DataFormation.IpLir.IIpLirRecordBuilders;

namespace Lantevan.WinNcc.Directories
{
	/// <summary>
	/// Класс для хранения данных необходимых для формирования записей iplir
	/// Класс заполняется через свойства по порядку для каждого узла
	/// </summary>
	public class NetworkNodeData
	{
		/// <summary>
		/// Every list starts empty, so callers can add to them without null checks.
		/// </summary>
		public NetworkNodeData(int id)
		{
			this.Id = id;
			FirewallSettings = new List<string>();
			IPAddresses = new List<string>();
			IPRanges = new List<IPRange>();
			DnsNames = new List<string>();
			TerminalSettings = new List<TerminalSetting>();
		}
		
		/// <summary>
		/// Идентификатор сетевого элемента
		/// </summary>
		public int Id { get; set; }
		
		/// <summary>
		/// Номер сети узла
		/// </summary>
		public int NetworkNumber { get; set; }
		
		public int InnerNetworkIdentifier { get; set; }

		public bool IsRegisteredInAllVPN { get; set; }

		public bool IsRegisteredInVipNetTerminalRole { get; set; }
		
		/// <summary>
		/// Признак того, что узел является координатором
		/// </summary>
		public bool IsCoordinator { get; set; }

		/// <summary>
		/// Признак концевого узла
		/// </summary>
		public bool IsEndpoint { get; set; }

		/// <summary>
		/// Сетевой адрес
		/// </summary>
		public string NetworkAddress
		{
			get
			{
				if (IsCoordinator)
				{
					// A coordinator's address is network number, its number inside the network,
					// then zero, each as four uppercase hex digits: network 1, number 2 gives
					// "000100020000". NumberInsideNetwork left null formats as an empty field.
					return string.Format("{0:X4}{1:X4}{2:X4}", this.NetworkNumber, NumberInsideNetwork, 0);
				}
				else
				{
					// A non-coordinator uses its coordinator's number and its own number on that
					// coordinator: network 1, coordinator 2, node 5 gives "000100020005".
					return string.Format("{0:X4}{1:X4}{2:X4}", NetworkNumber, CoordinatorNumber, NumberOnCoordinator);
				}
			}
		}

		/// <summary>
		/// IP-адреса
		/// </summary>
		public List<string> IPAddresses { get; private set; }
		
		/// <summary>
		/// Диапазоны ip-адресов
		/// </summary>
		public List<IPRange> IPRanges { get; private set; }

		/// <summary>
		/// MFTP-адрес
		/// </summary>
		public string MftpAddress { get; set; }

		/// <summary>
		/// DNS-имена
		/// </summary>
		public List<string> DnsNames { get; private set; }
		
		/// <summary>
		/// Номер сервера (координатора)
		/// </summary>
		private int CoordinatorNumber
		{
			get
			{
				if (IsCoordinator)
				{
					// Coordinators have no owning coordinator; NetworkAddress never reaches this
					// for them.
					throw new System.InvalidOperationException();
				}
				else
				{
					// An explicit CoordinatorNumberInternal wins; otherwise Coordinator must be
					// set and have NumberInsideNetwork, or this throws.
					return CoordinatorNumberInternal ?? Coordinator.NumberInsideNetwork.Value;
				}
			}
		}

		public int? CoordinatorNumberInternal { get; set; }
		
		/// <summary>
		/// Номер узла на координаторе
		/// </summary>
		public int? NumberOnCoordinator { get; set; }

		/// <summary>
		/// Номер узла внутри сети
		/// </summary>
		public int? NumberInsideNetwork { get; set; }

		/// <summary>
		/// Ссылка на данные типа Coordinator из списка
		/// </summary>
		public NetworkNodeData Coordinator { get; set; }

		/// <summary>
		/// Данные для межсетевого экрана узла
		/// </summary>
		public List<string> FirewallSettings { get; private set; }

		/// <summary>
		/// Технологические настройки координатора
		/// </summary>
		public string CoordinatorFirewallSettings { get; set; }

		/// <summary>
		/// Технологические настройки узла
		/// </summary>
		public string WorkstationFirewallSettings { get; set; }
		
		/// <summary>
		/// Настройки терминального режима
		/// </summary>
		public List<TerminalSetting> TerminalSettings { get; private set; }
		
		/// <summary>
		/// Данные DNS-сервера (IP-адрес)
		/// </summary>
		public NetworkNodeData ServerIPAddress { get; set; }

		/// <summary>
		/// Использовать DNS
		/// </summary>
		public bool UseDns { get; set; }
		
		#region Методы

		/// <summary>
		/// Получить сетевые настройки ПО для МЭ
		/// </summary>
		public IEnumerable<BaseFirewallSettings> GetFirewallSettings()
		{
			//Если это координатор или концевой узел, то получаем его настройки
			if (this.IsCoordinator || this.IsEndpoint)
			{
				// Coordinator-level settings come first in the sequence, ahead of the per-node
				// entries.
				if (this.CoordinatorFirewallSettings != null)
				{
					yield return FirewallSettingsFactory.CreateFromXml(this.CoordinatorFirewallSettings); 
				}
			}
				
			foreach(var firewallSetting in FirewallSettings.Select(x => FirewallSettingsFactory.CreateFromXml(x)))
			{
				// Enabled ФПСУ_IP4 entries are replaced by the workstation settings of the
				// ServerIPAddress node; with no ServerIPAddress the entry is dropped entirely.
				if (firewallSetting.FirewallType == FirewallType.RequestOnIPServer)
				{
					//и настройки для узла отключены, возвращаем их как есть
					if(!firewallSetting.UseFirewall)
					{
						yield return firewallSetting;
						continue;
					}
						
					//Настройки берутся у узла ServerIPAddress
					if (this.ServerIPAddress != null)
					{
						//если их нет, то инициализируем настройками по умолчанию для пункта ФПСУ_IP4
						if(this.ServerIPAddress.WorkstationFirewallSettings == null)
						{
							// No stored workstation settings on the server node means defaults for
							// a workstation with ФПСУ_IP4, enabled.
							yield return FirewallSettingsFactory.Create(Contracts.FirewallSettings.NodeType.Workstation,
								Contracts.FirewallSettings.FirewallType.RequestOnIPServer, true);
						}
						else
						{
							BaseFirewallSettings workstationFirewallSettings = FirewallSettingsFactory.CreateFromXml(this.ServerIPAddress.WorkstationFirewallSettings);
							// The configuration type stays the node's own, while all other values
							// come from the server node.
							workstationFirewallSettings.ConfigurationType = firewallSetting.ConfigurationType;
							yield return workstationFirewallSettings;
						}
					}
				}
				else
				{
					yield return firewallSetting;
				}
			}
		}

		/// <summary>
		/// Получить типы межсетевого экрана
		/// </summary>
		public IEnumerable<FirewallType> GetFirewallSettingsTypes()
		{
			//Если это координатор или концевой узел, то получаем тип его настроек
			if (this.IsCoordinator || this.IsEndpoint)
			{
				if (this.CoordinatorFirewallSettings != null)
				{
					yield return FirewallSettingsFactory.GetFirewallSettingsFirewallTypeParam(this.CoordinatorFirewallSettings);
				}
			}
			
			foreach(string firewallSetting in FirewallSettings)
			{
				// Must mirror GetFirewallSettings step for step, so both sequences stay the same
				// length and order; an enabled ФПСУ_IP4 entry without ServerIPAddress yields
				// nothing here too.
				FirewallType type = FirewallSettingsFactory.GetFirewallSettingsFirewallTypeParam (firewallSetting);
				if (type == FirewallType.RequestOnIPServer)
				{
					bool useFirewall = FirewallSettingsFactory.GetFirewallSettingsUseFirewallParam(firewallSetting);
					//и настройки для узла отключены, возвращаем тип как есть
					if(!useFirewall)
					{
						yield return type;
						continue;
					}
						
					//Настройки берутся у узла ServerIPAddress
					if (this.ServerIPAddress != null)
					{
						//если их нет, то используем тип по умолчанию ФПСУ_IP4
						if(this.ServerIPAddress.WorkstationFirewallSettings == null)
						{
							yield return Contracts.FirewallSettings.FirewallType.RequestOnIPServer;
						}
						else
						{
							// The returned type is read from the server node's settings, so it can
							// differ from ФПСУ_IP4.
							type = FirewallSettingsFactory.GetFirewallSettingsFirewallTypeParam(this.ServerIPAddress.WorkstationFirewallSettings);
							yield return type;
						}
					}
				}
				else
				{
					yield return type;
				}
			}
		}
		#endregion
    }
}
