using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.ConfigSettings;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Сущность Терминал
	/// </summary>
	public class Workstation : NetworkNode
	{
		/// <summary>
		/// Номер терминала на координаторе, если его еще не установили
		/// </summary>
		private const int NotInitializedNumberOnCoordinator = -1;

		private readonly ISet<FirewallSettings> settings = new HashSet<FirewallSettings>();
		private int numberOnCoordinator = NotInitializedNumberOnCoordinator;

		#region Constructors

		/// <summary>
		/// Ctor
		/// </summary>
		public Workstation()
			: this(null)
		{
		}

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="softwareUpdateType"></param>
		public Workstation(SoftwareUpdateType? softwareUpdateType)
			: base(softwareUpdateType)
		{
		}

		#endregion
		#region Public properties

		/// <summary>
		/// Координатор
		/// </summary>
		public virtual Coordinator Coordinator { get; protected set; }

		/// <summary>
		/// ИД координатора, к которому подключен терминал
		/// </summary>
		public virtual int CoordinatorId { get { return this.Coordinator == null ? 0 : this.Coordinator.Id; } }

		/// <summary>
		/// Номер координатора (внутри своей сети) к которому подключен терминал
		/// </summary>
		public virtual int CoordinatorNumber { get; set; }

		/// <summary>
		/// Координатор, который является сервером
		/// </summary>
		public virtual Coordinator IPAddressServer { get; protected set; }
		#endregion

		#region Реализация интерфейса ILinkableNetworkObject

		/// <summary>
		/// Перечень объектов сети, связанных с текущим.
		/// <para>Для терминала - координаторы и терминалы, подключенные к нему, а также координатор, к которому подключен текущий терминал</para>
		/// </summary>
		public override IEnumerable<LinkableNetworkObject> LinkedObjects
		{
			get { return this.LinkedNetworkNodes.Select(node => (LinkableNetworkObject)node); }
		}

		/// <summary>
		/// Сетевой адрес
		/// </summary>
		public override string NetworkAddress
		{
			// Each part is formatted as at least four uppercase hex digits. For network 1,
			// coordinator 2 and number 10, the address is "000100020000A". Before a number is
			// assigned, the -1 default formats as "FFFFFFFF", making that part eight digits long.
			get { return string.Format("{0:X4}{1:X4}{2:X4}", this.NetworkNumber, this.CoordinatorNumber, this.NumberOnCoordinator); }
		}

		/// <summary>
		/// Номер клиента на сервере
		/// </summary>
		public virtual int NumberOnCoordinator
		{
			get { return numberOnCoordinator; }
			set
			{
				if (value == numberOnCoordinator)
				{
					return;
				}

				// In the own network, a positive number can only be assigned once. The -1 default
				// can still be replaced. Setting the same value returns early at the check above,
				// so it never throws.
				if (numberOnCoordinator > 0 && Network.IsOwnNetwork)
				{
					throw new ArgumentException(Properties.Resources.WrongNumberOnCoordinator);
				}

				numberOnCoordinator = value;
			}
		}

		/// <summary>
		/// Коллекция настроек МСЭ для рабочей станции
		/// </summary>
		public virtual IEnumerable<FirewallSettings> Settings
		{
			get { return settings; }
		}
		#endregion

		#region Реализация интерфейса ITunnelIpHost

		/// <summary>
		/// Диапазоны туннельных ip адресов
		/// </summary>
		public override IEnumerable<TunnelIPRange> TunnelIPRanges
		{
			// Workstations hold no tunnel IP ranges. All tunnel range members throw.
			get { throw new InvalidOperationException(); }
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Добавить настройки МСЭ
		/// </summary>
		/// <param name="settings">Добавляемые настройки</param>
		/// <remarks>
		/// При создании новой настройки для обоих типов спрашивается инфо о порте на сервере и сохраняется в оба типа, 
		/// но при редактировании редактируется только один. В AddFirewallSettingsRange стоит ограничение, что нельзя создать только одну настройку
		/// </remarks>
		public virtual void AddFirewallSettingsRange(IEnumerable<FirewallSettings> settings)
		{
			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}

			var count = settings.Count();
			// A pair must hold one K0 and one K1 setting. Two settings of the same type are
			// rejected. Any count other than two skips this check.
			if (count == 2)	//проверка на то, что не пришел только один из типов - K0/K1 (такое быть не должно)
			{
				var k0Setting = settings.FirstOrDefault(item =>
					item.Settings.ConfigurationType == ConfigurationType.K0);
				var k1Setting = settings.FirstOrDefault(item =>
					item.Settings.ConfigurationType == ConfigurationType.K1);

				if (k0Setting == null || k1Setting == null)
				{
					throw new BusinessRuleException(Properties.Resources.GivenSettingsShouldContainSettingForK0AndK1);
				}
			}

			// If the incoming settings serialise to the same XML as the current ones, in any
			// order, nothing is replaced. This avoids removing and re-adding the same settings.
			if (count == this.settings.Count)
			{
				//дополнительная проверка на то, что пришли не те же самые настройки (в таком случае не стоит создавать новые настройки)
				var oldSettings = this.settings.Select(s =>
					FirewallSettingsFactory.WriteToXml(s.Settings)).OrderBy(s => s).ToArray();
				var newSettings = settings.Select(s =>
					FirewallSettingsFactory.WriteToXml(s.Settings)).OrderBy(s => s).ToArray();

				if (oldSettings.SequenceEqual(newSettings))
				{
					return;	//полагаем, что пользователь зашел в диалог и ничего не менял, поэтому старые настройки оставляем
				}
			}

			// Existing settings are always removed first, so the collection ends up holding
			// exactly the given items.
			ClearSettings();
			foreach (var item in settings)
			{
				AddFirewallSettings(item);
			}
		}

		/// <summary>
		/// Добавить диапазон туннельных ip адресов
		/// </summary>
		public override void AddTunnelIPRange(TunnelIPRange tunnelIPRange)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Удалить все настройки МСЭ
		/// </summary>
        public virtual void ClearSettings()
        {
            // ToList copies the settings because DeleteFirewallSettings removes items from the set
            // during the loop.
            foreach (var setting in Settings.ToList())
            {
                setting.EntityStateEntry.Add(setting, this, AssociationType.WorkstationFirewallSettings, RelationType.OneToOne,
                    DomainEventType.Deleted);
                DeleteFirewallSettings(setting);
            }
        }

		/// <summary>
		/// Возвращает типы общих справочников, которые необходимо сформировать для сохранения во временную папку
		/// </summary>
		/// <returns>Общие справочники</returns>
		public override List<DictionaryType> GetCommonDictionariesTypes()
		{
			var result = base.GetCommonDictionariesTypes();
			if (IsAppliedTaskRegistered(AppliedTaskNumber.InstallKcaUpdates) ||
				IsAppliedTaskRegistered(AppliedTaskNumber.SoftwareUpdateWithReboot))
			{
				result.Add(DictionaryType.Update);
			}

			return result;
		}

		/// <summary>
		/// Получить номер координатора внутри сети
		/// </summary>
		public override int GetCoordinatorNumber()
		{
			return CoordinatorNumber;
		}

		/// <summary>
		/// Получить настройки МСЭ
		/// </summary>
		public override IEnumerable<BaseFirewallSettings> GetFirewallSettings()
		{
			if (this.Settings == null)
			{
				yield break;
			}

			foreach (var setting in this.Settings.Select(item => item.Settings))
			{
				// Only K0 settings are adjusted. All other firewall types are returned as they
				// are.
				if (setting.FirewallType != FirewallType.RequestOnIPServer)
				{
					yield return setting;
					continue;
				}

				// A K0 setting with the firewall off is returned as it is, and the server's
				// settings are not used for it.
				if (!setting.UseFirewall)
				{
					yield return setting;
					continue;
				}

				if (IPAddressServer == null)
				{
					continue;
				}

				if (IPAddressServer.WorkstationFirewallSettings == null)
				{
					// If the server has no workstation settings, a coordinator K0 default with the
					// firewall on is used.
					yield return FirewallSettingsFactory.Create(NodeType.Coordinator, FirewallType.Coordinator, true);
				}
				else
				{
					// A copy is returned so that changing its ConfigurationType does not alter the
					// server's own settings.
					var serverSettings = FirewallSettingsFactory.GetCopy(IPAddressServer.WorkstationFirewallSettings.Settings);
					serverSettings.ConfigurationType = setting.ConfigurationType;
					yield return serverSettings;
				}
			}
		}

		/// <summary>
		/// Получить номер на координаторе
		/// </summary>
		public override int GetNumberOnCoordinator()
		{
			return NumberOnCoordinator;
		}

		/// <summary>
		/// Темплейт настроек рабочих станций
		/// </summary>
		/// <returns>Темплейт</returns>
		public virtual ConfigSettings GetTerminalSettings()
		{
			return this.ConfigSettings.FirstOrDefault(x => x.ConfigSettingsType == Contracts.Enumerations.ConfigSettingsType.ViPNetTerminal);
		}

		public override void RemoveLinksWithNetworkNode(NetworkNode networkNode, IEntityRepository repository, bool ignoreTecnicalLinkReasons = false, bool changeExportStatus = true)
		{
			// The link to the workstation's own coordinator cannot be removed here; it changes
			// only through SetCoordinator.
			if (this.Coordinator != null && networkNode.Id == this.Coordinator.Id)
			{
				throw new BusinessRuleException(Properties.Resources.CannotRemoveTechnicalOrAutoLink);
			}

			base.RemoveLinksWithNetworkNode(networkNode, repository, ignoreTecnicalLinkReasons, changeExportStatus);
		}

		/// <summary>
		/// Удалить диапазон туннельных ip адресов
		/// </summary>
		public override void RemoveTunnelIPRange(TunnelIPRange tunnelIPRange)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Установить координатор
		/// </summary>
		/// <param name="newCoordinator">Координатор</param>
		/// <param name="repository">Репозиторий</param>
		public virtual void SetCoordinator(Coordinator newCoordinator, IEntityRepository repository)
		{
			if (newCoordinator == null)
			{
				// Only a workstation outside the own network may be left without a coordinator.
				if (Network.IsOwnNetwork)
				{
					throw new BusinessRuleException(Properties.Resources.CoordinatorCannotBeNullExceptionMessage);
				}

				if (this.Coordinator != null)
				{
					this.Coordinator.RemoveWorkstation(this);
				}
				this.Coordinator = null;
				return;
			}

			// Setting the same coordinator again does nothing. This keeps numbers, links and
			// directory flags unchanged.
			if (this.Coordinator != null && this.Coordinator.Id == newCoordinator.Id)
			{
				// Защита от адового ада при работе с промежуточным справочником
				return;
			}

			// The coordinator must belong to the workstation's network. The check is skipped when
			// either network is unknown.
			if (Network != null && newCoordinator.Network != null && newCoordinator.Network.Id != Network.Id)
			{
				throw new BusinessRuleException(Properties.Resources.CoordinatorFromOtherNetworkExceptionMessage);
			}

			// These steps must run while Coordinator still refers to the old coordinator. The old
			// one is marked for a directory update and its link loses the ChangeExportStatus
			// reason. UpdatePreviousCoordinatorInformation also records the old numbers.
			UpdateDictionaryStatusOnCoordinatorSet(newCoordinator, repository);

            ChangeExportStatus(repository);
			UpdatePreviousCoordinatorInformation(newCoordinator, repository);
			
			// This runs before UpdateNumberOnCoordinator, so Coordinator still holds the old one.
			// An IP address server that was the old coordinator follows the workstation to the new
			// one.
			if (Network.IsOwnNetwork && this.Coordinator != null && IPAddressServer != null && Coordinator.Id == IPAddressServer.Id)
			{
				SetIPAddressServer(newCoordinator, repository);
			}

			UpdateNumberOnCoordinator(newCoordinator, repository);
		}

		/// <summary>
		/// Установить настройки МСЭ со значениями по умолчанию
		/// </summary>
		/// <param name="repository">Репозиторий</param>
		/// <param name="useFirewallSettings">Использовать МСЭ</param>
		public override void SetDefaultFirewallSettings(IEntityRepository repository, bool useFirewallSettings = true)
		{
			// Default settings use ConfigurationType None, so SetFirewallSettingsInner keeps this
			// one setting alone.
			var setting = new FirewallSettings();
			var settings = FirewallSettingsFactory.Create(NodeType.Workstation, FirewallType.RequestOnIPServer,
				useFirewallSettings);
			settings.ConfigurationType = ConfigurationType.Any;
			setting.SetSettings(settings, this, repository);

			SetFirewallSettingsInner(setting, repository);
		}

		/// <summary>
		/// Установить настройки МСЭ
		/// </summary>
		/// <param name="settings">Настройки МСЭ</param>
		/// <param name="repository">Репозиторий</param>
		/// <param name="forWorkstations">Задать настройку рабочей станции</param>
		public override void SetFirewallSettings(BaseFirewallSettings settings, IEntityRepository repository,
			bool forWorkstations = false)
		{
			var setting = new FirewallSettings();
			setting.SetSettings(settings, this, repository);

			SetFirewallSettingsInner(setting, repository);
		}

		/// <summary>
		/// Установить сервер, к которому подключен терминал
		/// </summary>
		/// <param name="server"></param>
		/// <param name="repository"></param>
		public virtual void SetIPAddressServer(Coordinator server, IEntityRepository repository)
		{
			// A null server clears it, which is allowed only outside the own network.
			if (server == null && Network.IsOwnNetwork)
			{
				throw new BusinessRuleException(Properties.Resources.IPServerAddressValueCannotBeNull);
			}

			if (IPAddressServer != null && server != null && IPAddressServer.Id == server.Id)
			{
				// Защита от адового ада при работе с промежуточным справочником
				return;
			}

			if (Network != null && server != null && server.Network.Id != Network.Id)
			{
				throw new BusinessRuleException(Properties.Resources.ClientAndIPServerShouldBelongToOneNetwork);
			}

			// The WorkstationFirewallSettings reason is taken off the link to the old server. The
			// link object itself is left for its other reasons.
			if (IPAddressServer != null)
			{
				var link = repository.GetNetworkNodeLink(this, IPAddressServer);
				if (link != null)
				{
					link.RemoveReasonForTechnicalLink(TechnicalLinkReasons.FirewallSettings);
				}

				IPAddressServer.RemoveWorkstationFromServerIpAddresses(this);
			}

			// The technical link to the server is kept only in the own network. It is created if
			// missing.
			if (server != null && Network.IsOwnNetwork)
			{
				var link = repository.GetNetworkNodeLink(this, server) ?? CreateLinkWithNetworkNode(server, repository);

				link.AddReasonForTechnicalLink(TechnicalLinkReasons.FirewallSettings);
			}

			IPAddressServer = server;
			if (server != null)
			{
				server.AddWorkstationToServerIpAddresses(this);
			}

			// Every change of server marks this node for a directory update.
			RequiresDictionaryUpdate();
		}

		/// <summary>
		/// Установка списка диапазонов туннельных ip адресов
		/// </summary>
		public override void SetTunnelIPRanges(IEnumerable<TunnelIPRange> newRanges, IEntityRepository repository)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Валидация коллекции туннельных ip адресов
		/// </summary>
		public override void ValidateTunnelIpRanges(IEnumerable<TunnelIPRange> ranges)
		{
			throw new InvalidOperationException();
		}

		#endregion

		protected internal virtual void SetFirewallSettingsInner(FirewallSettings newSettings, IEntityRepository repository)
		{
			if (newSettings.Settings == null)
			{
				throw new ArgumentException(Properties.Resources.FirewallSettingsObjectNotInitialized, "newSettings");
			}

			//Если ни какие правила не применяются (отключены все), то делаем обе настройки выключенными
			if (newSettings.Settings.ConfigurationType == ConfigurationType.Any)
			{
				ClearSettings();
				AddFirewallSettings(newSettings);
				return;
			}

			// For K0 or K1, the opposite type is kept from the current settings. If it is absent,
			// a default with the firewall on is created for it. The result is always one K0 and
			// one K1 setting.
			var secondConfigType = newSettings.Settings.ConfigurationType == ConfigurationType.K0
				? ConfigurationType.K1
				: ConfigurationType.K0;

			//если задействуется только БМ, то надо зануллить второй тип
			var secondSetting =
				Settings.FirstOrDefault(item => item.Settings.ConfigurationType == secondConfigType)
				?? CreateDefaultFirewallSettingsWithConfiguration(secondConfigType, repository);

			// The second setting is looked up before clearing, because ClearSettings empties the
			// collection it is read from.
			ClearSettings();

			AddFirewallSettings(newSettings);
			AddFirewallSettings(secondSetting);
		}

		protected override bool ChangeTemplateForRemovedNetworkNode(Template template)
		{
			return false;
		}

		protected override void CheckNameUniquenessProtected(string name, IEntityRepository repository)
		{
			if (repository.SuchNetworkNodeOrNetworkGroupExists(name, Id, Network.Id))
			{
				throw new NameNotUniqueException(Properties.Resources.NodeOrNodeGroupWithNameAlreadyExists);
			}
		}

		protected override void OnConfigSettingsChanging(ConfigSettings currentConfigSettings, IConfigSettingsWrapper newConfigSettings)
		{
			// Assigning Terminal settings where there were none always triggers an update.
			if (currentConfigSettings == null && newConfigSettings.ConfigSettingsType == Contracts.Enumerations.ConfigSettingsType.ViPNetTerminal)
			{
				RequiresDictionaryUpdate();
				return;
			}

			var settingsXml = newConfigSettings.SaveToXml();
			// Replacing Terminal settings triggers an update only when the XML differs.
			if (currentConfigSettings != null && currentConfigSettings.ConfigSettingsType == Contracts.Enumerations.ConfigSettingsType.ViPNetTerminal && settingsXml != currentConfigSettings.Settings)
			{
				RequiresDictionaryUpdate();
			}
		}

		protected override void OnRemoving(IEntityRepository repository)
		{
			// In the own network, a workstation with a registered SoftwareUpdateWithReboot task
			// cannot be deleted.
			if (Network.IsOwnNetwork)
			{
				var appliedTask = AppliedTasks.SingleOrDefault(task => task.Code == AppliedTaskNumber.SoftwareUpdateWithReboot);
				if (appliedTask != null)
				{
					throw new BusinessRuleException(Properties.Resources.CannotDeleteWorkstationWithRegisteredWinNccTask);
				}

				//В случае, когда мы не удаляем нашу сеть, не требуется прерывать удаление рабочей станции из-за того что она является владельцем обновления,
				//ибо при удалении сети обновления все равно затираются.
			}

			// The workstation is detached from its coordinator and its IP server before base
			// removal.
			if (this.Coordinator != null)
			{
				this.Coordinator.RemoveWorkstation(this);
				this.Coordinator = null;
			}

			if (IPAddressServer != null)
			{
				IPAddressServer.RemoveWorkstationFromServerIpAddresses(this);
			}

			base.OnRemoving(repository);
		}

		private void AddFirewallSettings(FirewallSettings settings)
		{
			this.settings.Add(settings);
			settings.EntityStateEntry.Add(settings, this, AssociationType.WorkstationFirewallSettings, RelationType.OneToOne,
				DomainEventType.Added);
			EntityStateEntry.Add(this, settings, AssociationType.WorkstationFirewallSettings, RelationType.OneToOne,
				DomainEventType.Added);
		}

		/// <summary>
		/// Нужно ли создавать новый ВсеСС ID
		/// </summary>
		/// <param name="previousCoordinator"> Координатор до перемещения </param>
		/// <param name="numOnCoordinator"> Номер узла на предыдущем координаторе </param>
		private bool CheckIfShouldAssignNewWsId(Coordinator previousCoordinator, int numOnCoordinator)
		{
			if (IsChangingCoordinatorForWorkstation(previousCoordinator, numOnCoordinator)
				|| IsCreatingNewWorkstation(previousCoordinator, numOnCoordinator))
			{
				return true;
			}

			if (IsConverting(previousCoordinator, numOnCoordinator))
			{
				return false;
			}

			// Only a previous coordinator combined with a -1 number reaches this line.
			throw new BusinessRuleException(Lantevan.WinNcc.Edm.Properties.Resources.UnexpectedErrorOnClientCreation);
		}

		private FirewallSettings CreateDefaultFirewallSettingsWithConfiguration(
			ConfigurationType configType, IEntityRepository repository)
		{
			var result = new FirewallSettings();
			var settings = FirewallSettingsFactory.Create(NodeType.Workstation,
				FirewallType.RequestOnIPServer, true);
			settings.ConfigurationType = configType;
			result.SetSettings(settings, this, repository);

			return result;
		}

		private void DeleteFirewallSettings(FirewallSettings settings)
		{
			var removed = this.settings.Remove(settings);
			if (removed)
			{
				EntityStateEntry.Add(this, settings, AssociationType.WorkstationFirewallSettings, RelationType.OneToOne,
					DomainEventType.Deleted);
			}
		}

		private bool IsChangingCoordinatorForWorkstation(Coordinator previousCoordinator, int numOnCoordinator)
		{
			return previousCoordinator != null && numOnCoordinator != NotInitializedNumberOnCoordinator;
		}

		private bool IsConverting(Coordinator previousCoordinator, int numOnCoordinator)
		{
			return previousCoordinator == null && numOnCoordinator != NotInitializedNumberOnCoordinator;
		}

		private bool IsCreatingNewWorkstation(Coordinator previousCoordinator, int numOnCoordinator)
		{
			return previousCoordinator == null && numOnCoordinator == NotInitializedNumberOnCoordinator;
		}

		private void UpdateDictionaryStatusOnCoordinatorSet(Coordinator newCoordinator, IEntityRepository repository)
		{
			// До смены координатора требуется обновить старый
			if (this.Coordinator != null)
			{
				this.Coordinator.RequiresDictionaryUpdate();

				 var link = repository.GetNetworkNodeLink(this, this.Coordinator);
				if (link != null)
				{
					link.RemoveReasonForTechnicalLink(TechnicalLinkReasons.ClientToCoordinator);
				}
			}

			newCoordinator.RequiresDictionaryUpdate();
			((IEntityWithUpdateKeyInfoStateLogic2)this).UpdateKeyInfoState(repository);
		}

		private void UpdateNumberOnCoordinator(Coordinator newCoordinator, IEntityRepository repository)
		{
			// The decision is taken before Coordinator is replaced: it depends on the previous
			// coordinator and the current number. For example, null and -1 means a new
			// workstation, which gets a new number. A previous coordinator and 7 means a move,
			// which also gets a new number. Null and 7 means a conversion, which keeps 7.
			var shouldAssignNewWsId = CheckIfShouldAssignNewWsId(this.Coordinator, numberOnCoordinator);

			if (this.Coordinator != null)
			{
				this.Coordinator.RemoveWorkstation(this);
			}

			this.Coordinator = newCoordinator;
			CoordinatorNumber = newCoordinator.NumberInsideNetwork;
			newCoordinator.AddWorkstation(this);

			if (shouldAssignNewWsId)
			{
				var newNumber = this.Coordinator.GetNextNumberOnCoordinator(repository);
				// Writes the field directly, not the property. The property setter throws in the
				// own network once a positive number is already set, so a move would fail if it
				// went through the setter.
				numberOnCoordinator = newNumber;
			}

			if (Network != null && Network.IsOwnNetwork)
			{
                // The link to the new coordinator carries the ChangeExportStatus reason. That
                // reason is removed again on the next coordinator change.
                CreateLinkWithNetworkNode(newCoordinator, repository, TechnicalLinkReasons.ClientToCoordinator);
			}
		}

		private void UpdatePreviousCoordinatorInformation(Coordinator newCoordinator, IEntityRepository repository)
		{
			// The previous position is tracked only in the own network, and only when there was a
			// coordinator.
			if (this.Coordinator == null || !Network.IsOwnNetwork) return;

			var info = repository.GetById<PreviousCoordinator>(Id);
			// The first move records the old coordinator number and the old number. Later moves
			// update that record instead of adding a new one.
			if (this.Coordinator.Id != newCoordinator.Id && info == null)
			{
				info = new PreviousCoordinator(this, CoordinatorNumber, NumberOnCoordinator);
				repository.Save(info);
			}
			else if (info != null)
			{
				info.UpdateOnRepeatedChange(newCoordinator, repository);
			}
		}
	}
}
