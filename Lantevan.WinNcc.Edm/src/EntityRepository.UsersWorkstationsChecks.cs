using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Stubs.SqlServer;
using System.Linq;
using System.Linq.Expressions;
using Dapper;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NetworkStatistic;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.KcaIntegration;
using Unity;
using NHibernate;
using NHibernate.Linq;
using NHibernate.Transform;
using NHibernate.Type;
using NHibernate.Util;
using Lantevan.WinNcc.Edm.Connections;
using Lantevan.WinNcc.Edm.NHibernate.Repositories;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Locator = Lantevan.WinNcc.ServiceLocation.ServiceLocator;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Репозиторий сущностей.
    /// </summary>
    public partial class EntityRepository : IEntityRepository, IDisposable
    {
        /// <summary>
        /// Возвращает всех пользователей, связанных с указанным пользователем в сети, указанной как доверенная.
        /// </summary>
        /// <param name="userId">
        /// Идентификатор пользователя.
        /// </param>
        /// <param name="trustedNetworkId">
        /// Идентификатор доверенной сети.
        /// </param>
        /// <returns>
        /// Список всех пользователей, связанных с указанным пользователем в сети, указанной как доверенная.
        /// </returns>
        public IEnumerable<UserUserLinkDto> GetUsersLinkedWithUserInOtherNetwork(int userId, int trustedNetworkId)
        {
            IList<object[]> result = unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetUsersLinkedWithUserInOtherNetwork] @UserId = :UserId, @TrustedNetworkId = :NetworkId")
                .SetParameter("UserId", userId)
                .SetParameter("NetworkId", trustedNetworkId)
                .List<object[]>();

            // Columns are read by position. The procedure must return, in this order, the two user
            // ids, the status, the update time, the id and the change stamp, with matching CLR
            // types. Otherwise the casts throw.
            return result.Select(item => new UserUserLinkDto
            {
                FirstLinkedUser = (int)item[0],
                SecondLinkedUser = (int)item[1],
                LinkStatus = (LinkStatus)item[2],
                UpdateDateTime = (DateTime)item[3],
                Id = (int)item[4],
                ChangeStamp = (byte[])item[5]
            }).ToList();
        }

        /// <summary>
        /// Получает пользователей, зарегистрированных в подразделении.
        /// </summary>
        /// <param name="divisionId">Идентификатор подразделения.</param>
        /// <param name="userId">Идентификатор пользователя.</param>
        /// <param name="divisionName">Имя подразделения.</param>
        /// <param name="userName">Имя пользователя.</param>
        /// <param name="pageNumber">Номер страницы.</param>
        /// <param name="pageSize">Размер страницы.</param>
        /// <returns>Пользователи, зарегистрированные в подразделении.</returns>
        public IEnumerable<UserDivisionRegistrationDto> GetUsersRegisteredInDivision(int? divisionId, int? userId, string divisionName, string userName, int pageNumber, int pageSize)
        {
            const string sql = @"
                WITH Users AS
                (
                    SELECT ROW_NUMBER() OVER(ORDER BY r.ID) AS RowNum,
                        r.ID,
                        r.DivisionID,
                        r.UserID,
                        u.Name UserName,
                        d.Name DivisionName
                    FROM Ncc.User_Division_Registration r
                    INNER JOIN Ncc.[User] u ON r.UserID = u.ID
                    INNER JOIN Ncc.Division d ON r.DivisionID = d.ID
                    WHERE (r.UserID = @UserID OR @UserID IS NULL) AND (r.DivisionID = @DivisionID OR @DivisionID IS NULL)
                        AND u.Name LIKE '%' + @UserName + '%' AND d.Name LIKE '%' + @DivisionName + '%'
                )
 
                SELECT ID, DivisionID, UserID, UserName, DivisionName
                FROM Users
                WHERE RowNum BETWEEN @PageNumber * @PageSize + 1 AND (@PageNumber + 1) * @PageSize
                ORDER BY ID";

            // A null userId or divisionId is sent as DBNull, which the query treats as no filter.
            // A null name is sent as an empty string, which matches every name.
            DataTable queryResult = ExecuteDataTable(sql,
            new SqlParameter("UserID", (object)userId ?? DBNull.Value),
            new SqlParameter("DivisionID", (object)divisionId ?? DBNull.Value),
            new SqlParameter("UserName", userName ?? string.Empty),
            new SqlParameter("DivisionName", divisionName ?? string.Empty),
            new SqlParameter("PageNumber", pageNumber),
            new SqlParameter("PageSize", pageSize));

            return queryResult.Rows.Cast<DataRow>().Select(row =>
                new UserDivisionRegistrationDto
                {
                    Id = (int)row["ID"],
                    DivisionId = (int)row["DivisionID"],
                    UserId = (int)row["UserID"],
                    UserName = row["UserName"].ToString(),
                    DivisionName = row["DivisionName"].ToString()
                }).ToArray();
        }

        /// <summary>
        /// Количество пользователей, на узлах сети, зарегистрированных в сети
        /// </summary>
        /// <returns> Количество пользователей</returns>
        public int GetUsersRegistrationsOnNodesCount(int networkId)
        {
            return unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetUsersCollectivesCount] @networkId = :networkId")
                    .SetParameter("networkId", networkId).UniqueResult<int>();
        }

        /// <summary>
        /// Возвращает список пользователей, зарегистрированных на узле.
        /// </summary>
        /// <returns>Список пользователей</returns>
        public IEnumerable<User> GetUsersRegistredOnNodesOnce(string networkNodesId)
        {
            IList<Hashtable> userRows = unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetUsersRegistredOnNodesOnce] @NetworkNodesId = :NetworkNodesId")
                    .SetParameter("NetworkNodesId", networkNodesId)
                    .SetResultTransformer(Transformers.AliasToEntityMap)
                    .List<Hashtable>();

            var users = new List<User>();
            // Each id is loaded in a separate GetById call, so the number of lookups grows with
            // the size of the result.
            foreach (var userRow in userRows)
            {
                var user = UserRepository.GetById((int)userRow["ID"]);
                users.Add(user);
            }

            return users;
        }

        /// <summary>
        /// Возвращает пользователей, имеющих основную регистрацию на указанном узле.
        /// </summary>
        /// <param name="networNodeId">узел</param>
        /// <returns>
        /// Список пользователей которые на указанном узле имеют основную регистрацию. 
        /// </returns>
        public List<User> GetUsersWhichHaveMainCollectiveWithNetworkNode(int networNodeId)
        {
            // Matches users with at least one main collective on the node. Each user appears once,
            // however many such collectives they have.
            return
                Query<User>().Where(u => u.MainCollectivesInternal.Any(mc => mc.NetworkNode.Id == networNodeId)).ToList();
        }

        /// <summary>
        /// Возвращает коллективы пользователей, которым разрешен экспорт.
        /// </summary>
        /// <param name="networkNodeId">Идентификатор сетевого узла.</param>
        /// <param name="trustedNetworkId">Идентификатор сети.</param>
        /// <returns>Коллективы пользователей, которым разрешен экспорт.</returns>
        public IEnumerable<User> GetUsersWithOneNetworkNodeInExport(int networkNodeId, int trustedNetworkId)
        {
            return UserRepository.GetUsersWithOneNetworkNodeInExport(networkNodeId, trustedNetworkId);
        }

        /// <summary>
        /// Получает IP адреса WINS серверов.
        /// </summary>
        /// <param name="nameFilter">Строка поиска.</param>
        /// <param name="networkIds">Идентификаторы сетей.</param>
        /// <param name="dnsWinsAddressIds">Игнорируемые адреса записей.</param>
        /// <returns>ID узлов+IP адреса WINS серверов</returns>
        public IEnumerable<Lantevan.WinNcc.Edm.NHibernate.WinsAddress> GetWinsServers(string nameFilter, IEnumerable<int> networkIds, IEnumerable<int> dnsWinsAddressIds)
        {
            var query = unitOfWork
                .Query<Lantevan.WinNcc.Edm.NHibernate.WinsAddress>()
                .Where(x => !dnsWinsAddressIds.Contains(x.Id))
                .Where(x => networkIds.Contains(x.NetworkNode.Network.Id));

            // A null or whitespace filter adds no name or IP condition. Otherwise the node name or
            // the IP address must contain the text.
            if (!string.IsNullOrWhiteSpace(nameFilter))
            {
                query = query.Where(x => x.NetworkNode.Name.Contains(nameFilter) || x.IpAddress.Contains(nameFilter));
            }

            // Keeps WINS addresses from the own network. It also keeps those from other networks
            // whose node has at least one collective registered to a User.
            return query
                .Where(x => !(!x.NetworkNode.Network.IsOwnNetwork &&
                              !x.NetworkNode.RegisteredCollectives.Any(z => z.LinkableNetworkObject is User))).ToList();
        }

        /// <summary>
        /// Возвращает рабочую станцию, зарегистрированную на конкретном узле сети (номер которой указан),
        /// номер коллектива которой совпадает с указанным номером.
        /// </summary>
        /// <param name="coordinator">Координатор сети, на который устанавливается рабочая станция.</param>
        /// <param name="numberOnCoordinator">Номер рабочей станции, который необходимо проверить на вхождение в список коллектива.</param>
        /// <returns>
        /// Рабочая станция, зарегистрированная на конкретном узле сети (номер которой указан)
        /// или null если узел регистрации отсутствует или номер не вошел в список коллектива этого узла.
        /// </returns>
        public Workstation GetWorkstationByCoordinatorAndNumberOnCoordinator(Coordinator coordinator,
            int numberOnCoordinator)
        {
            // Take(1) limits the query to one row, so SingleOrDefault returns null when nothing
            // matches instead of throwing on duplicates.
            return unitOfWork
                .Session
                .QueryOver<Workstation>()
                .Where(x => x.NumberOnCoordinator == numberOnCoordinator && x.Coordinator.Id == coordinator.Id)
                .Take(1)
                .SingleOrDefault();
        }

        /// <summary>
        /// Получает рабочие станции для правила фильтрации RPL-DELETE.
        /// </summary>
        /// <param name="userId">Идентификатор пользователя.</param>
        /// <returns>Рабочие станции.</returns>
        public IEnumerable<int> GetWorkstationIdsByUserForRplDelete(int userId)
        {
            return unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetWorkstationIdsByUserForRplDelete] @UserId = :UserId")
                .SetParameter("UserId", userId)
                .List<int>();
        }

        /// <summary>
        /// Возвращает рабочие станции на этом координаторе для сбора статистики
        /// </summary>
        public List<int> GetWorkstationIdsOnCoordinatorForStatistic(NetworkNodeInfo coordinator)
        {
            return NetworkStatisticsRepository.GetWorkstationIdsOnCoordinatorForStatistic(coordinator);
        }

        /// <summary>
        /// Выбирает все станции сети, IP Address-сервером которых является указанный координатор
        /// </summary>
        public List<Workstation> GetWorkstationsForIpAddressServer(Coordinator ipAddressServer)
        {
            // The coordinator is compared as an entity reference, so the ORM matches on its
            // identifier.
            return Query<Workstation>().Where(w => w.IPAddressServer == ipAddressServer).ToList();
        }

        /// <summary>
        /// Получает рабочие станции, зарегистрированные на узлах сети, связанных с другой сетью.
        /// </summary>
        /// <param name="firstNetworkId">Идентификатор первой сети.</param>
        /// <param name="secondNetworkId">Идентификатор второй сети.</param>
        /// <returns>Рабочие станции, зарегистрированные на узлах сети, связанных с другой сетью.</returns>
        public List<WorkstationDto> GetWorkstationsLinkedWithNodesInOtherNetwork(
            int firstNetworkId,
            int secondNetworkId)
        {
            return unitOfWork.GetConnection().Query<WorkstationDto>(
                "exec [Ncc].[usp_GetWorkstationsLinkedWithNodesInOtherNetwork] @FirstNetworkId, @SecondNetworkId",
                new
                {
                    FirstNetworkId = firstNetworkId,
                    SecondNetworkId = secondNetworkId
                }).ToList();
        }

        /// <summary>
        /// Возвращает рабочие станции, зарегистрированные на указанном координаторе.
        /// </summary>
        /// <param name="coordinator">Координатор.</param>
        /// <returns>Рабочие станции координатора.</returns>
        public IList<Workstation> GetWorkstationsOnCoordinator(Coordinator coordinator)
        {
            return unitOfWork
                .Session
                .QueryOver<Workstation>()
                .JoinQueryOver(x => x.Coordinator)
                .Where(w => w.Id == coordinator.Id)
                .List();
        }

        /// <summary>
        /// Определяет, есть ли у указанной сети последний процесс обработки входящих пакетов,
        /// в результате которого были созданы записи DirectoriesConflicts
        /// </summary>
        /// <param name="networkNumber">Номер сети</param>
        /// <returns>да / нет</returns>
        public bool HasLastProcessImport(int networkNumber)
        {
            var hasLastProcess = unitOfWork.CreateSqlQuery("exec [Ncc].[usp_HasLastProcessImport] @NetworkNumber = :NetworkNumber")
                .SetParameter("NetworkNumber", networkNumber)
                .UniqueResult<int?>();

            // A missing result counts as false. Any nonzero value counts as true.
            return hasLastProcess != null && Convert.ToBoolean(hasLastProcess);
        }

        /// <summary>
        /// Определить, есть ли у выбранного узла зарегистрированный пользователь
        /// </summary>
        /// <param name="networkNodeId">Узел сети</param>
        /// <returns>Есть ли у узла пользователь</returns>
        public bool HasNodeRegisteredUser(int networkNodeId)
        {
            const string SqlCommand = "exec [Ncc].[usp_HasNodeRegisteredUser] @NetworkNodeId = :NetworkNodeId";

            var hasUserRegistration = unitOfWork.CreateSqlQuery(SqlCommand)
                .SetParameter("NetworkNodeId", networkNodeId)
                .UniqueResult<bool>();

            return hasUserRegistration;
        }

        /// <summary>
        /// Определяет, есть ли на доверенных узлах пользователи, не связанные с пользователями указанного узла
        /// </summary>
        /// <param name="networkNodeId">Узел сети</param>
        /// <param name="trustedNetworkNodeIds">Доверенные узлы сети</param>
        /// <returns>есть ли на доверенных узлах пользователи без связей с пользователями указанного узла</returns>
        public bool HasNoUserLinksWithAnyOfTrustedNodes(int networkNodeId, IEnumerable<int> trustedNetworkNodeIds)
        {
            // Returns true as soon as one user on a trusted node has no link, in either direction,
            // to any user registered on nodeId. TOP 1 stops at the first such user, so only the
            // presence of a row matters.
            const string Sql = "SELECT TOP 1 * FROM Ncc.[User] trustedUser "
                + "JOIN ncc.Collective c ON c.LinkableNetworkObjectID = trustedUser.ID "
                + "JOIN :trustedNodes trustedNodes ON c.NetworkNodeID = trustedNodes.ID "
                + "WHERE NOT EXISTS(SELECT * FROM Ncc.User_User_Link uul "
                + "JOIN ncc.Collective c  ON c.LinkableNetworkObjectID = uul.User2ID AND trustedUser.Id = uul.User1ID AND c.NetworkNodeID = :nodeId "
                + "UNION "
                + "SELECT * FROM Ncc.User_User_Link uul "
                + "JOIN ncc.Collective c  ON c.LinkableNetworkObjectID = uul.User1ID AND trustedUser.Id = uul.User2ID AND c.NetworkNodeID = :nodeId)";

            var unlinkedTrustedUser = unitOfWork.CreateSqlQuery(Sql)
                .SetParameter("nodeId", networkNodeId)
                .SetParameterStructuredId("trustedNodes", GetDataTableForIdArray(trustedNetworkNodeIds.Distinct()))
                .UniqueResult();

            // UniqueResult gives null when the query returns no row, so a null result here means
            // every trusted user is linked.
            return unlinkedTrustedUser != null;
        }

        /// <summary>
        /// Генерирует команду insert для таблицы "Общие справочники"
        /// </summary>
        /// <param name="commonDicDictionary">доменный объект "Общие справочники"</param>
        public void InsertCommonDictionary(CommonNetworkDictionary commonDicDictionary)
        {
            unitOfWork.CreateSqlQuery(@"insert into [Ncc].[CommonDictionary] 
                                        (ID, Content, TypeId, Time, Imito) 
                                        values (:Id, :Content, :DictionaryType, :Time, :Imito)")
                                    .SetParameter("Id", commonDicDictionary.Id)
                                    .SetParameter("Content", commonDicDictionary.Content, TypeFactory.GetBinaryType(commonDicDictionary.Content.Length))
                                    .SetParameter("DictionaryType", commonDicDictionary.DictionaryType)
                                    .SetParameter("Time", commonDicDictionary.Time)
                                    .SetParameter("Imito", commonDicDictionary.Imito).ExecuteUpdate();
        }

        /// <summary>
        /// Проверяет, существует ли межсерверный канал между указанными координаторами.
        /// </summary>
        /// <param name="firstCoordinatorId">Идентификатор первого координатора.</param>
        /// <param name="secondCoordinatorId">Идентификатор второго координатора.</param>
        /// <returns>True, если межсерверный канал между указанными координаторами существует.</returns>
        public bool InterserverChannelExists(int firstCoordinatorId, int secondCoordinatorId)
        {
            var coordinator1Id = firstCoordinatorId;
            var coordinator2Id = secondCoordinatorId;

            // Channels are looked up with the smaller id in Coordinator1ID and the larger in
            // Coordinator2ID, so the arguments are swapped if needed. For example, (7, 3) is
            // queried as Coordinator1ID = 3 and Coordinator2ID = 7. Without the swap, a channel
            // stored as (3, 7) would not be found for the call (7, 3).
            if (firstCoordinatorId > secondCoordinatorId)
            {
                coordinator1Id = secondCoordinatorId;
                coordinator2Id = firstCoordinatorId;
            }

            // Запрос для определения есть ли какие-либо записи в указанной таблице
            // https://stackoverflow.com/questions/3271580/checking-for-empty-result-set-in-t-sql-without-count
            const string query = @"SELECT CASE WHEN EXISTS (SELECT 
                    1
                FROM
                    Ncc.InterserverChannel channel
                WHERE
                    channel.Coordinator1ID = :Coordinator1Id AND channel.Coordinator2ID = :Coordinator2Id)
                THEN 1 ELSE 0 END";

            var queryResult = unitOfWork
                .CreateSqlQuery(query)
                .SetParameter("Coordinator1Id", coordinator1Id)
                .SetParameter("Coordinator2Id", coordinator2Id)
                .UniqueResult<int>();

            if (queryResult == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Определяет, существуют ли конфликты блокирующих справочников для сетевого объекта
        /// </summary>
        /// <param name="networkObject">Сетевой объект</param>
        /// <returns>Существуют ли блокирующие конфликты</returns>
        public bool IsBlockingDirectoriesConflictsExisting(NetworkObject networkObject)
        {
            // Any conflict whose severity is anything other than None counts as blocking.
            return GetConflictsInternal(networkObject).Any(x => x.ConflictType.ConflictSeverity != ConflictSeverity.None);
        }

        /// <summary>
        /// Определяет, является ли запрос отклоненным в КЦА.
        /// </summary>
        public bool IsCertificateRejectedInKCA(int requestId)
        {
            const string sql = @"select s.Id from Kca.CertificateRequest cr
         join Kca.CertificateRequestStatus s on cr.[Status] = s.ID
         where cr.Id = @RequestId";

            var connection = this.unitOfWork.GetConnection();
            var requestStatus = connection.Query<int?>(sql, new { RequestId = requestId }).FirstOrDefault();

            // A request with no status row, or with an unknown request id, is reported as not
            // rejected.
            if (requestStatus != null)
            {
                return requestStatus == (int)RplKcaStatus.Rejected;
            }

            return false;
        }

        /// <summary>
        /// Проверяет, была ли регистрация на проверяемом узле в предыдущием списке.
        /// </summary>
        /// <param name="coordinatorId">Идентификатор координатора.</param>
        /// <returns>True - если регистрация для узла коодинатора была в предыдущем списке.</returns>
        public bool IsCoordinatorInPreviousList(int coordinatorId)
        {
            const string Sql = "EXEC [Ncc].[usp_IsCoordinatorInPreviousList] @CoordinatorId = :CoordinatorId";
            var isCoordinatorInPreviousList = unitOfWork.CreateSqlQuery(Sql)
                .SetParameter("CoordinatorId", coordinatorId)
                .UniqueResult<bool>();

            return isCoordinatorInPreviousList;
        }

        /// <summary>
        /// Определяет, есть ли в других DNS-сегментах зона с именем, пересекающимся с именем указанной
        /// </summary>
        /// <param name="selfSegmentId">Идентификатор сегмента текущей зоны</param>
        /// <param name="zoneName">Имя DNS-зоны</param>
        /// <returns>Есть ли DNS-зоны с пересекающимся именем, в других DNS-сегментах</returns>
        public bool IsDnsZoneIntersectsWithZoneInOtherSegments(int selfSegmentId, string zoneName)
        {
            // A zone intersects when one name is a subdomain of the other, or when the names are
            // equal. For example, "a.corp" intersects "corp" through the '%.'+Name pattern. Zones
            // in the caller's own segment are excluded.
            const string SqlCommand = @"select z.Id from Ncc.DnsZone z where z.[DnsSegmentID] <> :selfSegmentId and (:zoneName like '%.'+z.[Name] or z.[Name] like '%.' + :zoneName or z.[Name] = :zoneName)";

            var ids = unitOfWork.CreateSqlQuery(SqlCommand)
                .SetParameter("selfSegmentId", selfSegmentId)
                .SetParameter("zoneName", zoneName)
                .List<int>();

            return ids.Any();
        }

        /// <summary>
        /// Определить, является ли указанный конверт последним конвертом данного контент-типа для узла с данным идентификатором внутренней сети
        /// </summary>
        /// <param name="id">Идентификатор конверта</param>
        /// <param name="contentType">контент-тип</param>
        /// <param name="innerNetworkIdentifier">идентификатор внутренней сети</param>
        /// <returns>Является ли конверт последним</returns>
        public bool IsEnvelopeLast(int id, EnvelopeContentType contentType, int innerNetworkIdentifier)
        {
            int networkNodeEnvelopeId;

            // This uses its own connection from the factory rather than the unit of work's
            // session, and disposes it when done.
            using (var connection = Locator.Current.Resolve<ConnectionFactory>().Create())
            {
                connection.Open();

                // The read runs under READ UNCOMMITTED, so it can see envelope rows from other
                // transactions that have not committed yet. The subquery picks the highest
                // EnvelopeId of the given content type for the node. The row matches only when
                // that latest id is the requested one.
                const string SqlCommand = @"
SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED 
                                    BEGIN TRANSACTION 
 
select nne.ID
from [Ncc].[NetworkNode_Envelope] nne
inner join [Ncc].[NetworkNode] nn ON nn.ID = nne.NetworkNodeId
where nne.EnvelopeId = @EnvelopeId 
    and nn.InnerNetworkIdentifier = @InnerNetworkIdentifier 
    and nne.EnvelopeId = (
        select top(1) nne2.EnvelopeId 
        from [Ncc].[NetworkNode_Envelope] nne2
        inner join Ncc.Envelope e2 on e2.ID = nne2.EnvelopeId
        where nne2.NetworkNodeId = nn.ID
            and e2.ContentTypeId = @ContentType
        order by nne2.EnvelopeId desc
    )
 
                                    COMMIT";
                // The content type is sent as its integer value, because ContentTypeId is compared
                // as a number.
                var parameters = new { EnvelopeId = id, InnerNetworkIdentifier = innerNetworkIdentifier, ContentType = (int)contentType };

                // SingleOrDefault returns 0 when no row matches and throws when more than one row
                // matches. The check below relies on real ids being positive.
                networkNodeEnvelopeId = connection.Query<int>(SqlCommand, parameters).SingleOrDefault();
            }

            return networkNodeEnvelopeId > 0;
        }

        /// <summary>
        /// Возвращает значение, указывающее, находится ли сущность в загруженном состоянии.
        /// </summary>
        /// <param name="entity">Сущность</param>
        /// <returns>Значение, указывающее, находится ли сущность в загруженном состоянии</returns>
        public bool IsLoaded(object entity)
        {
            return NHibernateUtil.IsInitialized(entity);
        }

        /// <summary>
        /// Проверяет, зарегистрирован ли узел сети в выбранном задании по рассылке
        /// </summary>
        ///  <param name="networkNodeId">идентификатор узла сети</param>
        ///  <param name="appliedTaskGroupId">идентификатор задания по рассылке</param>
        /// <returns>да / нет</returns>
        public bool IsNetworkNodeRegisteredInAppliedTaskGroup(int networkNodeId, int appliedTaskGroupId)
        {
            const string SqlCommand = @"exec [Ncc].[usp_IsNetworkNodeRegisteredInAppliedTaskGroup] @NetworkNodeID = :networkNodeID, 
                                        @AppliedTaskGroupID = :appliedTaskGroupID";

            var isRegistered = unitOfWork.CreateSqlQuery(SqlCommand)
                .SetParameter("networkNodeID", networkNodeId)
                .SetParameter("appliedTaskGroupID", appliedTaskGroupId)
                .UniqueResult<bool>();

            return isRegistered;
        }

        /// <summary>
        /// Получение значения, определяющего, доверенные ли данные сетевые узлы
        /// </summary>
        /// <param name="firstNode">Первый узел</param>
        /// <param name="secondNode">Второй узел</param>
        /// <returns>Доверенные ли данные сетевые узлы</returns>
        public bool IsNetworkNodesLinked(NetworkNode firstNode, NetworkNode secondNode)
        {
            return NetworkNodeRepository.IsNetworkNodesLinked(firstNode, secondNode);
        }
    }
}
