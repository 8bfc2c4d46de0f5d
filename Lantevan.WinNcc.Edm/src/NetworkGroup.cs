using System;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Сетевая группа
	/// </summary>
	public class NetworkGroup : NetworkObject, IEntityWithInnerNetworkIdentifier
	{
		#region .ctor
		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		/// <param name="network">Сеть, в которой создается группа</param>
		public NetworkGroup(Network network) : base(network)
		{
			GroupLinks1 = new List<NetworkGroupsLink>();
			GroupLinks2 = new List<NetworkGroupsLink>();
		}


		/// <summary>
		/// Конструктор по-умолчанию для NHibernate
		/// </summary>
		protected NetworkGroup(){}

		#endregion

		#region Fields

		private readonly ICollection<NetworkGroupNodeLink> networkGroupNetworkNodeLinks =
			new Collection<NetworkGroupNodeLink>();

		private readonly ISet<NetworkNode> networkNodes = new HashSet<NetworkNode>();

		/// <summary>
		/// -1 marks an identifier not yet assigned; 0 marks the default group, see IsDefaultGroup.
		/// </summary>
		private int innerNetworkIdentifier = -1;

		/// <summary>
		/// Id сети по умолчанию
		/// </summary>
		private static readonly int networkIdentifierOfGroupNamedAllNetwork;

		#endregion

		#region Public properties

		/// <summary>
		/// Id сети по умолчанию
		/// </summary>
		public static int NetworkIdentifierOfGroupNamedAllNetwork
		{
			get { return networkIdentifierOfGroupNamedAllNetwork; }
		}


		/// <summary>
		///	Связи сетевой группы
		/// </summary>
		public virtual IList<NetworkGroupsLink> GroupLinks1 { get; set; }

		/// <summary>
		///	Связи сетевой группы
		/// </summary>
		public virtual IList<NetworkGroupsLink> GroupLinks2 { get; set; }

		/// <summary>
		/// Внутренний идентификатор сетевой группы
		/// </summary>
		public virtual int InnerNetworkIdentifier
		{
			get { return innerNetworkIdentifier; }
			set
			{
				// Once a positive identifier is set, it cannot be changed to another value;
				// setting the same value again is allowed. Zero and negative values can still be
				// overwritten, including the default group's 0.
				if (InnerNetworkIdentifier > 0 && innerNetworkIdentifier != value)
				{
					throw new BusinessRuleException(Resources.WrongInnerNetworkIdentifierMessage);
				}
				innerNetworkIdentifier = value;
			}
		}

		/// <summary>
		/// Признак, что это сетевая группа по умолчанию
		/// (эта группа не может быть ни удалена, ни изменена)
		/// </summary>
		public virtual bool IsDefaultGroup
		{
			get { return InnerNetworkIdentifier == 0; }
		}

		/// <summary>
		///	Список всех связанных с данной сетевыми областями
		/// </summary>
		public virtual IEnumerable<NetworkGroup> LinkedGroups
		{
			get
			{
				IEnumerable<NetworkGroup> groups1 = GroupLinks1.Select(x => x.NetworkGroup2);
				IEnumerable<NetworkGroup> groups2 = GroupLinks2.Select(x => x.NetworkGroup1);
				// Union drops duplicates, so a group linked through both collections is listed
				// once.
				return groups1.Union(groups2);
			}
		}

		/// <summary>
		///	Список всех связанных с данной группой узлов
		/// </summary>
		public virtual IList<NetworkNode> LinkedNetworkNodes
		{
			get { return NetworkGroupNetworkNodeLinks.Select(x => x.NetworkNode).ToList(); }
		}

		/// <summary>
		///	Имя группы
		/// </summary>
		public override string Name { get; set; }


		/// <summary>
		/// Связи данной сетевой группы с узлами
		/// </summary>
		public virtual ICollection<NetworkGroupNodeLink> NetworkGroupNetworkNodeLinks
		{
			get { return networkGroupNetworkNodeLinks; }
		}

		/// <summary>
		/// Узлы сетевой группы
		/// </summary>
		public virtual IEnumerable<NetworkNode> NetworkNodes
		{
			get { return networkNodes; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Добавление связи с другой сетевой группой
		/// </summary>
		/// <param name="group">Сетевая группа</param>
		public virtual void AddNetworkGroupLink(NetworkGroup group)
		{
			var linkWithGroup = new NetworkGroupsLink(this, group);
			// The link constructor reorders the pair by Id, so this group goes into GroupLinks1
			// only when its Id is the lower of the two; otherwise the link belongs to GroupLinks2.
			// The same link is not added to the other group's collections here.
			if (linkWithGroup.NetworkGroup1ID == Id)
			{
				GroupLinks1.Add(linkWithGroup);
			}
			else
			{
				GroupLinks2.Add(linkWithGroup);
			}
		}

		/// <summary>
		/// Добавление связи с узлом
		/// </summary>
		/// <param name="node">Узел</param>
		public virtual void AddNetworkGroupNodeLink(NetworkNode node)
		{
			// The link is built from Ids, so for entities not yet saved both Ids may still be
			// unassigned.
			var linkWithNode = new NetworkGroupNodeLink(Id, node.Id);
			// Проверяем, дабы не добавлять дубликаты. Используется Equals-переопределение.
			if (!NetworkGroupNetworkNodeLinks.Contains(linkWithNode))
			{
				NetworkGroupNetworkNodeLinks.Add(linkWithNode);
			}
		}

		/// <summary>
		/// Удаление связи с другой сетевой группой
		/// </summary>
		/// <param name="group">Сетевая группа</param>
		public virtual void DeleteLinkWithGroup(NetworkGroup group)
		{
			NetworkGroupsLink linkWithGroup = GroupLinks1.FirstOrDefault(x => x.NetworkGroup2 == group);
			if (linkWithGroup != null)
			{
				GroupLinks1.Remove(linkWithGroup);
			}
			linkWithGroup = GroupLinks2.FirstOrDefault(x => x.NetworkGroup1 == group);
			if (linkWithGroup != null)
			{
				GroupLinks2.Remove(linkWithGroup);
			}
		}

		/// <summary>
		/// Удаление связи с узлом
		/// </summary>
		/// <param name="node">Узел</param>
		public virtual void DeleteNetworkGroupNodeLink(NetworkNode node)
		{
			NetworkGroupNodeLink linkWithNode = NetworkGroupNetworkNodeLinks.FirstOrDefault(x => x.NetworkNodeID == node.Id);
			if (linkWithNode != null)
			{
				NetworkGroupNetworkNodeLinks.Remove(linkWithNode);
			}
		}

		/// <summary>
		/// Получение связи области
		/// </summary>
		/// <param name="networkGroup">Сетевая область</param>
		/// <returns>Связь сетевой группы</returns>
		public virtual NetworkGroupsLink GetLinkWithGroup(NetworkGroup networkGroup)
		{
			// SingleOrDefault throws if more than one link to the same group is in one collection.
			NetworkGroupsLink networkGroupsLink = GroupLinks1.SingleOrDefault(x => x.NetworkGroup2ID == networkGroup.Id);
			if (networkGroupsLink != null)
			{
				return networkGroupsLink;
			}
			return GroupLinks2.SingleOrDefault(x => x.NetworkGroup1ID == networkGroup.Id);
		}

		/// <summary>
		/// Выполняет проверку на уникальность имени
		/// </summary>
		/// <exception cref="NameNotUniqueException">Возникает, если в сети уже существует сущность с таким именем</exception>
		/// <param name="name">Имя проверяемой сущности</param>
		/// <param name="repository">Хранилище сущностей</param>
		protected override void CheckNameUniquenessProtected(string name, IEntityRepository repository)
		{
			// This group's own Id is passed so that the group does not clash with its own stored
			// name.
			if (repository.SuchNetworkNodeOrNetworkGroupExists(name, Id, Network.Id))
			{
				throw new NameNotUniqueException(Resources.NodeOrNodeGroupWithNameAlreadyExists);
			}
		}

		#endregion



		protected override void OnRemoving(IEntityRepository repository)
		{
			if (!Network.IsOwnNetwork)
				return;
			// Only the network's own groups are checked; removal in other networks is not blocked
			// here. The default group is found by InnerNetworkIdentifier 0 within this network,
			// and SingleOrDefault throws if more than one such group is there.
			var defaultNetworkGroup = repository.Query<NetworkGroup>()
				.SingleOrDefault(x => x.InnerNetworkIdentifier == 0 && x.Network.Id == Network.Id);
			if (defaultNetworkGroup != null &&
				Id == defaultNetworkGroup.Id)
			{
				throw new BusinessRuleException(Resources.CannotDeleteDefaultNetworkGroupExceptionMessage);
			}
		}
	}
}
