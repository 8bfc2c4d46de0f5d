/*
 * Holds the stored state of a network node and keeps its related data consistent: links to other
 * nodes, registered collectives, network groups, DNS and WINS addresses and servers, own IP
 * addresses, tunnel ranges, config settings, and key-information statuses kept as int fields. Many
 * mutators compare with the current value, return early when nothing changes, and record real
 * changes through EntityStateEntry. Changes that affect what other nodes must receive end by
 * resetting the dictionary status, often through the explicit UpdateKeyInfoState, which also
 * resets linked own-network nodes, and by calling ChangeExportStatus. A link is kept in one node's
 * first list and the other node's second list, and every add or remove updates both ends.
 * OnRemoving detaches the node from all of these in a fixed order before it is deleted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using Unity;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.ConfigSettings;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Exceptions;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Edm.Entities;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.Edm.NHibernate;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.ServiceLocation;
using IPAddressHelper = Lantevan.WinNcc.Contracts.IPAddressHelper;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Concrete node kinds derive from this base and supply the abstract members: NetworkAddress,
	/// the coordinator numbers, the firewall settings, template cleanup on removal, and the hook
	/// that runs before config settings change.
	/// </summary>
	public abstract class NetworkNode : LinkableNetworkObject, IEntityWithUpdateKeyInfoStateLogic2, IEntityWithInnerNetworkIdentifier
	{
		#region Constructors

		/// <summary>
		/// Creates empty link, config, dictionary, DNS and WINS address collections, so a new node
		/// never exposes null through those properties; the remaining collections come from their
		/// field initializers.
		/// </summary>
		internal NetworkNode()
		{
			LinksByFirstNetworkNodeId = new Collection<NetworkNodesLink>();
			LinksBySecondNetworkNodeId = new Collection<NetworkNodesLink>();

			ConfigSettings = new List<ConfigSettings>();
			Dictionaries = new List<NetworkDictionary>();

			DnsAddresses = new Collection<DnsAddress>();
			WinsAddresses = new Collection<WinsAddress>();
		}

		/// <summary>
		/// Chains to the parameterless constructor first so the collections exist, then records the
		/// update type and stamps LastStateChange with local time.
		/// </summary>
		internal NetworkNode(SoftwareUpdateType? softwareUpdateType)
			: this()
		{
			SoftwareUpdateType = softwareUpdateType;
			LastStateChange = DateTime.Now;
		}
		#endregion

		#region NHibernate Code

#pragma warning disable 1591

		/// <summary>
		/// Write-once rule: the field starts at -1, so the first assignment is always accepted.
		/// Once the value is positive, assigning the same value again passes but any other value
		/// throws BusinessRuleException. For example, 5 then 5 passes and 5 then 6 throws, while a
		/// stored 0 can still be replaced.
		/// </summary>
		public virtual System.Int32 InnerNetworkIdentifier
		{
			get { return innerNetworkIdentifier; }

			set
			{
				if (innerNetworkIdentifier > 0 && innerNetworkIdentifier != value)
				{
					throw new BusinessRuleException(Resources.WrongInnerNetworkIdentifierMessage);
				}

				innerNetworkIdentifier = value;
			}
		}

		/// <summary>
		/// Statuses are stored as ints and cast to the enum on each read. This setter records the
		/// old int and the new value in EntityStateEntry only on a real change, so assigning the
		/// same status again leaves no entry.
		/// </summary>
		public virtual KeyInformationStatus DictionaryStatus
		{
			get { return (KeyInformationStatus)dictionaryStatus; }
			set
			{
				if (dictionaryStatus != (int)value)
				{
					EntityStateEntry.Add("DictionaryStatus", dictionaryStatus, value);
				}

				dictionaryStatus = (int)value;
			}
		}

		public virtual KeyInformationStatus DistributiveStatus
		{
			get { return (KeyInformationStatus)distributiveStatus; }
			set { distributiveStatus = (int)value; }
		}

		public virtual System.Boolean IsOn { get; set; }

		/// <summary>
		/// Unlike SetCAUpdateStatus, this setter accepts any value without the NotRequested to
		/// Loaded check and records nothing in EntityStateEntry.
		/// </summary>
		public virtual KeyInformationStatus CAUpdateStatus
		{
			get { return (KeyInformationStatus)caUpdateStatus; }
			set
			{
				if (caUpdateStatus != (int)value)
				{
					caUpdateStatus = (int)value;
				}
			}
		}

		/// <summary>
		/// Records a change entry the same way DictionaryStatus does; RegisterUser,
		/// ResetMainCollective and UpdateSummaryKeyInfoAndKeyDiskStatus assign it.
		/// </summary>
		public virtual KeyInformationStatus KeyDiskStatus
		{
			get { return (KeyInformationStatus)keyDiskStatus; }
			set
			{
				if (keyDiskStatus != (int)value)
				{
					EntityStateEntry.Add("KeyDiskStatus", keyDiskStatus, value);
				}

				keyDiskStatus = (int)value;
			}
		}

		public virtual KeyInformationStatus KeySetStatus
		{
			get { return (KeyInformationStatus)keySetStatus; }
			set { keySetStatus = (int)value; }
		}

		public virtual IEnumerable<AppliedTaskRegistration> AppliedTaskRegistrations
		{
			get { return appliedTaskRegistrations; }
		}

		/// <summary>
		/// Projects the registrations into a new list on every read, so adding to or removing from
		/// the returned list does not change the registrations; use AddAppliedTaskRegistration or
		/// RemoveAppliedTaskRegistration instead.
		/// </summary>
		public virtual List<AppliedTask> AppliedTasks
		{
			get
			{
				return AppliedTaskRegistrations.Select(x => x.AppliedTask).ToList();
			}
		}

		public virtual DateTime LastStateChange { get; set; }

		public virtual String MftpAddress { get; set; }

		public override String Name { get; set; }

		public virtual NetworkNodeType NetworkNodeType { get; set; }

		public virtual IEnumerable<TunnelIPRange> TunnelIPRanges { get { return tunnelIPRanges; } }

		/// <summary>
		/// Holds links added through AddNetworkNodeLink on either end;
		/// RemoveNetworkNodesLinkFromCollections drops a link from it together with the two link
		/// lists.
		/// </summary>
		protected internal virtual List<NetworkNodesLink> FreshLinks
		{
			get
			{
				return freshLinks;
			}
		}

		protected internal virtual IList<NetworkNodesLink> LinksByFirstNetworkNodeId { get; set; }

		protected internal virtual IList<NetworkNodesLink> LinksBySecondNetworkNodeId { get; set; }

		public virtual IList<NetworkGroupNodeLink> NetworkGroupNetworkNodeLinks { get { return networkGroupNetworkNodeLinks; } }

		public virtual IEnumerable<NetworkGroup> NetworkGroups
		{
			get { return networkGroups; }
		}

		/// <summary>
		/// Union joins the two link lists and drops a link that would appear twice.
		/// </summary>
		public virtual IEnumerable<NetworkNodesLink> NetworkNodesLinks
		{
			get { return LinksByFirstNetworkNodeId.Union(LinksBySecondNetworkNodeId); }
		}

		/// <summary>
		/// Takes the opposite end of every link: the second node where this node is first, and the
		/// first node where this node is second. Union drops repeats, so a node reached through two
		/// links appears once.
		/// </summary>
		public virtual IEnumerable<NetworkNode> LinkedNetworkNodes
		{
			get
			{
				var firstNodes = LinksByFirstNetworkNodeId.Select(connectionObject => connectionObject.SecondNetworkNode);
				var secondNodes = LinksBySecondNetworkNodeId.Select(connectionObject => connectionObject.FirstNetworkNode);

				return firstNodes.Union(secondNodes);
			}
		}

		public virtual IEnumerable<Collective> RegisteredCollectives { get { return registeredCollectives; } }

		/// <summary>
		/// Searches the inherited Collectives for the one whose object is this node itself;
		/// Enumerable.First throws InvalidOperationException when there is none.
		/// </summary>
		public virtual Collective NullCollective
		{
			get
			{
				return Collectives.First(collective => collective.LinkableNetworkObject == this);
			}
		}

		/// <summary>
		/// Registered objects are the linked objects of the collectives registered on this node;
		/// RegisteredUsers narrows them to User with OfRealType.
		/// </summary>
		public virtual IEnumerable<LinkableNetworkObject> RegisteredObjects
		{
			get { return RegisteredCollectives.Select(c => c.LinkableNetworkObject); }
		}

		public virtual IEnumerable<User> RegisteredUsers
		{
			get { return RegisteredObjects.OfRealType<User>(); }
		}

		public virtual Boolean AllowSavePassword { get; set; }

		public virtual String SmtpAddress { get; set; }

		public virtual DateTime? SoftwareStatusDateUpdated { get; set; }

		public virtual SoftwareUpdateStatus? SoftwareUpdateStatus
		{
			get { return (SoftwareUpdateStatus?)softwareUpdateStatus; }
			set { softwareUpdateStatus = (int?)value; }
		}

		public virtual SoftwareUpdateType? SoftwareUpdateType
		{
			get { return (SoftwareUpdateType?)softwareUpdateType; }
			set { softwareUpdateType = (int?)value; }
		}

		public virtual String SoftwareUpdateVersion { get; set; }

		public virtual SummaryKeyInfoState SummaryKeyInfoState
		{
			get { return (SummaryKeyInfoState)summaryKeyInfoState; }
			set { summaryKeyInfoState = (int)value; }
		}

		public virtual IList<ConfigSettings> ConfigSettings { get; set; }

		public virtual IList<NetworkDictionary> Dictionaries { get; set; }

		public virtual ICollection<DnsAddress> DnsAddresses { get; set; }

		public virtual IEnumerable<DnsName> DnsNames { get { return dnsNames; } }

		/// <summary>
		/// An unchanged value returns early; a real change resets the dictionary status, marking
		/// the node as needing a new dictionary.
		/// </summary>
		public virtual DnsResolving DnsResolving
		{
			get { return (DnsResolving)dnsResolving; }
			set
			{
				var castedValue = (int)value;

				if (dnsResolving == castedValue)
				{
					return;
				}

				dnsResolving = castedValue;
				RequiresDictionaryUpdate();
			}
		}
		public virtual IEnumerable<DnsAddress> DnsServers { get { return dnsServers; } }

		public virtual Int32? Imito { get; set; }

		public virtual KeyInformationStatus PreviousDictionaryStatus
		{
			get { return (KeyInformationStatus)previousDictionaryStatus; }
			set { previousDictionaryStatus = (int)value; }
		}

		public virtual IEnumerable<OwnIPAddress> IpAdresses { get { return ipAddresses; } }
		public virtual Boolean UseDns { get { return useDns; } }

		public virtual Boolean UseMftp { get; set; }

		public virtual Boolean UseSmtp { get; set; }

		/// <summary>
		/// Adds the range and records an Added association entry; SetTunnelIPRanges validates the
		/// whole new set with ValidateTunnelIpRanges before calling this for each range.
		/// </summary>
		public virtual void AddTunnelIPRange(TunnelIPRange tunnelIPRange)
		{
			tunnelIPRanges.Add(tunnelIPRange);
			EntityStateEntry.Add(this, tunnelIPRange, AssociationType.CoordinatorWithTunnelIPRange, RelationType.ManyToOne, DomainEventType.Added);
		}

		public virtual void AddAppliedTaskRegistration(AppliedTaskRegistration appliedTaskRegistration)
		{
			appliedTaskRegistrations.Add(appliedTaskRegistration);
			EntityStateEntry.Add(this, appliedTaskRegistration, AssociationType.AppliedTaskRegistration, RelationType.ManyToOne, DomainEventType.Added);
		}

		/// <summary>
		/// A null argument is ignored. The current addresses come before the new ones, so when
		/// SetIpAddresses drops repeats by value it keeps the existing object rather than the
		/// incoming one.
		/// </summary>
		public virtual void AddIpAddresses(IEnumerable<OwnIPAddress> newIpAddresses, IEntityRepository entityRepository)
		{
			if (newIpAddresses == null)
			{
				return;
			}

			SetIpAddresses(IpAdresses.Concat(newIpAddresses), entityRepository);
		}

		/// <summary>
		/// Rejects a group from another network by comparing network Ids. networkGroups is a
		/// HashSet, so adding a group that is already present returns false and records nothing;
		/// otherwise the many-to-many entry is recorded from both sides.
		/// </summary>
		public virtual void AddNetworkGroup(NetworkGroup networkGroup)
		{
			if (Network.Id != networkGroup.Network.Id)
			{
				throw new BusinessRuleException(Resources.CannotRegisterNodeInNetworkGroupFromOtherNetworkExceptionMessage);
			}

			bool added = networkGroups.Add(networkGroup);
			if (added)
			{
				EntityStateEntry.Add(this, networkGroup, AssociationType.NetworkNodeWithNetworkGroup,
					RelationType.ManyToMany, DomainEventType.Added);
				EntityStateEntry.Add(networkGroup, this, AssociationType.NetworkNodeWithNetworkGroup,
					RelationType.ManyToMany, DomainEventType.Added);
			}
		}

		#endregion

		#region Public Properties

		public virtual ICollection<WinsAddress> WinsAddresses { get; set; }

		public virtual IEnumerable<WinsAddress> WinsServers { get { return winsServers; } }

		public abstract String NetworkAddress { get; }

		/// <summary>
		/// Built on first read and cached in the field: the network number and then the inner
		/// identifier, each as at least four uppercase hex digits. Network 3 and identifier 17 give
		/// 00030011, and later reads return the cached string as it is.
		/// </summary>
		public virtual String ViPNetIdentifier
		{
			get
			{
				if (vipNetIdentifier == null)
				{
					vipNetIdentifier = String.Format("{0:X4}{1:X4}", Network.Number, InnerNetworkIdentifier);
				}

				return vipNetIdentifier;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// True only for nodes whose real type is Coordinator or Endpoint; OnRemoving applies the
		/// same test before it detaches firewall settings.
		/// </summary>
		public virtual bool AllowTunnels()
		{
			return this.IsType<Coordinator>() || this.IsType<Endpoint>();
		}

		/// <summary>
		/// Validates both arguments and delegates to LinkWithNetworkNode, which creates the link or
		/// adds the reasons to an existing one; the default of 0 adds no technical reason.
		/// </summary>
		public virtual NetworkNodesLink CreateLinkWithNetworkNode(NetworkNode networkNode, IEntityRepository entityRepository, TechnicalLinkReasons technicalLinkReasons = 0, LinkStatus? newLinkStatus = null)
		{
			if (networkNode == null)
			{
				throw new ArgumentNullException("networkNode");
			}

			if (entityRepository == null)
			{
				throw new ArgumentNullException("entityRepository");
			}

			return LinkWithNetworkNode(networkNode, entityRepository, technicalLinkReasons, newLinkStatus);
		}

		/// <summary>
		/// Key info is stored under the node's own Id. A missing record is created, the variant is
		/// applied, and the record is saved in both cases.
		/// </summary>
		public virtual void CreateOrUpdateKeyInfo(int? variant, IEntityRepository repository)
		{
			var keyInfo = repository.GetById<NetworkNodeKeyInfo>(Id);

			if (keyInfo == null)
			{
				keyInfo = new NetworkNodeKeyInfo(Id);
			}

			keyInfo.SetVariant(variant, repository);

			repository.Save(keyInfo);
		}

		public virtual void DeleteMftpAddress()
		{
			MftpAddress = null;
			UseMftp = false;
		}

		public abstract int GetCoordinatorNumber();

		public virtual Collective GetCollectiveByNetworkObject(LinkableNetworkObject networkObject)
		{
			return RegisteredCollectives.FirstOrDefault(collective => collective.LinkableNetworkObject == networkObject);
		}

		/// <summary>
		/// Returns a new list on each call, holding only NodeMap at this level, so callers may
		/// change it.
		/// </summary>
		public virtual List<DictionaryType> GetCommonDictionariesTypes()
		{
			return new List<DictionaryType>
			{
				DictionaryType.NodeMap
			};
		}

		public abstract IEnumerable<BaseFirewallSettings> GetFirewallSettings();

		public abstract void SetDefaultFirewallSettings(IEntityRepository repository, bool useFirewallSettings = true);

		public abstract void SetFirewallSettings(BaseFirewallSettings settings, IEntityRepository repository, bool forWorkstations = false);

		public virtual NetworkNodeKeyInfo GetKeyInfo(IEntityRepository repository)
		{
			return repository.GetById<NetworkNodeKeyInfo>(Id);
		}

		/// <summary>
		/// When the repository holds a PreviousCoordinator record under this node's Id, the address
		/// is rebuilt from the network number and the previous coordinator numbers, each as four
		/// hex digits: network 1, coordinator 2 and number 3 give 000100020003. Otherwise the
		/// subclass NetworkAddress is used.
		/// </summary>
		public virtual string GetNetworkAddressForEnvelope(IEntityRepository repository)
		{
			var previousCoordinator = repository.GetById<PreviousCoordinator>(Id);
			if (previousCoordinator == null)
			{
				return NetworkAddress;
			}

			return string.Format("{0:X4}{1:X4}{2:X4}", NetworkNumber, previousCoordinator.PreviousCoordinatorNumber,
				previousCoordinator.PreviousNumberOnCoordinator);
		}

		public abstract int GetNumberOnCoordinator();

		public virtual Boolean IsAppliedTaskRegistered(AppliedTaskNumber taskNumber)
		{
			return AppliedTaskRegistrations.Any(i => i.AppliedTask.Code == taskNumber);
		}

		/// <summary>Узел является узлом КЦ.</summary>
		public virtual bool IsNcc()
		{
			return IsAppliedTaskRegistered(AppliedTaskNumber.Ncc);
		}

		public virtual Boolean IsNodeFromOwnNetwork()
		{
			return Network.IsOwnNetwork;
		}

		/// <summary>
		/// Acts only while KeySetStatus is NotRequested. It then requests key generation by setting
		/// KeysStatus to RequiredToGenerate, unless there is no key info or the keys are
		/// Compromised or ApplyNewVariantKey, which are left as they are.
		/// </summary>
		public virtual void NotifyKcaRequiresKeySetGeneration(IEntityRepository repository)
		{
			if (KeySetStatus != KeyInformationStatus.NotRequested)
			{
				return;
			}

			var keyInfo = repository.GetById<NetworkNodeKeyInfo>(Id);

			if (keyInfo != null && keyInfo.KeysStatus != KeysStatus.Compromised &&
			    keyInfo.KeysStatus != KeysStatus.ApplyNewVariantKey)
			{
				keyInfo.KeysStatus = KeysStatus.RequiredToGenerate;
			}
		}

		/// <summary>
		/// Moves the dictionary to RequireCreating first and then requests key set generation,
		/// which returns at once unless KeySetStatus is NotRequested.
		/// </summary>
		public virtual void PrepareDictionarySending(IEntityRepository repository)
		{
			SetDictionaryStatus(KeyInformationStatus.RequireCreating);
			NotifyKcaRequiresKeySetGeneration(repository);
		}

		/// <exception cref="ArgumentNullException"><paramref name="user" /> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="collectiveFactory" /> is <see langword="null" />.</exception>
		/// <exception cref="BusinessRuleException"><paramref name="user" /> is from another network.</exception>
		/// <exception cref="CollectiveRestrictionException">blocking nodes.</exception>
		public virtual Collective RegisterUser(User user, CollectiveFactory collectiveFactory, IEntityRepository repository)
		{
			// Checks run before anything is created, in this order: nulls, same network, forbidden
			// collectives, so a rejected user gets no collective. The first collective a user
			// receives becomes the main one and resets KeyDiskStatus. In an own network,
			// collectives for the user's divisions are also added here, and a linked user from
			// another network changes the export status. The user collective is saved last;
			// division collectives are saved as they are created.
			if (user == null)
			{
				throw new ArgumentNullException("user");
			}

			if (collectiveFactory == null)
			{
				throw new ArgumentNullException("collectiveFactory");
			}

			if (user.Network.Id != Network.Id)
			{
				throw new BusinessRuleException(Resources.UserAndNodeBelongToDifferentNetworks);
			}

			CheckRestrictionsByForbiddenCollectives(user, repository);

			var collective = collectiveFactory.Create(user, this, true);

			if (user.MainCollective == null)
			{
				user.MainCollective = collective;
				KeyDiskStatus = KeyInformationStatus.NotRequested;
			}

			if (Network.IsOwnNetwork)
			{
				CreateCollectivesForUsersDivision(user, collectiveFactory, repository);
			}

			if (user.LinkedUsers.Any(x => x.NetworkId != user.NetworkId))
			{
				ChangeExportStatus(repository);
			}

			repository.Save(collective);

			return collective;
		}

		public virtual void RemoveAppliedTaskRegistration(AppliedTaskRegistration appliedTaskRegistration)
		{
			bool removed = appliedTaskRegistrations.Remove(appliedTaskRegistration);
			if (removed)
			{
				EntityStateEntry.Add(this, appliedTaskRegistration, AssociationType.AppliedTaskRegistration,
					RelationType.ManyToOne, DomainEventType.Deleted);

				appliedTaskRegistration.AppliedTask.EntityStateEntry.MarkAsModified(true);
			}
		}

		public virtual void RemoveConfigSettings(ConfigSettingsType configSettingsType)
		{
			// SingleOrDefault throws InvalidOperationException if two settings share the type;
			// when none exists the method returns without change.
			var configSetting = ConfigSettings.SingleOrDefault(x => x.ConfigSettingsType == configSettingsType);

			if (configSetting == null)
			{
				return;
			}

			ConfigSettings.Remove(configSetting);
		}

		public virtual void RemoveDnsAddressesFromDnsServers(List<DnsAddress> deletedAddresses,
			IEntityRepository repository)
		{
			// An empty list returns early, and a null list throws from Any. The addresses leave
			// DNS segments first, then this node's addresses and every node's server list, then
			// the templates.
			if (!deletedAddresses.Any())
			{
				return;
			}

			ClearDnsServersFromSegments(deletedAddresses, repository);
			ClearDnsServersFromNodes(deletedAddresses, repository);
			ClearDnsServersFromTemplates(repository, deletedAddresses);
		}

		/// <summary>
		/// <para>Удаление всех связей с сетевым узлом <paramref name="networkNode"/>.</para>
		/// <para>Если <paramref name="ignoreTechnicalReasons"/> равен <c>True</c>, то игнорируется наличие технических связей.</para>
		/// <para>Если <paramref name="changeExportStatus"/> равен <c>True</c>, то выполняется постановка в очередь экспорта.</para>
		/// <para>Удаляемая связь с КЦ не удаляется.</para>
		/// <para>Удаление запрещено, если:</para>
		/// <para>- передан собственный узел;</para>
		/// <para>- у передаваемого и текущего узла идентификаторы совпадают;</para>
		/// <para>- связь является технической <see cref="NetworkNodesLink.LinkStatus"/>;</para>
		/// <para>- они принадлежат разным сетям с координаторами установленным, как узлы КЦ.</para>
		/// </summary>
		public virtual void RemoveLinksWithNetworkNode(NetworkNode networkNode, IEntityRepository repository, bool ignoreTechnicalReasons = false, bool changeExportStatus = true)
		{
			// Argument checks throw in this order: null node, same Id, null repository. The NCC
			// link check then runs before any link is touched.
			if (networkNode == null)
			{
				throw new NullReferenceException(Resources.NetworkNodeIsNullExceptionMessage);
			}

			if (Id == networkNode.Id)
			{
				throw new BusinessRuleException(Resources.CannotBreakLinkNetworkNodeWithHimselfExceptionMessage);
			}

			if (repository == null)
			{
				throw new NullReferenceException(Resources.RepositoryCannotBeNull);
			}

			ThrowExceptionIfAttemptToBreakLinkWithNcc(networkNode, repository);

			BreakLinksWithNetworkNode(networkNode, repository, ignoreTechnicalReasons, changeExportStatus);
		}

		public virtual void RemoveLinkWithNetworkNodeUnsafe(NetworkNodesLink networkNodeLink)
		{
			// Picks whichever end is not this node and strips the link from the in-memory lists of
			// both nodes. No rule check, export change or repository delete happens here, unlike
			// in BreakLinksWithNetworkNode.
			var networkNode = networkNodeLink.FirstNetworkNode == this
				? networkNodeLink.SecondNetworkNode
				: networkNodeLink.FirstNetworkNode;

			RemoveNetworkNodesLinkFromCollections(networkNodeLink);

			networkNode.RemoveNetworkNodesLinkFromCollections(networkNodeLink);
		}

		public virtual void RemoveNetworkGroup(NetworkGroup networkGroup, bool checkBusinessRules = true)
		{
			// The default group blocks removal unless checkBusinessRules is false, which
			// OnRemoving passes so that a node being removed can leave every group. Entries are
			// recorded from both sides only when the set really held the group.
			if (checkBusinessRules && networkGroup.IsDefaultGroup)
			{
				throw new BusinessRuleException(Resources.CannotDeleteNetworkNodeFromDefaultNetworkGroupExceptionMessage);
			}

			bool removed = networkGroups.Remove(networkGroup);
			if (removed)
			{
				EntityStateEntry.Add(this, networkGroup, AssociationType.NetworkNodeWithNetworkGroup,
					RelationType.ManyToMany, DomainEventType.Deleted);
				EntityStateEntry.Add(networkGroup, this, AssociationType.NetworkNodeWithNetworkGroup,
					RelationType.ManyToMany, DomainEventType.Deleted);
			}
		}

		public virtual void RemoveTunnelIPRange(TunnelIPRange tunnelIPRange)
		{
			// A Deleted entry is recorded only when the range was present.
			bool removed = tunnelIPRanges.Remove(tunnelIPRange);
			if (removed)
			{
				EntityStateEntry.Add(this, tunnelIPRange, AssociationType.CoordinatorWithTunnelIPRange, RelationType.ManyToOne,
					DomainEventType.Deleted);
			}
		}

		/// <summary>
		/// Удаление коллектива <paramref name="user"/>.
		/// <para>Коллектив регистрируется в списке запрещенных.</para>
		/// <para>Сброс главного коллектива, если он принадлежит узлу.</para>
		/// <para>Все экспорты, в которые входит удаляемая учетная запись, ставятся в очередь на обновление или удаление.</para>
		/// </summary>
		public virtual void RemoveUser(User user, IEntityRepository repository)
		{
			// A null user, or one without a collective on this node, is ignored. Division
			// collectives are handled before the user's own collective.
			if (user == null || GetCollectiveByNetworkObject(user) == null)
			{
				return;
			}

			RemoveCollectivesOfDivisionsInWhichUserRegistered(user, repository);

			DeleteUserCollective(user, repository);
		}

		public virtual void RemoveWinsAddressesFromWinsServers(List<WinsAddress> deletedAddresses, IEntityRepository repository)
		{
			// Same flow as the DNS variant but without the segment step: server lists of nodes
			// first, then templates.
			if (!deletedAddresses.Any())
			{
				return;
			}

			ClearWinsServersFromNodes(deletedAddresses, repository);
			ClearWinsServersFromTemplates(repository, deletedAddresses);
		}

		public virtual void RequiresDictionaryUpdate()
		{
			// Goes through SetDictionaryStatus, so PreviousDictionaryStatus keeps the old value;
			// DetermineSummaryKeyInfoState maps NotRequested to ReadyToSend.
			SetDictionaryStatus(KeyInformationStatus.NotRequested);
		}

		public virtual void ResendDictionaries(IEntityRepository repository)
		{
			// Only a Loaded dictionary is resent. Trace: Loaded becomes NotRequested with Previous
			// set to Loaded; PrepareDictionarySending then sets RequireCreating with Previous set
			// to NotRequested and may request key set generation.
			if (DictionaryStatus != KeyInformationStatus.Loaded)
			{
				return;
			}

			SetDictionaryStatus(KeyInformationStatus.NotRequested);

			PrepareDictionarySending(repository);
		}

		/// <exception cref="InvalidStateTrasitionException">Invalid state transition.</exception>
		public virtual void SetCAUpdateStatus(KeyInformationStatus value)
		{
			// An equal value returns before validation, so setting Loaded while already Loaded
			// passes. Otherwise NotRequested to Loaded throws. The field is written directly, so
			// no EntityStateEntry entry is made.
			if (CAUpdateStatus == value)
			{
				return;
			}

			ValidateCAUpdateStatus(value);

			caUpdateStatus = (int)value;
		}

		/// <exception cref="ArgumentNullException"><paramref name="configSettingsWrapper"/> is <see langword="null" />.</exception>"
		public virtual void SetConfigSettings(IConfigSettingsWrapper configSettingsWrapper, SerializableDictionary<string, object> additionalSettings = null)
		{
			// The existing settings of the same type, or null, are passed to
			// OnConfigSettingsChanging before anything changes, so the subclass sees the old
			// state. A missing type gets new ConfigSettings built from the wrapper's XML; an
			// existing one is updated in place.
			if (configSettingsWrapper == null)
			{
				throw new ArgumentNullException("configSettingsWrapper");
			}

			var configSettings = ConfigSettings.FirstOrDefault(item => item.ConfigSettingsType == configSettingsWrapper.ConfigSettingsType);

			OnConfigSettingsChanging(configSettings, configSettingsWrapper);

			if (configSettings == null)
			{
				var newConfigSettings = new ConfigSettings(this, configSettingsWrapper.ConfigSettingsType, configSettingsWrapper.SaveToXml(), additionalSettings);
				ConfigSettings.Add(newConfigSettings);
			}
			else
			{
				UpdateConfigSettings(configSettings, configSettingsWrapper, additionalSettings);
			}
		}

		public virtual void SetDictionaryStatus(KeyInformationStatus status)
		{
			if (DictionaryStatus == status)
			{
				return;
			}

			PreviousDictionaryStatus = DictionaryStatus;
			DictionaryStatus = status;
		}

		public virtual void SetDnsAddresses(string[] ipAddresses, IEntityRepository repository)
		{
			// DefaultIfEmpty turns an empty array into a one-element list holding null, which then
			// takes part in the checks below like any other value; a null array throws. The method
			// returns when the counts match and every current address is kept, for example current
			// {a, b} and input {b, a}.
			var addressesToSet = ipAddresses.DefaultIfEmpty().ToList();
			var needToKeep = DnsAddresses.Where(x => addressesToSet.Contains(x.IpAddress)).ToList();

			if (DnsAddresses.Count == addressesToSet.Count && DnsAddresses.Count == needToKeep.Count)
			{
				return;
			}

			// Addresses missing from the input are cleared from segments, nodes and templates and
			// removed from DnsAddresses. Except also drops repeats, so an input of {c, c} adds
			// only one new address c.
			var deletedAddresses = DnsAddresses.Except(needToKeep).ToList();
			RemoveDnsAddressesFromDnsServers(deletedAddresses, repository);

			var newAddresses = addressesToSet.Except(needToKeep.Select(x => x.IpAddress)).Select(x => new DnsAddress(this, x));
			newAddresses.ToList().ForEach(DnsAddresses.Add);
		}

		public virtual void SetDnsNames(IEnumerable<DnsName> newDnsNames, IEntityRepository entityRepository)
		{
			if (newDnsNames == null)
			{
				return;
			}

			// Repeated values throw before any change. The names count as unchanged when both sets
			// have the same size and every old value appears in the new set; nothing is recorded
			// in that case.
			VerifyHasNotDnsNameDuplicates(newDnsNames);

			var oldDnsNames = DnsNames.ToList();

			var needToKeep = newDnsNames.Select(x => x.Value).Intersect(oldDnsNames.Select(x => x.Value)).ToList();

			var dnsNamesSame = newDnsNames.Count() == oldDnsNames.Count && needToKeep.Count == oldDnsNames.Count;

			if (dnsNamesSame)
			{
				return;
			}

			// On any difference every old name is removed and every new one added, even names
			// present in both. The dictionaries of this node and its linked own-network nodes are
			// then reset, and the export status changes.
			foreach (var name in oldDnsNames)
			{
				RemoveDnsName(name);
			}

			foreach (var newDnsName in newDnsNames)
			{
				AddDnsName(newDnsName);
			}

			((IEntityWithUpdateKeyInfoStateLogic2)this).UpdateKeyInfoState(entityRepository);
			ChangeExportStatus(entityRepository);
		}

		/// <exception cref="ArgumentNullException"><paramref name="newDnsServers"/> is <see langword="null" />.</exception>
		public virtual SetDnsWinsOperationResult SetDnsServers(IEnumerable<DnsAddress> newDnsServers, IEntityRepository repository)
		{
			if (newDnsServers == null)
			{
				throw new ArgumentNullException("newDnsServers");
			}

			var result = new SetDnsWinsOperationResult();
			// SequenceEqual also compares order, so the same servers in a different order count as
			// a change. An unchanged list returns a fresh result without setting any flag.
			if (newDnsServers.SequenceEqual(dnsServers))
			{
				return result;
			}

			result = new SetDnsWinsOperationResult();

			// Segments are compared through the first server of each list. An empty list yields
			// null, so going from no servers to servers in a segment sets DnsSegmentChanged.
			var currentSegment = dnsServers.Select(x => x.DnsSegment).FirstOrDefault();
			var newSegment = newDnsServers.Select(x => x.DnsSegment).FirstOrDefault();

			var addedServers = newDnsServers.Except(dnsServers);

			// A server owned by a node with another network number sets
			// ServersFromTrustedNetworksAdded.
			if (addedServers.Any(x => x.NetworkNode.NetworkNumber != NetworkNumber))
			{
				result.ServersFromTrustedNetworksAdded = true;
			}

			if (currentSegment != newSegment)
			{
				result.DnsSegmentChanged = true;
			}

			var deletedDnsServers = dnsServers.Except(newDnsServers);

			// Servers dropped from the list lose the DnsServer reason on the link to their owner
			// node. The list is then rebuilt in the new order, and AddDnsServer adds the reason
			// back for each server, creating the link where needed.
			foreach (var dnsAddress in deletedDnsServers)
			{
				RemoveReasonForTechnicalLink(dnsAddress.NetworkNode, repository, TechnicalLinkReasons.DnsServer);
			}

			if (dnsServers.Any())
			{
				dnsServers.Clear();
			}

			foreach (var dnsAddress in newDnsServers)
			{
				AddDnsServer(dnsAddress, repository);
			}

			RequiresDictionaryUpdate();

			result.ServerCollectionChanged = true;
			return result;
		}

		public virtual void SetIpAddresses(IEnumerable<OwnIPAddress> newIpAddresses, IEntityRepository entityRepository)
		{
			if (newIpAddresses == null)
			{
				return;
			}

			// Repeats by Value are dropped, keeping the first object of each value. The set is
			// unchanged when the sizes match and every old value is in the new set: old {a, b} and
			// new {b, a, a} reduce to {b, a} and return early.
			var distinctAddresses = newIpAddresses
				.GroupBy(i => i.Value)
				.Select(i => i.First()).ToList();

			newIpAddresses = distinctAddresses;

			var addressesToSet = newIpAddresses.Select(item => item.Value).ToArray();
			var oldAddresses = IpAdresses.Select(item => item.Value).ToArray();

			var same = addressesToSet.Intersect(oldAddresses);
			if (addressesToSet.Length == oldAddresses.Length && same.Count() == oldAddresses.Length)
			{
				return;
			}

			// A non-empty set replaces all current addresses and saves each new one; an empty set
			// only removes the current ones. In both cases the dictionaries of this node and its
			// linked own-network nodes are reset and the export status changes.
			if (newIpAddresses.Any())
			{
				RemoveIpAddresses();
				AddIpAddressesCore(newIpAddresses, entityRepository);
			}
			else
			{
				ClearIpAdresses();
			}

			((IEntityWithUpdateKeyInfoStateLogic2)this).UpdateKeyInfoState(entityRepository);
			ChangeExportStatus(entityRepository);
		}

		/// <exception cref="InvalidStateTrasitionException">Invalid state transition.</exception>
		public virtual void SetKeySetStatus(KeyInformationStatus value, bool changeDictionaryStatus = true)
		{
			// Validation runs only on a real change and throws for NotRequested to Loaded. The
			// dictionary reset that follows runs whenever the resulting status is NotRequested,
			// even if it already was, unless changeDictionaryStatus is false.
			if (KeySetStatus != value)
			{
				ValidateKeySetStatus(value);

				KeySetStatus = value;
			}

			if (KeySetStatus == KeyInformationStatus.NotRequested)
			{
				if (changeDictionaryStatus)
				{
					RequiresDictionaryUpdate();
				}
			}
		}

		public virtual void SetMftpAddress(String newMftpAddress)
		{
			// Assigns only a different value; null to null and equal strings leave MftpAddress
			// untouched.
			if (MftpAddress == null && newMftpAddress == null)
			{
				return;
			}

			if (MftpAddress == newMftpAddress)
			{
				return;
			}

			MftpAddress = newMftpAddress;
		}

		public virtual void SetSummaryKeyInfoState()
		{
			// Computes the state from the four key statuses and stamps LastStateChange even when
			// the state stays the same.
			var state = DetermineSummaryKeyInfoState();
			SummaryKeyInfoState = state;
			LastStateChange = DateTime.Now;
		}

		public virtual void SetSummaryKeyInfoState(SummaryKeyInfoState state)
		{
			// Guarded transitions: from Delivered to Accepted, NotAccepted, NotFormed or
			// CannotBeAccepted, and from NotFormed to Accepted, NotAccepted or CannotBeAccepted.
			// Any other request, or any request from another current state, is ignored and
			// LastStateChange stays as it is.
			if (SummaryKeyInfoState == Contracts.Enumerations.SummaryKeyInfoState.Delivered)
			{
				if (state == Contracts.Enumerations.SummaryKeyInfoState.Accepted ||
					state == Contracts.Enumerations.SummaryKeyInfoState.NotAccepted ||
					state == Contracts.Enumerations.SummaryKeyInfoState.NotFormed ||
					state == Contracts.Enumerations.SummaryKeyInfoState.CannotBeAccepted)
				{
					SummaryKeyInfoState = state;
					LastStateChange = DateTime.Now;
				}
			}
			else if (SummaryKeyInfoState == Contracts.Enumerations.SummaryKeyInfoState.NotFormed)
			{
				if (state == Contracts.Enumerations.SummaryKeyInfoState.Accepted ||
					state == Contracts.Enumerations.SummaryKeyInfoState.NotAccepted ||
					state == Contracts.Enumerations.SummaryKeyInfoState.CannotBeAccepted)
				{
					SummaryKeyInfoState = state;
					LastStateChange = DateTime.Now;
				}
			}
		}

		public virtual void SetTunnelIPRanges(IEnumerable<TunnelIPRange> newRanges, IEntityRepository repository)
		{
			if (newRanges == null)
			{
				return;
			}

			// The whole new set is validated first, so overlapping ranges throw before anything is
			// removed. Equality uses TunnelIpRangeEqualityComparer2; equal counts together with a
			// full intersection mean no change.
			var newRangesList = newRanges.ToList();

			ValidateTunnelIpRanges(newRangesList);

			var oldRanges = TunnelIPRanges.ToList();

			var intersection = oldRanges.Intersect(newRanges, new TunnelIpRangeEqualityComparer2());

			var same = oldRanges.Count == newRanges.Count() && intersection.Count() == oldRanges.Count;

			if (same)
			{
				return;
			}

			// All old ranges are removed and all new ones added, each recording its own entry.
			// Tunnel role registrations then have their stored IP ranges reconciled, and the
			// dictionaries and the export status are updated.
			foreach (var oldRange in oldRanges)
			{
				RemoveTunnelIPRange(oldRange);
			}

			foreach (var newRange in newRangesList)
			{
				AddTunnelIPRange(newRange);
			}

			DeleteTunnelIPRangesFromAppliedTasks(repository);

			((IEntityWithUpdateKeyInfoStateLogic2)this).UpdateKeyInfoState(repository);
			ChangeExportStatus(repository);
		}

		public virtual void SetUseDns(bool useDns, IEntityRepository entityRepository)
		{
			this.useDns = useDns;
		}

		public virtual void SetWinsAddresses(string[] ipAddresses, IEntityRepository repository)
		{
			// Same steps as SetDnsAddresses, including the DefaultIfEmpty behaviour, but removal
			// goes through the WINS server cleanup.
			var addressesToSet = ipAddresses.DefaultIfEmpty().ToList();
			var needToKeep = WinsAddresses.Where(x => addressesToSet.Contains(x.IpAddress)).ToList();

			if (WinsAddresses.Count == addressesToSet.Count && WinsAddresses.Count == needToKeep.Count)
			{
				return;
			}

			var deletedAddresses = WinsAddresses.Except(needToKeep).ToList();
			RemoveWinsAddressesFromWinsServers(deletedAddresses, repository);

			var newAddresses = addressesToSet.Except(needToKeep.Select(x => x.IpAddress)).Select(x => new WinsAddress(this, x));
			newAddresses.ToList().ForEach(WinsAddresses.Add);
		}

		public virtual SetDnsWinsOperationResult SetWinsServers(IEnumerable<WinsAddress> newWinsServers,
			IEntityRepository repository)
		{
			if (newWinsServers == null)
			{
				throw new ArgumentNullException("newWinsServers");
			}

			var result = new SetDnsWinsOperationResult();
			// Mirrors SetDnsServers with WinsServer as the link reason and no segment check; order
			// also matters to SequenceEqual here.
			if (newWinsServers.SequenceEqual(winsServers))
			{
				return result;
			}

			result = new SetDnsWinsOperationResult();

			var addedServers = newWinsServers.Except(winsServers);

			if (addedServers.Any(x => x.NetworkNode.NetworkNumber != NetworkNumber))
			{
				result.ServersFromTrustedNetworksAdded = true;
			}

			var deletedWinsServers = winsServers.Except(newWinsServers);

			foreach (var winsAddress in deletedWinsServers)
			{
				RemoveReasonForTechnicalLink(winsAddress.NetworkNode, repository, TechnicalLinkReasons.WinsServer);
			}

			if (winsServers.Any())
			{
				winsServers.Clear();
			}

			foreach (var winsAddress in newWinsServers)
			{
				AddWinsServer(winsAddress, repository);
			}

			RequiresDictionaryUpdate();

			result.ServerCollectionChanged = true;
			return result;
		}

		public virtual void UpdateSummaryKeyInfoAndKeyDiskStatus(IEntityRepository repository)
		{
			// The repository supplies the key disk status for this node's Id, and the summary
			// state is then derived from it and the other statuses.
			KeyDiskStatus = repository.GetKeyDiskStatusForNode(Id);
			SetSummaryKeyInfoState();
		}

		public virtual void UseMftpAddress(String mftp)
		{
			// Sets the address through SetMftpAddress and then enables MFTP, so UseMftp becomes
			// true whatever address is given.
			SetMftpAddress(mftp);
			UseMftp = true;
		}

		public virtual void ValidateTunnelIpRanges(IEnumerable<TunnelIPRange> ranges)
		{
			// Ranges with a right bound are compared pairwise, then single addresses are compared
			// with each other as ranges whose two ends are both LeftIP. The != test skips only the
			// same object, so two separate objects with equal bounds are still compared. The work
			// grows with the square of the count.
			foreach (var range in ranges.Where(x => x.RightIP != null))
			{
				if (ranges.Where(x => x.RightIP != null).Any(otherRange => range != otherRange
																		   && IPAddressHelper.Compare(range.LeftIP, range.RightIP, otherRange.LeftIP, otherRange.RightIP)))
				{
					throw new BusinessRuleException(Resources.DuplicateOrCrossTunnelIpRanges);
				}
			}

			foreach (var range in ranges.Where(x => x.RightIP == null))
			{
				if (ranges.Where(x => x.RightIP == null).Any(otherRange => range != otherRange
																		   && IPAddressHelper.Compare(range.LeftIP, range.LeftIP, otherRange.LeftIP, otherRange.LeftIP)))
				{
					throw new BusinessRuleException(Resources.DuplicateOrCrossTunnelIpRanges);
				}
			}
		}

		void IEntityWithUpdateKeyInfoStateLogic2.UpdateKeyInfoState(IEntityRepository entityRepository)
		{
			// Resets this node's dictionary, then resets each node that
			// GetNetworkNodesFromOwnNetworkLinkedWithNetworkNode returns for this Id and
			// NotRequested. SetDnsNames, SetIpAddresses, SetTunnelIPRanges and OnRemoving call
			// this through the interface cast.
			RequiresDictionaryUpdate();

			var currentNetworkNodes = entityRepository.GetNetworkNodesFromOwnNetworkLinkedWithNetworkNode
				(Id, KeyInformationStatus.NotRequested);

			foreach (var currentNetworkNode in currentNetworkNodes)
			{
				currentNetworkNode.RequiresDictionaryUpdate();
			}
		}

		protected internal virtual void AddRegisteredCollective(Collective collective)
		{
			// Appends the collective and records an Added entry; RemoveRegisteredCollective
			// records Deleted only when the collective was present.
			registeredCollectives.Add(collective);
			EntityStateEntry.Add(this, collective, AssociationType.Collective, RelationType.ManyToOne, DomainEventType.Added);
		}

		protected internal virtual void RemoveNetworkNodesLinkFromCollections(NetworkNodesLink link)
		{
			// Removes the link from both link lists and from FreshLinks. A list that lacks the
			// link is left as it is, so the call works from either end of the link.
			LinksByFirstNetworkNodeId.Remove(link);
			LinksBySecondNetworkNodeId.Remove(link);
			freshLinks.Remove(link);
		}

		protected internal virtual void RemoveRegisteredCollective(Collective collective)
		{
			bool removed = registeredCollectives.Remove(collective);
			if (removed)
			{
				EntityStateEntry.Add(this, collective, AssociationType.Collective, RelationType.ManyToOne, DomainEventType.Deleted);
			}
		}

		/// <summary>
		/// Throws InvalidOperationException instead of returning an exception, so any base call
		/// that asks a node for this exception fails at that point.
		/// </summary>
		protected override Exception GetNoCollectiveTypeidentifierException()
		{
			// У сетевого узла не должно быть пустого идентифкатора типа коллектива.
			throw new InvalidOperationException();
		}

		protected abstract bool ChangeTemplateForRemovedNetworkNode(Template template);

		protected abstract void OnConfigSettingsChanging(ConfigSettings currentConfigSettings,
			IConfigSettingsWrapper newConfigSettings);

		protected override void OnRemoving(IEntityRepository repository)
		{
			// Runs the base cleanup first. Firewall settings that use a Coordinator or Endpoint
			// are told to drop it. DNS addresses then leave their segments, and DNS and WINS
			// addresses are removed from other nodes and templates. Copies from ToList are passed
			// because the cleanup removes items from DnsAddresses and WinsAddresses while it
			// iterates the list it was given.
			base.OnRemoving(repository);

			if (this.IsType<Coordinator>() || this.IsType<Endpoint>())
			{
				var firewallSettingsList = repository.GetAssociatedFirewallSettings(this);
				foreach (var firewallSettings in firewallSettingsList)
				{
					firewallSettings.RemoveUsedNode(this);
				}
			}

			RemoveDnsAddresesFromDnsSegments();

			RemoveDnsAddressesFromDnsServers(DnsAddresses.ToList(), repository);
			RemoveWinsAddressesFromWinsServers(WinsAddresses.ToList(), repository);

			// Groups are removed from a copy with rule checks off, so the default group does not
			// block removal; links to other nodes and the group link objects are deleted next.
			foreach (var networkGroup in NetworkGroups.ToArray())
			{
				RemoveNetworkGroup(networkGroup, false);
			}

			DeleteNodeLinks(repository);
			DeleteNetworkNodeNetworkGroupsLinks();

			// Users whose main collective is on this node are moved to another node's collective
			// before the registered collectives are deleted.
			ResetMainCollectivesOfRegisteredUsers();

			foreach (var collective in RegisteredCollectives.ToArray())
			{
				repository.Delete(collective);
			}

			((IEntityWithUpdateKeyInfoStateLogic2)this).UpdateKeyInfoState(repository);
			// Each node returned by
			// GetNetworkNodesFromOwnNetworkLinkedWithNetworkNodeExceptKeyStatus for this Id gets
			// KeySetStatus NotRequested, which through SetKeySetStatus also resets its dictionary;
			// then the export status changes.
			ResetKeyInfoStatusOfNetworkNodeAndLinkedNetworkNodesOfOwnNetwork(repository);

			ChangeExportStatus(repository);

			// Every template container is loaded. Both hooks run for every template, since each
			// result is stored before the check, and a template is written back only if either
			// hook changed it.
			var templates = repository.GetAll<TemplateContainer>();
			foreach (var container in templates)
			{
				var template = container.GetTemplate();
				var changedRole = ChangeTemplateForRoleSectionWithThisNode(template, repository);
				var changedCommonSec = ChangeTemplateForRemovedNetworkNode(template);

				if (!changedRole && !changedCommonSec)
				{
					continue;
				}

				container.SetTemplate(template);
			}

			// Last, journal key data for this Id is cleared, a FreeNodeIdentifier record is set up
			// for an own-network node's inner identifier, and forbidden collectives on that
			// identifier are deleted.
			DeleteKeyInformation();

			FreeInnerIdentifier(repository);

			ClearForbiddenCollectives(repository);
		}
		#endregion

		#region Private Fields

		private readonly ICollection<AppliedTaskRegistration> appliedTaskRegistrations = new Collection<AppliedTaskRegistration>();

		private readonly IList<DnsName> dnsNames = new List<DnsName>();

		private readonly IList<DnsAddress> dnsServers = new List<DnsAddress>();

		private readonly List<NetworkNodesLink> freshLinks = new List<NetworkNodesLink>();

		private readonly ICollection<OwnIPAddress> ipAddresses = new List<OwnIPAddress>();

		private readonly IList<NetworkGroupNodeLink> networkGroupNetworkNodeLinks = new Collection<NetworkGroupNodeLink>();

		/// <summary>
		/// A HashSet, so AddNetworkGroup and RemoveNetworkGroup learn from the return value whether
		/// anything changed.
		/// </summary>
		private readonly ISet<NetworkGroup> networkGroups = new HashSet<NetworkGroup>();

		private readonly IList<Collective> registeredCollectives = new List<Collective>();

		private readonly ICollection<TunnelIPRange> tunnelIPRanges = new Collection<TunnelIPRange>();

		private readonly IList<WinsAddress> winsServers = new List<WinsAddress>();

		/// <summary>
		/// Each of these ints backs an enum property that casts on read and write.
		/// </summary>
		private int caUpdateStatus;

		private int dictionaryStatus;

		private int distributiveStatus;

		private int dnsResolving;

		/// <summary>
		/// Starts at -1, below the positive values the setter guards, so the first assignment is
		/// never rejected.
		/// </summary>
		private int innerNetworkIdentifier = -1;

		private int keyDiskStatus;

		private int keySetStatus;

		private int previousDictionaryStatus;

		private int? softwareUpdateStatus;

		private int? softwareUpdateType;

		private int summaryKeyInfoState;

		private bool useDns;

		/// <summary>
		/// Cache for ViPNetIdentifier, filled on first read.
		/// </summary>
		private String vipNetIdentifier;

		#endregion

		#region Private Methods

		private static bool IsRoleWithIpAddresses(AppliedTaskRegistration registration)
		{
			// Selects the two tunnel roles, with and without Internet, whose IpAddress property
			// DeleteTunnelIPRangesFromAppliedTasks rewrites.
			return registration.AppliedTask.Code == AppliedTaskNumber.TunnelWithInternet ||
				   registration.AppliedTask.Code == AppliedTaskNumber.TunnelWithoutInternet;
		}

		private static void VerifyHasNotDnsNameDuplicates(IEnumerable<DnsName> newDnsNames)
		{
			// Compares the number of distinct values with the number of items: {a, b, a} gives 2
			// against 3 and throws. Default string equality is used, so values that differ only in
			// case are distinct.
			var count = newDnsNames.GroupBy(item => item.Value).Count();

			if (count != newDnsNames.Count())
			{
				throw new BusinessRuleException(Resources.DuplicateDnsNames);
			}
		}

		private void AddDnsName(DnsName dnsName)
		{
			// Sets the back-reference to this node along with adding the name and recording the
			// entry.
			dnsNames.Add(dnsName);
			dnsName.NetworkNode = this;

			EntityStateEntry.Add(this, dnsName, AssociationType.DnsNameNetworkNode, RelationType.ManyToOne, DomainEventType.Added);
		}

		private void AddDnsServer(DnsAddress dnsAddress, IEntityRepository repository)
		{
			// Adds the server, creates or extends the link to the server's owner node with the
			// DnsServer reason, and when that node belongs to another network, links every user
			// here with every user registered there.
			dnsServers.Add(dnsAddress);

			CreateLinkWithNetworkNode(dnsAddress.NetworkNode, repository, TechnicalLinkReasons.DnsServer);

			if (IsTrustedNetworkNode(dnsAddress.NetworkNode))
			{
				LinkUsersWithUsersFromTrustedNode(dnsAddress.NetworkNode, repository);
			}
		}

		private void AddIpAddressesCore(IEnumerable<OwnIPAddress> newIpAddresses, IEntityRepository entityRepository)
		{
			// Each address gets this node as owner, an Added entry and an immediate save; repeats
			// were already removed by SetIpAddresses, its only caller.
			foreach (var address in newIpAddresses)
			{
				address.NetworkNode = this;
				ipAddresses.Add(address);
				EntityStateEntry.Add(this, address, AssociationType.OwnIPAddressNetworkNode, RelationType.ManyToOne, DomainEventType.Added);

				entityRepository.Save(address);
			}
		}

		private void AddNetworkNodeLink(NetworkNodesLink link)
		{
			// Registers the link on both ends whichever side calls: the node that is
			// FirstNetworkNode keeps it in its first list and the other end keeps it in its second
			// list. Both ends also add it to FreshLinks, where
			// RemoveNetworkNodesLinkFromCollections will find it.
			if (link.FirstNetworkNode.Id == Id)
			{
				LinksByFirstNetworkNodeId.Add(link);
				link.SecondNetworkNode.LinksBySecondNetworkNodeId.Add(link);
			}
			else
			{
				LinksBySecondNetworkNodeId.Add(link);
				link.FirstNetworkNode.LinksByFirstNetworkNodeId.Add(link);
			}

			link.FirstNetworkNode.FreshLinks.Add(link);
			link.SecondNetworkNode.FreshLinks.Add(link);
		}

		private void AddWinsServer(WinsAddress winsAddress, IEntityRepository repository)
		{
			winsServers.Add(winsAddress);

			CreateLinkWithNetworkNode(winsAddress.NetworkNode, repository, TechnicalLinkReasons.WinsServer);

			if (IsTrustedNetworkNode(winsAddress.NetworkNode))
			{
				LinkUsersWithUsersFromTrustedNode(winsAddress.NetworkNode, repository);
			}
		}

		/// <exception cref="BusinessRuleException">Cannot remove technical or auto link.</exception>
		private void BreakLinksWithNetworkNode(NetworkNode networkNode, IEntityRepository repository, bool ignoreReasons = false, bool changeExportStatus = true)
		{
			// Looks up the link with the other node given first; if there is no link, nothing
			// happens. A link that cannot change to NotSet, or one with a technical reason while
			// ignoreReasons is false, throws. The export status is changed while the link is still
			// attached, then the link leaves both nodes' lists and is deleted.
			var networkNodesLink = repository.GetNetworkNodeLink(networkNode, this);

			if (networkNodesLink == null)
			{
				return;
			}

			if (!networkNodesLink.CanChangeStatus(LinkStatus.NotSet))
			{
				throw new BusinessRuleException(Resources.CannotRemoveTechnicalOrAutoLink);
			}

			if (networkNodesLink.HasTechnicalLinkReason && !ignoreReasons)
			{
				throw new BusinessRuleException(Resources.CannotRemoveTechnicalOrAutoLink);
			}

			if (changeExportStatus)
			{
				ObjectLinksExtender2.ChangeExportStatus(networkNodesLink);
			}

			RemoveNetworkNodesLinkFromCollections(networkNodesLink);
			networkNode.RemoveNetworkNodesLinkFromCollections(networkNodesLink);

			repository.Delete(networkNodesLink);
		}

		private bool ChangeTemplateForRoleSectionWithThisNode(Template template, IEntityRepository repository)
		{
			// Only templates with a roles section are checked; the result tells OnRemoving whether
			// to store the template again.
			var rolesSection = template.GetSection(TemplateSectionType.Roles) as RolesSection;
			if (rolesSection == null)
			{
				return false;
			}

			var needChangesForTemplateContainer = ChangeTerminalSettingsForRoleSectionWithThisNode(rolesSection, repository);

			return needChangesForTemplateContainer;
		}

		private bool ChangeTerminalSettingsForRoleSectionWithThisNode(RolesSection rolesSection, IEntityRepository repository)
		{
			// Looks for the terminal role and its settings; servers whose address type is id are
			// then matched against this node.
			var terminalServerRole = rolesSection.Roles.SingleOrDefault(x => x.Number == AppliedTaskNumber.VipNetTerminal);
			if (terminalServerRole == null)
			{
				return false;
			}

			var needAddNewTask = false;

			var terminalWrapper = terminalServerRole.GetTerminalSettings();
			if (terminalWrapper == null)
			{
				return false;
			}

			var idTerminalServers = terminalWrapper.ServerSettings.Where(x => x.AddressType == "id");
			foreach (var terminalServerSettings in idTerminalServers)
			{
				int addressId;
				// The first two characters of the address are dropped and the rest is parsed as
				// hex; an address that does not parse is skipped.
				bool isInt = int.TryParse(terminalServerSettings.Address.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out addressId);
				if (!isInt)
				{
					continue;
				}

				var queryObject = new QueryObject(DomainModel.NetworkNode);
				// The parsed value splits into the network number in the high 16 bits and the
				// inner identifier in the low 16 bits: 0x012A0005 gives network 298 and identifier
				// 5. A server that points at this node has its address cleared.
				queryObject.Filters["InnerNetworkIdentifier"] = addressId & 0xFFFF;
				queryObject.Filters["NetworkNumber"] = (int)((addressId & 0xFFFF0000) >> 16);
				var nn = repository.GetEntityObjectsByQuery<NetworkNode>(queryObject).FirstOrDefault();
				if (nn == null || nn.Id != Id)
				{
					continue;
				}

				terminalServerSettings.Address = string.Empty;
				needAddNewTask = true;
			}

			// The settings are written back even when no server matched; only the return value
			// reports a change.
			terminalServerRole.SetTerminalSettings(terminalWrapper);

			return needAddNewTask;
		}

		private void ClearDnsServersFromNodes(List<DnsAddress> deletedAddresses, IEntityRepository repository)
		{
			// Nodes using any deleted address as a DNS server are fetched once; each address then
			// leaves this node's DnsAddresses and the server list of every fetched node.
			var nodesWithDnsServersToRemove =
				repository.GetNetworkNodesWithDnsAddresses(deletedAddresses.Select(x => x.Id).ToList());

			foreach (var deletedAddress in deletedAddresses)
			{
				DnsAddresses.Remove(deletedAddress);

				nodesWithDnsServersToRemove.ForEach(x => x.RemoveDnsServers(deletedAddress, repository));
			}
		}

		private void ClearDnsServersFromSegments(List<DnsAddress> deletedAddresses, IEntityRepository repository)
		{
			// Segments that list any deleted address lose all of the deleted addresses from their
			// server lists.
			var segments = repository.Query<DnsSegment>().Where(x =>
				x.DnsServers.Any(s => deletedAddresses.Contains(s))).ToList();

			foreach (var segment in segments)
			{
				foreach (var deletedAddress in deletedAddresses)
				{
					segment.DnsServers.Remove(deletedAddress);
				}
			}
		}

		private void ClearDnsServersFromTemplates(IEntityRepository repository,
			List<DnsAddress> deletedeDnsAddresses)
		{
			// Templates are matched by Id, so each container keeps only servers whose Id is not
			// among the deleted addresses.
			var templateContainers = repository.GetTemplatesWithDnsAddresses(deletedeDnsAddresses);

			foreach (var templateContainer in templateContainers)
			{
				var dnsServers = templateContainer.DnsServers;
				var clearedDnsServers = dnsServers.Where(i => !deletedeDnsAddresses.Any(x => x.Id == i.Id)).ToList();
				templateContainer.SetDnsServers(clearedDnsServers);
			}
		}

		private void ClearIpAdresses()
		{
			// Iterates a copy because RemoveIpAddress changes the collection being cleared;
			// RemoveIpAddresses works the same way.
			foreach (var address in IpAdresses.ToList())
			{
				RemoveIpAddress(address);
			}
		}

		private void ClearWinsServersFromNodes(List<WinsAddress> deletedAddresses, IEntityRepository repository)
		{
			// Unlike the DNS path, the nodes are found with a LINQ query over NetworkNode instead
			// of a dedicated repository method.
			var nodesWithWinsServersToRemove = repository.Query<NetworkNode>().Where(x =>
				x.WinsServers.Any(s => deletedAddresses.Contains(s))).ToList();

			foreach (var deletedAddress in deletedAddresses)
			{
				WinsAddresses.Remove(deletedAddress);

				nodesWithWinsServersToRemove.ForEach(x => x.RemoveWinsServers(deletedAddress, repository));
			}
		}

		private void ClearWinsServersFromTemplates(IEntityRepository repository,
			List<WinsAddress> deletedeWinsAddresses)
		{
			var templateContainers = repository.GetTemplatesWithWinsAddresses(deletedeWinsAddresses);

			foreach (var templateContainer in templateContainers)
			{
				var winsServers = templateContainer.WinsServers;
				var clearedWinsServers = winsServers.Where(i => !deletedeWinsAddresses.Any(x => x.Id == i.Id)).ToList();
				templateContainer.SetWinsServers(clearedWinsServers);
			}
		}

		private void CreateCollectivesForUsersDivision(User user, CollectiveFactory collectiveFactory, IEntityRepository repository)
		{
			// A division already on this node is skipped; each other division gets a collective
			// created and saved for this node.
			foreach (var registration in user.DivisionRegistrations)
			{
				if (registration.Division.NetworkNodes.Contains(this))
				{
					continue;
				}

				var collective = collectiveFactory.Create(registration.Division, this, true);

				repository.Save(collective);
			}
		}

		private void DeleteKeyInformation()
		{
			// The journal repository comes from the service locator and is disposed by the using
			// block once the keys for this Id are cleared.
			using (var keyInfoRepository = ServiceLocator.Current.Resolve<IJournalRepository>())
			{
				keyInfoRepository.ClearKeysForNode(Id);
			}
		}

		private void DeleteNetworkNodeNetworkGroupsLinks()
		{
			// Each group drops its link object to this node, then this node's own list is cleared.
			foreach (var networkNodeNetworkGroupsLink in NetworkGroupNetworkNodeLinks)
			{
				networkNodeNetworkGroupsLink.NetworkGroup.DeleteNetworkGroupNodeLink(this);
			}

			NetworkGroupNetworkNodeLinks.Clear();
		}

		private void DeleteNodeLinks(IEntityRepository repository)
		{
			// Iterates copies of both lists. The other end's in-memory lists are updated only when
			// the repository reports that node as loaded; every link is deleted from the
			// repository in either case.
			foreach (var link in LinksByFirstNetworkNodeId.ToList())
			{
				if (repository.IsLoaded(link.SecondNetworkNode))
				{
					link.SecondNetworkNode.RemoveNetworkNodesLinkFromCollections(link);
				}

				repository.Delete(link);
			}

			foreach (var link in LinksBySecondNetworkNodeId.ToList())
			{
				if (repository.IsLoaded(link.FirstNetworkNode))
				{
					link.FirstNetworkNode.RemoveNetworkNodesLinkFromCollections(link);
				}

				repository.Delete(link);
			}
		}

		private void DeleteTunnelIPRangesFromAppliedTasks(IEntityRepository repository)
		{
			// For each tunnel role registration with a non-empty IpAddress property, the stored
			// value is split on semicolons and parsed into ranges.
			var registrations = AppliedTaskRegistrations.Where(reg => IsRoleWithIpAddresses(reg)).ToArray();

			if (!registrations.Any())
			{
				return;
			}

			foreach (var registration in registrations)
			{
				var prop = registration.Properties.FirstOrDefault(item =>
					item.Name == AppliedTaskRegistrationPropertyName.IpAddress);

				if (prop == null || string.IsNullOrEmpty(prop.Value))
				{
					continue;
				}

				var factory = new TunnelIPRangeFactory();
				var actualTunnelIpRanges = prop.Value.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries)
					.Select(item => factory.Create(this, item)).ToList();
				// The kept ranges are the parsed ones equal to one of this node's ranges, plus
				// those whose left address lies inside a node range that has a right bound; a
				// range caught by both checks is listed twice until Distinct removes the repeat.
				var ipRangesForDelete =
					actualTunnelIpRanges.Intersect(tunnelIPRanges, new TunnelIpRangeEqualityComparer2()).Distinct()
						.ToList();
				var rangesForChecking = tunnelIPRanges.Where(item => !String.IsNullOrEmpty(item.RightIP)).ToList();

				foreach (var range in actualTunnelIpRanges)
				{
					foreach (var check in rangesForChecking)
					{
						if (IPAddressHelper.IsIpAddressInRange(range.LeftIP, check.LeftIP, check.RightIP))
						{
							ipRangesForDelete.Add(range);
						}
					}
				}

				// The kept ranges are joined as their string forms, each followed by a semicolon,
				// and stored back; with no match the property becomes an empty string.
				var newIpRanges = ipRangesForDelete.Distinct().Aggregate(String.Empty,
					(current, tunnelIpRange) => current + (tunnelIpRange + ";"));

				registration.SetProperty(AppliedTaskRegistrationPropertyName.IpAddress,
					new StringMetadata(newIpRanges), repository);
			}
		}

		private void DeleteUserCollective(User user, IEntityRepository repository)
		{
			// The user's collective is added to the forbidden list first, and the user's main
			// collective is moved elsewhere when it was this one.
			var userCollective = GetCollectiveByNetworkObject(user);

			AddForbiddenCollective(userCollective, repository, false);

			if (user.MainCollective == userCollective)
			{
				ResetMainCollective(user);
			}

			// For each network whose export includes the user, one of three actions runs.
			var networks = repository.GetNetworksWhichExportIncludesCurrentObject(user.Id);

			foreach (var network in networks)
			{
				var usersFromNetworkNodeRegisteredInExport =
					repository.GetUsersFromNetworkNodeRegisteredInExport(Id, network.Id).ToList();

				var isUserStillRegisteredInNode = user.NetworkNodes.Any(nn => IsUserStillRegisteredInNode(nn, network, repository));

				var isTheSameNetworkDictionariesAreExports = usersFromNetworkNodeRegisteredInExport.All(uId => uId == user.Id);

				var coordinatorHasMainCollectiveOfUser = AppliedTaskRegistrations.Any(i => i.AppliedTask.Code == AppliedTaskNumber.Ncc);

				var isUserInExport = usersFromNetworkNodeRegisteredInExport.Any(uId => uId == user.Id);

				// If the user is exported from this node and no other node of the user is exported
				// to that network, the user leaves the export. Otherwise, if every user exported
				// from this node is this user (or none is), the node is not the network's own gate
				// coordinator and it has no NCC registration, this node leaves the export.
				// Otherwise the export is marked to be created again.
				if (isUserInExport && !isUserStillRegisteredInNode)
				{
					network.RemoveFromExport(user, repository);
				}
				else if (isTheSameNetworkDictionariesAreExports && network.OwnGateCoordinator != this && !coordinatorHasMainCollectiveOfUser)
				{
					network.RemoveFromExport(this, repository);
				}
				else
				{
					network.ChangeExportStatusToRequireCreating();
				}
			}

			// The collective is deleted only after the export decisions are made.
			repository.Delete(userCollective);
		}

		private bool IsUserStillRegisteredInNode(NetworkNode nn, Network network, IEntityRepository repository)
		{
			// This node never counts; another node of the user counts when it is among the
			// NetworkNode objects exported to that network.
			if (nn.Id == Id)
			{
				return false;
			}

			var users = repository.GetExportedObjects<NetworkNode>(network.Id);
			return users.Any(x => x.Id == nn.Id);
		}

		private SummaryKeyInfoState DetermineSummaryKeyInfoState()
		{
			// RequireCreating gives Accepted only when the key set is NotRequested and neither key
			// disk nor CA update is RequireCreating, and WaitingForKeys otherwise. NotRequested
			// gives ReadyToSend. Any other dictionary status gives Accepted when the key set is
			// NotRequested, Delivered when it is Loaded and neither disk nor CA update is
			// RequireCreating, and WaitingForKeys otherwise. Example: dictionary Loaded, key set
			// Loaded and key disk RequireCreating give WaitingForKeys.
			if (DictionaryStatus == KeyInformationStatus.RequireCreating)
			{
				if (KeySetStatus == KeyInformationStatus.NotRequested
					&& KeyDiskStatus != KeyInformationStatus.RequireCreating
					&& CAUpdateStatus != KeyInformationStatus.RequireCreating)
				{
					return Contracts.Enumerations.SummaryKeyInfoState.Accepted;
				}

				return Contracts.Enumerations.SummaryKeyInfoState.WaitingForKeys;
			}

			if (DictionaryStatus == KeyInformationStatus.NotRequested)
			{
				return Contracts.Enumerations.SummaryKeyInfoState.ReadyToSend;
			}

			if (KeySetStatus == KeyInformationStatus.NotRequested)
			{
				return Contracts.Enumerations.SummaryKeyInfoState.Accepted;
			}

			if (KeySetStatus == KeyInformationStatus.Loaded
				&& KeyDiskStatus != KeyInformationStatus.RequireCreating
				&& CAUpdateStatus != KeyInformationStatus.RequireCreating)
			{
				return Contracts.Enumerations.SummaryKeyInfoState.Delivered;
			}

			return Contracts.Enumerations.SummaryKeyInfoState.WaitingForKeys;
		}

		private void FreeInnerIdentifier(IEntityRepository entityRepository)
		{
			// Only own-network nodes give back an identifier. The variant is the key info variant,
			// 0 when absent, plus 1 when DateFormDistrib has a value: variant 2 with a date gives
			// 3. An existing FreeNodeIdentifier for the identifier is reused, otherwise one is
			// added; its variant is set only when key info exists, and MarkForDelete is cleared.
			if (!Network.IsOwnNetwork)
			{
				return;
			}

			var keyInfo = entityRepository.GetById<NetworkNodeKeyInfo>(Id);

			var isKeyInfoClassExist = keyInfo != null;

			var variation = isKeyInfoClassExist ? keyInfo.Variant ?? 0 : 0;
			if (isKeyInfoClassExist && keyInfo.DateFormDistrib.HasValue)
			{
				variation++;
			}

			var node =
				entityRepository.Query<FreeNodeIdentifier>().SingleOrDefault(x => x.InnerNetworkId == InnerNetworkIdentifier);

			if (node == null)
			{
				node = new FreeNodeIdentifier { InnerNetworkId = InnerNetworkIdentifier };
				entityRepository.Add(node);
			}

			if (isKeyInfoClassExist)
			{
				node.Variant = variation;
			}

			node.MarkForDelete = false;
		}

		private bool IsTrustedNetworkNode(NetworkNode node)
		{
			// Returns true when the node's network is not the own network.
			return !node.Network.IsOwnNetwork;
		}

		private void LinkUsersWithUsersFromTrustedNode(NetworkNode trustedNode, IEntityRepository repository)
		{
			// Every own user is linked with every user registered on the other node, so m users
			// here and n there make m×n LinkWithUser calls.
			var trustedUsers = trustedNode.RegisteredUsers;

			var ownUsers = RegisteredUsers;

			foreach (var trustedUser in trustedUsers)
			{
				foreach (var ownUser in ownUsers)
				{
					ownUser.LinkWithUser(trustedUser, repository);
				}
			}
		}

		private NetworkNodesLink LinkWithNetworkNode(NetworkNode networkNode, IEntityRepository repository, TechnicalLinkReasons linkFlags, LinkStatus? newLinkStatus = null)
		{
			// The link is looked up with this node first. A new link is Enabled within one
			// network, NotSet across networks and Enabled when either network is null, and
			// newLinkStatus overrides all three; it is attached to both nodes and offered to the
			// export. An existing link gains the reasons, and a cross-network link that may change
			// to NotSet is set to it; newLinkStatus is ignored in that case.
			var networkNodesLink = repository.GetNetworkNodeLink(this, networkNode);
			if (networkNodesLink == null)
			{
				var linkStatus = Network != null && networkNode.Network != null
									 ? (Network.Id == networkNode.Network.Id ? LinkStatus.Enabled : LinkStatus.NotSet)
									 : LinkStatus.Enabled;

				if (newLinkStatus.HasValue)
				{
					linkStatus = newLinkStatus.Value;
				}

				networkNodesLink = new NetworkNodesLink(linkStatus, this, networkNode, linkFlags);
				AddNetworkNodeLink(networkNodesLink);
				ObjectLinksExtender2.AddForeignLinkToExport(networkNodesLink, repository);
			}
			else
			{
				networkNodesLink.AddReasonForTechnicalLink(linkFlags);

				if (networkNodesLink.FirstNetworkNode.NetworkId != networkNodesLink.SecondNetworkNode.NetworkId &&
					networkNodesLink.CanChangeStatus(LinkStatus.NotSet))
				{
					networkNodesLink.SetLinkStatus(LinkStatus.NotSet, repository);
				}
			}

			return networkNodesLink;
		}

		private void RemoveCollectivesOfDivisionsInWhichUserRegistered(User user, IEntityRepository repository)
		{
			// A division collective on this node is forbidden and deleted when fewer than two of
			// the division's users are registered here. Example: division users A and B both
			// registered here give 2 and the collective is kept; only A here gives 1 and it is
			// removed.
			var registeredUsers = RegisteredObjects.OfRealType<User>().ToList();
			var divisions = user.RegisteredDivisions;

			foreach (var division in divisions)
			{
				var collective = GetCollectiveByNetworkObject(division);
				var divisionRegisteredUsers = division.RegisteredUsers;

				var intersectionCount = divisionRegisteredUsers.Intersect(registeredUsers).Count();

				if (intersectionCount < 2)
				{
					AddForbiddenCollective(collective, repository, false);
					repository.Delete(collective);
				}
			}
		}

		private void RemoveDnsAddresesFromDnsSegments()
		{
			// Addresses without a segment are skipped; the others are taken out of their segment's
			// server list.
			DnsAddresses.ToList().ForEach(x =>
			{
				if (x.DnsSegment != null)
				{
					x.DnsSegment.RemoveDnsServer(x);
				}
			});
		}

		private void RemoveDnsName(DnsName dnsName)
		{
			bool removed = dnsNames.Remove(dnsName);
			if (removed)
			{
				EntityStateEntry.Add(this, dnsName, AssociationType.DnsNameNetworkNode, RelationType.ManyToOne, DomainEventType.Deleted);
			}
		}

		private void RemoveDnsServers(DnsAddress deletedAddress, IEntityRepository repository)
		{
			// Works through ICollection so that Remove can be called on the backing list. After a
			// real removal the dictionary is reset, and the DnsServer reason is dropped from the
			// link only when no other server in this list belongs to the same owner node: with two
			// addresses of node X as servers, removing one keeps the reason.
			var servers = DnsServers as ICollection<DnsAddress>;
			if (servers == null || !servers.Remove(deletedAddress))
			{
				return;
			}

			RequiresDictionaryUpdate();

			var containsOtherDnsServersFromSameNode = servers.Select(x => x.NetworkNode.Id).Contains(deletedAddress.NetworkNode.Id);

			if (!containsOtherDnsServersFromSameNode)
			{
				RemoveReasonForTechnicalLink(deletedAddress.NetworkNode, repository, TechnicalLinkReasons.DnsServer);
			}
		}

		private void RemoveIpAddress(OwnIPAddress ipAddress)
		{
			bool removed = ipAddresses.Remove(ipAddress);
			if (removed)
			{
				EntityStateEntry.Add(this, ipAddress, AssociationType.OwnIPAddressNetworkNode, RelationType.ManyToOne, DomainEventType.Deleted);
			}
		}

		private void RemoveIpAddresses()
		{
			foreach (var address in IpAdresses.ToList())
			{
				RemoveIpAddress(address);
			}
		}

		private void RemoveReasonForTechnicalLink(NetworkNode networkNode, IEntityRepository repository,
			TechnicalLinkReasons technicalLinkReasons)
		{
			var link = repository.GetNetworkNodeLink(this, networkNode);
			if (link == null)
			{
				return;
			}

			var statusBefore = link.LinkStatus;

			link.RemoveReasonForTechnicalLink(technicalLinkReasons);

			if (statusBefore == LinkStatus.NotSet)
			{
				link.LinkStatus = statusBefore;
			}
		}

		private void RemoveWinsServers(WinsAddress deletedAddress, IEntityRepository repository)
		{
			// Same rule as RemoveDnsServers, with WinsServer as the reason.
			var servers = WinsServers as ICollection<WinsAddress>;
			if (servers == null || !servers.Remove(deletedAddress))
			{
				return;
			}

			RequiresDictionaryUpdate();

			var containsOtherWinsServersFromSameNode = servers.Select(x => x.NetworkNode.Id).Contains(deletedAddress.NetworkNode.Id);

			if (!containsOtherWinsServersFromSameNode)
			{
				RemoveReasonForTechnicalLink(deletedAddress.NetworkNode, repository, TechnicalLinkReasons.WinsServer);
			}
		}

		private void ResetKeyInfoStatusOfNetworkNodeAndLinkedNetworkNodesOfOwnNetwork(IEntityRepository repository)
		{
			// Each node returned for this Id gets KeySetStatus NotRequested through
			// SetKeySetStatus, which also resets that node's dictionary.
			var currentNetworkNodes = repository.GetNetworkNodesFromOwnNetworkLinkedWithNetworkNodeExceptKeyStatus(Id, (int)KeyInformationStatus.NotRequested);

			foreach (var currentNetworkNode in currentNetworkNodes)
			{
				currentNetworkNode.SetKeySetStatus(KeyInformationStatus.NotRequested);
			}
		}

		private void ResetMainCollective(User user)
		{
			// Clears the main collective and resets the key disk status of this node.
			user.MainCollective = null;
			KeyDiskStatus = KeyInformationStatus.NotRequested;

			var otherUsersNode = user.NetworkNodes.FirstOrDefault(x => x.Id != Id);

			// Если пользователь не зарегистрирован нигде, то поиск нового главного коллектива не выполняется.
			if (otherUsersNode != null)
			{
				// The first other node of the user supplies the new main collective; First throws
				// if the user has no collective there. That node's key disk status and dictionary
				// are then reset.
				var collective = user.Collectives.First(x => x.NetworkNode.Id == otherUsersNode.Id);
				user.MainCollective = collective;
				otherUsersNode.KeyDiskStatus = KeyInformationStatus.NotRequested;
				otherUsersNode.RequiresDictionaryUpdate();
			}
		}

		private void ResetMainCollectivesOfRegisteredUsers()
		{
			// Only users whose main collective lives on this node are changed; the user list is
			// copied first.
			var users = RegisteredObjects.OfRealType<User>().ToList();

			foreach (var user in users)
			{
				if (user.MainCollective != null && user.MainCollective.NetworkNode.Id == Id)
				{
					ResetMainCollective(user);
				}
			}
		}

		private void ThrowExceptionIfAttemptToBreakLinkWithNcc(NetworkNode networkNode, IEntityRepository repository)
		{
			int firstCoordinatorId;
			// Within one network, a link that touches the coordinator reported for the NCC task
			// cannot be broken. Across networks, a link is protected only when this node is its
			// network's NCC coordinator and the other node is the other network's NCC coordinator.
			var hasNcc = repository.IsTaskRegisteredInNetwork(AppliedTaskNumber.Ncc,
				Network.Id, out firstCoordinatorId);

			if (Network.Id == networkNode.Network.Id)
			{
				if (hasNcc && ((Id == firstCoordinatorId) || (networkNode.Id == firstCoordinatorId)))
				{
					throw new BusinessRuleException(Resources.CannotRemoveTechnicalOrAutoLink);
				}
			}
			else
			{
				int secondCoordinatorId;
				var otherNetworkHasNcc = repository.IsTaskRegisteredInNetwork(AppliedTaskNumber.Ncc,
					networkNode.Network.Id, out secondCoordinatorId);

				if (hasNcc && otherNetworkHasNcc && firstCoordinatorId == Id &&
					secondCoordinatorId == networkNode.Id)
				{
					throw new BusinessRuleException(Resources.CannotRemoveTechnicalOrAutoLink);
				}
			}
		}

		private void UpdateConfigSettings(ConfigSettings currentConfigSettings, IConfigSettingsWrapper newConfigSettings, SerializableDictionary<string, object> additionalSettings)
		{
			// A type mismatch leaves everything as it is. The XML is replaced only when it
			// differs. A null or empty additional dictionary clears the extra settings; a non-null
			// one that differs from the stored entries has each of its keys set, and keys missing
			// from it are not removed here.
			if (currentConfigSettings.ConfigSettingsType != newConfigSettings.ConfigSettingsType)
			{
				return;
			}

			var newConfigSettingsXml = newConfigSettings.SaveToXml();
			if (newConfigSettingsXml != currentConfigSettings.Settings)
			{
				currentConfigSettings.SetSettings(newConfigSettingsXml);
			}

			if (additionalSettings == null || !additionalSettings.Any())
			{
				currentConfigSettings.ClearAdditionalSettings();
			}

			if (additionalSettings != null && !additionalSettings.SequenceEqual(currentConfigSettings.GetAdditionalSettings()))
			{
				foreach (var setting in additionalSettings)
				{
					currentConfigSettings.SetAdditionalProperty(setting.Key, setting.Value);
				}
			}
		}

		/// <exception cref="InvalidStateTrasitionException"><see cref="CAUpdateStatus"/> is <see cref="KeyInformationStatus.NotRequested"/> and try to set to <see cref="KeyInformationStatus.Loaded"/>.</exception>
		private void ValidateCAUpdateStatus(KeyInformationStatus newStatus)
		{
			// Only NotRequested to Loaded is refused; every other transition passes.
			if (CAUpdateStatus == KeyInformationStatus.NotRequested && newStatus == KeyInformationStatus.Loaded)
			{
				throw new InvalidStateTrasitionException(CAUpdateStatus, newStatus);
			}
		}

		/// <exception cref="InvalidStateTrasitionException">Invalid state transition.</exception>
		private void ValidateKeySetStatus(KeyInformationStatus newStatus)
		{
			// The same single refused transition as ValidateCAUpdateStatus, checked against
			// KeySetStatus.
			if (KeySetStatus == KeyInformationStatus.NotRequested && newStatus == KeyInformationStatus.Loaded)
			{
				throw new InvalidStateTrasitionException(KeySetStatus, newStatus);
			}
		}

		/// <exception cref="CollectiveRestrictionException">У <paramref name="user"/> собственный запрет регистрации, или его регистрируют на сетевом узле с запретом, или при регистрации в заблокированных находится разделение пользователя, что запрещает регистрацию.</exception>
		private void CheckRestrictionsByForbiddenCollectives(User user, IEntityRepository repository)
		{
			// Collects the collective type identifiers of the user's divisions and of the user,
			// asks for enabled forbidden collectives of those types, and throws when any of them
			// names this node's inner identifier. The exception lists this node as Name followed
			// by ViPNetIdentifier in parentheses.
			var idsOfCollectiveTypes = user.DivisionRegistrations.Select(x => x.Division.CollectiveTypeIdentifier).ToList();
			idsOfCollectiveTypes.Add(user.CollectiveTypeIdentifier);

			var forbiddenCollectives = repository.GetEnabledForbiddenCollectivesByCollectiveType(idsOfCollectiveTypes);

			var isCollectiveForbidden = forbiddenCollectives.Select(x => x.InnerNetworkIdentifier)
				.Any(x => x == InnerNetworkIdentifier);

			if (isCollectiveForbidden)
			{
				var node = string.Format("{0} ({1})", Name, ViPNetIdentifier);
				throw new CollectiveRestrictionException { BlockingNodes = new List<string> { node } };
			}
		}

		private void ClearForbiddenCollectives(IEntityRepository repository)
		{
			// Only own-network nodes have their forbidden collectives deleted, each through the
			// repository.
			if (!Network.IsOwnNetwork)
			{
				return;
			}

			repository.GetForbiddenCollectives(InnerNetworkIdentifier)
				.ForEach(repository.Delete);
		}

#pragma warning restore 1591

		#endregion
	}
}
