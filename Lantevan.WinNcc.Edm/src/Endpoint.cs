/*
 * Endpoint is a network node bound to one coordinator, and it keeps its address, coordinator
 * binding, IP-address server, firewall settings and tunnel count consistent with the repository.
 * SetCoordinator is the central path. It first refreshes dictionary and export state and records
 * the previous coordinator while Coordinator still holds the old value. It then moves the
 * IP-address server if needed, and finally swaps the coordinator and assigns a number on it.
 * Changes to IP addresses, DNS names or firewall settings mark the coordinator clients that use
 * this node's connection server as needing a dictionary update. On removal, other nodes' firewall
 * settings that point at this endpoint are reset before the node detaches from its coordinator.
 * Most of the checks apply only when Network.IsOwnNetwork is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.ConfigSettings;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Конечный узел
    /// </summary>
    public class Endpoint : NetworkNode
    {
        /// <summary>
        /// Sentinel for "no number on coordinator yet". Together with the previous coordinator, it
        /// decides in CheckIfShouldAssignNewEndpointId whether a fresh number is requested.
        /// </summary>
        private const int NotInitializedNumberOnCoordinator = -1;

        #region Fields
        private FirewallSettings firewallSettings;        
        /// <summary>
        /// Starts at the sentinel. Once it holds a positive value in the own network, the public
        /// setter refuses further changes, and only UpdateNumberOnCoordinator writes it directly.
        /// </summary>
        private int numberOnCoordinator = NotInitializedNumberOnCoordinator;
        #endregion

        /// <summary>
        /// The base node is created with no software update type.
        /// </summary>
        public Endpoint() : base(default(SoftwareUpdateType?)) {}
        
        #region Properties

        /// <summary>
        /// Координатор, к которому подключен узел
        /// </summary>
        public virtual Coordinator Coordinator { get; protected set; }

        /// <summary>
        /// Ид координатора
        /// </summary>
        public virtual int CoordinatorId => Coordinator == null ? 0 : Coordinator.Id;

        /// <summary>
        /// Номер координатора внутри сети
        /// </summary>
        public virtual int CoordinatorNumber { get; set; }

        /// <summary>
        /// Настройки firewall узла
        /// </summary>
        public virtual FirewallSettings FirewallSettings
        {
            get { return firewallSettings; }

            // Every assignment records an AssociationChanged entry with a ManyToOne relation, even
            // when the value is null or unchanged.
            protected set
            {
                firewallSettings = value;

                EntityStateEntry.Add(this,
                    value,
                    AssociationType.EndpointFirewallSettings,
                    RelationType.ManyToOne,
                    DomainEventType.AssociationChanged);
            }
        }

        /// <summary>
        /// Сервер для подключений, которые устанавливает данный узел
        /// </summary>
        public virtual Coordinator IPAddressServer { get; protected set; }

        public override IEnumerable<LinkableNetworkObject> LinkedObjects
        {
            // Linked objects are exactly the linked network nodes, seen through the
            // LinkableNetworkObject type.
            get { return LinkedNetworkNodes.Select(node => (LinkableNetworkObject)node); }
        }

        /// <summary>
        /// Сетевой адрес
        /// </summary>
        public override string NetworkAddress
        {
            // Three numbers are concatenated, each as at least four uppercase hex digits. For
            // example, network 1, coordinator 2 and number 10 give "00010002000A". An unset number
            // (-1) formats as "FFFFFFFF", so the address becomes longer.
            get { return $"{NetworkNumber:X4}{CoordinatorNumber:X4}{NumberOnCoordinator:X4}"; }
        }

        /// <summary>
        /// Номер узла в сети координатора
        /// </summary>
        public virtual int NumberOnCoordinator
        {
            get { return numberOnCoordinator; }

            set
            {
                // Assigning the current value returns early, so re-setting the same number never
                // throws.
                if (value == numberOnCoordinator)
                {
                    return;
                }

                // After a positive number is assigned in the own network, any different value is
                // rejected. Zero or the sentinel can still be replaced.
                if (numberOnCoordinator > 0 && Network.IsOwnNetwork)
                {
                    throw new ArgumentException(Properties.Resources.WrongNumberOnCoordinator);
                }

                numberOnCoordinator = value;
            }
        }

        /// <summary>
        /// Количество туннелей
        /// </summary>
        public virtual int TunnelsCount { get; set; }
        #endregion

        public virtual void ClearSettings()
        {
            // Only registers a Deleted entry for the firewall settings with a OneToOne relation.
            // FirewallSettings must already be non-null here.
            FirewallSettings.EntityStateEntry.Add(FirewallSettings, this, AssociationType.EndpointFirewallSettings, RelationType.OneToOne, DomainEventType.Deleted);
        }

        public override int GetCoordinatorNumber()
        {
            return CoordinatorNumber;
        }

        public override IEnumerable<BaseFirewallSettings> GetFirewallSettings()
        {
            // Yields zero items or one item, depending on whether a settings container exists.
            if (FirewallSettings != null)
            {
                yield return FirewallSettings.Settings;
            }
        }

        public override int GetNumberOnCoordinator()
        {
            return NumberOnCoordinator;
        }

        /// <summary>
        /// Удаление связи с сетевым узлом (стандартное или с учетом отсутствия обрыва связи с координатором)
        /// </summary>
        public override void RemoveLinksWithNetworkNode(NetworkNode networkNode, IEntityRepository repository, bool ignoreTecnicalLinkReasons = false, bool changeExportStatus = true)
        {
            // The link to the node's own coordinator cannot be removed this way. Links to other
            // nodes go through the base logic.
            if (Coordinator != null && networkNode.Id == Coordinator.Id)
            {
                throw new BusinessRuleException(Properties.Resources.CannotRemoveTechnicalOrAutoLink);
            }

            base.RemoveLinksWithNetworkNode(networkNode, repository, ignoreTecnicalLinkReasons, changeExportStatus);
        }

        /// <summary>
        /// With null, the node is detached, which is allowed only outside the own network. Passing
        /// the current coordinator is a no-op, and a coordinator from another network is rejected;
        /// that check is skipped if either network is null. The helper calls that follow depend on
        /// their order: the first three read the old Coordinator, and UpdateNumberOnCoordinator
        /// replaces it last.
        /// </summary>
        public virtual void SetCoordinator(Coordinator newCoordinator, IEntityRepository repository)
        {
            if (newCoordinator == null)
            {
                if (Network.IsOwnNetwork)
                {
                    throw new BusinessRuleException(Properties.Resources.CoordinatorCannotBeNullExceptionMessage);
                }

                if (Coordinator != null)
                {
                    Coordinator.RemoveEndpoint(this);
                }

                Coordinator = null;
                return;
            }

            if (Coordinator != null && Coordinator.Id == newCoordinator.Id)
            {
                return;
            }

            if (Network != null && newCoordinator.Network != null && newCoordinator.Network.Id != Network.Id)
            {
                throw new BusinessRuleException(Properties.Resources.CoordinatorFromOtherNetworkExceptionMessage);
            }

            UpdateDictionaryStatusOnCoordinatorSet(newCoordinator, repository);
            ChangeExportStatus(repository);
            UpdatePreviousCoordinatorInformation(newCoordinator, repository);

            // The IP-address server follows the coordinator only when it was the old coordinator.
            // A separately chosen server is kept.
            if (Network.IsOwnNetwork && Coordinator != null && IPAddressServer != null && Coordinator.Id == IPAddressServer.Id)
            {
                SetIpAddressServer(newCoordinator, repository);
            }

            UpdateNumberOnCoordinator(newCoordinator, repository);
        }

        public override void SetDefaultFirewallSettings(IEntityRepository repository, bool useFirewallSettings = true)
        {
            // Creates the container if it is missing, then fills it with static NAT defaults for
            // an endpoint. For nodes outside the own network, the TCP tunnel is switched off.
            FirewallSettings = FirewallSettings ?? new FirewallSettings();
            BaseFirewallSettings newSettings = FirewallSettingsFactory.Create(NodeType.Endpoint, FirewallType.StaticNAT, useFirewallSettings);
            if (!IsNodeFromOwnNetwork())
            {
                newSettings.UseTcpTunnel = false;
            }

            FirewallSettings.SetSettings(newSettings, this, repository);            
            repository.Save(FirewallSettings);           
        }

        public override void SetDnsNames(IEnumerable<DnsName> newDnsNames, IEntityRepository entityRepository)
        {
            base.SetDnsNames(newDnsNames, entityRepository);
            // Clients are refreshed only while DNS is in use; otherwise only the base update runs.
            if (UseDns)
            {
                UpdateClientsOfCoordinatorWhoUsesThisConnectionServer(entityRepository);
            }
        }

        public override void SetFirewallSettings(BaseFirewallSettings settings, IEntityRepository repository, bool forWorkstations = false)
        {
            // Relies on FirewallSettings already existing, for example as created by
            // SetDefaultFirewallSettings.
            FirewallSettings.SetSettings(settings, this, repository);
        }

        public override void SetIpAddresses(IEnumerable<OwnIPAddress> newIpAddresses, IEntityRepository repository)
        {
            // A null list leaves the addresses and dependent clients untouched. An empty list
            // still goes to the base class.
            if (newIpAddresses == null)
            {
                return;
            }

            base.SetIpAddresses(newIpAddresses, repository);
            UpdateClientsOfCoordinatorWhoUsesThisConnectionServer(repository);
        }

        public virtual void SetIpAddressServer(Coordinator server, IEntityRepository repository)
        {
            // A missing server is tolerated only for nodes outside the own network.
            if (server == null && Network.IsOwnNetwork)
            {
                throw new BusinessRuleException(Properties.Resources.IPServerAddressValueCannotBeNull);
            }

            // Choosing the current server again changes nothing, so the link reasons stay as they
            // are.
            if (IPAddressServer != null && server != null && IPAddressServer.Id == server.Id)
            {
                return;
            }

            // Reads server.Network.Id directly, so a server passed here is expected to have a
            // network.
            if (Network != null && server != null && server.Network.Id != Network.Id)
            {
                throw new BusinessRuleException(Properties.Resources.ClientAndIPServerShouldBelongToOneNetwork);
            }

            // Only the IpServerToEndpoint reason is withdrawn from the old link. What happens to
            // the link itself is left to the link logic.
            if (IPAddressServer != null)
            {
                var previousLink = repository.GetNetworkNodeLink(this, IPAddressServer);

                previousLink?.RemoveReasonForTechnicalLink(TechnicalLinkReasons.IpServerToEndpoint);
            }

            if (server != null && Network.IsOwnNetwork)
            {
                // An existing link is reused, or a new one is created, and then it is tagged with
                // the IP-server reason. This happens only in the own network.
                var link = repository.GetNetworkNodeLink(this, server) ?? CreateLinkWithNetworkNode(server, repository);

                link.AddReasonForTechnicalLink(TechnicalLinkReasons.IpServerToEndpoint);
            }

            IPAddressServer = server;
            // The server is stored even outside the own network, where no link is touched. The
            // node is then marked for a dictionary update.
            RequiresDictionaryUpdate();
        }

        /// <summary>
        /// Установка собственных настроек firewall узла
        /// </summary>
        /// <param name="firewallSettings"> Настройки </param>
        public virtual void SetOwnFirewallSettings(FirewallSettings firewallSettings, IEntityRepository repository)
        {
            // Null or equal settings are ignored, so no state entry, save or client refresh
            // happens.
            if (firewallSettings == null || Equals(FirewallSettings, firewallSettings))
            {
                return;
            }

            FirewallSettings = firewallSettings;
            repository.Save(FirewallSettings);
            UpdateClientsOfCoordinatorWhoUsesThisConnectionServer(repository);
        }

        /// <summary>
        /// Задание количества туннелей
        /// </summary>
        public virtual void SetTunnelsCount(int tunnelsCount, ILicenseContainer licenseContainer, IEntityRepository repository)
        {
            if (tunnelsCount == TunnelsCount)
            {
                return;
            }

            // A node registered in the applied task group checked here cannot change its tunnel
            // count at all.
            if (repository.IsNetworkNodeRegisteredInAppliedTaskGroup(Id, 20))
            {
                throw new LicenseException(Properties.Resources.RegisteredInAppliedTaskHw);
            }

            // Only increases in the own network are checked against the license. Example: license
            // 100, unfixed tunnels 90, current 10 gives a limit of 100 − 90 + 10 = 20. A request
            // for 25 throws, while 20 passes. Decreases are never checked.
            if (Network.IsOwnNetwork &&
                tunnelsCount >= TunnelsCount &&
                tunnelsCount > licenseContainer.LicenseInfo.NetworkObjects.TunnelsCount -
                    (LicenseValue)repository.GetAmountOfNotFixedTunnels() + TunnelsCount)
            {
                throw new LicenseException(Properties.Resources.TunnelsCountExceedLicense);
            }

            TunnelsCount = tunnelsCount;
        }

        public override void SetUseDns(bool useDns, IEntityRepository entityRepository)
        {
            base.SetUseDns(useDns, entityRepository);

            // Clients are refreshed only if there are DNS names to affect.
            if (DnsNames.Any())
            {
                UpdateClientsOfCoordinatorWhoUsesThisConnectionServer(entityRepository);
            }
        }

        protected override bool ChangeTemplateForRemovedNetworkNode(Template template)
        {
            // Clears the template's input connections server when it points at this endpoint.
            var wasTempalteChanged = ResetInputConnectionServerForRelatedTemplate(template);
            return wasTempalteChanged;
        }

        protected override void CheckNameUniquenessProtected(string name, IEntityRepository repository)
        {
            // The name must be unique among nodes and node groups of the same network, excluding
            // this node by Id.
            if (repository.SuchNetworkNodeOrNetworkGroupExists(name, Id, Network.Id))
            {
                throw new NameNotUniqueException(Properties.Resources.NodeOrNodeGroupWithNameAlreadyExists);
            }
        }

        /// <summary>
        /// Endpoints need no extra handling when configuration settings change.
        /// </summary>
        protected override void OnConfigSettingsChanging(ConfigSettings currentConfigSettings, IConfigSettingsWrapper newConfigSettings)
        {
        }

        /// <summary>
        /// Логика, выполняемая при удалении узла
        /// </summary>
        protected override void OnRemoving(IEntityRepository repository)
        {
            if (Network.IsOwnNetwork)
            {
                // SingleOrDefault throws if more than one such task is registered. If exactly one
                // exists in the own network, removal is blocked.
                var setLimitforRegisteredTask = AppliedTasks.SingleOrDefault(task => task.Code == AppliedTaskNumber.SetLimitForOpenIp);
                if (setLimitforRegisteredTask != null)
                {
                    throw new BusinessRuleException(Properties.Resources.CannotDeleteWorkstationWithRegisteredWinNccTask);
                }
            }
            // Other nodes' references to this endpoint are cleared first. The node then detaches
            // from its coordinator, related settings are reprocessed, and the base removal runs
            // last.
            ClearFirewallSettingsWhichUseEndpoint(repository);

            if (Coordinator != null)
            {
                Coordinator.RemoveEndpoint(this);
                Coordinator = null;
            }
            ProcessChangesInRelatedFirewallSettings(repository);
            base.OnRemoving(repository);
        }        

        /// <summary>
        /// Сбросить firewall сервер в настройках даного узла
        /// </summary>
        private static void ResetInputConnectionServer(Endpoint endpoint, IEntityRepository repository)
        {
            // The caller checks first that these are DynamicNAT coordinator settings that name the
            // removed node. The modified settings are passed back through SetSettings and saved so
            // the change is recorded.
            var settings = endpoint.FirewallSettings.Settings as DynamicNATCoordinatorSettings;
            settings.InputConnectionsCoordinatorId = 0;

            endpoint.FirewallSettings.SetSettings(settings, endpoint, repository);
            repository.Save(endpoint.FirewallSettings);
        }

        /// <summary>
        /// Decision table. A previous coordinator with a set number means a move, and a null
        /// coordinator with the sentinel means a new node; both return true. A null coordinator
        /// with a set number means conversion and keeps the number (false). A coordinator with the
        /// sentinel throws.
        /// </summary>
        private bool CheckIfShouldAssignNewEndpointId(Coordinator previousCoordinator, int numOnCoordinator)
        {
            if (IsChangingCoordinatorForWorkstation(previousCoordinator, numOnCoordinator) ||
                IsCreatingNewWorkstation(previousCoordinator, numOnCoordinator))
            {
                return true;
            }

            if (IsConverting(previousCoordinator, numOnCoordinator))
            {
                return false;
            }

            throw new BusinessRuleException(Properties.Resources.UnexpectedErrorOnClientCreation);
        }

        /// <summary>
        /// Сбрасывает связи с узлом, описанные в настройках firewall
        /// </summary>
        private void ClearFirewallSettingsWhichUseEndpoint(IEntityRepository repository)
        {
            // One id query feeds both loads: ids are resolved once as endpoints and once as
            // workstations.
            var firewallSetsIds = repository.GetIdOfNetworkNodesWichUseNodeInFirewallSettings(Id);
            var clients = repository.GetEntitiesByIdList<Endpoint>(firewallSetsIds);
            var workstations = repository.GetEntitiesByIdList<Workstation>(firewallSetsIds);

            foreach (var client in clients)
            {
                var baseFirewallSettings = client.FirewallSettings.Settings;
                // Endpoints are reset only when their DynamicNAT settings name this node as the
                // input connections server.
                if (IsEndpointSetAsFirewallInDynamicNATCoordinatorSettings(baseFirewallSettings))
                {
                    ResetInputConnectionServer(client, repository);
                }
            }

            foreach (var ws in workstations)
            {
                // Workstations are given defaults again with useFirewallSettings set to false,
                // whatever their previous settings were.
                ws.SetDefaultFirewallSettings(repository, false);
            }
        }

        private bool IsChangingCoordinatorForWorkstation(Coordinator previousCoordinator, int numOnCoordinator)
        {
            return previousCoordinator != null && (numOnCoordinator != NotInitializedNumberOnCoordinator);
        }

        private bool IsConverting(Coordinator previousCoordinator, int numOnCoordinator)
        {
            return (previousCoordinator == null) && (numOnCoordinator != NotInitializedNumberOnCoordinator);
        }

        private bool IsCreatingNewWorkstation(Coordinator previousCoordinator, int numOnCoordinator)
        {
            return previousCoordinator == null && numOnCoordinator == NotInitializedNumberOnCoordinator;
        }

        private bool IsEndpointSetAsFirewallInDynamicNATCoordinatorSettings(BaseFirewallSettings baseFirewallSettings)
        {
            var settings = baseFirewallSettings as DynamicNATCoordinatorSettings;

            if (settings == null)
            {
                return false;
            }

            var coordinatorSets = settings;

            // Matches by this node's Id.
            return coordinatorSets.InputConnectionsCoordinatorId == Id;
        }

        private void ProcessChangesInRelatedFirewallSettings(IEntityRepository repository)
        {
            // Relations map a firewall settings Id to the Id of the node that owns those settings,
            // and the owning nodes are loaded into a dictionary by Id.
            var relations = repository.GetFirewallSettingsNetworkNodeRelations(Id);
            var networkNodesDictionary = repository.GetNetworkNodesByIdList(relations.Values)
                                                   .ToDictionary(node => node.Id, node => node);
            var workstationFirewallSettings = repository.GetAssociatedFirewallSettings(this);

            foreach (var firewallSettings in workstationFirewallSettings)
            {
                // First pass, over coordinator-type settings only. The firewall coordinator of a
                // workstation's settings is reset to that workstation's coordinator. A
                // coordinator's own settings get 0, and other settings owned by a coordinator get
                // that coordinator's Id.
                var settings = firewallSettings.Settings as CoordinatorFirewallSettings;

                if (settings == null || !relations.ContainsKey(firewallSettings.Id))
                {
                    continue;
                }

                var node = networkNodesDictionary[relations[firewallSettings.Id]];

                if (node.IsType<Workstation>() && node.UnwrapProxy<Workstation>().Coordinator != null)
                {
                    settings.FirewallCoordinatorId = node.UnwrapProxy<Workstation>().Coordinator.Id;
                }

                if (node.IsType<Coordinator>())
                {
                    var coordinator = node.UnwrapProxy<Coordinator>();

                    if (coordinator != null)
                    {
                        settings.FirewallCoordinatorId = firewallSettings.Id == coordinator.CoordinatorFirewallSettings.Id
                                                             ? 0
                                                             : coordinator.Id;
                    }
                }

                firewallSettings.SetSettings(settings, node, repository);
            }

            // The associated settings are fetched again after the first pass has updated them.
            var relatedFirewallSettings = repository.GetAssociatedFirewallSettings(this);

            var firewallSettingsWithCoordinator =
                relatedFirewallSettings
                .Where(f => f.Settings is DynamicNATCoordinatorSettings)
                .ToList();

            foreach (var firewallSettings in firewallSettingsWithCoordinator)
            {
                var settings = firewallSettings.Settings as DynamicNATCoordinatorSettings;

                if (settings == null || !relations.ContainsKey(firewallSettings.Id))
                {
                    continue;
                }

                if (networkNodesDictionary.ContainsKey(relations[firewallSettings.Id]))
                {
                    // Second pass: DynamicNAT settings whose owner was loaded have their input
                    // connections server cleared to 0 and are re-applied for that owner.
                    settings.InputConnectionsCoordinatorId = 0;
                    firewallSettings.SetSettings(settings, networkNodesDictionary[relations[firewallSettings.Id]],
                        repository);
                }
            }
        }

        private bool ResetInputConnectionServerForRelatedTemplate(Template template)
        {
            // Returns true only when the template's DynamicNAT section pointed at this node and
            // was cleared. The settings are assigned back to the section so the change is stored.
            var firewallSettings = template.GetSection(TemplateSectionType.FirewallSettings) as FirewallSettingsSection;

            if (firewallSettings == null)
            {
                return false;
            }

            var coordinatorSettings = firewallSettings.Settings as DynamicNATCoordinatorSettings;

            if (coordinatorSettings != null && coordinatorSettings.InputConnectionsCoordinatorId == Id)
            {
                coordinatorSettings.InputConnectionsCoordinatorId = 0;
                firewallSettings.Settings = coordinatorSettings;
                return true;
            }

            return false;
        }

        private void UpdateClientsOfCoordinatorWhoUsesThisConnectionServer(IEntityRepository repository)
        {
            // All nodes whose clients use this node's connection server addresses are marked for a
            // dictionary update.
            var idNodes = repository.GetCoordinatorClientsWhoUsesConnectionServerIps(Id);
            repository.GetByIdList<NetworkNode>(idNodes).ForEach(x => x.RequiresDictionaryUpdate());
        }
        
        /// <summary>
        /// Must run before Coordinator is replaced. The old coordinator is marked, its link loses
        /// the EndpointToCoordinator reason, the new coordinator is marked, and the key info state
        /// is refreshed.
        /// </summary>
        private void UpdateDictionaryStatusOnCoordinatorSet(Coordinator newCoordinator, IEntityRepository repository)
        {
            if (Coordinator != null)
            {
                Coordinator.RequiresDictionaryUpdate();
                var link = repository.GetNetworkNodeLink(this, Coordinator);

                link?.RemoveReasonForTechnicalLink(TechnicalLinkReasons.EndpointToCoordinator);
            }

            newCoordinator.RequiresDictionaryUpdate();
            ((IEntityWithUpdateKeyInfoStateLogic2)this).UpdateKeyInfoState(repository);
        }

        private void UpdateNumberOnCoordinator(Coordinator newCoordinator, IEntityRepository repository)
        {
            // Evaluated before the swap because the decision depends on the previous coordinator
            // and the current number.
            var shouldAssignNumberOnCoordinator = CheckIfShouldAssignNewEndpointId(Coordinator, numberOnCoordinator);

            if (Coordinator != null)
            {
                Coordinator.RemoveEndpoint(this);
            }

            Coordinator = newCoordinator;
            // Copies the coordinator's network number, which NetworkAddress uses for its middle
            // four digits.
            CoordinatorNumber = newCoordinator.NumberInsideNetwork;
            newCoordinator.AddEndpoint(this);

            if (shouldAssignNumberOnCoordinator)
            {
                // Writes the field directly, bypassing the setter lock, so moving a numbered
                // own-network node to another coordinator does not throw.
                var newNumberOnCoordinator = Coordinator.GetNextNumberOnCoordinator(repository);
                numberOnCoordinator = newNumberOnCoordinator;
            }

            if (Network != null && Network.IsOwnNetwork)
            {
                // Only own-network nodes get a technical link to their coordinator.
                CreateLinkWithNetworkNode(newCoordinator, repository, TechnicalLinkReasons.EndpointToCoordinator);
            }
        }

        private void UpdatePreviousCoordinatorInformation(Coordinator newCoordinator, IEntityRepository repository)
        {
            // Nothing is recorded on a first assignment or for nodes outside the own network.
            if ((Coordinator == null) || (!Network.IsOwnNetwork))
            {
                return;
            }

            var previousCoordinatorNetworkNode = repository.GetById<PreviousCoordinator>(Id);

            // The old coordinator number and number on coordinator are stored only once, on the
            // first real change. Later changes update the existing record instead.
            if (Coordinator.Id != newCoordinator.Id && previousCoordinatorNetworkNode == null)
            {
                previousCoordinatorNetworkNode = new PreviousCoordinator(this, CoordinatorNumber, NumberOnCoordinator);
                repository.Save(previousCoordinatorNetworkNode);
            }
            else if (previousCoordinatorNetworkNode != null)
            {
                previousCoordinatorNetworkNode.UpdateOnRepeatedChange(newCoordinator, repository);
            }
        }       
    }
}
