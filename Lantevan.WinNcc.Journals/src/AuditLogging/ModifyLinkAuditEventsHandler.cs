/*
 * Logs a status change of a link between users. The participants and the source are both found
 * from the same "id" property. Read as a NetworkNodesLink, that id gives two nodes that become
 * participants. Read as a UsersLink, it gives the user on the own network, who becomes the source.
 */
namespace Lantevan.WinNcc.Journals.AuditLogging
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Journal;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Common.Contracts;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Extensions;
    using Lantevan.WinNcc.Edm.Repositories;

    /// <summary>
    /// The modify link audit events handler.
    /// </summary>
    [AuditEventsHandler(AssociationType.None, DomainEventType.Modified, DomainModel.UsersLink, AuditEventType.UserLinkStatusChange, new[] { DomainModel.NetworkNodesLink })]
    internal class ModifyLinkAuditEventsHandler : BaseAuditEventsHandler
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ModifyLinkAuditEventsHandler"/> class.
        /// </summary>
        /// <param name="auditEventData">
        /// Исходные данные, на основе которых должны быть созданы события журнала.
        /// </param>
        public ModifyLinkAuditEventsHandler(AuditEventData auditEventData)
            : base(auditEventData)
        {
        }

        #endregion
    
        #region Methods

        /// <inheritdoc />
        protected override IEnumerable<ParticipantAuditData> GetParticipantsData(
            IEnumerable<PropertyWrapper> additionalProperties, 
            DomainEventData eventData)
        {
            // eventData is not used here; participants come only from the id in the additional
            // properties.
            var items = new List<ParticipantAuditData>();
            var nodes = this.GetNetworkNode(additionalProperties);

            foreach (var node in nodes)
            {
                // A null link end is skipped, so zero, one or two participants can result; a
                // missing link gives none.
                if (node == null)
                {
                    continue;
                }

                items.Add(node.AsParticipant());
            }

            return items;
        }

        /// <inheritdoc />
        protected override string GetSourceIdentifier(IEnumerable<PropertyWrapper> additionalProperties)
        {
            User user = this.GetUser(additionalProperties);

            return user != null ? user.GetIdentifierForAuditLog() : null;
        }

        /// <inheritdoc />
        protected override string GetSourceName(IEnumerable<PropertyWrapper> additionalProperties)
        {
            User user = this.GetUser(additionalProperties);

            return user != null ? user.Name : string.Empty;
        }
        
        // Returns both ends of the node link, null ends included, or an empty sequence when no
        // link has that id.
        private IEnumerable<NetworkNode> GetNetworkNode(IEnumerable<PropertyWrapper> additionalProperties)
        {
            int id = this.GetObjectId(additionalProperties);
            NetworkNodesLink link = this.repository.GetById<NetworkNodesLink>(id);

            return link == null ? Enumerable.Empty<NetworkNode>() : new[] { link.FirstNetworkNode, link.SecondNetworkNode };
        }

        // Returns 0 when the "id" property is absent or not an integer, e.g. "abc" gives 0.
        private int GetObjectId(IEnumerable<PropertyWrapper> additionalProperties)
        {
            int result = 0;
            PropertyWrapper idValue = additionalProperties.FirstOrDefault(
                item => item.Name.Equals("id", StringComparison.InvariantCultureIgnoreCase));

            if (idValue != null)
            {
                int.TryParse(idValue.CurrentValue, out result);
            }

            return result;
        }

        private User GetUser(IEnumerable<PropertyWrapper> additionalProperties)
        {
            int id = this.GetObjectId(additionalProperties);

            UsersLink link = this.repository.GetById<UsersLink>(id);

            if (link == null)
            {
                return null;
            }

            // The first user is chosen when its network is the own network, otherwise the second,
            // whatever network the second belongs to.
            return link.FirstLinkedUser.Network.IsOwnNetwork ? link.FirstLinkedUser : link.SecondLinkedUser;
        }

        #endregion
    }
}
