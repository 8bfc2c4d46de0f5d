using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.Linq;
using Dapper;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core.Extensions;
using Lantevan.WinNcc.Edm.Connections;
using Lantevan.WinNcc.Edm.NHibernate;
using Lantevan.WinNcc.Edm.NHibernate.Repositories;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using NHibernate.Transform;
using NHibernate.Util;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Репозиторий сущностей макета изделия ПАК.
    /// </summary>
    public partial class EntityRepository : IEntityRepository, IDisposable
    {
        #region IEntityRepository member implementation

        /// <summary>
        /// Получить идентификаторы узлов сети для сброса словарей.
        /// </summary>
        /// <param name="nodeTypes"> Типы узлов сети.</param>
        /// <returns>Коллекция идентификаторов узлов.</returns>
        public Dictionary<int, NetworkNodeType> GetNetworkNodeIdsForResetDictionaries(params NetworkNodeType[] nodeTypes)
        {
            var nodeTypesById = new Dictionary<int, NetworkNodeType>();
            foreach (var networkNodeType in nodeTypes)
            {
                // Results from several types merge into one dictionary. A node ID returned for a
                // later type replaces the entry left by an earlier type, so the order of nodeTypes
                // decides the type stored. An empty nodeTypes gives an empty dictionary.
                var sql = GetResetDictionariesQuery(networkNodeType);
                // ToDictionary throws if a single query returns the same node ID twice. Duplicates
                // are only absorbed between queries, not within one.
                ArrayHelper.AddOrOverride(nodeTypesById, unitOfWork.CreateSqlQuery(sql.ToString()).List<object[]>().ToDictionary(x => (int)x[0], x => (NetworkNodeType)x[1]));
            }

            return nodeTypesById;
        }

        /// <summary>
        /// Получить идентификаторы узлов, в словари которых требуется загрузить ключевую информацию
        /// </summary>
        /// <returns>Список идентификаторов узлов.</returns>
        public List<int> GetNetworkNodeIdsForSendDictionaries()
        {
            // Only nodes of the own network (IsOwnNetwork = 1) with the given summary key-info
            // state are returned.
            const string sqlString = @"SELECT nn.ID FROM Ncc.NetworkNode nn 
                JOIN Ncc.NetworkObject no ON no.ID = nn.ID 
                JOIN Ncc.Network n ON n.ID = no.NetworkID 
                WHERE n.IsOwnNetwork = 1  AND nn.SummaryKeyInfoStateID = 2";
            return unitOfWork.CreateSqlQuery(sqlString).List<int>().ToList();
        }

        /// <summary>
        /// Получить информацию о сетевом узле, соответствующего коду в сообщении - инициирующего (МГШ).
        /// </summary>
        /// <param name="networkNumber">Номер сети.</param>
        /// <param name="coordinatorNumber">Номер координатора.</param>
        /// <param name="numberOnCoordinator">Номер сетевого узла на координаторе.</param>
        /// <returns>Сведения о сетевом компоненте.</returns>
        public NetworkNodeInfo GetNetworkNodeInfo(int networkNumber, int coordinatorNumber, int numberOnCoordinator)
        {
            NetworkNodeInfo result;
            using (SqlConnection conn = ServiceLocator.Current.Resolve<ConnectionFactory>().Create())
            {
                conn.Open();
                // The batch holds two SELECTs, but the second runs only when the first returned no
                // rows. The lookup by previous coordinator numbers therefore takes priority over
                // the current numbering. Both use TOP 1, so SingleOrDefault below never sees more
                // than one row. READ UNCOMMITTED lets the lookup read rows of transactions not yet
                // committed.
                string queryString =
            @"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED 
                            BEGIN TRANSACTION 

                        SELECT TOP 1 nn.ID AS NetworkNodeId, 
                                    nn.Name,
                                    nn.InnerNetworkIdentifier,
                                    @NetworkNumber AS NetworkNumber, 
                                    @CoordinatorNumber AS CoordinatorNumber, 
                                    @NumberOnCoordinator AS NumberOnCoordinator
                        FROM Ncc.PreviousCoordinator pc 
                                INNER JOIN Ncc.NetworkNode nn ON nn.ID = pc.NetworkNodeID
                                INNER JOIN Ncc.NetworkObject nObj ON nObj.ID = nn.ID
                                INNER JOIN Ncc.Network n ON n.ID = nObj.NetworkID
                        WHERE n.Number = @NetworkNumber  
                        AND pc.PreviousCoordinatorNumber = @CoordinatorNumber
                        AND pc.PreviousNumberOnCoordinator = @NumberOnCoordinator;

                            SELECT TOP 1 nn.ID AS NetworkNodeId, 
                                        nn.Name,
                                        nn.InnerNetworkIdentifier,
                                        @NetworkNumber AS NetworkNumber, 
                                        @CoordinatorNumber AS CoordinatorNumber, 
                                        @NumberOnCoordinator AS NumberOnCoordinator
                            FROM Ncc.NetworkNode nn
                                    INNER JOIN Ncc.NetworkObject nObj ON nObj.ID = nn.ID
                                    INNER JOIN Ncc.Network n ON n.ID = nObj.NetworkID
                                    LEFT JOIN Ncc.Coordinator c ON c.ID = nn.ID
                                    LEFT JOIN Ncc.Workstation w ON w.ID = nn.ID
                                    LEFT JOIN Ncc.[Endpoint] e ON e.ID = nn.ID
                            WHERE n.Number = @NetworkNumber
                                AND (c.ID IS NOT NULL
                                AND c.NumberInsideNetwork = @CoordinatorNumber
                                AND @NumberOnCoordinator = 0
                                OR w.ID IS NOT NULL
                                AND w.CoordinatorNumber = @CoordinatorNumber
                                AND w.NumberOnCoordinator = @NumberOnCoordinator
                                OR e.ID IS NOT NULL
                                AND e.CoordinatorNumber = @CoordinatorNumber
                                AND e.NumberOnCoordinator = @NumberOnCoordinator
                                );

                        COMMIT";

                var queryResult = conn.QueryMultiple(queryString,
                    new { NetworkNumber = networkNumber, CoordinatorNumber = coordinatorNumber, NumberOnCoordinator = numberOnCoordinator });

                try
                {
                    // The first result set is always present, possibly empty. A second set exists
                    // only when the first was empty, so it is read only in that case. Reading it
                    // after a match would ask for a result set the batch never produced.
                    result = queryResult.Read<NetworkNodeInfo>().SingleOrDefault();
                    if (result == null)
                    {
                        result = queryResult.Read<NetworkNodeInfo>().SingleOrDefault();
                    }
                }
                finally
                {
                    // The grid reader is disposed before the connection's using block closes the
                    // connection.
                    queryResult?.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Возвращает связь между двумя сетевыми узлами
        /// </summary>
        /// <param name="firstNode">Первый сетевой узлел (может корддинатором)</param>
        /// <param name="secondNode">Второй сетевой узел (может быть координатором)</param>
        /// <returns>Связь сетевых узлов</returns>
        public NetworkNodesLink GetNetworkNodeLink(NetworkNode firstNode, NetworkNode secondNode)
        {
            return NetworkNodeRepository.GetNetworkNodesLink(firstNode, secondNode);
        }

        /// <summary>
        /// Возвращает связи с сетевыми узлами с определенными причинами причины создания технической связи
        /// </summary>
        /// <param name="technicalLinkReasons">Причины создания технической связи</param>
        /// <returns>Связи с сетевыми узлами с определенными причинами причины создания технической связи</returns>
        public IEnumerable<NetworkNodesLink> GetNetworkNodeLinksWithFlags(TechnicalLinkReasons technicalLinkReasons)
        {
            // A link matches only if it carries every requested reason, not just one of them.
            // Links with no reasons are always excluded. If technicalLinkReasons is None, every
            // link with at least one reason matches.
            return this.Query<NetworkNodesLink>().
                Where(x => x.TechnicalLinkReasons != TechnicalLinkReasons.None && (x.TechnicalLinkReasons & technicalLinkReasons) == technicalLinkReasons).
                ToList();
        }

        /// <summary>
        /// Возвращает сетевые узлы, относящиеся к текущей сети и связанные с устройствами в доверенной сети
        /// </summary>
        /// <param name="trustedNetworkId">Идентификатор доверенной сети</param>
        /// <param name="networkNodeId">Идентификатор сетевого узла</param>
        /// <returns>Сетевые узлы</returns>
        public IEnumerable<NetworkNode> GetNetworkNodeLinksWithNetworkNodesInTrustedNetwork(int trustedNetworkId, int networkNodeId)
        {
            var connection = unitOfWork.GetConnection();

            var queryResult = connection.Query<int>("[Ncc].[usp_GetNetworkNodeLinksWithNetworkNodesInTrustedNetwork]",
                new { NodeId = networkNodeId, TrustedNetworkId = trustedNetworkId }, null, true, null,
                CommandType.StoredProcedure).ToList();

            return NetworkNodeRepository.GetNetworkNodesByListOfIds(queryResult).ToList();
        }

        /// <summary>
        /// Возвращает сетевые узлы по типу коллектива
        /// </summary>
        /// <param name="networkNumber">Номер сети</param>
        /// <param name="collectiveTypeNumber">Номер типа коллектива</param>
        /// <returns>Сетевые узлы по типу коллектива</returns>
        public IEnumerable<NetworkNode> GetNetworkNodesByCollectiveType(int networkNumber, int collectiveTypeNumber)
        {
            // Nodes are filtered by Network entity, so a networkNumber with no network leads to
            // whatever GetNetworkByNumber returns for a missing number.
            var network = GetNetworkByNumber(networkNumber);

            var nodes =
                this.Query<Collective>()
                    .Where(c => c.LinkableNetworkObject.CollectiveTypeIdentifier == collectiveTypeNumber
                        && c.NetworkNode.Network == network)
                    .Select(x => x.NetworkNode);

            return nodes.ToList();
        }

        /// <summary>
        /// Получить сетевые узлы по идентификаторам
        /// </summary>
        /// <param name="ids">Коллекция идентификаторов объекта</param>
        /// <returns>Сетевые узлы</returns>
        public List<NetworkNode> GetNetworkNodesByIdList(IEnumerable<int> ids)
        {
            return NetworkNodeRepository.GetNetworkNodesByListOfIds(ids);
        }

        /// <summary>
        /// Получить сетевые узлы по идентификаторам
        /// </summary>
        /// <param name="listOfIds">Список идентификаторов</param>
        /// <returns>Список соответствующих сетевых узлов</returns>
        public List<NetworkNode> GetNetworkNodesByListOfIds(IEnumerable<int> listOfIds)
        {
            return NetworkNodeRepository.GetNetworkNodesByListOfIds(listOfIds);
        }

        /// <summary>
        /// Получить сетевые узлы по параметрам запроса.
        /// </summary>
        /// <param name="query">Параметры запроса.</param>
        /// <returns>Сетевые узлы.</returns>
        public IEnumerable<NetworkNode> GetNetworkNodesByQuery(QueryObject query)
        {
            // The mixed-type branch below writes into query.TargetType. The caller's query object
            // is left with TargetType = Endpoint afterwards.
            CheckNetworkNodeQueryHelperMethodContract(query);

            // На входе может прийти запрос со смешанным типом
            // (типовая ситуация для фильтра в представлении "Сетевые компоненты")
            if (query.TargetType == (DomainModel.Workstation)
                || query.TargetType == (DomainModel.Coordinator)
                || query.TargetType == (DomainModel.Endpoint))
            {
                // A target type that is one of the three node kinds is queried once, as it stands.
                return GetEntityObjectsByQuery<NetworkNode>(query);
            }

            // Each node kind is queried separately with the same filter, and the results are
            // combined.
            query.TargetType = DomainModel.Workstation;
            var workstations = GetEntityObjectsByQuery<NetworkNode>(query);

            query.TargetType = DomainModel.Coordinator;
            var coordinators = GetEntityObjectsByQuery<NetworkNode>(query);

            query.TargetType = DomainModel.Endpoint;
            var endpoints = GetEntityObjectsByQuery<NetworkNode>(query);

            // Union drops nodes that compare equal, so a node found under more than one kind
            // appears once. ToList runs all three queries before returning.
            return workstations.Union(coordinators).Union(endpoints).ToList();
        }

        /// <summary>
        /// Возвращает Iplir адреса для сетевых узлов
        /// </summary>
        /// <param name="nodes">идентификаторы сетевых узлов</param>
        /// <returns>Iplir адреса для сетевых узлов</returns>
        public NetworkNodeIDsForLinking[] GetNetworkNodesForIplirCreation(IEnumerable<int> nodes)
        {
            // The IDs travel as a table-valued parameter of the [Ncc].[IntArray] type, so the
            // count is not limited by the number of SQL parameters.
            var parameter = nodes.ToDataTable().AsTableValuedParameter("[Ncc].[IntArray]");

            var connection = unitOfWork.GetConnection();

            // The command timeout is 600 seconds, that is 10 minutes, instead of the provider
            // default.
            return connection.Query<NetworkNodeIDsForLinking>("exec [Ncc].[usp_GetNodesForIplirAddrCreation] @NodeList", new { NodeList = parameter }, null, true, 600).ToArray();
        }

        /// <summary>
        /// Получает все идентификаторы узлов сетей, у которых изменится состояние ключевой информации
        /// после добавления нового коллектива
        /// </summary>
        /// <param name="nodeId">Индентификатор узла, который добавил коллектив</param>
        /// <param name="linkObjectId">Индентификатор второго узла, с которым связан новый коллектив</param>
        /// <returns>Массив узловю</returns>
        public IEnumerable<NetworkNode> GetNetworkNodesForKeyInfoStateUpdateWhenCollectiveIsCreated(int? nodeId, int? linkObjectId)
        {
            var nodeIds = unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetNetworkNodeIdsForKeyInfoStateUpdateWhenCollectiveIsCreated] @NodeId= :NodeId, @LinkObjectId = :LinkObjectId")
                .SetParameter("NodeId", nodeId)
                .SetParameter("LinkObjectId", linkObjectId)
                .List<int?>();

            // Value throws if the procedure returns a NULL ID, so every returned row must carry an
            // ID.
            var values = nodeIds.Select(item => item.Value).ToArray();

            return NetworkNodeRepository.GetNetworkNodesByListOfIds(values);
        }

        /// <summary>
        /// Возвращает идентификаторы сетевых узлов, которыми будет управлять Менеджер Сети.
        /// </summary>
        /// <returns>Список идентификаторов сетевых узлов</returns>
        public IEnumerable<int> GetNetworkNodesForPolicyManagerManagedNetworkNodesList()
        {
            var list = unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetPolicyManagerManagedNetworkNodesList]").List<int>();

            return list;
        }

        /// <summary>
        /// Получить сетевые узлы, для которых необходимо выполнить обновление программного обеспечения.
        /// </summary>
        /// <param name="softwareUpdateType">Тип обновления программного обеспечения.</param>
        /// <returns>Список идентификаторов и названий сетевых узлов.</returns>
        public List<NetworkNodeDto> GetNetworkNodesForSoftwareUpdate(SoftwareUpdateType softwareUpdateType)
        {
            // Each SoftwareUpdateType member is expected to carry exactly one
            // SoftwareUpdateTypeBaseAttribute. A member without one makes attributes[0] throw
            // IndexOutOfRangeException.
            var field = softwareUpdateType.GetType().GetField(softwareUpdateType.ToString());
            var attributes = (SoftwareUpdateTypeBaseAttribute[])field.GetCustomAttributes(typeof(SoftwareUpdateTypeBaseAttribute), false);

            var attribute = attributes[0];

            // The group attribute is tested first. Its task groups are expanded to task codes, and
            // ConsiderAllTasks is always false for it.
            if (attribute is SoftwareUpdateTypeGroupAttribute)
            {
                var groupAttribute = (SoftwareUpdateTypeGroupAttribute)attribute;
                return GetNetworkNodesForSoftwareUpdateByStoredProcedure(
                    ConvertAppliedTaskGroupsToApplidTaskCodes(groupAttribute),
                    groupAttribute.IsRegistered,
                    groupAttribute.NetworkNodeType,
                    false);
            }
            
            if (attribute is SoftwareUpdateTypeTaskAttribute)
            {
                var taskAttribute = (SoftwareUpdateTypeTaskAttribute)attribute;
                return GetNetworkNodesForSoftwareUpdateByStoredProcedure(
                    taskAttribute.AppliedTaskNumbers.Cast<int>(),
                    taskAttribute.IsRegistered,
                    taskAttribute.NetworkNodeType,
                    taskAttribute.ConsiderAllTasks);
            }

            // Neither group nor task: no task filter (null) is passed, only registration and node
            // type.
            return GetNetworkNodesForSoftwareUpdateByStoredProcedure(null, attribute.IsRegistered, attribute.NetworkNodeType, false);
        }

        /// <summary>
        /// Получить сетевые узлы, связанные с сетевыми узлами своей сети, в заданном статусе ключевой информации.
        /// </summary>
        /// <param name="networkNodeId">Идентификатор сетевого узла, для которого ведется поиск.</param>
        /// <param name="dictionaryStatusId">Идентификтор статуса словаря.</param>
        /// <returns>Список найденных сетевых узлов.</returns>
        public IEnumerable<NetworkNode> GetNetworkNodesFromOwnNetworkLinkedWithNetworkNode(
            int networkNodeId,
            KeyInformationStatus? dictionaryStatusId)
        {
            // A null status is sent as -1, so the procedure receives an int in every case.
            int statusId = dictionaryStatusId.HasValue ? (int)dictionaryStatusId.Value : -1;

            var nodeIds = unitOfWork
                .CreateSqlQuery("exec [Ncc].[usp_GetNetworkNodesIdsFromOwnNetworkLinkedWithNetworkNode] @NetworkNodeId = :NetworkNodeId, @DictionaryStatusID = :DictionaryStatusID")
                .SetParameter("NetworkNodeId", networkNodeId)
                .SetParameter("DictionaryStatusID", statusId)
                .List<int>();

            return NetworkNodeRepository.GetNetworkNodesByListOfIds(nodeIds);
         }

        /// <summary>
        /// Получить сетевые узлы, связанные с сетевыми узлами своей сети, за исключением заданного статуса ключевой информации.
        /// </summary>
        /// <param name="networkNodeId">Идентификатор сетевого узла, для которого ведется поиск.</param>
        /// <param name="keyStatus">Статус ключевой информации.</param>
        /// <returns>Список найденных сетевых узлов.</returns>
        public IEnumerable<NetworkNode> GetNetworkNodesFromOwnNetworkLinkedWithNetworkNodeExceptKeyStatus(
            int networkNodeId,
            int keyStatus)
        {
            var nodeIds = unitOfWork
                .CreateSqlQuery("exec [Ncc].[usp_GetNetworkNodesIdsFromOwnNetworkLinkedWithNetworkNodeExceptKeyStatus] @NetworkNodeId = :NetworkNodeId, @KeyStatusID = :KeyStatusID")
                .SetParameter("NetworkNodeId", networkNodeId)
                .SetParameter("KeyStatusID", keyStatus)
                .List<int>();

            return NetworkNodeRepository.GetNetworkNodesByListOfIds(nodeIds);
        }

        /// <summary>
        /// Получить сетевые узлы, связанные с сетевыми узлами своей сети коллективом.
        /// </summary>
        /// <param name="collectiveId">Идентификатор коллетива.</param>
        /// <param name="keySetStatusId">Статус комплекта ключевой информации.</param>
        /// <param name="dictionaryStatusId">Статус словаря.</param>
        /// <returns>Список найденных сетевых узлов.</returns>
        public IEnumerable<NetworkNode> GetNetworkNodesFromOwnNetworkOfCollectivesLinkedWithCollective(
            int collectiveId,
            KeyInformationStatus? keySetStatusId,
            KeyInformationStatus? dictionaryStatusId)
        {
            return NetworkNodeRepository.GetNetworkNodesFromOwnNetworkOfCollectivesLinkedWithCollective(
                collectiveId,
                keySetStatusId,
                dictionaryStatusId);
        }

        /// <summary>
        /// Возвращает связь одного узла с другими
        /// </summary>
        /// <param name="node">Первый узел для поиска связи</param>
        /// <param name="linkedNodeId">Второй узел для поиска связи</param>
        /// <returns>Связь между узлами</returns>
        public NetworkNodesLink GetNetworkNodesLinkByLinkedNodeId(NetworkNode node, int linkedNodeId)
        {
            // выбор параметров поиска, Item1 - первый, Item2 - второй
            Tuple<int, int> linkedCoordinatorsIds = linkedNodeId < node.Id ?
                new Tuple<int, int>(linkedNodeId, node.Id) : new Tuple<int, int>(node.Id, linkedNodeId);

            // FirstOrDefault returns null when no link exists between the two nodes.
            return this.Query<NetworkNodesLink>().
                FirstOrDefault(x => x.FirstNetworkNode.Id == linkedCoordinatorsIds.Item1 &&
                x.SecondNetworkNode.Id == linkedCoordinatorsIds.Item2);
        }

        /// <summary>
        /// Получить связи сетевого узла и его First / Second связанных узлов по фильтру в определённых сетях.
        /// </summary>
        /// <param name="networNodeId">Идентификатор сетевого узла</param>
        /// <param name="networkIds">Идентификаторы сетей, в которых изепдится поиск данных</param>
        /// <param name="nameFilter">Строка фильтра для связей по именам сетевых узлов</param>
        /// <param name="pageNumber">Номер страницы</param>
        /// <param name="pageSize">Размер страницы</param>
        /// <returns>Список связей сетевых узлов.</returns>
        public IEnumerable<NetworkNodesLinkDto> GetNetworkNodesLinksByFilter(int networNodeId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize)
        {
            // Network IDs are sent as an [Ncc].[IntArray] table-valued parameter. Paging and name
            // filtering happen in the procedure.
            var parameter = networkIds.ToDataTable().AsTableValuedParameter("[Ncc].[IntArray]");

            var connection = unitOfWork.GetConnection();

            // Parameters are bound by position in the exec text, so their order must match the
            // procedure's signature.
            return connection.Query<NetworkNodesLinkDto>("exec [Ncc].[usp_GetNetworkNodesLinksByFilter] @NetworkList, @NetworkNodeId, @NameFilter, @PageNumber, @PageSize", new { NetworkList = parameter, NetworkNodeId = networNodeId, NameFilter = nameFilter, PageNumber = pageNumber, PageSize = pageSize }).ToList();
        }

        /// <summary>
        /// Получить идентификаторы сетевых узлов, на которых не выполнены пользователи
        /// </summary>
        /// <param name="userIds">коллекция идентификаторов пользователей</param>
        /// <param name="networkNodeIds">коллекция идентификаторов сетевых узлов</param>
        /// <returns>Сетевые узлы без выполненных пользователей</returns>
        public List<int> GetNetworkNodesWhithoutCurrentUsers(List<int> userIds, List<int> networkNodeIds)
        {
            // Both ID lists are sent as [Ncc].[IntArray] table-valued parameters. A null list
            // would fail in ToDataTable before any query runs.
            var usersParameter = userIds.ToDataTable().AsTableValuedParameter("[Ncc].[IntArray]");
            var networkNodeParameter = networkNodeIds.ToDataTable().AsTableValuedParameter("[Ncc].[IntArray]");

            var connection = unitOfWork.GetConnection();

            // The command timeout is 300 seconds, that is 5 minutes.
            return connection.Query<int>("exec [Ncc].[usp_GetNetworkNodesWhithoutCurrentUsers] @UsersId, @NetworkNodesId",
                new { UsersId = usersParameter, NetworkNodesId = networkNodeParameter }, null, true, 300).ToList();
        }

        /// <summary>
        /// Возвращает сетевые узлы, на которых присутствуют задания с определенной группой.
        /// </summary>
        /// <param name="appliedTaskGroup">Группа заданий</param>
        /// <returns>Сетевые узлы</returns>
        public List<NetworkNode> GetNetworkNodesWithAnyTaskInGroupForDictionaryReset(AppliedTaskGroup appliedTaskGroup)
        {
            // These locals are null on purpose. QueryOver uses them only as alias placeholders
            // inside the expressions, and they are never dereferenced.
            NetworkNode node = null;
            AppliedTaskRegistration appliedTaskRegistration = null;
            AppliedTask appliedTask = null;
            Network network = null;
            // The task codes are materialized before the query, so IsIn receives a fixed list.
            var tasks = GetAppliedTaskNumbersByAppliedTaskGroup(appliedTaskGroup).ToList();

            // Only nodes of the own network qualify, and only those whose summary key-info state
            // is not Unknown.
            return unitOfWork.Session.QueryOver(() => node)
                .JoinAlias(x => x.AppliedTaskRegistrations, () => appliedTaskRegistration, JoinType.InnerJoin)
                .JoinAlias(() => appliedTaskRegistration.AppliedTask, () => appliedTask, JoinType.InnerJoin)
                .JoinAlias(x => x.Network, () => network, JoinType.InnerJoin)
                .Where(x => network.IsOwnNetwork)
                .Where(Restrictions.Not(Restrictions.Eq("SummaryKeyInfoState", SummaryKeyInfoState.NotFormed)))
                .Where(() => ((object)appliedTask.Code).IsIn(tasks))
                .TransformUsing(Transformers.DistinctRootEntity)
                .List<NetworkNode>().ToList();
        }

        #endregion

    }
}
