using System.Linq;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Сервис обеспечивает присвоение внутренних идентификаторов объектам сети
	/// </summary>
	public class InnerNetworkIdentifierProvider : IInnerNetworkIdentifierProvider
	{
		/// <summary>
		/// Максимально допустимый идентификатор
		/// </summary>
		private const int MaxIdentifier = ushort.MaxValue;

		/// <summary>
		/// Максимально допустимое значение варианта
		/// </summary>
		private const int MaxVariant = byte.MaxValue;

		/// <summary>
		/// The two locks are static and separate, so every instance shares them and node and user
		/// allocation never block each other.
		/// </summary>
		private static readonly object nodeIdentifierLock = new object();

		private static readonly object userIdentifierLock = new object();

		/// <summary>
		/// Репозитарий сущностей
		/// </summary>
		private readonly IEntityRepository repository;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="repository">Репозитарий сущностей</param>
		public InnerNetworkIdentifierProvider(IEntityRepository repository)
		{
			this.repository = repository;
		}

		/// <summary>
		/// Возвращает следующий идентификатор объекта сети
		/// </summary>
		/// <param name="network">Сеть, в которой создается объект</param>
		/// <returns>Следующий идентификатор объекта сети</returns>
		public int GetNextNetworkObjectIdentifier(Network network)
		{
			lock (nodeIdentifierLock)
			{
				// Only an own network whose counter has reached 65535 falls through to the free
				// pool. Foreign networks, networks with no identifier yet, and counters below
				// 65535 keep incrementing through the network.
				if (!network.IsOwnNetwork || !network.NetworkObjectIdentifier.HasValue || network.NetworkObjectIdentifier < MaxIdentifier)
				{
					return network.GetNextNetworkObjectIdentifier();
				}
				// The lookup takes the first freed identifier that is not yet marked and has a Variant
				// of at most 255.
				var result =
					repository.Query<FreeNodeIdentifier>().FirstOrDefault(
						x => x.MarkForDelete == false && x.Variant <= MaxVariant);
				if (result == null)
				{
					throw new BusinessRuleException(Resources.UnableToCreateNodeBecauseOfLimit);
				}
				// Marking the entry makes later lookups skip it. Nothing is saved here, so the marking
				// persists only when the caller saves.
				result.MarkForDelete = true;
				return result.InnerNetworkId;
			}
		}

		/// <summary>
		/// Возвращает следующий идентификатор пользователя
		/// </summary>
		/// <param name="network">Сеть, в которой создается пользователя</param>
		/// <returns>Следующий идентификатор пользователя</returns>
		public int GetNextUserIdentifier(Network network)
		{
			lock (userIdentifierLock)
			{
				if (!network.IsOwnNetwork || !network.UserIdentifier.HasValue || network.UserIdentifier < MaxIdentifier)
				{
					return network.GetNextUserIdentifier();
				}
				var result =
					repository.Query<FreeUserIdentifier>().FirstOrDefault(
						x => x.MarkForDelete == false && x.Variant <= MaxVariant);
				if (result == null)
				{
					// No usable entry was found. If unmarked entries still exist, they all have a
					// Variant above 255, which is reported as an overflow. Otherwise the pool is
					// exhausted.
					if (repository.Query<FreeUserIdentifier>().Any(x => !x.MarkForDelete))
					{
						throw new BusinessRuleException(Resources.UserInnerIdOveflow);
					}
					throw new BusinessRuleException(Resources.UnableToCreateUserBecauseOfLimit);
				}
				result.MarkForDelete = true;
				return result.InnerNetworkId;
			}
		}
	}
}
