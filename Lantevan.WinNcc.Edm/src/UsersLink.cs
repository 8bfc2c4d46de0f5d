/*
 * Models a link between two users whose status governs the exchange key info, the export status
 * and, across networks, the links between their network nodes. The constructor orders the users by
 * Id, picks a default status and then goes through SetLinkStatus like any later change.
 * SetLinkStatus changes the key info status and updates the node links that allow it. It then
 * stores the status and asks NeedsChangeExportStatus whether to change the export status as well.
 */
using System;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.EventDataManagement;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Связь между двумя пользователями.
    /// </summary>
    public class UsersLink : DomainObject<UsersLink>,
        IObjectsLink2, INccEntity2, IEntityWithUpdateKeyInfoStateLogic2, IEntityWithComplexRemovalLogic2
    {
        /// <summary>
        /// Оригинальный статус связи.
        /// </summary>
        private int linkStatusId;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="firstUser">Первый пользователь.</param>
        /// <param name="secondUser">Второй пользователь.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="linkStatus">Статус связи.</param>
        public UsersLink(User firstUser, User secondUser, IEntityRepository repository, LinkStatus? linkStatus = null)
            : this()
        {
            if (repository == null) throw new ArgumentNullException("repository");
            if (firstUser == null) throw new ArgumentNullException("firstUser");
            if (secondUser == null) throw new ArgumentNullException("secondUser");

            // Users are stored in Id order whatever the argument order. For example, Ids 7 and 3
            // give first 3 and second 7; equal Ids take the else branch.
            if (firstUser.Id < secondUser.Id)
            {
                FirstLinkedUser = firstUser;
                SecondLinkedUser = secondUser;
            }
            else
            {
                SecondLinkedUser = firstUser;
                FirstLinkedUser = secondUser;
            }

            // The default is Enabled when both users share a network and EnabledInOwnNetwork
            // otherwise.
            if (linkStatus == null)
            {
                linkStatus = (firstUser.Network.Id == secondUser.Network.Id) ? LinkStatus.Enabled : LinkStatus.EnabledInOwnNetwork;
            }

            // A new link gets the same key info, node-link and export handling as a later status
            // change.
            SetLinkStatus(linkStatus.Value, repository);
        }

        /// <summary>
        /// Creates the EntityStateEntry that MainEventListener writes to; the other constructor
        /// chains here first.
        /// </summary>
        public UsersLink()
        {
            EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Информация о состоянии сущности для системы регистрации событий. 
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Первый пользователь.
        /// </summary>
        public virtual User FirstLinkedUser { get; set; }

        public virtual NetworkObject FirstObject => FirstLinkedUser;

        /// <summary>
        /// Признак, является ли связь внутрисетевой.
        /// </summary>
        public virtual bool IsOwnNetworkLink => FirstLinkedUser.Network.Id == SecondLinkedUser.Network.Id;

        /// <summary>
        /// Статус связи.
        /// </summary>
        public virtual LinkStatus LinkStatus
        {
            get => (LinkStatus)linkStatusId;
            // Only stores the value; unlike SetLinkStatus, it triggers no key info, node-link or
            // export changes.
            set
            {
                if ((int)value != linkStatusId)
                {
                    linkStatusId = (int)value;
                }
            }
        }

        /// <summary>
        /// Идентификатор внешней сети.
        /// </summary>
        public virtual int NetworkId
        {
            // Own-network links, and links whose first user is outside the own network, give the
            // first user's network; otherwise the second user's. Example: first user in own
            // network 1 and second in network 5 gives 5.
            get => IsOwnNetworkLink || !FirstLinkedUser.Network.IsOwnNetwork ? FirstLinkedUser.Network.Id : SecondLinkedUser.Network.Id;
        }

        /// <summary>
        /// Второй пользователь.
        /// </summary>
        public virtual User SecondLinkedUser { get; set; }

        public virtual NetworkObject SecondObject => SecondLinkedUser;

        public virtual DateTime UpdateDateTime { get; set; }

        /// <summary>
        /// Изменяет статус связи.
        /// </summary>
        /// <param name="linkStatus">Статус связи.</param>
        /// <param name="entityRepository">Репозиторий.</param>
        public virtual void SetLinkStatus(LinkStatus linkStatus, IEntityRepository entityRepository)
        {
            // Setting the same status does nothing. Key info and node links are handled before
            // linkStatusId changes, so both still see the old status; oldLinkStatus is read just
            // before the write.
            if (LinkStatus != linkStatus)
            {
                // Меняем статус обменного ключа.
                this.ChangeKeyInfoStatusForModifiedLink(linkStatus);
                CalculateNetworkNodeLinkStatuses(linkStatus, entityRepository);
                var oldLinkStatus = LinkStatus;
                this.linkStatusId = (int)linkStatus;
                if (NeedsChangeExportStatus(oldLinkStatus, linkStatus))
                {
                    // Также меняем у владельца внутренней сети.
                    this.ChangeExportStatus();
                }
            }
        }

        /// <summary>
        /// Called from MainEventListener.OnDelete; deletion and key-info update share one routine.
        /// </summary>
        void IEntityWithComplexRemovalLogic2.Delete(IEntityRepository repository) => this.ChangeKeyInfoStatusForAddedOrDeletedLinkWithCheckNodeLinks(repository);

        void IEntityWithUpdateKeyInfoStateLogic2.UpdateKeyInfoState(IEntityRepository entityRepository) => this.ChangeKeyInfoStatusForAddedOrDeletedLinkWithCheckNodeLinks(entityRepository);

        private void CalculateNetworkNodeLinkStatuses(LinkStatus linkStatus, IEntityRepository repository)
        {
            // Users in the same network have no node links to update.
            if (FirstLinkedUser.Network.Id == SecondLinkedUser.Network.Id)
            {
                return;
            }

            var possibleLinks = repository.GetPossibleNetworkNodeLinksForProposedUsersLink(
                FirstLinkedUser.Id, SecondLinkedUser.Id, linkStatus, Id);

            // Nodes are reloaded by Id. Missing node links are not created here, and existing ones
            // change only when CanChangeStatus allows.
            foreach (var element in possibleLinks)
            {
                var firstNode = repository.GetById<NetworkNode>(element.FirstNetworkNode.Id);
                var secondNode = repository.GetById<NetworkNode>(element.SecondNetworkNode.Id);

                var existingLink = repository.GetNetworkNodeLink(firstNode, secondNode);
                if (existingLink != null && existingLink.CanChangeStatus(element.LinkStatus))
                {
                    existingLink.SetLinkStatus(element.LinkStatus, repository);
                }
            }
        }

        /// <summary>
        /// True for Enabled reached from EnabledInTrustedNetwork or NotSet, and for any move to
        /// EnabledInOwnNetwork or DisabledInOwnNetwork. Example: DisabledInOwnNetwork to Enabled
        /// gives false.
        /// </summary>
        private bool NeedsChangeExportStatus(LinkStatus oldLinkStatus, LinkStatus newLinkStatus)
        {
            var normalized = newLinkStatus == LinkStatus.Enabled &&
                             (oldLinkStatus == LinkStatus.EnabledInTrustedNetwork || oldLinkStatus == LinkStatus.NotSet);
            var proposed = newLinkStatus == LinkStatus.EnabledInOwnNetwork;
            var changed = newLinkStatus == LinkStatus.DisabledInOwnNetwork;

            return normalized || proposed || changed;
        }
    }
}
