/*
 * Models a link between a user and a division whose status also drives the links between their
 * network nodes when the two sit in different networks. GetProposedNetworkNodeLinkStatuses asks
 * the repository for the node pairs such a link implies and attaches any existing node link to
 * each pair. CreateProposedNetworkNodeLinks creates the missing links. SetLinkStatus changes the
 * key info status and then updates the existing links. Removal and key-info updates share one
 * routine.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.EventDataManagement;

namespace Lantevan.WinNcc.Edm
{
    public class UserDivisionLink : DomainObject<UserDivisionLink>, IObjectsLink2, INccEntity2, IEntityWithUpdateKeyInfoStateLogic2, IEntityWithComplexRemovalLogic2
    {
        /// <summary>
        /// The status is held as its integer value; LinkStatus casts it in both directions.
        /// </summary>
        private int linkStatus;

        public UserDivisionLink(LinkStatus linkStatus, User user, Division division)
            : this()
        {
            LinkStatus = linkStatus;
            User = user;
            Division = division;
        }

        /// <summary>
        /// Every instance gets an EntityStateEntry, which MainEventListener writes to. The other
        /// constructor chains here first.
        /// </summary>
        public UserDivisionLink()
        {
            EntityStateEntry = new EntityStateEntry();
        }

        public virtual Division Division { get; set; }

        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        public virtual bool IsOwnNetworkLink { get; set; }

        public virtual LinkStatus LinkStatus
        {
            get => (LinkStatus)linkStatus;
            set => linkStatus = (int)value;
        }

        public virtual int NetworkId { get; set; }
        public virtual DateTime UpdateDateTime { get; set; }

        public virtual User User { get; set; }


        NetworkObject IObjectsLink2.FirstObject => User;

        NetworkObject IObjectsLink2.SecondObject => Division;

        public virtual void CreateProposedNetworkNodeLinks(LinkStatus linkStatus, IEntityRepository repository)
        {
            // Only proposals without an existing node link are created, each with its proposed
            // status and no technical reason.
            var possibleLinks = GetProposedNetworkNodeLinkStatuses(linkStatus, repository).Where(x => x.ExistingLink == null).ToList();

            foreach (var element in possibleLinks)
            {
                element.FirstNetworkNode.CreateLinkWithNetworkNode(element.SecondNetworkNode, repository, TechnicalLinkReasons.None, element.ProposedStatus);
            }
        }

        public virtual void SetLinkStatus(LinkStatus linkStatus, IEntityRepository entityRepository)
        {
            // Setting the same status does nothing. The key info status is changed before
            // LinkStatus is stored, so that call still sees the old status through this link.
            if (this.LinkStatus != linkStatus)
            {
                // Меняем статус обменного ключа.
                this.ChangeKeyInfoStatusForModifiedLink(linkStatus);
                this.LinkStatus = linkStatus;
                UpdateNetworkNodeLinkStatuses(linkStatus, entityRepository);
                // NotSet and DisabledInTrustedNetwork stop here: node links are already updated,
                // but the export status is left unchanged.
                if (linkStatus == LinkStatus.NotSet || linkStatus == LinkStatus.DisabledInTrustedNetwork)
                {
                    return;
                }

                // Также меняем у владельца внутренней сети.
                this.ChangeExportStatus();
            }
        }

        /// <summary>
        /// Called from MainEventListener.OnDelete with a repository bound to the deleting session.
        /// </summary>
        void IEntityWithComplexRemovalLogic2.Delete(IEntityRepository repository) => this.ChangeKeyInfoStatusForAddedOrDeletedLinkWithCheckNodeLinks(repository);

        void IEntityWithUpdateKeyInfoStateLogic2.UpdateKeyInfoState(IEntityRepository entityRepository) => this.ChangeKeyInfoStatusForAddedOrDeletedLinkWithCheckNodeLinks(entityRepository);

        private List<TrustedUserDivisionNodeLink> GetProposedNetworkNodeLinkStatuses(LinkStatus linkStatus, IEntityRepository repository)
        {
            var result = new List<TrustedUserDivisionNodeLink>();
            // Users and divisions in the same network imply no node links, so both callers then do
            // nothing.
            if (User.Network.Id == Division.Network.Id)
            {
                return result;
            }

            // This link's Id is passed along with the user, the division and the proposed status.
            // Both nodes are reloaded before the link between them is looked up.
            var possibleLinks = repository.GetPossibleNetworkNodeLinksForProposedUsersLink(User.Id, Division.Id, linkStatus, Id);
            foreach (var element in possibleLinks)
            {
                var firstNode = repository.GetById<NetworkNode>(element.FirstNetworkNode.Id);
                var secondNode = repository.GetById<NetworkNode>(element.SecondNetworkNode.Id);
                var existingLink = repository.GetNetworkNodeLink(firstNode, secondNode);

                result.Add(new TrustedUserDivisionNodeLink
                {
                    ProposedStatus = element.LinkStatus,
                    FirstNetworkNode = firstNode,
                    SecondNetworkNode = secondNode,
                    ExistingLink = existingLink
                });
            }

            return result;
        }

        private void UpdateNetworkNodeLinkStatuses(LinkStatus linkStatus, IEntityRepository repository)
        {
            // Only existing node links that accept the proposed status are changed.
            var possibleLinks = GetProposedNetworkNodeLinkStatuses(linkStatus, repository)
                .Where(x => x.ExistingLink != null && x.ExistingLink.CanChangeStatus(x.ProposedStatus)).ToList();

            foreach (var element in possibleLinks)
            {
                element.ExistingLink.SetLinkStatus(element.ProposedStatus, null);
            }
        }

        private class TrustedUserDivisionNodeLink
        {
            public NetworkNodesLink ExistingLink { get; set; }

            public NetworkNode FirstNetworkNode { get; set; }

            public LinkStatus ProposedStatus { get; set; }

            public NetworkNode SecondNetworkNode { get; set; }
        }
    }
}
