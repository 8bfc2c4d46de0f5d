/*
 * Keeps a node's firewall configuration as an XML string and hands it out as a parsed
 * BaseFirewallSettings object that is cached until the string changes. SetSettings drives
 * everything else. It validates new settings and skips them if they equal the stored ones. It
 * marks the affected networks for re-export when relevant properties change, then stores the new
 * XML and clears the cache. Finally it syncs UsedNodes with the node ids the settings refer to and
 * adds or removes the FirewallSettings technical reason on links between nodes. The export status
 * checks must run before StringSettings is overwritten, because they compare against the previous
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Entity responsible for encapsulation of data of the NetworkNode firewall settings in string format.
    /// </summary>
    public class FirewallSettings : DomainObject<FirewallSettings>, INccEntity2
    {
        /// <summary>
        /// Nodes the current settings point to, kept in step with the settings' linked node ids by
        /// FillUsedNodes; being a set, a node appears at most once.
        /// </summary>
        private ISet<NetworkNode> usedNodes = new HashSet<NetworkNode>();
        private IList<Coordinator> coordinatorFirewallSettings = new List<Coordinator>();
        private IList<Endpoint> endpointFirewallSettings = new List<Endpoint>();
        private IEnumerable<Coordinator> coordinatorWorkstationFirewallSettings = new List<Coordinator>();
        /// <summary>
        /// Parsed form of StringSettings; null means it must be parsed again on next read, so it is
        /// reset whenever StringSettings is replaced.
        /// </summary>
        private BaseFirewallSettings cachedSettings;

        /// <summary>
        /// Initializes a new instance of the class FirewallSettings.
        /// </summary>
        public FirewallSettings()
        {
            this.EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Gets collection of NetworkNodes.
        /// </summary>
        public virtual ISet<NetworkNode> UsedNodes
        {
            get { return this.usedNodes; }
        }

        /// <summary>
        /// Gets the collection of Coordinators that have FirewallSettings that uses this FirewallSettings.
        /// </summary>
        public virtual IEnumerable<Coordinator> CoordinatorFirewallSettings {
            get { return this.coordinatorFirewallSettings; }
        }

        /// <summary>
        /// Gets the collection of Endpoints that have FirewallSettings that uses this FirewallSettings.
        /// </summary>
        public virtual IEnumerable<Endpoint> EndpointFirewallSettings {
            get { return this.endpointFirewallSettings; }
        }

        /// <summary>
        /// Gets the collection of Coordinators, which are used for a tcp tunnel, that have FirewallSettings
        /// that uses this FirewallSettings.
        /// </summary>
        public virtual IEnumerable<Coordinator> CoordinatorWorkstationFirewallSettings
        {
            get { return this.coordinatorWorkstationFirewallSettings; }
        }

        /// <summary>
        /// Gets strongly-typed object which became from the designated value.
        /// </summary>
        public virtual BaseFirewallSettings Settings
        {
            // Parses lazily, so repeated reads return the same cached instance until SetSettings
            // stores new settings.
            get { return this.GetSettingsFromCache(); }
        }

        /// <inheritdoc cref="INccEntity2.EntityStateEntry"/>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Gets or sets a string representation of the settings.
        /// </summary>
        protected internal virtual string StringSettings { get; set; }

        /// <summary>
        /// Sets the new firewall settings.
        /// </summary>
        /// <param name="value">New firewall settigns.</param>
        /// <param name="node">NetworkNode that contains the settings.</param>
        /// <param name="repository">Template repository.</param>
        /// <returns>Validation results of the settings.</returns>
        public virtual ValidationResults SetSettings(BaseFirewallSettings value, NetworkNode node, IEntityRepository repository)
        {
            if (value == null)
            {
                throw new BusinessRuleException(Properties.Resources.FirewallSettingsCannotBeNull);
            }

            // Compares against a fresh parse of the stored XML rather than the cache; equal
            // settings return success with no validation, status change or link update. On a first
            // assignment StringSettings is null and this check is skipped.
            if (this.StringSettings != null && value.Equals(FirewallSettingsFactory.CreateFromXml(this.StringSettings)))
            {
                return ValidationResults.Success;
            }

            // Only the first error is raised: an ArgumentError type becomes ArgumentException, any
            // other becomes BusinessRuleException. If there are no errors, this same results
            // object is returned at the end.
            ValidationResults results = FirewallSettingValidation.Validate(value, node, repository);
            if (results.HasErrors())
            {
                Lantevan.WinNcc.Contracts.ValidationResult firstError = results.GetErrors().First();
                if (firstError.ErrorType == ExceptionType.ArgumentError)
                {
                    throw new ArgumentException(firstError.Message);
                }
                
                throw new BusinessRuleException(firstError.Message);
            }

            this.ChangeNetworkInteractionStatus(value, node, repository);

            // A blank previous value counts as a firewall type change. Otherwise the old type is
            // read from the cache, which still holds the previous settings here; for example,
            // switching StaticNAT to DynamicNAT marks the networks.
            if (string.IsNullOrWhiteSpace(this.StringSettings))
            {
                this.SetNetworkInteractionStatus(node, repository);
            }
            else
            {
                BaseFirewallSettings previousSettings = this.GetSettingsFromCache();
                if (previousSettings.FirewallType != value.FirewallType)
                {
                    this.SetNetworkInteractionStatus(node, repository);
                }
            }

            this.StringSettings = FirewallSettingsFactory.WriteToXml(value);
            // Cleared right after the XML is replaced so the next Settings read parses the new
            // value instead of returning the old object.
            this.cachedSettings = null;

            // Must run before UpdateLinksBetweenNodes, which walks UsedNodes and so needs the
            // updated set.
            this.FillUsedNodes(repository, value.GetLinkedNodesIds(), node);
            this.UpdateLinksBetweenNodes(repository, value, node);

            ((IEntityWithUpdateKeyInfoStateLogic2)node).UpdateKeyInfoState(repository);

            return results;
        }

        /// <summary>
        /// Adds NetworkNode to the collection.
        /// </summary>
        /// <param name="node">NetworkNode to add.</param>
        protected internal virtual void AddUsedNode(NetworkNode node)
        {
            if (!this.UsedNodes.Contains(node))
            {
                this.usedNodes.Add(node);
            }
        }

        /// <summary>
        /// Removes NetworkNode from the collection.
        /// </summary>
        /// <param name="node">NetworkNode to remove.</param>
        protected internal virtual void RemoveUsedNode(NetworkNode node)
        {
            this.usedNodes.Remove(node);
        }

        /// <summary>
        /// Change network interaction status for all networks on witch changed NetworkNode has been deployed.
        /// </summary>
        /// <param name="value">New firewall settings.</param>
        /// <param name="node">NetworkNode that contains the settings.</param>
        /// <param name="repository">Template repository.</param>
        private void ChangeNetworkInteractionStatus(BaseFirewallSettings value, NetworkNode node, IEntityRepository repository)
        {
            // Workstation settings never change any network's export status.
            if (value.NodeType == NodeType.Workstation)
            {
                return;
            }

            // DNS names count only when the node has some and UseDns is on.
            var hasDnsNames = node.DnsNames.Any() && node.UseDns;
            var hasIpPresets = this.HasIPAddresses(value);
            var hasOwnIPAddresses = node.IpAdresses.Any();
            var ipAddressesChanged = value.ChangedProperties.Contains("IPAddresses");

            // Turning the firewall on or off marks networks only when that type exposes
            // addressing. For Coordinator it does so only when a firewall coordinator is set (id
            // not 0) and that coordinator is not from the own network.
            if (value.ChangedProperties.Contains("UseFirewall"))
            {
                bool needChange = false;
                switch (value.FirewallType)
                {
                    case FirewallType.StaticNAT:
                        needChange = hasIpPresets || hasDnsNames;
                        break;
                    case FirewallType.DynamicNAT:
                        needChange = hasIpPresets;
                        break;
                    case FirewallType.Coordinator:
                        int firewallCoordinatorId = (value as CoordinatorFirewallSettings).FirewallCoordinatorId;
                        if (firewallCoordinatorId != 0)
                        {
                            var firewallCoordinator = repository.GetById<Coordinator>(firewallCoordinatorId);

                            needChange = !firewallCoordinator.IsNodeFromOwnNetwork();
                        }

                        break;
                }

                if (needChange)
                {
                    this.SetNetworkInteractionStatus(node, repository);
                }
            }

            // Toggling the tcp tunnel always marks networks; a port change counts only while the
            // tunnel is enabled.
            if (value.ChangedProperties.Contains("UseTcpTunnel"))
            {
                this.SetNetworkInteractionStatus(node, repository);
            }

            if (value.ChangedProperties.Contains("TcpTunnelPort") && value.UseTcpTunnel)
            {
                this.SetNetworkInteractionStatus(node, repository);
            }

            if (value.UseFirewall)
            {
                if (value.ChangedProperties.Contains("FirewallAdapterIPAddress"))
                {
                    this.SetNetworkInteractionStatus(node, repository);
                    // Returns early because the remaining checks could only mark the same networks
                    // again.
                    return;
                }

                if (ipAddressesChanged)
                {
                    this.SetNetworkInteractionStatus(node, repository);
                }
                else if (value.ChangedProperties.Contains("Port"))
                {
                    if (hasIpPresets || hasDnsNames || hasOwnIPAddresses)
                    {
                        this.SetNetworkInteractionStatus(node, repository);
                    }
                }
            }
        }

        /// <summary>
        /// Only StaticNAT and DynamicNAT settings carry an IP address list; every other firewall
        /// type yields false.
        /// </summary>
        private bool HasIPAddresses(BaseFirewallSettings settings)
        {
            switch (settings.FirewallType)
            {
                case FirewallType.StaticNAT:
                    return (settings as StaticNATSettings).IPAddresses.Any();
                case FirewallType.DynamicNAT:
                    return (settings as DynamicNATWithIPListSettings).IPAddresses.Any();
                default:
                    return false;
            }
        }

        private void SetNetworkInteractionStatus(NetworkNode node, IEntityRepository repository)
        {
            // The repository picks the networks the node was deployed to; each is moved to a state
            // that requires creating a new export.
            foreach (Network network in repository.GetNetworksForChangeStatusForCurrentObject(node.Id))
            {
                network.ChangeExportStatusToRequireCreating();
            }
        }

        /// <summary>
        /// Acts only when UseFirewall itself changed. Turning it off strips the FirewallSettings
        /// reason from links to every used node. Turning it on makes sure each such link exists and
        /// carries that reason.
        /// </summary>
        private void UpdateLinksBetweenNodes(IEntityRepository repository, BaseFirewallSettings value, NetworkNode node)
        {
            if (!value.ChangedProperties.Contains("UseFirewall"))
            {
                return;
            }

            if (value.UseFirewall == false)
            {
                foreach (NetworkNode hostNode in this.UsedNodes)
                {
                    this.RemoveTechnicalReason(repository, node, hostNode);
                }
            }

            if (value.UseFirewall)
            {
                foreach (NetworkNode hostNode in this.UsedNodes)
                {
                    NetworkNodesLink link = repository.GetNetworkNodeLink(node, hostNode);
                    if (link == null)
                    {
                        link = node.CreateLinkWithNetworkNode(hostNode, repository, TechnicalLinkReasons.FirewallSettings);
                    }

                    link.AddReasonForTechnicalLink(TechnicalLinkReasons.FirewallSettings);
                }
            }
        }

        /// <summary>
        /// Does nothing if no link exists. After removing the reason, the link is deleted only when
        /// NeedsDeleteLinkBetweenNodes allows it.
        /// </summary>
        private void RemoveTechnicalReason(IEntityRepository repository, NetworkNode node, NetworkNode hostNode)
        {
            NetworkNodesLink link = repository.GetNetworkNodeLink(node, hostNode);
            if (link == null)
            {
                return;
            }

            link.RemoveReasonForTechnicalLink(TechnicalLinkReasons.FirewallSettings);
            if (this.NeedsDeleteLinkBetweenNodes(repository, node, link, hostNode))
            {
                node.RemoveLinkWithNetworkNodeUnsafe(link);
                repository.Delete(link);
            }
        }

        private void FillUsedNodes(IEntityRepository repository, IEnumerable<int> ids, NetworkNode node)
        {
            // Zero ids are left out of the query, so nodes with id 0 never enter UsedNodes.
            var persistedIds = ids.Where(id => id != 0).ToList();
            List<NetworkNode> persistedNodes =
                repository.Query<NetworkNode>().Where(c => persistedIds.Contains(c.Id)).ToList();

            // Set difference against the stored nodes. For example, UsedNodes {A, B} and ids {B,
            // C, 0} remove A (dropping its technical reason) and add C with a new FirewallSettings
            // link; B is untouched.
            var whatRemoved = this.UsedNodes.Except(persistedNodes).ToList();
            var whatAdded = persistedNodes.Except(this.UsedNodes).ToList();

            foreach (NetworkNode used in whatRemoved)
            {
                this.UsedNodes.Remove(used);
                this.RemoveTechnicalReason(repository, node, used);
            }

            foreach (NetworkNode added in whatAdded)
            {
                this.UsedNodes.Add(added);
                node.CreateLinkWithNetworkNode(added, repository, TechnicalLinkReasons.FirewallSettings);
            }
        }

        private bool NeedsDeleteLinkBetweenNodes(IEntityRepository repository, NetworkNode node, NetworkNodesLink link, NetworkNode nodes)
        {
            // True when at least one of the two nodes lies outside the own network.
            bool nodesBelongsToTrusted = !node.Network.IsOwnNetwork || !nodes.Network.IsOwnNetwork;

            var users = repository.GetUserLinksBetweenTwoNodes(nodes, node).ToList();

            // A link is deleted only when no technical reason remains, a node belongs to another
            // network, and no user links connect the two nodes; links between two own-network
            // nodes are always kept.
            return !link.HasTechnicalLinkReason && nodesBelongsToTrusted && !users.Any();
        }

        private BaseFirewallSettings GetSettingsFromCache()
        {
            if (this.cachedSettings == null)
            {
                this.cachedSettings = FirewallSettingsFactory.CreateFromXml(this.StringSettings);
            }

            return this.cachedSettings;
        }
    }
}
