using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.Linq;
using System.Linq.Expressions;

using EntLib = Lantevan.WinNcc.Edm.NHibernate.Repositories;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm.NetworkStatistic;
using NetworkNodeInfo = Lantevan.WinNcc.Edm.NetworkStatistic.NetworkNodeInfo;
using Lantevan.WinNcc.Edm.NHibernate;

using NHibernate;
using NHibernate.Criterion;
using NHibernate.Impl;
using NHibernate.Linq;
using NHibernate.SqlCommand;
using NHibernate.SqlTypes;
using NHibernate.Transform;
using NHibernate.Type;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Репозиторий для работы с сущностями сета данных, отображаемыми на сущности БД.
    /// </summary>
    public partial class EntityRepository : IEntityRepository, IDisposable
    {
        /// <summary>
        /// Возвращает сетевые объекты, которые обладают прикладной задачей с заданным кодом.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        /// <param name="taskCode">Код прикладной задачи.</param>
        /// <returns>Список сетевых объектов.</returns>
        public IEnumerable<NetworkNode> GetNetworkNodesWithAppliedTask(int networkId, AppliedTaskNumber taskCode)
        {
            IEnumerable<NetworkNode> result = Query<NetworkNode>()
                .Where(nn => nn.Network.Id == networkId && nn.AppliedTaskRegistrations.Select(atr => atr.AppliedTask).Any(k => k.Code == taskCode))
                .Fetch(nn => nn.Network)
                .FetchMany(nn => nn.AppliedTaskRegistrations)
                .ThenFetch(atr => atr.AppliedTask)
                .ToList();

            return result;
        }

        /// <summary>
        /// Возвращает сетевые объекты для своей сети, которые обладают прикладной задачей с заданным кодом.
        /// </summary>
        /// <param name="appliedTaskNumber">Код прикладной задачи.</param>
        /// <returns>Список сетевых объектов.</returns>
        public List<NetworkNode> GetNetworkNodesWithAppliedTaskCodeForOwnNetwork(AppliedTaskNumber appliedTaskNumber)
        {
            return unitOfWork.Query<NetworkNode>()
                .Where(x => x.AppliedTaskRegistrations.Any(atr => atr.AppliedTask.Code == appliedTaskNumber))
                .Where(x => x.Network.IsOwnNetwork)
                .ToList();
        }

        /// <summary>
        /// Возвращает список сетевых объектов для DNS-адресов.
        /// </summary>
        /// <param name="dnsAddressesIds">Список идентификаторов DNS-адресов сетевых объектов.</param>
        /// <returns>Список сетевых объектов, которым принадлежат DNS-адреса.</returns>
        public List<NetworkNode> GetNetworkNodesWithDnsAddresses(List<int> dnsAddressesIds)
        {
            // An empty id list returns early, so no query with an empty IN list is built.
            if (!dnsAddressesIds.Any())
            {
                return Enumerable.Empty<NetworkNode>().ToList();
            }

            NetworkNode networkNode = null;
            DnsAddress dnsServer = null;

            var query = unitOfWork.Session.QueryOver(() => networkNode)
                .JoinAlias(t => t.DnsServers, () => dnsServer)
                .Where(() => dnsServer.Id.IsIn(dnsAddressesIds));
            // The join to DNS servers yields one row per matching address, so a node with two
            // matching addresses appears twice until Distinct removes the repeat.
            return query.List().Distinct().ToList();
        }

        /// <summary>
        /// Возвращает список сетевых объектов для своей сети для DNS-сегментов.
        /// </summary>
        /// <param name="segmentIds">Список идентификаторов DNS-сегментов.</param>
        /// <returns>Список сетевых объектов, для которых существуют DNS-адреса на указанных сегметах.</returns>
        public List<NetworkNode> GetNetworkNodesWithDnsSegments(List<int> segmentIds)
        {
            return Query<NetworkNode>()
                .Where(x => x.Network.IsOwnNetwork)
                .Where(x => x.DnsServers.Any(y => segmentIds.Contains(y.DnsSegment.Id)))
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Возвращает список сетевых объектов с одним пользователем,
        /// экспортированных в доверенную сеть.
        /// </summary>
        /// <param name="userId">Идентификатор пользователя.</param>
        /// <param name="trustedNetworkId">Идентификатор доверенной сети.</param>
        /// <returns>Список сетевых объектов.</returns>
        public IEnumerable<NetworkNode> GetNetworkNodesWithOneUserInExport(int userId, int trustedNetworkId)
        {
            const string query =
                "exec [Ncc].[usp_GetNetworkNodesWithOneUserInExport] @UserId, @TrustedNetworkId";

            using (SqlCommand command = new SqlCommand(query))
            {
                // The command runs on the connection of the current unit of work, so it sees the
                // same database as the other queries here.
                command.Connection = unitOfWork.GetConnection() as SqlConnection;

                command.Parameters.AddWithValue("UserId", userId);
                command.Parameters.AddWithValue("TrustedNetworkId", trustedNetworkId);

                SqlDataAdapter adapter = new SqlDataAdapter(command);
                
                var dataSet = new DataSet();
                
                adapter.Fill(dataSet);

                var dataRows = new List<DataRow>();
                // The procedure may return several result sets; rows from all of them are
                // collected, not just the first table.
                foreach (var table in dataSet.Tables)
                {
                    foreach (DataRow item in (table as DataTable).Rows)
                    {
                        dataRows.Add(item);
                    }
                }

                // Column 0 of every row in every result set must be a non-null int node id, or the
                // cast throws. Rows from all tables are merged in order, so a repeated id yields
                // the same node twice.
                var ids = dataRows.Select(x => (int)x[0]).ToList();
                // Each id is loaded one at a time through the node repository, so a result of N
                // ids costs up to N separate loads after the procedure returns.
                return ids.Select(x => NetworkNodeRepository.LoadById<NetworkNode>(x)).ToList();
            }
        }

        /// <summary>
        /// Возвращает сетевые объекты, которые не обладают заданной прикладной задачей.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        /// <param name="taskCode">Код прикладной задачи.</param>
        /// <returns>Список сетевых объектов.</returns>
        public IEnumerable<NetworkNode> GetNetworkNodesWithoutAppliedTask(int networkId, AppliedTaskNumber taskCode)
        {
            IEnumerable<NetworkNode> result = Query<NetworkNode>()
                .Where(nn => nn.Network.Id == networkId && nn.AppliedTaskRegistrations.Select(atr => atr.AppliedTask).All(k => k.Code != taskCode))
                .Fetch(nn => nn.Network)
                .FetchMany(nn => nn.AppliedTaskRegistrations)
                .ThenFetch(atr => atr.AppliedTask)
                .ToList();

            return result;
        }

        /// <summary>
        /// Возвращает сетевые объекты, зарегистрированнные в сети.
        /// </summary>
        /// <returns> Cписок сетевых объектов, которые зарегистрированы в сети</returns>
        public IEnumerable<NetworkNodeDto> GetNetworkNodesWithRegistredUsers()
        {
            string query = "exec [Ncc].[usp_GetNetworkNodesWithRegisteredUsers]";

            IList<int> idList = unitOfWork.CreateSqlQuery(query).List<int>();

            // An empty id list returns early, so the three lookups below never run with no ids.
            if (!idList.Any())
            {
                return new List<NetworkNodeDto>();
            }
            
            var workstationsDtos = GetSimpleWorkstationDtoByIdList(idList);
            var coordinatorsDtos = GetSimpleCoordinatorDtoByIdList(idList);
            var endpointsDtos = GetSimpleEndpointDtoByIdList(idList);
            // Coordinators come first, then workstations, then endpoints; callers see that order,
            // not the order of ids from the procedure.
            return coordinatorsDtos.Concat(workstationsDtos).Concat(endpointsDtos).ToList();
        }

        /// <summary>
        /// Возвращает объекты сети по ее идентификатору.
        /// </summary>
        /// <typeparam name="T">Тип возвращаемых объектов</typeparam>
        /// <param name="networkId">Идентификатор сети</param>
        /// <returns>Объекты сети</returns>
        public IEnumerable<T> GetNetworkObjectsByNetwork<T>(int networkId) where T : NetworkObject
        {
            var query = new QueryObject
            {
                TargetType = DomainModelMapper2.GetDomainModel(typeof(T)),
            };
            // The filter key is a property path, so it must match the name of the network
            // reference on the mapped type.
            query.Filters["Network.Id"] = networkId;

            return GetEntityObjectsByQuery<T>(query);
        }

        /// <summary>
        /// Подсчитывает количество сетевых объектов каждого типа в сети.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        /// <returns>Статистика количества сетевых объектов.</returns>
        public NetworkStatisticsDto GetNetworkObjectsCount(int networkId)
        {
            // The procedure must return exactly one row whose column names match the properties of
            // the result type; more than one row makes UniqueResult throw, and no rows give null.
            return unitOfWork
                .CreateSqlQuery("exec [Ncc].[usp_GetNetworkObjectsCount] @networkId = :networkId")
                .SetParameter("networkId", networkId)
                .SetResultTransformer(Transformers.AliasToBean<NetworkStatisticsDto>())
                .UniqueResult<NetworkStatisticsDto>();
        }

        /// <summary>
        /// Возвращает список сетей для изменения статуса.
        /// </summary>
        /// <param name="networkObjectIds">Список сетевых обхектов.</param>
        /// <returns>Список сетей для изменения статуса.</returns>
        public List<Network> GetNetworksForChangeStatus(List<int> networkObjectIds)
        {
            // The ids are split into batches of 500 so each IN list stays small; a network linked
            // to objects in several batches comes back once per batch, hence the Distinct below.
            var batcher = new Batcher<int>(networkObjectIds, 500);
            var networks = batcher.Query<Network>(batch =>
            {
                return unitOfWork.Query<Network>()
                    .Where(x => x.NetworkObjects.Any(y => batch.Contains(y.Id)))
                    .ToList();
            });
            return networks.Distinct().ToList();
        }

        /// <summary>
        /// Возвращает сетей, к которым привязан изменившийся сетевой объект.
        /// </summary>
        /// <param name="objectsChangedId">Идентификатор сетевого объекта, для которого изменяем статус.</param>
        /// <returns>Cписок сетей, к которым привязан изменившийся сетевой объект.</returns>
        public IEnumerable<Network> GetNetworksForChangeStatusForCurrentObject(int objectsChangedId)
        {
            const string query = "exec [Ncc].[usp_GetNetworksForChangeStatusForCurrentObject] @ObjectsChangedId = :ObjectsChangedId";

            IList<int> networkIds = unitOfWork.CreateSqlQuery(query)
                .SetParameter("ObjectsChangedId", objectsChangedId)
                .List<int>();
            
            // With no ids the query is skipped and an empty list is returned.
            if (networkIds.Any())
            {
                return unitOfWork.Session
                        .QueryOver<Network>()
                        .Where(x => x.Id.IsIn(networkIds.ToArray()))
                        .List();
            }

            return new List<Network>();
        }

        /// <summary>
        /// Возвращает сети в которые включен сетевой объект.
        /// </summary>
        /// <param name="objectId">Идентификатор сетевого объекта.</param>
        /// <returns>Список сетей.</returns>
        public List<Network> GetNetworksWhichExportIncludesCurrentObject(int objectId)
        {
            return Query<NetworkObject>()
                .Where(nobj => nobj.Id == objectId)
                .SelectMany(nobj => nobj.ExportedNetworks)
                .ToList();
        }

        /// <summary>
        /// Возвращает сети, координаторы которых являются координаторами основных шлюзов.
        /// </summary>
        /// <param name="coordinatorId">Идентификатор координатора.</param>
        /// <returns>Список сетей.</returns>
        public List<Network> GetNetworksWithOwnGateCoordinator(int coordinatorId)
        {
            // The null check on the own-gate coordinator comes before the id comparison, so
            // networks whose gateway has no such coordinator are left out.
            return Query<Network>()
                .Where(x => x.Gateway.OwnGateCoordinator != null)
                .Where(x => x.Gateway.OwnGateCoordinator.Id == coordinatorId)
                .Fetch(x => x.Gateway)
                .ThenFetch(x => x.OwnGateCoordinator)
                .ToList();
        }

        /// <summary>
        /// Возвращает список связей между сетевыми объектами с доверенной сетью.
        /// </summary>
        /// <param name="networkNodeId">Идентификатор сетевого объекта.</param>
        /// <param name="networkId">Идентификатор сети.</param>
        /// <returns>Список связей между сетевыми объектами с доверенной сетью.</returns>
        public List<NetworkNodesLink> GetNetwrokNodesLinksWithTrustedNetwork(int networkNodeId, int networkId)
        {
            const string query =
                "exec [Ncc].[usp_GetNetwrokNodesLinksWithTrustedNetwork] @NetworkId = :NetworkId, @NetworkNodeId = :NetworkNodeId";

            var networkNodesLinks = unitOfWork.CreateSqlQuery(query)
                .SetParameter("NetworkId", networkId)
                .SetParameter("NetworkNodeId", networkNodeId)
                .List<object[]>();

            // Each row is read by position: 0 link id, 1 technical reasons, 2 status, 3 and 4 node
            // ids, 5 update time, 6 change stamp. Changing the column order of the procedure
            // breaks these casts.
            return networkNodesLinks.Select(x =>
                {
                    var id = (int)x[0];
                    // Load returns the link for the id and its fields are then overwritten with
                    // the values from the procedure row, so the returned links carry what the
                    // procedure reported rather than what was mapped before.
                    var link = unitOfWork.Load<NetworkNodesLink>(id);

                    link.TechnicalLinkReasons = (TechnicalLinkReasons)x[1];
                    link.LinkStatus = (LinkStatus)x[2];
                    link.FirstNetworkNode = unitOfWork.Load<NetworkNode>((int)x[3]);
                    link.SecondNetworkNode = unitOfWork.Load<NetworkNode>((int)x[4]);
                    link.UpdateDateTime = (DateTime)x[5];
                    link.ChangeStamp = (byte[])x[6];

                    return link;
                })
                .ToList();
        }

        /// <summary>
        /// Возвращает следующий номер координатора внутри сети.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        /// <returns>Номер координатора в сети.</returns>
        public int GetNextCoordinatorNumberInsideNetwork(int networkId)
        {
            var result = unitOfWork.Query<Coordinator>()
                    .Where(x => x.Network.Id == networkId)
                    .OrderByDescending(x => x.NumberInsideNetwork)
                    .Select(x => x.NumberInsideNetwork)
                    .FirstOrDefault();

            // With no coordinators in the network FirstOrDefault returns 0, so the first number is
            // 1. With numbers 1, 2 and 5 the result is 6: the highest number plus one, gaps are
            // not reused.
            return result + 1;
        }

        /// <summary>
        /// Возвращает список прикладных задач, которые заксйвированы в сетевом объекте.
        /// </summary>
        /// <param name="node">Сетевой объект.</param>
        /// <returns>Список прикладных задач.</returns>
        public List<AppliedTaskInfo> GetNodeAppliedTasksForStatistic(NetworkNodeInfo node)
        {
            return NetworkStatisticsRepository.GetNodeAppliedTasksForStatistic(node);
        }

        /// <summary>
        /// Возвращает dns-адреса сетевого объекта.
        /// </summary>
        /// <param name="node">Сетевой объект.</param>
        /// <returns>Список dns-адресов.</returns>
        public List<DnsNameInfo> GetNodeDnsNamesForStatistic(NetworkNodeInfo node)
        {
            return NetworkStatisticsRepository.GetNodeDnsNamesForStatistic(node);
        }

        /// <summary>
        /// Возвращает собственные IP-адреса сетевого объекта.
        /// </summary>
        /// <param name="node">Сетевой объект.</param>
        /// <returns>Список собственных IP-адресов.</returns>
        public List<OwnIpAddressInfo> GetNodeIpAddressesForStatistic(NetworkNodeInfo node)
        {
            return NetworkStatisticsRepository.GetNodeIpAddressesForStatistic(node);
        }
    }
}
