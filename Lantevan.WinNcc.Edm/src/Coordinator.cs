/*
 * Models a coordinator network node and keeps its related data consistent: interserver channels to
 * other coordinators, its own firewall settings and those for its workstations, its tunnel count,
 * its number inside the network, and its links to workstations and endpoints. Association changes
 * are reported through EntityStateEntry.Add. Lookups and saves go through the IEntityRepository
 * passed into each method that needs them. Interserver channels are stored on both sides, in one
 * of two sets chosen by comparing Ids, and creation and removal update both coordinators. Changes
 * to IP addresses, DNS names or coordinator firewall settings mark the coordinator's
 * connection-server clients for a dictionary update. OnRemoving clears references to this
 * coordinator held by gateways, networks, workstations, endpoints and firewall settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.ConfigSettings;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Класс, представляющий собой координатор.
    /// </summary>
    public class Coordinator : NetworkNode
    {
        /// <summary>
        /// Holds channel partners whose Id is lower than this coordinator's Id. HashSet.Add returns
        /// false on a duplicate, and AddCoordinatorToInterserverChannels relies on that to register
        /// the association only once.
        /// </summary>
        private readonly ISet<Coordinator> interserverChannels1 = new HashSet<Coordinator>();
        /// <summary>
        /// Holds channel partners whose Id is higher than this coordinator's Id. For coordinators
        /// with Ids 3 and 7, the one with Id 3 keeps the other here, and the one with Id 7 keeps Id
        /// 3 in its first set.
        /// </summary>
        private readonly ISet<Coordinator> interserverChannels2 = new HashSet<Coordinator>();
        /// <summary>
        /// -1 marks a number that has not been assigned yet. SetNumberInsideNetwork only guards
        /// values above zero, so while the number is -1 or 0 any new number is accepted.
        /// </summary>
        private int numberInsideNetwork = -1;
        /// <summary>
        /// Backing field, so that the protected setter can report the association each time a value
        /// is assigned.
        /// </summary>
        private FirewallSettings coordinatorFirewallSettings;

        /// <summary>
        /// Конструктор по умолчанию для сущности координатора.
        /// </summary>
        public Coordinator()
            : this(null)
        {            
        }

        /// <summary>
        /// Внутренний конструктор для сущности координатора.
        /// </summary>
        /// <param name="softwareUpdateType">Тип обновления координатора.</param>
        internal Coordinator(SoftwareUpdateType? softwareUpdateType)
            : base(softwareUpdateType)
        {
        }

        /// <summary>
        /// Получает параметры межсетевого экрана.
        /// </summary>
        public virtual FirewallSettings CoordinatorFirewallSettings 
        {
            // Returns the stored instance and may be null until SetDefaultFirewallSettings or
            // SetCoordinatorFirewallSettings has run. GetFirewallSettings checks for null before
            // using it.
            get
            {
                return coordinatorFirewallSettings;
            }

            protected set
            {
                // Reports the association on every assignment, even when the same instance is
                // assigned again, as SetDefaultCoordinatorFirewallSettings does through `?? new
                // FirewallSettings()`.
                coordinatorFirewallSettings = value;
                EntityStateEntry.Add(this, value, AssociationType.CoordinatorFirewallSettings);
            }
        }

        /// <summary>
        /// Получает все межсерверные каналы.
        /// </summary>
        public virtual IEnumerable<Coordinator> InterserverChannels
        {
            // Builds a fresh list on each call, so changing the result does not touch either set.
            // Contains and Any checks elsewhere in this class go through this combined view.
            get
            {
                // Sets the capacity to the combined count so that the two AddRange calls do not
                // have to grow the list.
                List<Coordinator> list = new List<Coordinator>(InterserverChannels1.Count + InterserverChannels2.Count);
                list.AddRange(InterserverChannels1);
                list.AddRange(InterserverChannels2);
                return list;
            }
        }

        /// <summary>
        /// Получает межсерверные каналы с координаторами, id которых меньше id этого координатора.
        /// </summary>
        public virtual ISet<Coordinator> InterserverChannels1 => interserverChannels1;

        /// <summary>
        /// Получает межсерверные каналы с координаторами, id которых больше id этого координатора.
        /// </summary>
        public virtual ISet<Coordinator> InterserverChannels2 => interserverChannels2;

        /// <summary>
        /// Получает или задает свойство, значение которого равно true, если координатор является шлюзом.
        /// </summary>
        public virtual bool IsGateway { get; set; }

        /// <summary>
        /// Gets linked objects of coordinator.
        /// </summary>
        public override IEnumerable<LinkableNetworkObject> LinkedObjects => LinkedNetworkNodes.Select(node => (LinkableNetworkObject)node);

        /// <summary>
        /// Получает сетевую адресацию для узла типа координатор.
        /// </summary>
        /// <returns>Сетевая адресация для координатора.</returns>
        public override string NetworkAddress => $"{NetworkNumber:X4}{NumberInsideNetwork:X4}{0:X4}";

        /// <summary>
        /// Получает или задает номер внутри сети
        /// </summary>
        public virtual int NumberInsideNetwork
        {
            // Also gives the middle four hex digits of NetworkAddress. For example, network 1 with
            // number 5 formats as 000100050000. The unassigned value -1 formats as FFFFFFFF under
            // X4, because negative ints print as eight two's-complement digits.
            get
            {
                return numberInsideNetwork;
            }

            set
            {
                numberInsideNetwork = value;
            }
        }

        /// <summary>
        /// Получает или задает количество туннелей для координатора.
        /// </summary>
        public virtual int TunnelsCount { get; set; }

        /// <summary>
        /// Получает параметры межсетевого экрана для <see cref="Workstation"/>, взаимодействующих с этим координатором.
        /// </summary>
        public virtual FirewallSettings WorkstationFirewallSettings { get; protected set; }

        /// <summary>
        /// Adds related endpoint to coordinator.
        /// </summary>
        /// <param name="endpoint">Endpoint which should be added back.</param>
        public virtual void AddEndpoint(Endpoint endpoint)
        {
            // Only reports the association from the coordinator side. Unlike AddWorkstation, no
            // reverse entry is added.
            EntityStateEntry.Add(this, endpoint, AssociationType.CoordinatorWithEndpoint);
        }

        /// <summary>
        /// Adds workstation to coordinator.
        /// </summary>
        /// <param name="workstation">Workstation instance.</param>
        public virtual void AddWorkstation(Workstation workstation)
        {
            // Adds entries in both directions, so the workstation side and the coordinator side
            // are both reported. RemoveWorkstation mirrors this pair with Deleted events.
            EntityStateEntry.Add(this, workstation, AssociationType.CoordinatorWithWorkstation);
            EntityStateEntry.Add(workstation, this, AssociationType.CoordinatorWithWorkstation);
        }

        /// <summary>
        /// Добавляет рабочую станцию в коллекцию рабочих станций, для которых этот координатор является сервером интернет протоколов.
        /// </summary>
        /// <param name="workstation">Рабочая станция, добавляемая в коллекцию.</param>
        public virtual void AddWorkstationToServerIpAddresses(Workstation workstation)
        {
            // Reports that this coordinator serves IP addresses for the workstation.
            // RemoveWorkstationFromServerIpAddresses mirrors this with a Deleted event.
            EntityStateEntry.Add(this, workstation, AssociationType.WorkstationIPCoordinator);
        }

        /// <summary>
        /// Создаёт межсерверный канал между этим координатором и указанным.
        /// </summary>
        /// <param name="coordinator">Второй координатор в канале.</param>
        /// <param name="repository">Репозиторий сущностей.</param>
        /// <param name="technicalLinkReasons">Причины, по которым создается или обновляется техническая связь, определяющие эту.</param>
        public virtual void CreateInterserverChannel(
            Coordinator coordinator,
            IEntityRepository repository,
            TechnicalLinkReasons technicalLinkReasons = TechnicalLinkReasons.InterserverChannel)
        {
            // Does the checks and the linking. The dictionary update below is requested
            // afterwards, even when the inner method returned early on a null partner, an existing
            // channel or a missing own network.
            CreateInterserverChannelWithoutDictionaryUpdate(coordinator, repository, technicalLinkReasons);
            // Marks every coordinator of the own network for a dictionary update. Callers that
            // create several channels can use the WithoutDictionaryUpdate variant and request this
            // once at the end.
            repository.AllCoordinatorsInOwnNetworkRequireDictionaryUpdate();
        }

        /// <summary>
        /// Creates interserver channel without dictionary update.
        /// </summary>
        /// <param name="coordinator">Second coordinator.</param>
        /// <param name="repository">Entity repository instance.</param>
        /// <param name="technicalLinkReasons">Причины, по которым создается или обновляется техническая связь, определяющие эту.</param>
        public virtual void CreateInterserverChannelWithoutDictionaryUpdate(
            Coordinator coordinator,
            IEntityRepository repository,
            TechnicalLinkReasons technicalLinkReasons = TechnicalLinkReasons.InterserverChannel)
        {
            // A null partner, or a channel already present in the repository, ends the call
            // silently. This check runs before the self-channel check, so a null partner never
            // reaches coordinator.Id.
            if (coordinator == null || repository.InterserverChannelExists(Id, coordinator.Id))
            {
                return;
            }

            // Only reached for a partner that has no channel yet. Pairing a coordinator with
            // itself is rejected with an exception rather than being ignored.
            if (Id == coordinator.Id)
            {
                throw new BusinessRuleException(Resources.CoordinatorCannotCreateChannelWithHimselfExceptionMessage);
            }

            // Without an own network in the repository, nothing is created and no error is raised.
            var ownNetwork = repository.GetOwnNetwork();
            if (ownNetwork == null)
            {
                return;
            }

            // Between two own-network coordinators, no gateway is needed. If either side belongs
            // to a foreign network, GatewayExists must confirm the gateway pair, or the call
            // throws.
            if (!Network.IsOwnNetwork || !coordinator.Network.IsOwnNetwork)
            {
                if (!GatewayExists(this, coordinator))
                {
                    var message = Resources.CannotCreateChannelWithoutGatewayMessage;
                    throw new InterseverChannelConversionException(message);
                }
            }

            // Each side files the other by Id comparison. The order of these two calls does not
            // matter, because each call only touches its own sets and reports the association.
            AddCoordinatorToInterserverChannels(coordinator);
            coordinator.AddCoordinatorToInterserverChannels(this);

            // Creates the node link last, tagged with technicalLinkReasons, after both channel
            // sets hold the pair.
            CreateLinkWithNetworkNode(coordinator, repository, technicalLinkReasons);
        }

        /// <summary>
        /// Получает список типов общих словарей.
        /// </summary>
        /// <returns>Список типов общих словарей.</returns>
        public override List<DictionaryType> GetCommonDictionariesTypes()
        {
            // Starts from the base dictionary list. NodeXnw is always appended, and drametecXml
            // only when CheckRegistrationInIG10 finds one of its listed applied tasks registered.
            var types = base.GetCommonDictionariesTypes();
            types.Add(DictionaryType.NodeXnw);
            if (CheckRegistrationInIG10())
            {
                types.Add(DictionaryType.drametecXml);
            }

            return types;
        }

        /// <summary>
        /// Получает номер координатора, к которому относится данный узел.
        /// </summary>
        /// <returns>Номер координатора, к которому относится данный узел.</returns>
        public override int GetCoordinatorNumber()
        {
            // A coordinator reports its own number inside the network as its coordinator number.
            return NumberInsideNetwork;
        }

        /// <summary>
        /// Gets firewall settings for the node.
        /// </summary>
        /// <returns>Firewall settings.</returns>
        public override IEnumerable<BaseFirewallSettings> GetFirewallSettings()
        {
            // Yields at most one element, and nothing when coordinator firewall settings have not
            // been assigned yet. Workstation firewall settings are not included.
            if (CoordinatorFirewallSettings != null)
            {
                yield return CoordinatorFirewallSettings.Settings;
            }
        }

        /// <summary>
        /// Gets number of node inside coordinator.
        /// </summary>
        /// <returns>Zero because for coordinator number is always zero.</returns>
        public override int GetNumberOnCoordinator()
        {
            // The coordinator itself holds number 0 on the coordinator. Endpoint numbers come from
            // GetNextNumberOnCoordinator, which starts above the current maximum.
            return 0;
        }

        /// <summary>
        /// Removes related endpoint from coordinator.
        /// </summary>
        /// <param name="endpoint">Endpoint which should be removed.</param>
        public virtual void RemoveEndpoint(Endpoint endpoint)
        {
            // Reports the endpoint association as Deleted. It is the counterpart of AddEndpoint
            // and is also one-sided.
            EntityStateEntry.Add(this, endpoint, AssociationType.CoordinatorWithEndpoint, RelationType.ManyToOne, DomainEventType.Deleted);
        }

        /// <summary>
        /// Removes interserver channel between two coordinators.
        /// </summary>
        /// <param name="coordinator">Coordinator interserver channel which should be removed.</param>
        /// <param name="entityRepository">Entity repository.</param>
        public virtual void RemoveInterserverChannel(Coordinator coordinator, IEntityRepository entityRepository)
        {
            // The next three checks each end the call silently: a null partner, a partner that is
            // not in either channel set, and a pair where both coordinators belong to foreign
            // networks.
            if (coordinator == null)
            {
                return;
            }

            if (InterserverChannels.Contains(coordinator) == false)
            {
                return;
            }

            if (Network.IsOwnNetwork == false && coordinator.Network.IsOwnNetwork == false)
            {
                return;
            }

            // Past the previous check, at least one side belongs to the own network. A channel
            // that the gateway pair depends on cannot be removed and throws instead.
            if (Network.IsOwnNetwork || coordinator.Network.IsOwnNetwork)
            {
                if (GatewayExists(this, coordinator))
                {
                    throw new BusinessRuleException(Resources.CannotRemoveChannelWhenGatewayExistsMessage);
                }
            }

            // Strips the InterserverChannel reason from the node link first. Then both
            // coordinators drop each other from their sets, each reporting a Deleted association
            // for its own side.
            UpdateTechnicalReasonForLinkWhenInterserverChannelRemoved(coordinator, entityRepository);
            RemoveCoordinatorFromInterserverChannels(coordinator);
            coordinator.RemoveCoordinatorFromInterserverChannels(this);

            // Unlike the create path, no variant skips this. Every own-network coordinator is
            // marked for a dictionary update after each removal.
            entityRepository.AllCoordinatorsInOwnNetworkRequireDictionaryUpdate();
        }

        /// <inheritdoc/>
        public override void RemoveLinksWithNetworkNode(
            NetworkNode networkNode,
            IEntityRepository entityRepository,
            bool ignoreTechnicalReasons = false,
            bool changeExportStatus = true)
        {
            // Refuses to drop links that exist because of an interserver channel, a workstation
            // served by this coordinator, or an endpoint on it. These have to be dissolved through
            // their own methods before base.RemoveLinksWithNetworkNode can run.
            if (networkNode is Coordinator coordinator && InterserverChannels.Contains(coordinator))
            {
                throw new BusinessRuleException(Resources.CannotRemoveTechnicalOrAutoLink);
            }

            if (networkNode is Workstation workstation && workstation.Coordinator == this)
            {
                throw new BusinessRuleException(Resources.CannotRemoveTechnicalOrAutoLink);
            }

            if (networkNode is Endpoint endpoint && endpoint.Coordinator == this)
            {
                throw new BusinessRuleException(Resources.CannotRemoveTechnicalOrAutoLink);
            }

            base.RemoveLinksWithNetworkNode(networkNode, entityRepository, ignoreTechnicalReasons, changeExportStatus);
        }

        /// <summary>
        /// Removes workstation from coordinator.
        /// </summary>
        /// <param name="workstation">Workstation which should be removed from coordinator.</param>
        public virtual void RemoveWorkstation(Workstation workstation)
        {
            EntityStateEntry.Add(this, workstation, AssociationType.CoordinatorWithWorkstation, RelationType.ManyToOne, DomainEventType.Deleted);
            EntityStateEntry.Add(workstation, this, AssociationType.CoordinatorWithWorkstation, RelationType.ManyToOne, DomainEventType.Deleted);
        }

        /// <summary>
        /// Удаляет рабочую станцию из коллекции рабочих станций, для которых этот координатор является сервером интернет протоколов.
        /// </summary>
        /// <param name="workstation">Рабочая станция, удаляемая из коллекции.</param>
        public virtual void RemoveWorkstationFromServerIpAddresses(Workstation workstation)
        {
            EntityStateEntry.Add(this, workstation, AssociationType.WorkstationIPCoordinator, RelationType.ManyToOne, DomainEventType.Deleted);
        }

        /// <summary>
        /// Задает параметры межсетевого экрана для координатора.
        /// </summary>
        /// <param name="firewallSettings">Параметры межсетевого экрана.</param>
        /// <param name="repository">Репозиторий сущностей.</param>
        public virtual void SetCoordinatorFirewallSettings(FirewallSettings firewallSettings, IEntityRepository repository)
        {
            // object.Equals returns true for the same reference or when both are null, so passing
            // the current settings again is a no-op. A null argument is ignored and never clears
            // the settings.
            if (firewallSettings == null || Equals(CoordinatorFirewallSettings, firewallSettings))
            {
                // Ничего не изменилось.
                return;
            }

            // Assigning through the property setter reports the association. Save then persists
            // the settings, and only after that are the connection-server clients marked for a
            // dictionary update.
            CoordinatorFirewallSettings = firewallSettings;
            repository.Save(CoordinatorFirewallSettings);

            UpdateClientsOfCoordinatorWhoUsesThisConnectionServer(repository);
        }

        /// <inheritdoc/>
        public override void SetDefaultFirewallSettings(IEntityRepository repository, bool useFirewallSettings = true)
        {
            // Sets the coordinator's own settings first and then those for its workstations. Both
            // are created if missing and saved through the repository.
            SetDefaultCoordinatorFirewallSettings(repository, useFirewallSettings);
            SetDefaultWorkstationFirewallSettings(repository, useFirewallSettings);
        }

        /// <summary>
        /// Sets dns names from collection for current coordinator using entity repository.
        /// </summary>
        /// <param name="newDnsNames">New dns names.</param>
        /// <param name="entityRepository">Entity repository.</param>
        public override void SetDnsNames(IEnumerable<DnsName> newDnsNames, IEntityRepository entityRepository)
        {
            base.SetDnsNames(newDnsNames, entityRepository);
            // Clients are only marked when DNS is in use. New DNS names on a coordinator that does
            // not use DNS do not trigger a dictionary update.
            if (UseDns)
            {
                UpdateClientsOfCoordinatorWhoUsesThisConnectionServer(entityRepository);
            }
        }

        /// <inheritdoc/>
        public override void SetFirewallSettings(
            BaseFirewallSettings settings,
            IEntityRepository repository,
            bool forWorkstations = false)
        {
            // Picks which of the two FirewallSettings instances receives the settings. The
            // instance is not created here, so it must already exist, for example from
            // SetDefaultFirewallSettings.
            FirewallSettings firewallSettings = forWorkstations ? WorkstationFirewallSettings : CoordinatorFirewallSettings;
            firewallSettings.SetSettings(settings, this, repository);
        }

        /// <summary>
        /// Sets ip addresses from collection for current coordinator using entity repository.
        /// </summary>
        /// <param name="newIpAddresses">New ip addresses.</param>
        /// <param name="repository">Entity repository.</param>
        public override void SetIpAddresses(IEnumerable<OwnIPAddress> newIpAddresses, IEntityRepository repository)
        {
            // A null collection leaves addresses unchanged and skips the client update. An empty
            // collection is passed on to the base method.
            if (newIpAddresses == null)
            {
                return;
            }

            base.SetIpAddresses(newIpAddresses, repository);
            UpdateClientsOfCoordinatorWhoUsesThisConnectionServer(repository);
        }

        /// <summary>
        /// Sets number of coordinator inside network.
        /// </summary>
        /// <param name="numberInsideNetwork">Number of coordinator inside network.</param>
        public virtual void SetNumberInsideNetwork(int numberInsideNetwork)
        {
            // Once a positive number is assigned, only the same number may be set again. For
            // example, with number 5, setting 5 passes and setting 6 throws. With -1 or 0, any
            // value is accepted.
            if (NumberInsideNetwork > 0 && NumberInsideNetwork != numberInsideNetwork)
            {
                throw new BusinessRuleException(Resources.WrongInnerNetworkIdentifierMessage);
            }

            NumberInsideNetwork = numberInsideNetwork;
        }

        /// <summary>
        /// Sets number of tunnels for current coordinator using entity repository.
        /// </summary>
        /// <param name="tunnelsCount">Count of tunnels.</param>
        /// <param name="licenseContainer">License container.</param>
        /// <param name="repository">Entity repository.</param>
        public virtual void SetTunnelsCount(int tunnelsCount, ILicenseContainer licenseContainer, IEntityRepository repository)
        {
            // An unchanged count returns before any license or registration check.
            if (tunnelsCount == TunnelsCount)
            {
                return;
            }

            // Any change is refused while the node is registered in the applied task group with
            // number 20.
            if (repository.IsNetworkNodeRegisteredInAppliedTaskGroup(Id, 20))
            {
                throw new LicenseException(Resources.RegisteredInAppliedTaskHw);
            }

            // Only increases in the own network are checked against the license. The limit is the
            // licensed count minus the repository's not-fixed tunnels plus this coordinator's
            // current count. For example, with a license of 100, 60 not fixed and 10 current, the
            // limit is 50: 50 passes and 51 throws. Decreases skip the check.
            if (Network.IsOwnNetwork
                && tunnelsCount >= TunnelsCount
                && tunnelsCount > licenseContainer.LicenseInfo.NetworkObjects.TunnelsCount
                                 - repository.GetAmountOfNotFixedTunnels()
                                 + TunnelsCount)
            {
                throw new LicenseException(Resources.TunnelsCountExceedLicense);
            }

            // Own-network counts are capped at 65535 after the license check. Foreign-network
            // counts are stored as given, without a license check or a cap.
            if (Network.IsOwnNetwork)
            {
                TunnelsCount = Math.Min(65535, tunnelsCount);
            }
            else
            {
                TunnelsCount = tunnelsCount;
            }
        }

        /// <inheritdoc/>
        public override void SetUseDns(bool useDns, IEntityRepository entityRepository)
        {
            base.SetUseDns(useDns, entityRepository);
            // Clients are marked only when DNS names exist, whichever value useDns now has,
            // because DNS on or off matters only if there are names to resolve.
            if (DnsNames.Any())
            {
                UpdateClientsOfCoordinatorWhoUsesThisConnectionServer(entityRepository);
            }
        }

        /// <summary>
        /// Задает параметры межсетевого экрана для <see cref="Workstation"/>, взаимодействующих с этим координатором.
        /// </summary>
        /// <param name="firewallSettings">Параметры межсетевого экрана.</param>
        /// <param name="repository">Репозиторий сущностей.</param>
        public virtual void SetWorkstationFirewallSettings(FirewallSettings firewallSettings, IEntityRepository repository)
        {
            // Same no-change rule as SetCoordinatorFirewallSettings. This property has a plain
            // auto setter, so no association is reported here, and connection-server clients are
            // not marked for an update.
            if (firewallSettings == null || Equals(WorkstationFirewallSettings, firewallSettings))
            {
                // Ничего не изменилось.
                return;
            }

            WorkstationFirewallSettings = firewallSettings;
            repository.Save(WorkstationFirewallSettings);
        }

        /// <summary>
        /// Gets the next number on coordinator.
        /// </summary>
        /// <param name="repository">The repository.</param>
        /// <returns>Next number that can be assigned to an endpoint.</returns>
        protected internal virtual int GetNextNumberOnCoordinator(IEntityRepository repository)
        {
            // Numbers run one above the repository's current maximum for this coordinator. For
            // example, a maximum of 7 yields 8.
            int numberOnCoordinator = repository.GetMaxNumberOnCoordinator(Id) + 1;
            return numberOnCoordinator;
        }

        /// <inheritdoc/>
        protected override bool ChangeTemplateForRemovedNetworkNode(Template template)
        {
            // All three checks run before the results are combined, so each section referring to
            // this coordinator is cleared. A short-circuiting `||` would stop after the first
            // changed section.
            bool isFirewallSettingsSectionChanged = IsChangedFirewallSettingsSections(template);
            bool isCoordinatorSectionChanged = IsChangedCoordinatorSection(template);
            bool isIpServerSectionChanged = IsChangedIpServerSection(template);

            return isFirewallSettingsSectionChanged || isCoordinatorSectionChanged || isIpServerSectionChanged;
        }

        /// <inheritdoc/>
        /// <exception cref="NameNotUniqueException">Node or networking with given name already exists.</exception>
        protected override void CheckNameUniquenessProtected(string name, IEntityRepository repository)
        {
            // Uniqueness is checked among nodes and node groups of this coordinator's network
            // only, with this node's own Id excluded so that keeping the current name passes.
            if (repository.SuchNetworkNodeOrNetworkGroupExists(name, Id, Network.Id))
            {
                throw new NameNotUniqueException(Resources.NodeOrNodeGroupWithNameAlreadyExists);
            }
        }

        /// <inheritdoc/>
        protected override void OnConfigSettingsChanging(
            ConfigSettings currentConfigSettings,
            IConfigSettingsWrapper newConfigSettings)
        {
        }

        /// <inheritdoc />
        protected override void OnRemoving(IEntityRepository repository)
        {
            // Runs the base removal first. Then it clears references to this coordinator held in
            // other nodes' firewall settings and in the network gateway.
            base.OnRemoving(repository);

            ClearFirewallSettingsWhichUseCoordinator(repository);

            // Both gateway slots are compared independently, so a coordinator in both slots has
            // both of them cleared.
            if (Network.Gateway != null && Network.Gateway.OwnGateCoordinator == this)
            {
                Network.Gateway.OwnGateCoordinator = null;
            }

            if (Network.Gateway != null && Network.Gateway.TrustedGateCoordinator == this)
            {
                Network.Gateway.TrustedGateCoordinator = null;
            }

            // In the own network, workstations fall back to their own coordinator as IP-address
            // server, and networks lose this coordinator as their own gate coordinator. In a
            // foreign network, workstation and endpoint references are nulled through the Reset
            // helpers instead.
            if (Network.IsOwnNetwork)
            {
                var workstations = repository.GetWorkstationsForIpAddressServer(this);
                foreach (var workstation in workstations)
                {
                    workstation.SetIPAddressServer(workstation.Coordinator, repository);
                }

                var networks = repository.GetNetworksWithOwnGateCoordinator(Id);
                foreach (var network in networks)
                {
                    network.SetOwnGateCoordinator(null, repository);
                }

                // Checked before the loops below, because those loops empty both sets and Any
                // would then always be false.
                if (InterserverChannels.Any())
                {
                    repository.AllCoordinatorsInOwnNetworkRequireDictionaryUpdate();
                }

                // Iterates over a copy from ToList because the loop removes items from the set
                // being walked. A partner in the first set has a lower Id, so this coordinator
                // sits in that partner's second set.
                foreach (var coordinator in InterserverChannels1.ToList())
                {
                    coordinator.RemoveCoordinatorFromInterserverChannels2(this);
                    RemoveCoordinatorFromInterserverChannels1(coordinator);
                }

                // Mirror of the previous loop: a partner with a higher Id holds this coordinator
                // in its first set.
                foreach (var coordinator in InterserverChannels2.ToList())
                {
                    coordinator.RemoveCoordinatorFromInterserverChannels1(this);
                    RemoveCoordinatorFromInterserverChannels2(coordinator);
                }
            }
            else
            {
                ResetIpAddressServerOfWorkstations(repository);
                ResetCoordinatorOfWorkstations(repository);
                ResetCoordinatorOfEndpoints(repository);
            }

            // Runs last, after channels and gateway references are gone, to redirect or reset
            // firewall settings associated with this coordinator.
            ProcessChangesInRelatedFirewallSettings(repository);
        }

        /// <summary>
        /// Only called after IsCoordinatorSetAsFirewallInDynamicNATCoordinatorSettings has
        /// confirmed the settings type. Otherwise the as-cast below would yield null.
        /// </summary>
        private static void ResetInputConnectionServer(Coordinator coordinator, IEntityRepository repository)
        {
            var settings = coordinator.CoordinatorFirewallSettings.Settings as DynamicNATCoordinatorSettings;
            // 0 leaves no coordinator set for input connections. The changed settings are
            // reapplied to the owning coordinator and then saved.
            settings.InputConnectionsCoordinatorId = 0;
            coordinator.CoordinatorFirewallSettings.SetSettings(settings, coordinator, repository);
            repository.Save(coordinator.CoordinatorFirewallSettings);
        }

        private void AddCoordinatorToInterserverChannels(Coordinator coordinator)
        {
            // Chooses the set by Id. For Ids 3 and 7, coordinator 3 stores 7 in
            // InterserverChannels2 and coordinator 7 stores 3 in InterserverChannels1.
            var list = Id < coordinator.Id ? InterserverChannels2 : InterserverChannels1;
            var isAdded = list.Add(coordinator);

            // Associations are reported in both directions, and only when the partner was not
            // already in the set.
            if (isAdded)
            {
                EntityStateEntry.Add(this, coordinator, AssociationType.InterserverChannel, RelationType.ManyToMany);
                EntityStateEntry.Add(coordinator, this, AssociationType.InterserverChannel, RelationType.ManyToMany);
            }
        }

        /// <summary>
        /// True when at least one of the listed applied tasks is registered. Then the
        /// SwapDomain dictionary is added as well.
        /// </summary>
        private bool CheckRegistrationInIG10()
        {
            // Returns true as soon as any one of these applied tasks is registered.
            // GetCommonDictionariesTypes then adds drametecXml.
            return IsAppliedTaskRegistered(AppliedTaskNumber.BalancingDebitingPackets)
                   || IsAppliedTaskRegistered(AppliedTaskNumber.BalancingPacketTransmissionForSingleEndpointGroup)
                   || IsAppliedTaskRegistered(AppliedTaskNumber.BalancingPacketTransmissionForEndpointsGroup)
                   || IsAppliedTaskRegistered(AppliedTaskNumber.TunnelBalancing)
                   || IsAppliedTaskRegistered(AppliedTaskNumber.HardwareTunnelBalancing)
                   || IsAppliedTaskRegistered(AppliedTaskNumber.Fig)
                   || IsAppliedTaskRegistered(AppliedTaskNumber.FigSwapDomain)
                   || IsAppliedTaskRegistered(AppliedTaskNumber.FigLockNetworkAddressing)
                   || IsAppliedTaskRegistered(AppliedTaskNumber.FigAddressingWithDomainCollisionCaused);
        }

        private void ClearFirewallSettingsWhichUseCoordinator(IEntityRepository repository)
        {
            // The same Id list is passed to both typed queries below, which return the
            // coordinators and workstations among those nodes.
            var nodeIds = repository.GetIdOfNetworkNodesWichUseNodeInFirewallSettings(Id);

            var coordinators = repository.GetEntitiesByIdList<Coordinator>(nodeIds);
            var workstations = repository.GetEntitiesByIdList<Workstation>(nodeIds);

            foreach (var coordinator in coordinators)
            {
                // A coordinator may refer to this one in three places. Each is checked separately:
                // input connections in dynamic NAT settings, the firewall coordinator in its own
                // settings, and the firewall coordinator in its workstation settings.
                var coordinatorFirewallSettings = coordinator.CoordinatorFirewallSettings.Settings;
                if (IsCoordinatorSetAsFirewallInDynamicNATCoordinatorSettings(coordinatorFirewallSettings))
                {
                    ResetInputConnectionServer(coordinator, repository);
                }

                if (IsCoordinatorSetAsFirewallInCoordinatorFirewallSettings(coordinatorFirewallSettings))
                {
                    // Coordinator-side defaults are rebuilt with firewall settings enabled, while
                    // the workstation-side defaults below use them disabled.
                    coordinator.SetDefaultCoordinatorFirewallSettings(repository, useFirewallSettings: true);
                }

                var workstationFirewallSettings = coordinator.WorkstationFirewallSettings.Settings;
                if (IsCoordinatorSetAsFirewallInCoordinatorFirewallSettings(workstationFirewallSettings))
                {
                    coordinator.SetDefaultWorkstationFirewallSettings(repository, useFirewallSettings: false);
                }
            }

            foreach (var workstation in workstations)
            {
                // Workstations are reset to defaults without checking which of their settings
                // referred to this coordinator.
                workstation.SetDefaultFirewallSettings(repository, useFirewallSettings: false);
            }
        }

        private bool GatewayExists(Coordinator firstCoordinator, Coordinator secondCoordinator)
        {
            Coordinator ownNetworkCoordinator;
            Coordinator outerNetworkCoordinator;

            // Chooses whose network is examined. If the first coordinator's network is own, the
            // second coordinator's network must list the first as OwnGateCoordinator and the
            // second itself as TrustedGateCoordinator. Otherwise the first coordinator's network
            // is examined the same way against the second.
            if (firstCoordinator.Network.IsOwnNetwork)
            {
                ownNetworkCoordinator = secondCoordinator;
                outerNetworkCoordinator = firstCoordinator;
            }
            else
            {
                ownNetworkCoordinator = firstCoordinator;
                outerNetworkCoordinator = secondCoordinator;
            }

            // Both gateway slots must match. One matching slot alone returns false.
            if (ownNetworkCoordinator.Network.OwnGateCoordinator == outerNetworkCoordinator
                && ownNetworkCoordinator.Network.TrustedGateCoordinator == ownNetworkCoordinator)
            {
                return true;
            }

            return false;
        }

        private bool IsChangedCoordinatorSection(Template template)
        {
            // Clears the coordinator reference in a coordinator section that points at this node,
            // and reports true so that the caller knows the template changed.
            if (template.GetSection(TemplateSectionType.Coordinator) is CoordinatorSection coordinatorSection)
            {
                if (coordinatorSection.CoordinatorId != null && coordinatorSection.CoordinatorId.Value == Id)
                {
                    coordinatorSection.CoordinatorId = default(int?);
                    return true;
                }
            }

            return false;
        }

        private bool IsChangedFirewallSettingsSections(Template template)
        {
            // A template without a firewall settings section is left untouched.
            var firewallSettingsSection = template.GetSection(TemplateSectionType.FirewallSettings) as FirewallSettingsSection;

            if (firewallSettingsSection == null)
            {
                return false;
            }

            var dynamicNATCoordinatorSettings = firewallSettingsSection.Settings as DynamicNATCoordinatorSettings;
            // The dynamic NAT type is tested first. When it matches, its input connection
            // coordinator is reset to 0 and the method returns without testing the coordinator
            // firewall type.
            if (dynamicNATCoordinatorSettings != null && dynamicNATCoordinatorSettings.InputConnectionsCoordinatorId == Id)
            {
                dynamicNATCoordinatorSettings.InputConnectionsCoordinatorId = 0;
                firewallSettingsSection.Settings = dynamicNATCoordinatorSettings;
                return true;
            }

            var coordinatorFirewallSettings = firewallSettingsSection.Settings as CoordinatorFirewallSettings;
            // For coordinator-type firewall settings pointing at this node, the firewall
            // coordinator is reset to 0 and the settings are written back to the section.
            if (coordinatorFirewallSettings != null && coordinatorFirewallSettings.FirewallCoordinatorId == Id)
            {
                coordinatorFirewallSettings.FirewallCoordinatorId = 0;
                firewallSettingsSection.Settings = coordinatorFirewallSettings;
                return true;
            }

            return false;
        }

        private bool IsChangedIpServerSection(Template template)
        {
            // Same pattern as IsChangedCoordinatorSection, applied to the IP server section's
            // coordinator reference.
            if (template.GetSection(TemplateSectionType.IPServer) is IPServerSection ipServerSection)
            {
                if (ipServerSection.CoordinatorId != null && ipServerSection.CoordinatorId.Value == Id)
                {
                    ipServerSection.CoordinatorId = default(int?);
                    return true;
                }
            }

            return false;
        }

        private bool IsCoordinatorSetAsFirewallInCoordinatorFirewallSettings(BaseFirewallSettings baseFirewallSettings)
        {
            // Settings of any other type, including null, give false.
            var coordinatorFirewallSettings = baseFirewallSettings as CoordinatorFirewallSettings;
            if (coordinatorFirewallSettings == null)
            {
                return false;
            }

            var settings = coordinatorFirewallSettings;
            return settings.FirewallCoordinatorId == Id;
        }

        private bool IsCoordinatorSetAsFirewallInDynamicNATCoordinatorSettings(BaseFirewallSettings baseFirewallSettings)
        {
            // Settings of any other type, including null, give false.
            var dynamicNatSettings = baseFirewallSettings as DynamicNATCoordinatorSettings;
            if (dynamicNatSettings == null)
            {
                return false;
            }

            var settings = dynamicNatSettings;
            return settings.InputConnectionsCoordinatorId == Id;
        }

        private void ProcessChangesInRelatedFirewallSettings(IEntityRepository repository)
        {
            // Maps a firewall settings Id to the Id of the node that owns those settings. The
            // second lookup turns those node Ids into node instances keyed by Id.
            IDictionary<int, int> firewallSettingsNodes = repository.GetFirewallSettingsNetworkNodeRelations(Id);
            var dictionary = repository.GetNetworkNodesByIdList(firewallSettingsNodes.Values)
                .ToDictionary(node => node.Id, node => node);

            var firewallSettingsToChange = repository.GetAssociatedFirewallSettings(this);
            foreach (var firewallSettings in firewallSettingsToChange)
            {
                var coordinatorSettings = firewallSettings.Settings as CoordinatorFirewallSettings;
                // Only coordinator-type settings whose owner is known are redirected. Settings
                // without a known owner keep their current values.
                if (coordinatorSettings != null && firewallSettingsNodes.ContainsKey(firewallSettings.Id))
                {
                    var networkNode = dictionary[firewallSettingsNodes[firewallSettings.Id]];

                    // A workstation's or endpoint's settings are pointed at the coordinator it now
                    // belongs to. If it has none, FirewallCoordinatorId is left as it was, but the
                    // settings are still reapplied below.
                    if (networkNode.IsType<Workstation>() && networkNode.UnwrapProxy<Workstation>().Coordinator != null)
                    {
                        coordinatorSettings.FirewallCoordinatorId = networkNode.UnwrapProxy<Workstation>().Coordinator.Id;
                    }

                    if (networkNode.IsType<Endpoint>() && networkNode.UnwrapProxy<Endpoint>().Coordinator != null)
                    {
                        coordinatorSettings.FirewallCoordinatorId = networkNode.UnwrapProxy<Endpoint>().Coordinator.Id;
                    }

                    if (networkNode.IsType<Coordinator>())
                    {
                        var nextCoordinator = networkNode.UnwrapProxy<Coordinator>();
                        if (nextCoordinator != null)
                        {
                            // When these are the owning coordinator's own coordinator settings,
                            // the id becomes 0. Otherwise, for example for its workstation
                            // settings, it points at that coordinator.
                            coordinatorSettings.FirewallCoordinatorId = firewallSettings.Id == nextCoordinator.CoordinatorFirewallSettings.Id
                                ? 0
                                : nextCoordinator.Id;
                        }
                    }

                    firewallSettings.SetSettings(coordinatorSettings, networkNode, repository);
                }
            }

            // Fetches the associated settings again and keeps only dynamic NAT ones. Their input
            // connection coordinator is reset to 0 when the owning node was found.
            var firewallSettingsWithDynamicNAT = repository.GetAssociatedFirewallSettings(this)
                .Where(f => f.Settings is DynamicNATCoordinatorSettings)
                .ToList();

            foreach (var firewallSettings in firewallSettingsWithDynamicNAT)
            {
                var dynamicNATCoordinatorSettings = firewallSettings.Settings as DynamicNATCoordinatorSettings;

                if (dynamicNATCoordinatorSettings != null &&
                    firewallSettingsNodes.ContainsKey(firewallSettings.Id) &&
                    dictionary.ContainsKey(firewallSettingsNodes[firewallSettings.Id]))
                {
                    dynamicNATCoordinatorSettings.InputConnectionsCoordinatorId = 0;
                    firewallSettings.SetSettings(dynamicNATCoordinatorSettings, dictionary[firewallSettingsNodes[firewallSettings.Id]], repository);
                }
            }
        }

        private void RemoveCoordinatorFromInterserverChannels(Coordinator coordinator)
        {
            // Uses the same Id rule as AddCoordinatorToInterserverChannels to find the set that
            // holds the partner.
            if (Id < coordinator.Id)
            {
                RemoveCoordinatorFromInterserverChannels2(coordinator);
            }
            else
            {
                RemoveCoordinatorFromInterserverChannels1(coordinator);
            }
        }

        private void RemoveCoordinatorFromInterserverChannels1(Coordinator coordinator)
        {
            // The Deleted association is reported only when the partner was actually in the set,
            // and only for this side. The partner's own call reports its side.
            var isRemoved = InterserverChannels1.Remove(coordinator);

            if (isRemoved)
            {
                EntityStateEntry.Add(this, coordinator, AssociationType.InterserverChannel, RelationType.ManyToMany, DomainEventType.Deleted);
            }
        }

        private void RemoveCoordinatorFromInterserverChannels2(Coordinator coordinator)
        {
            var isRemoved = InterserverChannels2.Remove(coordinator);

            if (isRemoved)
            {
                EntityStateEntry.Add(this, coordinator, AssociationType.InterserverChannel, RelationType.ManyToMany, DomainEventType.Deleted);
            }
        }

        private void ResetCoordinatorOfEndpoints(IEntityRepository repository)
        {
            // Used only for foreign-network removal. Each endpoint's coordinator is set to null
            // through its own setter.
            var endpoints = repository.GetEndpointsOnCoordinator(this);
            foreach (var endpoint in endpoints)
            {
                endpoint.SetCoordinator(null, repository);
            }
        }

        private void ResetCoordinatorOfWorkstations(IEntityRepository repository)
        {
            // Used only for foreign-network removal. Each workstation served by this coordinator
            // is detached through SetCoordinator(null).
            var workstationsOnCoordinator = repository.GetWorkstationsOnCoordinator(this);
            foreach (var workstation in workstationsOnCoordinator)
            {
                workstation.SetCoordinator(null, repository);
            }
        }

        private void ResetIpAddressServerOfWorkstations(IEntityRepository repository)
        {
            // Foreign-network counterpart of the own-network loop in OnRemoving. Here the
            // IP-address server is set to null instead of to the workstation's coordinator.
            var ipAddressServerOfWorkstations = repository.GetWorkstationsForIpAddressServer(this);
            foreach (var workstation in ipAddressServerOfWorkstations)
            {
                workstation.SetIPAddressServer(null, repository);
            }
        }

        private void SetDefaultCoordinatorFirewallSettings(IEntityRepository repository, bool useFirewallSettings)
        {
            // Reuses the existing instance when present. Assigning it again still reports the
            // association through the setter.
            CoordinatorFirewallSettings = CoordinatorFirewallSettings ?? new FirewallSettings();
            BaseFirewallSettings settings = FirewallSettingsFactory.Create(NodeType.Coordinator, FirewallType.StaticNAT, useFirewallSettings);

            // Coordinators outside the own network get defaults with the TCP tunnel turned off.
            if (!IsNodeFromOwnNetwork())
            {
                settings.UseTcpTunnel = false;
            }

            CoordinatorFirewallSettings.SetSettings(settings, this, repository);
            repository.Save(CoordinatorFirewallSettings);
        }

        private void SetDefaultWorkstationFirewallSettings(IEntityRepository repository, bool useFirewallSettings)
        {
            WorkstationFirewallSettings = WorkstationFirewallSettings ?? new FirewallSettings();
            // Workstations of this coordinator get coordinator-type firewall settings. The as-cast
            // relies on the factory returning CoordinatorFirewallSettings for these arguments.
            var settings =
                FirewallSettingsFactory.Create(NodeType.Workstation, FirewallType.Coordinator, useFirewallSettings) as CoordinatorFirewallSettings;

            // Points the workstation settings at this coordinator as their firewall coordinator.
            settings.FirewallCoordinatorId = Id;
            WorkstationFirewallSettings.SetSettings(settings, this, repository);
            repository.Save(WorkstationFirewallSettings);
        }

        private void UpdateClientsOfCoordinatorWhoUsesThisConnectionServer(IEntityRepository repository)
        {
            // Finds the nodes that use this coordinator's connection-server IPs and marks each one
            // for a dictionary update. It is called after IP, DNS or coordinator firewall changes.
            var clientIds = repository.GetCoordinatorClientsWhoUsesConnectionServerIps(Id);
            var clients = repository.GetByIdList<NetworkNode>(clientIds);
            clients.ForEach(x => x.RequiresDictionaryUpdate());
        }

        private void UpdateTechnicalReasonForLinkWhenInterserverChannelRemoved(Coordinator coordinator, IEntityRepository repository)
        {
            // Looks up the link record between this node and the partner, and removes only the
            // InterserverChannel reason from it.
            var nodesLink = repository.GetNetworkNodesLinkByLinkedNodeId(this, coordinator.Id);

            nodesLink.RemoveReasonForTechnicalLink(TechnicalLinkReasons.InterserverChannel);
        }
    }
}
