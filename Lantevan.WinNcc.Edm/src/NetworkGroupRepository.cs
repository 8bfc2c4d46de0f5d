using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Репозиторий групп сетей.
    /// </summary>
    public class NetworkGroupRepository : Repository<NetworkGroup>
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="T:NetworkGroupRepository"/>.
        /// </summary>
        /// <param name="unitOfWork">Рабочий блок, в рамках которого будет осуществляться работа с получаемыми данными.</param>
        public NetworkGroupRepository(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="NetworkGroupRepository"/>.
        /// </summary>
        protected NetworkGroupRepository()
        {
        }

        /// <summary>
        /// Получает группу сетей по умолчанию, к которой принадлежит заданная сеть.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        /// <returns>Группа сетей или <c>null</c>, если группа сетей по умолчанию не найдена.</returns>
        public NetworkGroup GetDefaultNetworkGroup(int networkId)
        {
            // The stored procedure's first column is read as the group Id and loaded through the
            // unit of work. An empty result gives null; if there are several rows, only the first
            // is used.
            return UnitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetDefaultNetworkGroup] @NetworkId = :NetworkId")
                .SetParameter("NetworkId", networkId)
                .List<object[]>()
                .Select(x => UnitOfWork.Load<NetworkGroup>((int)x[0]))
                .FirstOrDefault();
        }

        /// <summary>Получить список групп сетей по заданному набору идентификаторов.</summary>
        /// <param name="networkGroupIds">Набор идентификаторов групп сетей.</param>
        /// <returns>Список групп сетей.</returns>
        public List<NetworkGroup> GetNetworkGroupsByIdList(IEnumerable<int> networkGroupIds)
        {
            // A null or empty set returns an empty list without running a query, because an IN
            // clause with no values is not valid.
            if (networkGroupIds == null || !networkGroupIds.Any())
            {
                return new List<NetworkGroup>();
            }

            var criteria = UnitOfWork.CreateCriteria<NetworkGroup>()
                .Add(global::NHibernate.Criterion.Restrictions.In("Id", networkGroupIds.ToArray()));
            var querryResult = criteria.List<NetworkGroup>();
            return querryResult.ToList();
        }
    }
}
