/*
 * Links a network to the pair of coordinators that act as its gateway: an own coordinator from the
 * own network (IsOwnNetwork) and a trusted coordinator from the network this gateway belongs to.
 * SetOwnGateCoordinator and SetTrustedGateCoordinator first check which network the coordinator
 * comes from. They then hand off to an update step. Once both ends are set, that step flags both
 * coordinators as gateways and opens an interserver channel from the trusted to the own
 * coordinator. Replacing an end tears down the old channel and, where no user links still need it,
 * resets firewall settings that pointed across it. Delete undoes the whole pairing.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Exceptions;
using JetBrains.Annotations;

namespace Lantevan.WinNcc.Edm
{
    public class Gateway : DomainObject, IEntityWithComplexRemovalLogic2
    {
        /// <summary>
        /// Backing field, so that the setter can record association changes in the entity state
        /// entries of both the outgoing and the incoming coordinator.
        /// </summary>
        private Coordinator ownGateCoordinator;

        /// <summary>
        /// The gateway takes the network's Id and sets the network's Gateway back-reference, so the
        /// two share one identity. The network must not be null, because its Id is read at once.
        /// </summary>
        public Gateway([NotNull] Network network)
            : this()
        {
            this.Network = network;
            Id = this.Network.Id;
            this.Network.Gateway = this;
        }

        /// <summary>
        /// Leaves Network and both coordinators unset; the public constructor chains through it.
        /// </summary>
        protected Gateway()
        {
        }

        /// <summary>
        ///     Свой шлюзовый координатор, при наличии шлюза вне сети редактора (надежного шлюза)
        /// </summary>
        public virtual Coordinator OwnGateCoordinator
        {
            get
            {
                return this.ownGateCoordinator;
            }

            set
            {
                // The outgoing coordinator is marked modified and gets a Deleted entry for the
                // GatewayOwnCoordinator association. The incoming one below gets an Added entry,
                // so a swap records one of each.
                if (ownGateCoordinator != null)
                {
                    ownGateCoordinator.EntityStateEntry.MarkAsModified(false);
                    ownGateCoordinator.EntityStateEntry.Add(
                        ownGateCoordinator,
                        null,
                        AssociationType.GatewayOwnCoordinator,
                        RelationType.OneToOne,
                        DomainEventType.Deleted);
                }

                ownGateCoordinator = value;
                // Assigning null clears the association and records only the Deleted entry above.
                if (value != null)
                {
                    value.EntityStateEntry.MarkAsModified(false);
                    value.EntityStateEntry.Add(
                        value,
                        null,
                        AssociationType.GatewayOwnCoordinator,
                        RelationType.OneToOne,
                        DomainEventType.Added);
                }
            }
        }

        /// <summary>
        ///     Надежный шлюзовый координатор, при наличии шлюза в сети редактора
        /// </summary>
        public virtual Coordinator TrustedGateCoordinator { get; set; }

        public virtual Network Network { get; set; }

        /// <summary>
        /// Rule: the own coordinator must sit in the own network. A coordinator whose Network is
        /// null passes the check. So does null itself, which then clears the own end.
        /// </summary>
        public virtual void SetOwnGateCoordinator([NotNull] Coordinator newOwnCoordinator, [NotNull] IEntityRepository entityRepository)
        {
            if (newOwnCoordinator != null && newOwnCoordinator.Network != null && !newOwnCoordinator.Network.IsOwnNetwork)
            {
                // The own network is fetched only to put its number into the error message, next
                // to the coordinator's name and its network number.
                var ownNetwork = entityRepository.GetOwnNetwork();
                throw new BusinessRuleException(string.Format(Edm.Properties.Resources.GatedCoordinatorNotBelongsToOwnNetwork, newOwnCoordinator.Name, newOwnCoordinator.Network.Number, ownNetwork.Number));
            }

            UpdateOwnGateCoordinator(newOwnCoordinator, entityRepository);
        }

        /// <summary>
        /// Rule: the trusted coordinator must not be in the own network. When this gateway has a
        /// Network, the coordinator must also be in that same network. Null passes both checks and
        /// clears the trusted end.
        /// </summary>
        public virtual void SetTrustedGateCoordinator([NotNull] Coordinator newTrustedCoordinator, [NotNull] IEntityRepository entityRepository)
        {
            if (newTrustedCoordinator != null && newTrustedCoordinator.Network != null && newTrustedCoordinator.Network.IsOwnNetwork)
            {
                throw new BusinessRuleException(Edm.Properties.Resources.GatedCoordinatorNotBelongsToTrustedNetwork);
            }

            if (this.Network != null && newTrustedCoordinator != null && this.Network != newTrustedCoordinator.Network)
            {
                throw new BusinessRuleException(Edm.Properties.Resources.GivenGatedCoordinatorShouldBelongToTrustedNetwork);
            }

            UpdateTrustedGateCoordinator(newTrustedCoordinator, entityRepository);
        }

        /// <summary>
        /// The outgoing own coordinator is saved through the repository before the own end is
        /// cleared below.
        /// </summary>
        public virtual void Delete([NotNull] IEntityRepository repository)
        {
            // Both ends are captured first, because the assignments below set them to null and the
            // channel teardown still needs them.
            var oldOwnCoordinator = this.OwnGateCoordinator;
            var oldTrustedCoordinator = this.TrustedGateCoordinator;
            if (oldOwnCoordinator != null)
            {
                repository.Save(oldOwnCoordinator);
            }

            // Both the own and the trusted coordinator are cleared.
            this.Network.Gateway = null;
            this.OwnGateCoordinator = null;
            this.TrustedGateCoordinator = null;
            // The channel is created only while both ends are set, so it is torn down only when
            // both were present. For example, a gateway with only a trusted coordinator just drops
            // the reference.
            if (oldTrustedCoordinator != null && oldOwnCoordinator != null)
            {
                oldOwnCoordinator.IsGateway = false;
                oldTrustedCoordinator.IsGateway = false;
                // The trusted coordinator comes first, as it does when the channel is created.
                this.RemoveInterserverChannel(oldTrustedCoordinator, oldOwnCoordinator, repository);
            }
        }

        /// <summary>
        /// Strips only the NetworkGateway reason from the pair's technical link, then lets the
        /// first coordinator remove its interserver channel to the second. It expects the
        /// repository to return a link for the pair.
        /// </summary>
        private void RemoveInterserverChannel(Coordinator firstCoordinator, Coordinator secondCoordinator, IEntityRepository entityRepository)
        {
            var technicalLink = entityRepository.GetNetworkNodeLink(firstCoordinator, secondCoordinator);
            technicalLink.RemoveReasonForTechnicalLink(TechnicalLinkReasons.NetworkGateway);

            firstCoordinator.RemoveInterserverChannel(secondCoordinator, entityRepository);
        }

        /// <summary>
        /// Acts only when the link's reasons equal FirewallSettings exactly. A link holding that
        /// flag together with another one, for example FirewallSettings | InterserverChannel, is
        /// left untouched. Callers run this after the gateway channel between the same pair has
        /// been removed.
        /// </summary>
        private void ResetOwnFirewallSettings(Coordinator ownCoordinator, Coordinator trustedCoordinator, IEntityRepository entityRepository)
        {
            var technicalLink = entityRepository.GetNetworkNodeLink(ownCoordinator, trustedCoordinator);
            if (technicalLink.TechnicalLinkReasons == TechnicalLinkReasons.FirewallSettings)
            {
                // In workstation firewall settings, a reference to the trusted coordinator is
                // redirected to the own coordinator itself. For example, FirewallCoordinatorId 17
                // (the trusted Id) becomes 5 (the own Id).
                if (ownCoordinator.WorkstationFirewallSettings != null)
                {
                    var firewallSetting = ownCoordinator.WorkstationFirewallSettings.Settings as CoordinatorFirewallSettings;
                    if (firewallSetting != null && firewallSetting.FirewallCoordinatorId == trustedCoordinator.Id)
                    {
                        firewallSetting.FirewallCoordinatorId = ownCoordinator.Id;

                        ownCoordinator.WorkstationFirewallSettings.SetSettings(firewallSetting, ownCoordinator, entityRepository);
                    }

                    // Each match is written back through SetSettings instead of being left changed
                    // only in place.
                    var dynamicNatSetting = ownCoordinator.WorkstationFirewallSettings.Settings as DynamicNATCoordinatorSettings;
                    if (dynamicNatSetting != null && dynamicNatSetting.InputConnectionsCoordinatorId == trustedCoordinator.Id)
                    {
                        dynamicNatSetting.InputConnectionsCoordinatorId = ownCoordinator.Id;

                        ownCoordinator.WorkstationFirewallSettings.SetSettings(dynamicNatSetting, ownCoordinator, entityRepository);
                    }
                }

                // In coordinator firewall settings, the same references are cleared to 0 instead
                // of being redirected.
                if (ownCoordinator.CoordinatorFirewallSettings != null)
                {
                    var firewallSetting = ownCoordinator.CoordinatorFirewallSettings.Settings as CoordinatorFirewallSettings;
                    if (firewallSetting != null && firewallSetting.FirewallCoordinatorId == trustedCoordinator.Id)
                    {
                        firewallSetting.FirewallCoordinatorId = 0;
                        ownCoordinator.CoordinatorFirewallSettings.SetSettings(firewallSetting, ownCoordinator, entityRepository);
                    }

                    var dynamicNatSetting = ownCoordinator.CoordinatorFirewallSettings.Settings as DynamicNATCoordinatorSettings;
                    if (dynamicNatSetting != null && dynamicNatSetting.InputConnectionsCoordinatorId == trustedCoordinator.Id)
                    {
                        dynamicNatSetting.InputConnectionsCoordinatorId = 0;
                        ownCoordinator.CoordinatorFirewallSettings.SetSettings(dynamicNatSetting, ownCoordinator, entityRepository);
                    }
                }

                // Last, the FirewallSettings reason itself is dropped from the link.
                technicalLink.RemoveReasonForTechnicalLink(TechnicalLinkReasons.FirewallSettings);
            }
        }

        /// <summary>
        /// Own-end counterpart of UpdateTrustedGateCoordinator. Unlike it, an outgoing own
        /// coordinator that no exported user still needs is also dropped from the network's export.
        /// </summary>
        private void UpdateOwnGateCoordinator([NotNull] Coordinator newCoordinator, [NotNull] IEntityRepository entityRepository)
        {
            Coordinator oldOwnGateCoordinator = null;
            // The old coordinator is kept only when it actually changes. Reassigning the same one
            // therefore requests the channel again but runs no teardown.
            if (newCoordinator != this.OwnGateCoordinator)
            {
                oldOwnGateCoordinator = this.OwnGateCoordinator;
            }

            this.OwnGateCoordinator = newCoordinator;

            // With both ends set, the new own coordinator is flagged and the trusted-to-own
            // channel is created.
            if (this.OwnGateCoordinator != null && this.TrustedGateCoordinator != null)
            {
                this.OwnGateCoordinator.IsGateway = true;
                this.CreateInterserverChannel(this.TrustedGateCoordinator, this.OwnGateCoordinator, entityRepository);
            }

            // Teardown needs a trusted end, since no channel is created without one.
            if (this.TrustedGateCoordinator != null && oldOwnGateCoordinator != null)
            {
                oldOwnGateCoordinator.IsGateway = false;
                this.RemoveInterserverChannel(this.TrustedGateCoordinator, oldOwnGateCoordinator, entityRepository);

                // The Ids of users registered in export on the old coordinator within this network
                // decide how much is undone; null counts as none.
                var registeredUsersIds = entityRepository.GetUsersFromNetworkNodeRegisteredInExport(oldOwnGateCoordinator.Id, this.Network.Id);
                if (registeredUsersIds == null || !registeredUsersIds.Any())
                {
                    // With no such users, three things happen. Firewall references are reset. The
                    // link to the node holding this network number's NCC task loses its
                    // FirewallSettings reason, if that is its only reason. The old coordinator
                    // leaves the network's export.
                    this.ResetOwnFirewallSettings(oldOwnGateCoordinator, this.TrustedGateCoordinator, entityRepository);
                    var nccTaskNode = entityRepository.GetNodeWithNccTask(this.Network.Number);
                    if (nccTaskNode != null)
                    {
                        var nccTaskLink = entityRepository.GetNetworkNodeLink(oldOwnGateCoordinator, nccTaskNode);
                        if (nccTaskLink != null && nccTaskLink.TechnicalLinkReasons == TechnicalLinkReasons.FirewallSettings)
                        {
                            nccTaskLink.RemoveReasonForTechnicalLink(TechnicalLinkReasons.FirewallSettings);
                        }
                    }

                    this.Network.RemoveFromExport(oldOwnGateCoordinator, entityRepository);
                }
                else if (!entityRepository.GetUserLinksBetweenTwoNodes(oldOwnGateCoordinator, this.TrustedGateCoordinator).Any()
                       && !entityRepository.GetUserDivisionLinksBetweenTwoNodes(oldOwnGateCoordinator, this.TrustedGateCoordinator).Any())
                {
                    // If users remain but no user or user-division links join the old coordinator
                    // to the trusted one, firewall references are reset and
                    // RemoveLinksWithNetworkNode is called for the pair. The export is left as it
                    // is.
                    this.ResetOwnFirewallSettings(oldOwnGateCoordinator, this.TrustedGateCoordinator, entityRepository);
                    oldOwnGateCoordinator.RemoveLinksWithNetworkNode(this.TrustedGateCoordinator, entityRepository, false, true);
                }
            }
        }

        /// <summary>
        /// Called with the trusted coordinator first and the own coordinator second. It tags the
        /// channel with both NetworkGateway and InterserverChannel, while RemoveInterserverChannel
        /// later strips only NetworkGateway.
        /// </summary>
        private void CreateInterserverChannel(Coordinator firstCoordinator, Coordinator secondCoordinator, IEntityRepository entityRepository)
        {
            firstCoordinator.CreateInterserverChannel(secondCoordinator, entityRepository, TechnicalLinkReasons.NetworkGateway | TechnicalLinkReasons.InterserverChannel);
        }

        /// <summary>
        /// Mirrors UpdateOwnGateCoordinator for the trusted end, without the export check. An
        /// outgoing trusted coordinator is unflagged and its channel to the own coordinator is
        /// removed. If no user or user-division links join the two, firewall references are reset
        /// and RemoveLinksWithNetworkNode is called.
        /// </summary>
        private void UpdateTrustedGateCoordinator([NotNull] Coordinator newCoordinator, [NotNull] IEntityRepository entityRepository)
        {
            Coordinator oldTrustedGateCoordinator = null;
            // As for the own end, an unchanged coordinator is not treated as outgoing.
            if (newCoordinator != this.TrustedGateCoordinator)
            {
                oldTrustedGateCoordinator = this.TrustedGateCoordinator;
            }

            this.TrustedGateCoordinator = newCoordinator;

            if (this.OwnGateCoordinator != null && this.TrustedGateCoordinator != null)
            {
                this.TrustedGateCoordinator.IsGateway = true;
                this.CreateInterserverChannel(this.TrustedGateCoordinator, this.OwnGateCoordinator, entityRepository);
            }

            if (this.OwnGateCoordinator != null && oldTrustedGateCoordinator != null)
            {
                oldTrustedGateCoordinator.IsGateway = false;
                this.RemoveInterserverChannel(this.OwnGateCoordinator, oldTrustedGateCoordinator, entityRepository);

                if (!entityRepository.GetUserLinksBetweenTwoNodes(this.OwnGateCoordinator, oldTrustedGateCoordinator).Any()
                    && !entityRepository.GetUserDivisionLinksBetweenTwoNodes(this.OwnGateCoordinator, oldTrustedGateCoordinator).Any())
                {
                    this.ResetOwnFirewallSettings(this.OwnGateCoordinator, oldTrustedGateCoordinator, entityRepository);
                    this.OwnGateCoordinator.RemoveLinksWithNetworkNode(oldTrustedGateCoordinator, entityRepository, false, true);
                }
            }
        }
    }
}
