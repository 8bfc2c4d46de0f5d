using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Collections of users.
    /// </summary>
    public class Division : LinkableNetworkObject
    {
        private readonly IList<UserDivisionLink> divisionUserLinks = new List<UserDivisionLink>();
        private readonly IList<UserDivisionRegistration> userRegistrations = new List<UserDivisionRegistration>();

        /// <summary>
        /// Creates a new instance of the Division class.
        /// </summary>
        /// <param name="network">The Network for creating the Divisions.</param>
        public Division(Network network)
            : base(network)
        {
        }

        /// <summary>
        /// The default constructor.
        /// </summary>
        public Division()
        {
        }

        /// <summary>
        /// Gets a collection of all objects linked to the Division.
        /// </summary>
        public override IEnumerable<LinkableNetworkObject> LinkedObjects
        {
            get
            {
                return this.LinkedUsers;
            }
        }

        /// <summary>
        /// Gets a list of Users linked to the Division.
        /// </summary>
        public virtual IList<User> LinkedUsers
        {
            // Builds a new list on every read, so adding to or removing from the returned list
            // never changes the Division's links; use AddUserDivisionLink and
            // RemoveUserDivisionLink instead.
            get { return this.DivisionUserLinks.Select(x => x.User).ToList(); }
        }

        /// <summary>
        /// Gets the name of the Division.
        /// </summary>
        public override string Name { get; set; }

        /// <summary>
        /// Gets a collection of all Users registered in the Division,
        /// but not a part of the Division.
        /// </summary>
        public virtual IEnumerable<User> RegisteredUsers
        {
            // Evaluated lazily over the live registration list, so a caller that enumerates while
            // registrations are added or removed will see the collection change underneath it.
            get { return this.UserRegistrations.Select(x => x.User); }
        }

        /// <summary>
        /// Collection of links between the Division and Users,
        /// which the Division was registered on.
        /// </summary>
        public virtual IEnumerable<UserDivisionRegistration> UserRegistrations
        {
            get { return this.userRegistrations; }
        }

        /// <summary>
        /// Gets collection links between the Division and Users.
        /// </summary>
        protected internal virtual IEnumerable<UserDivisionLink> DivisionUserLinks
        {
            get { return this.divisionUserLinks; }
        }

        /// <summary>
        /// Adds Division's link with User.
        /// </summary>
        /// <param name="link">Division's link with User.</param>
        public virtual void AddUserDivisionLink(UserDivisionLink link)
        {
            this.divisionUserLinks.Add(link);
            // Records the new link as an Insert association event so the change is tracked with
            // the Division; the list and the event log must stay in step.
            this.EntityStateEntry.Add(
                this, 
                link, 
                AssociationType.UserWithDivision, 
                RelationType.ManyToOne, 
                DomainEventType.Added);
        }

        /// <summary>
        /// Adds Division's registration with User.
        /// </summary>
        /// <param name="userDivisionRegistration">Division's registration with User.</param>
        public virtual void AddUserDivisionRegistration(UserDivisionRegistration userDivisionRegistration)
        {
            this.userRegistrations.Add(userDivisionRegistration);
            this.EntityStateEntry.Add(
                this,
                userDivisionRegistration,
                AssociationType.UserDivisionRegistration,
                RelationType.ManyToOne,
                DomainEventType.Added);
        }

        /// <summary>
        /// Deletes Division's registration with User.
        /// </summary>
        /// <param name="userDivisionRegistration">Division's registration with User.</param>
        public virtual void DeleteUserDivisionRegistration(UserDivisionRegistration userDivisionRegistration)
        {
            // Both sides of the registration are detached, first from this Division and then from
            // its User, so neither end keeps a dangling reference.
            this.RemoveUserDivisionRegistration(userDivisionRegistration);
            userDivisionRegistration.User.RemoveUserDivisionRegistration(userDivisionRegistration);
        }

        /// <summary>
        /// Removes link between Division and User.
        /// </summary>
        /// <param name="link">Division's link with User.</param>
        public virtual void RemoveUserDivisionLink(UserDivisionLink link)
        {
            // The Delete event is recorded only when the link was actually present, so removing an
            // unknown or already removed link adds no event.
            bool remove = this.divisionUserLinks.Remove(link);
            if (remove)
            {
                this.EntityStateEntry.Add(
                    this,
                    link,
                    AssociationType.UserWithDivision,
                    RelationType.ManyToOne,
                    DomainEventType.Deleted);
            }
        }

        /// <summary>
        /// Removes registration of User in Division.
        /// </summary>
        /// <param name="userDivisionRegistration">Division's registration with User.</param>
        public virtual void RemoveUserDivisionRegistration(UserDivisionRegistration userDivisionRegistration)
        {
            // As with links, a registration that is not in the list produces no Delete event, so
            // calling this twice is harmless.
            bool remove = this.userRegistrations.Remove(userDivisionRegistration);
            if (remove)
            {
                this.EntityStateEntry.Add(
                this,
                userDivisionRegistration,
                AssociationType.UserDivisionRegistration,
                RelationType.ManyToOne,
                DomainEventType.Deleted);
            }
        }

        /// <inheritdoc />
        protected override void CheckNameUniquenessProtected(string name, IEntityRepository repository)
        {
            // Users and Divisions share one name space per network, and this Division's own Id is
            // excluded so renaming it to its current name passes.
            if (repository.SuchUserNameOrDivisionNameExists(name, this.Id, this.NetworkId))
            {
                throw new NameNotUniqueException(Resources.UserGroupWithNameAlreadyExists);
            }
        }

        /// <inheritdoc />
        protected override Exception GetNoCollectiveTypeidentifierException()
        {
            return new BusinessRuleException(Resources.UnableToCreateNewDivisionBecauseOfLimit);
        }

        /// <inheritdoc />
        protected override void OnRemoving(IEntityRepository repository)
        {
            // Node links are torn down only for a trusted network's Division that has no
            // registered users; with registrations, the links may still be needed.
            if (this.Network.IsTrusted && !this.RegisteredUsers.Any())
            {
                this.RemoveLinksBetweenNodes(repository);
            }

            // These three steps run before the base removal, while the Division's network and
            // links are still reachable.
            this.FreeCollectiveType(repository);
            this.EnableCurrentForbiddenCollectives(repository);
            this.AddForbiddenCollectives(repository);

            base.OnRemoving(repository);
        }

        private void RemoveLinksBetweenNodes(IEntityRepository repository)
        {
            // For every collective of an own-network user in this Division, collects the nodes
            // linked in either direction by non-technical links whose registered collectives all
            // belong to the node itself.
            var nodes =
                (from usersOnDivision in this.DivisionUserLinks.Select(x => x.User).Where(x => x.Network.IsOwnNetwork)
                 from collective in usersOnDivision.Collectives
                 select new
                 {
                     OwnNode = collective.NetworkNode,
                     TrustedNodes = 
                         collective.NetworkNode.LinksByFirstNetworkNodeId
                         .Where(y => !y.HasTechnicalLinkReason)
                         .Select(y => y.SecondNetworkNode)
                         .Where(y => y.RegisteredCollectives.All(c => c.LinkableNetworkObject.Id == c.NetworkNode.Id))
                         .Union(
                            collective.NetworkNode.LinksBySecondNetworkNodeId
                            .Where(y => !y.HasTechnicalLinkReason)
                            .Select(y => y.FirstNetworkNode)
                            .Where(y => y.RegisteredCollectives.All(c => c.LinkableNetworkObject.Id == c.NetworkNode.Id))),
                 }).ToList();

            foreach (var nodeInNetwork in nodes)
            {
                // ToList snapshots the linked nodes, because removing links changes the link
                // collections the query reads from.
                foreach (NetworkNode trustedNode in nodeInNetwork.TrustedNodes.ToList())
                {
                    nodeInNetwork.OwnNode.RemoveLinksWithNetworkNode(trustedNode, repository, false, true);
                }
            }
        }
    }
}
