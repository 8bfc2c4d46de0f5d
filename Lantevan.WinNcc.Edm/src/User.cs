/*
 * Models a network user and keeps its associations consistent: user-to-user links, links and
 * registrations with divisions, aliases and a single main collective. Every change to these
 * collections also records an association event through EntityStateEntry. The linking methods
 * first ask the repository for an existing link. If none exists, they choose a link status from
 * whether the two sides share a network. For links that cross networks they then create or update
 * the network-node links. Breaking a link runs the same node-link processing in reverse before the
 * link is deleted. OnRemoving tears down the registrations, division links and user links, then
 * frees the inner identifier and collective type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.Exceptions;
using System.Transactions;
using System.Security.Cryptography;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    ///  ласс описывающий пользователей
    /// </summary>
    public class User : LinkableNetworkObject, IEntityWithUpdateKeyInfoStateLogic2,
        IEntityWithInnerNetworkIdentifier
    {
        /// <summary>
        /// Returned by the MaxNameLength override, so the base class's name checks limit user names
        /// to 56 characters.
        /// </summary>
        public const int MaxUserNameLength = 56;
        /// <summary>
        /// Registrations are kept only in memory here; AddUserDivisionRegistration and
        /// RemoveUserDivisionRegistration also record the matching events.
        /// </summary>
        private readonly IList<UserDivisionRegistration> divisionRegistrations = new List<UserDivisionRegistration>();
        /// <summary>
        /// Links created through AddUserLink on this instance; RemoveUserLinkUnsafe takes a link
        /// out of this list together with both index lists.
        /// </summary>
        private readonly List<UsersLink> freshLinks = new List<UsersLink>();
        /// <summary>
        /// Links in which this user is FirstLinkedUser; the peer of each such link holds the same
        /// link in its linksBySecondUserId.
        /// </summary>
        private readonly IList<UsersLink> linksByFirstUserId = new List<UsersLink>();
        /// <summary>
        /// Links in which this user is SecondLinkedUser; together with linksByFirstUserId this
        /// gives every link from either side.
        /// </summary>
        private readonly IList<UsersLink> linksBySecondUserId = new List<UsersLink>();
        /// <summary>
        /// A set, but the MainCollective setter removes the old entry before adding a new one, so
        /// it holds at most one collective through that setter.
        /// </summary>
        private readonly ISet<Collective> mainCollectivesInternal = new HashSet<Collective>();

        private readonly IList<UserAlias> userAliases = new List<UserAlias>();

        private readonly IList<UserDivisionLink> userDivisionLinks = new List<UserDivisionLink>();

        public User(Network network) : base(network)
        {
        }

        public User()
        {
        }

        public virtual bool AdministratorAuthority { get; set; }

        public virtual IEnumerable<UserDivisionRegistration> DivisionRegistrations
        {
            get { return divisionRegistrations; }
        }

        public override int MaxNameLength
        {
            get { return MaxUserNameLength; }
        }

        public virtual int InnerNetworkIdentifier { get; set; }
        public virtual bool IssueCertificate { get; set; }

        /// <summary>
        /// Derived from the stored integer KeyDiskStatusID on every read; SetKeyDiskStatus is the
        /// method that writes it.
        /// </summary>
        public virtual KeyInformationStatus KeyDiskStatus
        {
            get { return (KeyInformationStatus)KeyDiskStatusID; }
        }

        public virtual int KeyDiskStatusID { get; set; }

        /// <summary>
        /// Builds a new list on each read, so adding to or removing from the result does not change
        /// the user's division links.
        /// </summary>
        public virtual IList<Division> LinkedDivisions
        {
            get { return UserDivisionLinks.Select(x => x.Division).ToList(); }
        }

        /// <summary>
        /// A fresh list with the linked users first and then the linked divisions; the two kinds
        /// are not merged or deduplicated against each other.
        /// </summary>
        public override IEnumerable<LinkableNetworkObject> LinkedObjects
        {
            get
            {
                var result = new List<LinkableNetworkObject>();
                result.AddRange(LinkedUsers);
                result.AddRange(LinkedDivisions);

                return result;
            }
        }

        public virtual IEnumerable<User> LinkedUsers
        {
            get
            {
                // Collects the peer of every link: the second user of links where this user is
                // first, and the first user of links where it is second. Union drops repeated
                // references. If the wrapper swallows an exception, the result is null.
                return UserToUserFuncWrapper(() =>
                {
                    var firstCollection = LinksByFirstUserId.Select(x => x.SecondLinkedUser);
                    var secondCollection = LinksBySecondUserId.Select(x => x.FirstLinkedUser);
                    return firstCollection.Union(secondCollection);
                });
            }
        }

        /// <summary>
        ///  оллектив, константный дл€ данного пользовател€.
        /// </summary>
        public virtual Collective MainCollective
        {
            // Returns null when no main collective has been set.
            get { return MainCollectivesInternal.FirstOrDefault(); }
            set
            {
                // A main collective must be one whose LinkableNetworkObject is this user. Null is
                // allowed and clears the current main collective.
                if (value != null && value.LinkableNetworkObject.Id != Id)
                {
                    throw new InvalidOperationException(Resources.UserMainCollectiveShouldBeCreatedByItself);
                }

                // The old collective's node is marked FilledIn and the old collective is removed
                // before the new one is added. Its Deleted event is raised only if the removal
                // actually happened. Assigning the same collective again therefore removes it and
                // adds it back, raising both events.
                var oldMainCollective = MainCollective;
                if (MainCollective != null)
                {
                    oldMainCollective.NetworkNode.KeyDiskStatus = KeyInformationStatus.FilledIn;
                    var removed = RemoveMainCollectiveInternal(oldMainCollective);
                    if (removed)
                    {
                        oldMainCollective.AddUserMainCollectivesEvent(this, DomainEventType.Deleted);
                    }
                }

                if (value != null)
                {
                    AddMainCollectiveInternal(value);
                    value.NetworkNode.KeyDiskStatus = KeyInformationStatus.FilledIn;
                    value.AddUserMainCollectivesEvent(this, DomainEventType.Added);
                }
            }
        }

        public override string Name { get; set; }

        /// <summary>
        /// Like LinkedDivisions this is a fresh list, taken from registrations rather than from
        /// division links.
        /// </summary>
        public virtual IList<Division> RegisteredDivisions
        {
            get { return divisionRegistrations.Select(x => x.Division).ToList(); }
        }

        public virtual IEnumerable<UserAlias> UserAliases
        {
            get { return userAliases; }
        }

        public virtual IEnumerable<UserDivisionLink> UserDivisionLinks
        {
            get { return userDivisionLinks; }
        }

        /// <summary>
        /// —войства св€зей между пользователем и ќбъединенные св€зи в одном массиве
        /// </summary>
        public virtual IList<UsersLink> UserUserAssociations
        {
            // Merges both index lists into an array. A link listed on both sides, where this user
            // is both first and second, appears once.
            get { return LinksByFirstUserId.Union(LinksBySecondUserId).ToArray(); }
        }

        public virtual string ViPNetIdentifier
        {
            // Two upper-case hex fields with at least four digits each. For example, network
            // number 26 and inner identifier 5 give "001A0005". A value above 0xFFFF widens its
            // field.
            get { return string.Format("{0:X4}{1:X4}", Network.Number, InnerNetworkIdentifier); }
        }

        protected internal virtual IEnumerable<UsersLink> FreshLinks
        {
            get { return freshLinks; }
        }

        protected internal virtual IEnumerable<UsersLink> LinksByFirstUserId
        {
            get { return linksByFirstUserId; }
        }

        protected internal virtual IEnumerable<UsersLink> LinksBySecondUserId
        {
            get { return linksBySecondUserId; }
        }

        protected internal virtual IEnumerable<Collective> MainCollectivesInternal
        {
            get { return mainCollectivesInternal; }
        }

        /// <summary>
        /// No duplicate check is made, so adding the same registration twice stores it twice and
        /// records two Added events.
        /// </summary>
        public virtual void AddUserDivisionRegistration(UserDivisionRegistration userDivisionRegistration)
        {
            divisionRegistrations.Add(userDivisionRegistration);
            EntityStateEntry.Add(this, userDivisionRegistration, AssociationType.UserDivisionRegistration, RelationType.ManyToOne, DomainEventType.Added);
        }

        /// <summary>
        ///  поиск св€зи  между пользовател€ми
        /// </summary>
        /// <param name="user"> ак им пользователем создана/найдена св€зь
        /// </param>
        /// <returns> сли св€зь не обнаружена вернет null.
        /// </returns>
        public virtual UsersLink FindUserUserAssociation(User user)
        {
            // A null argument is rejected before the lookup. Matching is by Id, not by reference.
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            return UserToUserFuncWrapper(delegate
            {
                // Links where this user is first are searched before links where it is second. The
                // first match wins, and null is returned when neither list matches.
                var lastLinksByFirstUserId = LinksByFirstUserId.FirstOrDefault(item => item.SecondLinkedUser.Id == user.Id);

                var lastLinksBySecondUserId = LinksBySecondUserId.FirstOrDefault(item => item.FirstLinkedUser.Id == user.Id);

                return lastLinksByFirstUserId ?? lastLinksBySecondUserId;
            });
        }

        /// <summary>
        ///  ключевой диск пользовател€
        /// </summary>
        /// <param name="repository"> репозиторий дл€ поиска пользовател€.
        /// </param>
        /// <returns> возвращает массив ключевой информации
        /// пользовател€.
        /// </returns>
        public virtual byte[] GetKeyDisk(IEntityRepository repository)
        {
            // The key information is stored under the same Id as the user. A user without key
            // information gets null, not an empty array.
            var keyInfo = repository.GetById<UserKeyInfo>(Id);
            return keyInfo == null ? null : keyInfo.KeyInfo;
        }

        /// <summary>
        ///  дата создани€ ключевого диска
        /// </summary>
        /// <param name="repository"> репозиторий дл€ поиска пользовател€.
        /// </param>
        /// <returns> возвращает дату создани€ ключевого диска пользовател€,
        /// если ключевой дикск отсутствует возвращает null 
        /// </returns>
        public virtual DateTime? GetKeyDiskDateCreated(IEntityRepository repository)
        {
            // Reads the same record as GetKeyDisk, so the result is null exactly when that method
            // returns null.
            var keyInfo = repository.GetById<UserKeyInfo>(Id);
            return keyInfo == null ? null : keyInfo.Date;
        }

        /// <summary>
        /// Returns null for a null division. When the repository already holds a link, that link is
        /// returned unchanged and the proposed status and autoAcceptLink are ignored.
        /// </summary>
        public virtual UserDivisionLink LinkWithDivision(Division division, IEntityRepository entityRepository,
            LinkStatus? proposedLinkStatus = null, bool autoAcceptLink = false)
        {
            if (division == null)
            {
                return null;
            }

            var userGroupLink = entityRepository.GetUserDivisionLink(Id, division.Id);
            if (userGroupLink == null)
            {
                var alreadyExistsInTheOwnNetwork = Network.Id == division.Network.Id;
                // In the same network the status is always Enabled. Otherwise it is the proposed
                // status, or EnabledInOwnNetwork when none is proposed. For example, a division in
                // another network with no proposal gets EnabledInOwnNetwork.
                var linkStatus = alreadyExistsInTheOwnNetwork
                    ? LinkStatus.Enabled
                    : proposedLinkStatus ?? LinkStatus.EnabledInOwnNetwork;
                // Promotion to Enabled tests the proposed value itself. An EnabledInOwnNetwork
                // that came from the default, with no proposal, is not promoted here, unlike in
                // LinkUsers.
                if (autoAcceptLink && proposedLinkStatus == LinkStatus.EnabledInOwnNetwork)
                {
                    linkStatus = LinkStatus.Enabled;
                    ChangeExportStatus(entityRepository);
                }
                // AddLinkWithDivision throws when this user belongs to a foreign network and the
                // division to the own network. In that case nothing has been added yet.
                userGroupLink = AddLinkWithDivision(division, entityRepository, linkStatus);
                userGroupLink.AddForeignLinkToExport(entityRepository);
                if (!alreadyExistsInTheOwnNetwork)
                {
                    // Node links are needed only across networks, and they are built from the
                    // final status, so an auto-accepted link yields Enabled node links.
                    CreateNetworkNodeLinks(division.Id, entityRepository, linkStatus);
                }

                return userGroupLink;
            }

            return userGroupLink;
        }

        public virtual UsersLink LinkWithUser(User user, IEntityRepository repository,
            LinkStatus? proposedLinkStatus = null, bool autoAcceptLink = false)
        {
            if (user == null)
            {
                // A null user raises NullReferenceException with a resource message rather than
                // ArgumentNullException.
                throw new NullReferenceException(Resources.UserIsNullExceptionMessage);
            }

            // This check runs before any lookup, so a cross-network pair with a zero collective
            // type identifier fails even when a link already exists.
            ValidateIfCollectiveTypeIdentifierIsNull(user);
            return LinkUsers(user, repository, proposedLinkStatus, autoAcceptLink);
        }

        public virtual void RemoveLinkWithDivision(Division division, IEntityRepository repository)
        {
            if (repository == null)
            {
                throw new NullReferenceException(Resources.RepositoryCannotBeNull);
            }

            if (division == null)
            {
                throw new NullReferenceException(Resources.UserGroupCannotBeNull);
            }

            // A registration keeps the division link in place; it has to be removed through
            // RemoveUserDivisionRegistration before the link can be broken.
            if (IfThisUserRegisteredInDivision(division))
            {
                throw new BusinessRuleException(Resources.CannotBreakLinkWithRegisteredDivisionExceptionMessage);
            }

            BreakLinkWithDivision(division, repository);
        }

        public virtual void RemoveLinkWithUser(User user, IEntityRepository repository)
        {
            // Defaults to changing export status on the link and on the affected node links.
            RemoveLinkWithUser(user, repository, true);
        }

        public virtual void RemoveLinkWithUser(User user, IEntityRepository repository, bool changeExportStatus)
        {
            if (repository == null)
            {
                throw new NullReferenceException(Resources.RepositoryCannotBeNull);
            }

            if (user == null)
            {
                throw new NullReferenceException(Resources.UserIsNullExceptionMessage);
            }

            // Reference comparison; the same user reached through a different instance passes this
            // check.
            if (this == user)
            {
                throw new BusinessRuleException(Resources.CannotBreakLinkUserWithHimselfExceptionMessage);
            }

            BreakUserLink(user, repository, changeExportStatus);
        }

        public virtual void RemoveUserDivisionRegistration(UserDivisionRegistration userDivisionRegistration)
        {
            // The Deleted event is recorded only when the registration was present.
            var removed = divisionRegistrations.Remove(userDivisionRegistration);
            if (removed)
            {
                EntityStateEntry.Add(this, userDivisionRegistration, AssociationType.UserDivisionRegistration, RelationType.ManyToOne, DomainEventType.Deleted);
            }
        }

        /// <summary>
        /// Updates only this user's side: both index lists and freshLinks. It does not check that
        /// the link belongs to this user, and it records a Deleted event even when nothing was
        /// removed. The peer must be updated by a separate call, as BreakUserLink and OnRemoving
        /// do.
        /// </summary>
        public virtual void RemoveUserLinkUnsafe(UsersLink link)
        {
            linksByFirstUserId.Remove(link);
            linksBySecondUserId.Remove(link);
            freshLinks.Remove(link);
            EntityStateEntry.Add(this, link, AssociationType.UserWithUser, RelationType.ManyToOne, DomainEventType.Deleted);
        }

        public virtual void SetKeyDiskStatus(KeyInformationStatus status)
        {
            // Setting the current status again does nothing. Otherwise the main collective's node
            // is marked FilledIn before the new status is stored.
            if (KeyDiskStatus != status)
            {
                if (MainCollective != null)
                {
                    MainCollective.NetworkNode.KeyDiskStatus = KeyInformationStatus.FilledIn;
                }

                KeyDiskStatusID = (int)status;
            }
        }

        public override void SetName(string value, IEntityRepository repository)
        {
            // Surrounding whitespace is trimmed before the base class validates and stores the
            // name. A null value fails on Trim.
            base.SetName(value.Trim(), repository);
        }

        public virtual void SetUserAlias(UserAlias newUserAlias, IEntityRepository entityRepository)
        {
            // Goes through SetUserAliases with a one-element set, so any other existing aliases of
            // this user are removed.
            SetUserAliases(new[] { newUserAlias }, entityRepository);
        }

        public virtual void SetUserAliases(IEnumerable<UserAlias> newUserAliases, IEntityRepository repository)
        {
            // Null means "leave unchanged". An empty sequence is different: it removes every
            // alias.
            if (newUserAliases == null)
            {
                return;
            }

            // Aliases are compared by name only. The alias objects passed in are added as they are
            // and are not matched against existing instances.
            var newAliases = newUserAliases.Select(alias => alias.Name).ToArray();
            var existingAliases = UserAliases.Select(alias => alias.Name).ToArray();
            var intersect = newAliases.Intersect(existingAliases).ToList();

            // Exits early when the name sets are equal. For example, existing {a, b} and new {b,
            // a} give a two-element intersection with equal lengths, so nothing changes and no
            // export status is touched.
            if (newAliases.Length == existingAliases.Length && intersect.Count == existingAliases.Length)
            {
                return;
            }

            // Existing aliases whose names are not in the new set are detached, removed and
            // deleted. With existing {a, b} and new {b, c}, the intersection is {b}, so a is
            // removed here.
            var toRemove = UserAliases.Where(x => !intersect.Contains(x.Name)).ToList();

            foreach (UserAlias ua in toRemove)
            {
                ua.User = null;
                var remove = userAliases.Remove(ua);
                if (remove)
                {
                    EntityStateEntry.Add(this, null, AssociationType.UserWithUserAlias, RelationType.ManyToOne, DomainEventType.Deleted);
                }

                repository.Delete(ua);
            }

            // Validation runs only when there is something to keep or add. In the {b, c} example,
            // only c is added, because b already exists.
            if (newAliases.Length > 0)
            {
                ValidateAliases(repository, newAliases);
                var toAdd = newUserAliases.Where(x => !intersect.Contains(x.Name)).ToList();

                foreach (UserAlias ua in toAdd)
                {
                    ua.User = this;
                    userAliases.Add(ua);
                    // The alias events carry null as the related object, unlike the link events,
                    // which pass the linked entity.
                    EntityStateEntry.Add(this, null, AssociationType.UserWithUserAlias, RelationType.ManyToOne, DomainEventType.Added);
                    repository.Add(ua);
                }
            }

            ((IEntityWithUpdateKeyInfoStateLogic2)this).UpdateKeyInfoState(repository);

            // Runs after every change that passes the early exit, including pure removals.
            ChangeExportStatus(repository);
        }

        void IEntityWithUpdateKeyInfoStateLogic2.UpdateKeyInfoState(IEntityRepository entityRepository)
        {
            // Snapshots the collectives first because the loop only flags nodes. The collective's
            // own node is flagged, and so is every own-network node of collectives linked with it
            // whose dictionary status is FilledIn.
            var collectives = Collectives.ToArray();
            foreach (Collective linkedCollective in collectives)
            {
                linkedCollective.NetworkNode.RequiresDictionaryUpdate();

                var networkNodes = entityRepository.GetNetworkNodesFromOwnNetworkOfCollectivesLinkedWithCollective(
                    linkedCollective.Id, dictionaryStatusId: KeyInformationStatus.FilledIn);
                foreach (var networkNode in networkNodes)
                {
                    networkNode.RequiresDictionaryUpdate();
                }
            }
        }

        /// <summary>
        /// AddUserLink calls this on the link's first user and AddLinksBySecondUser on its second,
        /// so each side records one Added event.
        /// </summary>
        protected internal virtual void AddLinksByFirstUser(UsersLink link)
        {
            linksByFirstUserId.Add(link);
            EntityStateEntry.Add(this, link, AssociationType.UserWithUser, RelationType.ManyToOne, DomainEventType.Added);
        }

        protected internal virtual void AddLinksBySecondUser(UsersLink link)
        {
            linksBySecondUserId.Add(link);
            EntityStateEntry.Add(this, link, AssociationType.UserWithUser, RelationType.ManyToOne, DomainEventType.Added);
        }

        /// <summary>
        /// Only this user's side. AddLinkWithDivision also calls the division's method so that both
        /// sides stay in step.
        /// </summary>
        protected internal virtual void AddUserDivisionLink(UserDivisionLink userDivisionLink)
        {
            userDivisionLinks.Add(userDivisionLink);
            EntityStateEntry.Add(this, userDivisionLink, AssociationType.UserWithDivision,
                RelationType.ManyToOne, DomainEventType.Added);
        }

        /// <summary>
        /// Records the Deleted event only when the link was present, so calling it once from each
        /// side is harmless.
        /// </summary>
        protected internal virtual void RemoveUserDivisionLink(UserDivisionLink userDivisionLink)
        {
            var removed = userDivisionLinks.Remove(userDivisionLink);
            if (removed)
            {
                EntityStateEntry.Add(this, userDivisionLink, AssociationType.UserWithDivision,
                    RelationType.ManyToOne, DomainEventType.Deleted);
            }
        }

        protected override void CheckNameUniquenessProtected(string name, IEntityRepository repository)
        {
            // Names are unique across users and divisions of the same network, excluding this
            // user's own Id so that renaming to the current name passes.
            if (repository.SuchUserNameOrDivisionNameExists(name, Id, NetworkId))
            {
                throw new NameNotUniqueException(Resources.CannotCreateUserWithNameBecauseUserWithNameAlreadyExists);
            }
        }

        protected override Exception GetNoCollectiveTypeidentifierException()
        {
            // Returned when no collective type identifier is available; the message speaks of the
            // user limit.
            return new BusinessRuleException(Resources.UnableToCreateNewUserBecauseOfLimit);
        }

        protected override void OnRemoving(IEntityRepository repository)
        {
            // Registered divisions are read before the registrations are deleted below, because
            // the node clean-up needs them.
            var linkedDivisions = RegisteredDivisions;

            foreach (var networkNode in NetworkNodes)
            {
                RemoveCollectivesOfDivisionsInWhichUserIsRegisteredFromNetworkNode(networkNode, linkedDivisions, repository);
            }

            // ToList snapshots each collection because the Division calls and
            // RemoveUserDivisionLink change it during the loop.
            foreach (var divisionRegistration in DivisionRegistrations.ToList())
            {
                divisionRegistration.Division.DeleteUserDivisionRegistration(divisionRegistration);
            }

            foreach (var userDivisionLink in UserDivisionLinks.ToList())
            {
                userDivisionLink.Division.RemoveUserDivisionLink(userDivisionLink);
                RemoveUserDivisionLink(userDivisionLink);
            }

            // The filter excludes only links whose first and second user are both this user; every
            // other link is removed.
            foreach (var link in UserUserAssociations.Where(x => x.FirstLinkedUser != this || x.SecondLinkedUser != this).ToList())
            {
                var user = link.FirstLinkedUser == this ? link.SecondLinkedUser : link.FirstLinkedUser;
                // The peer is updated in memory only when the repository has it loaded; the link
                // row is deleted either way.
                if (repository.IsLoaded(user))
                {
                    user.RemoveUserLinkUnsafe(link);
                }

                repository.Delete(link);
            }

            // Identifier, collective type and forbidden collectives are released after all links
            // are gone and before the base removal.
            ChangeExportStatus(repository);
            FreeInnerIdentifier(repository);
            FreeCollectiveType(repository);
            EnableCurrentForbiddenCollectives(repository);
            AddForbiddenCollectives(repository);

            base.OnRemoving(repository);
        }

        private void RemoveCollectivesOfDivisionsInWhichUserIsRegisteredFromNetworkNode(NetworkNode node, IEnumerable<Division> divisions, IEntityRepository repository)
        {
            // Finds the users attached to this node through collectives, once per node, so that
            // every division check can reuse the result.
            var q = new QueryLinkObject
            {
                TargetType = DomainModel.User,
                SourceType = DomainModel.Collective,
                AssociationType = CrossType.Collective,
                SourceId = node.Id
            };
            var usersOnNode = repository.GetEntityObjectsByQuery<User>(q);

            foreach (var division in divisions)
            {
                RemoveDivisionCollectiveFromNetworkNodeIfThereAreNotOtherUsersOnThisNode(node, division, repository, usersOnNode);
            }
        }

        private void RemoveDivisionCollectiveFromNetworkNodeIfThereAreNotOtherUsersOnThisNode(NetworkNode node, Division division, IEntityRepository repository, IEnumerable<User> usersOnNode)
        {
            var query = new QueryObject
            {
                TargetType = DomainModel.Collective,
                Filters =
                {
                    ["NetworkNode"] = node.Id,
                    ["LinkableNetworkObject"] = division.Id
                }
            };

            var existingCollectives = repository.GetEntityObjectsByQuery<Collective>(query);
            var existingCollective = existingCollectives.FirstOrDefault();

            // The division's collective on this node is kept only while at least two of its
            // registered users are on the node. For example, registered {this, B} with both on the
            // node gives 2 and it stays; with only this user it gives 1, so the collective is
            // marked forbidden and deleted.
            if (existingCollective != null && division.RegisteredUsers.Intersect(usersOnNode).Count() < 2)
            {
                AddForbiddenCollective(existingCollective, repository, changeCollectiveExportStatus: false);
                repository.Delete(existingCollective);
            }
        }

        private UserDivisionLink AddLinkWithDivision(Division division, IEntityRepository repository,
            LinkStatus linkStatus)
        {
            if (division == null)
            {
                return null;
            }

            // A user from a foreign network may not link to a division of the own network; the
            // reverse direction is allowed.
            if (!Network.IsOwnNetwork && division.Network.IsOwnNetwork)
            {
                throw new BusinessRuleException(Resources.CreatingLinksBetweenTrustedUserAndUserGroupIsNotAllowed);
            }

            var result = new UserDivisionLink(linkStatus, this, division);

            // Both sides are updated before the link is saved, so the user's and the division's
            // lists agree.
            AddUserDivisionLink(result);
            division.AddUserDivisionLink(result);
            repository.Save(result);

            return result;
        }

        private void AddMainCollectiveInternal(Collective mainCollective)
        {
            mainCollectivesInternal.Add(mainCollective);
            EntityStateEntry.Add(this, mainCollective, AssociationType.MainCollective, RelationType.ManyToOne, DomainEventType.Added);
        }

        private void AddUserLink(UsersLink link)
        {
            // The Id decides which index this user fills, and the peer fills the other. Only this
            // instance adds the link to freshLinks.
            if (link.FirstLinkedUser.Id == Id)
            {
                AddLinksByFirstUser(link);
                link.SecondLinkedUser.AddLinksBySecondUser(link);
            }
            else
            {
                AddLinksBySecondUser(link);
                link.FirstLinkedUser.AddLinksByFirstUser(link);
            }

            freshLinks.Add(link);
        }

        private void BreakLinkWithDivision(Division division, IEntityRepository entityRepository)
        {
            // A missing link is not an error; the method returns quietly.
            var link = UserDivisionLinks.FirstOrDefault(x => x.Division.Id == division.Id);

            if (link == null)
            {
                return;
            }

            // The link's current status must allow a move to NotSet, otherwise the break is
            // refused with the division's name.
            if (!LinksStatusHelper.CanChangeStatus(link.LinkStatus, LinkStatus.NotSet))
            {
                throw new BusinessRuleException(Resources.CannotBreakLinkWithDivision, division.Name);
            }

            var alreadyExistsInTheOwnNetwork = Network.Id == division.Network.Id;
            if (!alreadyExistsInTheOwnNetwork)
            {
                // Node links are reprocessed before the link is removed, while its Id is still
                // valid for the repository query.
                ProcessNetworkNodeLinksOnLinkDeletion(link, entityRepository);
            }

            link.ChangeExportStatus();
            RemoveUserDivisionLink(link);
            division.RemoveUserDivisionLink(link);
            entityRepository.Delete(link);
        }

        private void BreakUserLink(User user, IEntityRepository repository, bool changeExportStatus)
        {
            var link = repository.GetUserLink(Id, user.Id);

            if (link == null)
            {
                return;
            }

            if (!LinksStatusHelper.CanChangeStatus(link.LinkStatus, LinkStatus.NotSet))
            {
                throw new BusinessRuleException(
                    string.Format(Resources.CannotBreakLinkWithUser, user.Name));
            }

            if (Network.Id != user.Network.Id)
            {
                ProcessNetworkNodeLinksOnLinkDeletion(link, repository, changeExportStatus);
            }

            // Links with status EnabledInTrustedNetwork never have their export status changed
            // here, and other links only when changeExportStatus is true.
            if (link.LinkStatus != LinkStatus.EnabledInTrustedNetwork && changeExportStatus)
            {
                link.ChangeExportStatus();
            }

            // Both users' lists are updated because RemoveUserLinkUnsafe only touches the side it
            // is called on.
            RemoveUserLinkUnsafe(link);
            user.RemoveUserLinkUnsafe(link);
            repository.Delete(link);
        }

        private void CreateNetworkNodeLinks(int objectId, IEntityRepository repository,
            LinkStatus userLinkStatus)
        {
            // NotSet produces no node links at all.
            if (userLinkStatus == LinkStatus.NotSet)
            {
                return;
            }

            // The repository proposes node pairs with statuses. Missing node links are created and
            // get the proposed status if a change to it is allowed. Existing node links are
            // updated only when their status differs and a change to it is allowed.
            var linksForProposedUsersLink = repository.GetPossibleNetworkNodeLinksForProposedUsersLink(Id, objectId, userLinkStatus);

            foreach (var item in linksForProposedUsersLink)
            {
                var firstNetworkNode = repository.GetById<NetworkNode>(item.FirstNetworkNode.Id);
                var secondNetworkNode = repository.GetById<NetworkNode>(item.SecondNetworkNode.Id);
                var link = repository.GetNetworkNodeLink(firstNetworkNode, secondNetworkNode);
                if (link == null)
                {
                    var nodesLink = firstNetworkNode.CreateLinkWithNetworkNode(secondNetworkNode, repository);
                    if (nodesLink.CanChangeStatus(item.LinkStatus))
                    {
                        nodesLink.SetLinkStatus(item.LinkStatus, (IEntityRepository)null);
                    }

                    repository.Save(nodesLink);
                }
                else if (item.LinkStatus != link.LinkStatus && link.CanChangeStatus(item.LinkStatus))
                {
                    link.LinkStatus = item.LinkStatus;
                    repository.Save(link);
                }
            }
        }

        private void FreeInnerIdentifier(IEntityRepository entityRepository)
        {
            // Only users of the own network return their inner identifier to the free pool.
            if (Network.IsOwnNetwork)
            {
                var startVariant = 0;
                var keyInfo = entityRepository.GetById<UserKeyInfo>(Id);
                if (keyInfo != null)
                {
                    // The stored variant is the current personal key variant. Once a key disk has
                    // a date, it becomes the first reserve key number plus one. For example, 3
                    // gives 4, and a null reserve number gives 1.
                    startVariant = keyInfo.CurrentPersonalKeyVariant;
                    if (keyInfo.Date != null)
                    {
                        startVariant = (keyInfo.FirstPersonalKeyNumberInReserveSet ?? 0) + 1;
                    }
                }

                // An existing free record for the identifier is reused. SingleOrDefault throws if
                // more than one record matches.
                var freeUserIdentifier = entityRepository.Query<FreeUserIdentifier>().SingleOrDefault(x => x.InnerNetworkId == InnerNetworkIdentifier);
                if (freeUserIdentifier == null)
                {
                    freeUserIdentifier = new FreeUserIdentifier { InnerNetworkId = InnerNetworkIdentifier };
                    entityRepository.Add(freeUserIdentifier);
                }

                // Without key information a newly created record keeps its default variant, and a
                // reused record keeps its old variant.
                if (keyInfo != null)
                {
                    freeUserIdentifier.Variant = startVariant;
                }

                freeUserIdentifier.MarkForDelete = false;
            }
        }

        private bool IfThisUserRegisteredInDivision(Division linkedDivision)
        {
            // Matches by division Id, so any registration with that division counts.
            return DivisionRegistrations.Count(item => item.Division.Id == linkedDivision.Id) != 0;
        }

        private UsersLink LinkUsers(User user, IEntityRepository entityRepository,
            LinkStatus? proposedLinkStatus, bool autoAcceptLink = false)
        {
            var userUserAssociation = entityRepository.GetUserLink(Id, user.Id);
            if (userUserAssociation == null)
            {
                var alreadyExistsInTheOwnNetwork = Network.Id == user.Network.Id;

                // An explicit proposal wins here even within one network. Without one, the status
                // is Enabled in the same network and EnabledInOwnNetwork across networks.
                var linkStatus = proposedLinkStatus ??
                    (alreadyExistsInTheOwnNetwork
                        ? LinkStatus.Enabled
                        : LinkStatus.EnabledInOwnNetwork);

                // Checks the resolved status, so the default cross-network EnabledInOwnNetwork is
                // also promoted, and the peer's network is flagged for export.
                if (autoAcceptLink && linkStatus == LinkStatus.EnabledInOwnNetwork)
                {
                    linkStatus = LinkStatus.Enabled;
                    user.Network.ChangeExportStatusToRequireCreating();
                }

                userUserAssociation = new UsersLink(this, user, entityRepository, linkStatus);
                AddUserLink(userUserAssociation);

                // Node links are built before the link is saved, using the final status.
                if (!alreadyExistsInTheOwnNetwork)
                {
                    CreateNetworkNodeLinks(user.Id, entityRepository, linkStatus);
                }
                userUserAssociation.AddForeignLinkToExport(entityRepository);
                entityRepository.Save(userUserAssociation);
            }

            return userUserAssociation;
        }

        private void ProcessNetworkNodeLinksOnLinkDeletion(IObjectsLink2 link, IEntityRepository repository)
        {
            // Export status changes by default; BreakUserLink passes its own flag instead.
            ProcessNetworkNodeLinksOnLinkDeletion(link, repository, true);
        }

        private void ProcessNetworkNodeLinksOnLinkDeletion(IObjectsLink2 link, IEntityRepository repository, bool changeExportStatus)
        {
            // Asks the repository which node links should exist for the pair of objects, given
            // this link's Id. ToList snapshots the result before the node links are changed.
            var linksForProposedUsersLink = repository
                .GetPossibleNetworkNodeLinksForProposedUsersLink(link.FirstObject.Id, link.SecondObject.Id, linkId: link.Id).ToList();

            foreach (var item in linksForProposedUsersLink)
            {
                var firstNetworkNode = repository.GetById<NetworkNode>(item.FirstNetworkNode.Id);
                var secondNetworkNode = repository.GetById<NetworkNode>(item.SecondNetworkNode.Id);
                var networkNodesLink = repository.GetNetworkNodeLink(firstNetworkNode, secondNetworkNode);
                if (networkNodesLink == null)
                {
                    continue;
                }

                // NotSet means the node link is no longer needed and it is deleted. Any other
                // status is applied only if allowed, and node links that do not exist are skipped.
                if (item.LinkStatus == LinkStatus.NotSet)
                {
                    networkNodesLink.DeleteLink(repository, changeExportStatus);
                }
                else if (networkNodesLink.CanChangeStatus(item.LinkStatus))
                {
                    networkNodesLink.SetLinkStatus(item.LinkStatus, changeExportStatus);
                }
            }
        }

        private bool RemoveMainCollectiveInternal(Collective mainCollective)
        {
            // The Deleted event and the return value both depend on whether the collective was
            // actually in the set.
            var removed = mainCollectivesInternal.Remove(mainCollective);
            if (removed)
            {
                EntityStateEntry.Add(this, mainCollective, AssociationType.MainCollective, RelationType.ManyToOne, DomainEventType.Deleted);
            }

            return removed;
        }

        private T UserToUserFuncWrapper<T>(Func<T> getFunc, T defaultValue = default(T))
        {
            try
            {
                // A caught exception is passed to HandleException. When that returns true, it is
                // rethrown with its stack intact. Otherwise defaultValue is returned, which is
                // null for reference results.
                return getFunc();
            }
            catch (Exception ex)
            {
                if (ExceptionHandlerHelper.HandleException(ex))
                {
                    throw;
                }
                return defaultValue;
            }
        }

        private void ValidateAliases(IEntityRepository repository, params string[] newUserAliases)
        {
            // Intersecting the list with itself yields its distinct names. For example, {a, a, b}
            // gives {a, b}: the count 2 is not 3, so the call fails and lists "a, b".
            var intersect = newUserAliases.Intersect(newUserAliases);
            if (intersect.Count() != newUserAliases.Length)
            {
                throw new BusinessRuleException(string.Format(Resources.UserAliasNameNotUnique, string.Join(", ", intersect.ToArray())));
            }

            // Loads every other user of the same network and rejects any new name that is already
            // one of their aliases.
            var gettingUsersQ = new QueryObject(DomainModel.User);
            gettingUsersQ.Filters["Network"] = Network.Id;
            gettingUsersQ.Filters.AddProperty("Id", Id, FilterOperator.NotEquals);
            var users = repository.GetEntityObjectsByQuery<User>(gettingUsersQ);
            var existingAliases = users.SelectMany(user => user.UserAliases.Select(alias => alias.Name));
            intersect = newUserAliases.Intersect(existingAliases);
            if (intersect.Any())
            {
                throw new BusinessRuleException(string.Format(Resources.UserAliasIsAlreadyInUse));
            }
        }

        private void ValidateIfCollectiveTypeIdentifierIsNull(User user)
        {
            User externalUser = null;
            // The check applies only when exactly one of the two users is in the own network. The
            // user on the foreign side must then have a non-zero collective type identifier. Two
            // own-network users or two foreign users pass unchecked.
            if (!user.Network.IsOwnNetwork && Network.IsOwnNetwork)
            {
                externalUser = user;
            }
            else if (!Network.IsOwnNetwork && user.Network.IsOwnNetwork)
            {
                externalUser = this;
            }

            if (externalUser != null)
            {
                if (externalUser.CollectiveTypeIdentifier == 0)
                {
                    throw new BusinessRuleException(
                        Resources
                            .CannotCreateLinkWithUserFromAnotherNetworkWhereCollectiveTypeIdentifierIsNull);
                }
            }
        }
    }
}
