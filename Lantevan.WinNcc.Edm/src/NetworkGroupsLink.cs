using Lantevan.WinNcc.Edm.EventDataManagement;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Связь между сетевыми группами
	/// </summary>
	public class NetworkGroupsLink : DomainObject<NetworkGroupsLink>, INccEntity2
	{
		#region .ctor

		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		/// <param name="networkGroup1">Связываемая сетевая группа</param>
		/// <param name="networkGroup">Связываемая сетевая группа</param>
		public NetworkGroupsLink(NetworkGroup networkGroup1, NetworkGroup networkGroup)
			: this()
		{
			// Orders the pair so NetworkGroup1 always has the smaller Id; e.g. groups 7 and 3 give
			// NetworkGroup1 = 3, NetworkGroup2 = 7. A link between two groups is thus stored one
			// way, in the GroupLinks1 of the lower group and the GroupLinks2 of the higher one.
			// Equal Ids fall to the else branch.
			if (networkGroup1.Id < networkGroup.Id)
			{
				NetworkGroup1 = networkGroup1;
				NetworkGroup2 = networkGroup;
			}
			else
			{
				NetworkGroup1 = networkGroup;
				NetworkGroup2 = networkGroup1;
			}
		}

		/// <summary>
		/// Конструктор по-умолчанию для NHibernate
		/// </summary>
		protected NetworkGroupsLink() : base()
		{
			// Every link, including one loaded by NHibernate, starts with its own event-log entry.
			EntityStateEntry = new EntityStateEntry();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Сетевая группа
		///</summary>
		public virtual NetworkGroup NetworkGroup1 { get; set; }

		/// <summary>
		///	Идентификатор сетевой группы
		/// </summary>
		public virtual int NetworkGroup1ID
		{
			get { return NetworkGroup1.Id; }
		}

		/// <summary>
		/// Сетевая группа
		///</summary>
		public virtual NetworkGroup NetworkGroup2 { get; set; }

		/// <summary>
		///	Идентификатор сетевой группы
		/// </summary>
		public virtual int NetworkGroup2ID
		{
			get { return NetworkGroup2.Id; }
		}

		/// <summary>
		/// Запись об объекте в журнале событий для этой сущности.
		/// </summary>
		public virtual EntityStateEntry EntityStateEntry { get; protected set; }

		#endregion
	}
}
