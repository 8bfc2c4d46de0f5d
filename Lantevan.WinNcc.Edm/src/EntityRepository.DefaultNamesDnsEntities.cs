/*
 * Answers read-only lookups for the entity repository: counts, generated default names, DNS
 * servers, forbidden collectives, endpoints, envelopes and generic entity queries. Most methods go
 * through the unit of work's NHibernate session, using raw SQL, stored procedures, criteria,
 * QueryOver or LINQ. A few use Dapper, either over the unit of work's connection or over a
 * connection created just for the call. Generic lookups build a QueryObject or DomainQueryObject
 * and funnel it through GetEntityObjectsByQuery, which delegates to queryProcessor and lets
 * ExceptionHandlerHelper decide whether a failure is rethrown or becomes an empty result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Dapper;

using Unity;

using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm.Connections;
using Lantevan.WinNcc.Edm.NetworkStatistic;
using Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors;
using Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.ServiceLocation;

namespace Lantevan.WinNcc.Edm
{
    public partial class EntityRepository : IEntityRepository, IDisposable
    {
        #region Methods

        /// <summary>
        ///     Возвращает количество САК (клиентов) зарегистрированных в приложенной задаче
        /// </summary>
        /// <param name="appliedTaskId">Идентификатор приложенной задачи</param>
        public int GetCountOfNodesRegisteredInAppliedTask(int appliedTaskId)
        {
            // Dapper binds @AppliedTaskId by matching it to the property of the same name on the
            // anonymous parameter object below.
            const string sqlQuery = "exec [Ncc].[usp_GetCountOfNodesRegisteredInAppliedTask] @AppliedTaskId";

            var param = new {AppliedTaskId = appliedTaskId};

            IEnumerable<int> result = unitOfWork.GetConnection().Query<int>(sqlQuery, param);

            // Yields 0 when the procedure returns no rows.
            return result.FirstOrDefault();
        }

        /// <summary>
        ///     Возвращает количество регистраций в приложенной задаче
        /// </summary>
        /// <param name="appliedTaskId">Идентификатор приложенной задачи</param>
        public int GetCountOfRegistrationInTask(int appliedTaskId)
        {
            // NHibernate binds the named parameter :appliedTaskId, and the SQL passes it on to the
            // procedure's @AppliedTaskId argument.
            const string sqlQuery = @"exec [Ncc].[usp_GetCountOfRegistrationInTask] @AppliedTaskId = :appliedTaskId";

            return unitOfWork.CreateSqlQuery(sqlQuery).SetParameter("appliedTaskId", appliedTaskId).UniqueResult<int>();
        }

        public int GetCountOfRegistredUsers(int networkId)
        {
            // The noexpand hint makes SQL Server read the indexed view's own stored rows instead
            // of expanding the view definition.
            const string sqlQuery = @"select top 1 UsersCount from Ncc.vw_CountOfRegistredUsersForNetwork with (noexpand) where networkId = :networkId";
            // The view's count is read as a 64-bit value and narrowed to int.
            var collectiveCount = (int)unitOfWork.CreateSqlQuery(sqlQuery).SetParameter("networkId", networkId).UniqueResult<long>();
            return collectiveCount;
        }

        /// <summary>
        /// Получить список коллективов получивших CRL
        /// </summary>
        /// <returns>Список коллективов</returns>
        public IList<NetworkNode> GetCrlDistributionList()
        {
            // Fetches the node ids in two steps: first the id list, then an In filter on Id that
            // goes through the generic query path.
            IList<int> ids = unitOfWork.CreateSqlQuery("SELECT [NetworkNodeId] FROM [Kca].[CrlDistributionList]").List<int>();
            var query = new QueryObject(DomainModel.NetworkNode);
            query.Filters.AddProperty("Id", ids, FilterOperator.In);
            return GetEntityObjectsByQuery<NetworkNode>(query).ToList();
        }

        public AppliedTask GetDefaultAppliedTaskByCode(AppliedTaskNumber code)
        {
            IList<AppliedTask> tasks = unitOfWork.CreateCriteria<AppliedTask>()
                .Add(Restrictions.Eq("Code", (int)code))
                .List<AppliedTask>();

            // Single requires exactly one default task among those with this code, and throws when
            // there are none or several.
            return tasks.Single(x => x.IsDefault());
        }

        /// <summary>
        /// Возвращает имя по умолчанию для множества идентификации
        /// </summary>
        /// <param name="defaultName">Имя по умолчанию без разделителя и порядкового номера</param>
        /// <param name="nameSeparator">Разделитель для порядкового номера</param>
        public string GetDefaultNameForDivision(string defaultName, string nameSeparator)
        {
            const string sqlQuery = @"exec [Ncc].[usp_GetDefaultNameForDivision] @DefaultName = :defaultName, @NameSeparator = :nameSeparator";

            // The procedure works out the serial number from the base name and separator; this
            // method only joins the parts.
            var serialNumber = unitOfWork.CreateSqlQuery(sqlQuery)
                                         .SetParameter("defaultName", defaultName)
                                         .SetParameter("nameSeparator", nameSeparator)
                                         .UniqueResult<int>();

            // For example, defaultName "Node", separator "-" and serial 3 give "Node-3".
            return defaultName + nameSeparator + serialNumber;
        }

        public string GetDefaultNameForDnsSegment(string dnsSegmentDefaultName, string defaultSeparator)
        {
            // Collects every segment name that starts with the base name, newest Id first, so the
            // loop below checks the most recently created segments first.
            var existingDnsSegmentNames = unitOfWork.Query<DnsSegment>()
                .Where(x => x.Name.StartsWith(dnsSegmentDefaultName))
                .OrderByDescending(x => x.Id)
                .Select(x => x.Name)
                .ToList();

            // Fallback name with suffix 1, used when no name exists or when no existing name ends
            // in a number.
            string name = string.Format("{0}{1}1", dnsSegmentDefaultName, defaultSeparator);

            if (existingDnsSegmentNames.Count == 0)
            {
                return name;
            }

            // Returns on the first name, by descending Id, whose last separator-delimited part
            // parses as an int, so the result follows the newest numbered segment and not the
            // largest number. Example: base "Seg", separator "_", names "Seg_abc" (Id 15) and
            // "Seg_7" (Id 12): "abc" fails to parse, then "7" yields "Seg_8".
            foreach (string existingDnsSegmentName in existingDnsSegmentNames)
            {
                // RemoveEmptyEntries drops a trailing empty part, so "Seg_" yields "Seg" as its
                // last part, which fails to parse and is skipped.
                var lastNamePart = existingDnsSegmentName.Split(new[] { defaultSeparator }, StringSplitOptions.RemoveEmptyEntries)
                    .Last();
                int nameSuffix;
                if (int.TryParse(lastNamePart, out nameSuffix))
                {
                    return string.Format("{0}{1}{2}", dnsSegmentDefaultName, defaultSeparator, nameSuffix + 1);
                }
            }

            return name;
        }

        /// <summary>
        /// Возвращает имя по умолчанию для группы сети
        /// </summary>
        /// <param name="defaultName">Имя по умолчанию без разделителя и порядкового номера</param>
        /// <param name="nameSeparator">Разделитель для порядкового номера</param>
        public string GetDefaultNameForNetworkGroup(string defaultName, string nameSeparator)
        {
            const string sqlQuery = @"exec [Ncc].[usp_GetDefaultNameForNetworkGroup] @DefaultName = :defaultName, @NameSeparator = :nameSeparator";

            // Same scheme as GetDefaultNameForDivision, but the serial number comes from the
            // network-group procedure.
            var serialNumber = unitOfWork.CreateSqlQuery(sqlQuery)
                                         .SetParameter("defaultName", defaultName)
                                         .SetParameter("nameSeparator", nameSeparator)
                                         .UniqueResult<int>();

            return defaultName + nameSeparator + serialNumber;
        }

        /// <summary>
        /// Возвращает имя по умолчанию для узла сети
        /// </summary>
        /// <param name="defaultName">Имя по умолчанию без разделителя и порядкового номера</param>
        /// <param name="nameSeparator">Разделитель для порядкового номера</param>
        public string GetDefaultNameForNetworkNode(string defaultName, string nameSeparator)
        {
            const string sqlQuery = @"exec [Ncc].[usp_GetDefaultNameForNetworkNode] @DefaultName = :defaultName, @NameSeparator = :nameSeparator";

            // Same scheme, with the serial number from the network-node procedure.
            var serialNumber = unitOfWork.CreateSqlQuery(sqlQuery)
                                         .SetParameter("defaultName", defaultName)
                                         .SetParameter("nameSeparator", nameSeparator)
                                         .UniqueResult<int>();

            return defaultName + nameSeparator + serialNumber;
        }

        /// <summary>
        /// Возвращает имя по умолчанию для контейнера шаблонов
        /// </summary>
        /// <param name="defaultName">Имя по умолчанию без разделителя и порядкового номера</param>
        /// <param name="nameSeparator">Разделитель для порядкового номера</param>
        public string GetDefaultNameForTemplateContainer(string defaultName, string nameSeparator)
        {
            const string sqlQuery = @"exec [Ncc].[usp_GetDefaultNameForTemplateContainer] @DefaultName = :defaultName, @NameSeparator = :nameSeparator";

            // Same scheme, with the serial number from the template-container procedure.
            var serialNumber = unitOfWork.CreateSqlQuery(sqlQuery)
                                         .SetParameter("defaultName", defaultName)
                                         .SetParameter("nameSeparator", nameSeparator)
                                         .UniqueResult<int>();

            return defaultName + nameSeparator + serialNumber;
        }

        /// <summary>
        /// Возвращает имя по умолчанию для пользователя нсд
        /// </summary>
        /// <param name="defaultName">Имя по умолчанию без разделителя и порядкового номера</param>
        /// <param name="nameSeparator">Разделитель для порядкового номера</param>
        public string GetDefaultNameForUser(string defaultName, string nameSeparator)
        {
            const string sqlQuery = @"exec [Ncc].[usp_GetDefaultNameForUser] @DefaultName = :defaultName, @NameSeparator = :nameSeparator";

            // Same scheme, with the serial number from the user procedure.
            var serialNumber = unitOfWork.CreateSqlQuery(sqlQuery)
                                         .SetParameter("defaultName", defaultName)
                                         .SetParameter("nameSeparator", nameSeparator)
                                         .UniqueResult<int>();

            return defaultName + nameSeparator + serialNumber;
        }

        public NetworkGroup GetDefaultNetworkGroup(int id)
        {
            // Selects the group in the given network whose inner identifier equals
            // NetworkIdentifierOfGroupNamedAllNetwork; SingleOrDefault returns null when the
            // network has no such group.
            return unitOfWork.Session.QueryOver<NetworkGroup>()
                .Where(ng => ng.Network.Id == id && ng.InnerNetworkIdentifier == NetworkGroup.NetworkIdentifierOfGroupNamedAllNetwork)
                .Take(1)
                .SingleOrDefault();
        }

        public Dictionary<DictionaryType, int> GetDictionaryTypesForNode(int nodeId)
        {
            const string sqlQuery = "select TypeId, ID from ncc.Dictionary where NetworkNodeID = :NodeId";

            // Each row maps TypeId to ID; ToDictionary throws if the node has two dictionaries of
            // the same type.
            return unitOfWork.CreateSqlQuery(sqlQuery)
                .SetParameter("NodeId", nodeId)
                .List<object[]>()
                .ToDictionary(x => (DictionaryType)x[0], x => (int)x[1]);
        }

        /// <summary>
        /// Получить список объектов, которые требуется удалить
        /// </summary>
        /// <param name="collectiveTypeIdentifier">Идентификатор типа коллектива</param>
        public List<ForbiddenCollective> GetDisabledForbiddenCollectivesByCollectiveType(int collectiveTypeIdentifier)
        {
            // Returns only rows of the given type whose Enabled flag is false.
            return Query<ForbiddenCollective>().Where(x => x.CollectiveTypeIdentifier == collectiveTypeIdentifier && x.Enabled == false).ToList();
        }

        public List<int> GetDivisionIdsOfUserForStatistic(UserInfo user)
        {
            return NetworkStatisticsRepository.GetDivisionsOfUserForStatistic(user);
        }

        /// <summary>
        /// Возвращает имена множества идентификации с указанным номером доверенной сети.
        /// </summary>
        public HashSet<string> GetDivisionNames(int trustedNetworkNumber)
        {
            // Filters on the network's Number, not its Id; the HashSet on the next line drops
            // duplicate names.
            var divisionNames = unitOfWork.Query<Division>().Where(x => x.Network.Number == trustedNetworkNumber).Select(x => x.Name).ToList();
            return new HashSet<string>(divisionNames);
        }

        public IEnumerable<Division> GetDivisionsLinkedUsersInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            // AliasToBean fills Division properties by matching them to the result column names,
            // so the procedure's column aliases must match those property names.
            return unitOfWork
                .CreateSqlQuery(@"exec [Ncc].[usp_GetDivisionsLinkedUsersInOtherNetwork] @FirstNetworkId = :firstNetworkId, @SecondNetworkId = :secondNetworkId")
                .SetParameter("firstNetworkId", firstNetworkId)
                .SetParameter("secondNetworkId", secondNetworkId).SetResultTransformer(Transformers.AliasToBean<Division>())
                .List<Division>();
        }

        public int GetDnsSegmentsCount()
        {
            return Query<DnsSegment>().Count();
        }

        public IEnumerable<NHibernate.DnsAddress> GetDnsServers(string nameFilter, IEnumerable<int> networkIds, IEnumerable<int> dnsWinsAddressIds)
        {
            // Excludes addresses whose Id is in dnsWinsAddressIds and keeps those whose node
            // belongs to one of networkIds. Also drops nodes in a network that is not the own
            // network when they have a registered User and any registered object is disabled or
            // embedded. That last check covers all registered objects, not only users.
            IQueryable<NHibernate.DnsAddress> dnsAddresses = unitOfWork.Query<NHibernate.DnsAddress>().Where(
                x => !dnsWinsAddressIds.Contains(x.Id)
                     && networkIds.Contains(x.NetworkNode.Network.Id)
                     && !(!x.NetworkNode.Network.IsOwnNetwork && x.NetworkNode.RegisteredCollectives.Any(z => z.LinkableNetworkObject is User)
                        && x.NetworkNode.RegisteredCollectives.Select(z => z.LinkableNetworkObject).Any(es => es.DisabledAt.HasValue
                                                                                                             || es.IsEmbedded)));

            // A blank filter leaves the list unfiltered; otherwise a substring match on either the
            // node name or the IP address keeps the entry.
            if (!string.IsNullOrWhiteSpace(nameFilter))
            {
                dnsAddresses = dnsAddresses.Where(x => x.NetworkNode.Name.Contains(nameFilter)
                                                       || x.IpAddress.Contains(nameFilter));
            }

            // Materialises the query so that it runs here and not at the caller.
            return dnsAddresses.ToList();
        }

        public List<int> GetDnsServersWithNoSegments()
        {
            var sqlQuery = unitOfWork.CreateSqlQuery("exec [Ncc].[usp_CheckConflictForDnsSegments]");
            // Returns the procedure's single int column as a list.
            return sqlQuery.List<int>().ToList();
        }

        public List<int> GetDynamicCoordinatorsWithoutAddressesConflicts()
        {
            var sqlQuery = unitOfWork.CreateSqlQuery("exec [Ncc].[usp_CheckConflictsForDynCoordinatorAccessAddresses]");
            return sqlQuery.List<int>().ToList();
        }

        public List<ForbiddenCollective> GetEnabledForbiddenCollectivesByCollectiveType(List<int> collectiveTypeIdentifiers)
        {
            Batcher<int> batcher = new Batcher<int>(collectiveTypeIdentifiers, 500);
            // The lambda filters by whatever identifier list Batcher hands it and keeps only
            // enabled rows.
            return batcher.Query<ForbiddenCollective>(typeIdentifiers => Query<ForbiddenCollective>().Where(x => typeIdentifiers.Contains(x.CollectiveTypeIdentifier) && x.Enabled).ToList());
        }

        public List<int> GetEndpointIdsOnCoordinatorForStatistic(NetworkNodeInfo coordinator)
        {
            return NetworkStatisticsRepository.GetEndpointIdsOnCoordinatorForStatistic(coordinator);
        }

        public List<Endpoint> GetEndpointsForIpAddressServer(Coordinator ipAddressServer)
        {
            // Compares the coordinator as an entity reference inside the LINQ query.
            return Query<Endpoint>().Where(z => z.IPAddressServer == ipAddressServer).ToList();
        }

        public IList<Endpoint> GetEndpointsOnCoordinator(Coordinator coordinator)
        {
            // Joins to Coordinator and matches on its Id, so only coordinator.Id is used, and
            // coordinator must not be null.
            return unitOfWork.Session.QueryOver<Endpoint>()
                .JoinQueryOver<Coordinator>(x => x.Coordinator)
                .Where(w => w.Id == coordinator.Id)
                .List();
        }

        public List<T> GetEntitiesByIdList<T>(IEnumerable<int> idList) where T : EntityKeyObject
        {
            var query = new DomainQueryObject<T>();
            // ToArray enumerates idList once and passes a fixed array to the In filter.
            query.Filters.AddProperty("Id", idList.ToArray(), FilterOperator.In);

            return GetEntityObjectsByQuery(query);
        }

        /// <summary>
        /// Получить объекты по Id сети и внутреннему номеру объекта в сети
        /// </summary>
        /// <param name="networkId">Id сети</param>
        /// <param name="networkObjectNumber">Внутренний номер объекта в сети</param>
        public IEnumerable<T> GetEntityObjectsByNetworkAndInnerNetworkIdentifier<T>(int networkId, int networkObjectNumber) where T : NetworkObject
        {
            // DomainModelMapper2 supplies the domain model that matches T as the query target.
            var query = new QueryObject
                {
                    TargetType = DomainModelMapper2.GetDomainModel<T>()
                };
            // Sets two filters: one on the object's inner number and one on the nested Network.Id
            // path.
            query.Filters["InnerNetworkIdentifier"] = networkObjectNumber;
            query.Filters["Network.Id"] = networkId;

            return GetEntityObjectsByQuery<T>(query);
        }

        /// <summary>
        /// Получить объекты по запросу
        /// </summary>
        /// <param name="query">Запрос</param>
        public IEnumerable<EntityKeyObject> GetEntityObjectsByQuery(QueryObject query)
        {
            try
            {
                return queryProcessor.GetEntityObjects(query);
            }
            catch (Exception ex)
            {
                // HandleException returning true rethrows the original exception with its stack;
                // false swallows it and yields an empty sequence.
                if (ExceptionHandlerHelper.HandleException(ex))
                {
                    throw;
                }
                return Enumerable.Empty<EntityKeyObject>();
            }

        }

        public List<TEntityKeyObject> GetEntityObjectsByQuery<TEntityKeyObject>(DomainQueryObject<TEntityKeyObject> query)
            where TEntityKeyObject : EntityKeyObject
        {
            try
            {
                // Cast is deferred, so ToList inside the try forces it there, and a failed cast
                // also reaches the exception handler.
                return queryProcessor.GetEntityObjects(query).Cast<TEntityKeyObject>().ToList();
            }
            catch (Exception ex)
            {
                if (ExceptionHandlerHelper.HandleException(ex))
                {
                    throw;
                }
                return new List<TEntityKeyObject>();
            }
        }

        public virtual IEnumerable<T> GetEntityObjectsByQuery<T>(QueryObject query) where T : EntityKeyObject
        {
            // Cast runs lazily outside the try of the non-generic overload, so a cast failure
            // surfaces only when the caller enumerates the result.
            return GetEntityObjectsByQuery(query).Cast<T>();
        }

        /// <summary>
        /// Возвращает сведения о транспортном объекте
        /// </summary>
        /// <param name="transportName">Имя транспортного объекта</param>
        public EnvelopInfo GetEnvelopeByTransportName(string transportName)
        {
            EnvelopInfo envelopeInfo;

            // Uses its own connection from the connection factory, independent of the unit of
            // work, and the using block disposes it.
            using (var connection = ServiceLocator.Current.Resolve<ConnectionFactory>().Create())
            {
                connection.Open();

                // READ UNCOMMITTED lets the lookup read without waiting on locks, at the cost of
                // possibly seeing uncommitted rows. Coalesce prefers an envelope linked to a node
                // under this transport name and falls back to an envelope whose own Name matches.
                // ContentTypeId is aliased to ContentType so Dapper can map it.
                const string sqlQuery = @"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED 
                                       BEGIN TRANSACTION 

                                        select e.ID, e.Name, e.ContentTypeId as ContentType
                                        from Ncc.Envelope e
                                        where e.ID = coalesce(
	                                        (select e.ID
	                                        from Ncc.NetworkNode_Envelope ne
	                                        join Ncc.Envelope e on e.ID = ne.EnvelopeId
	                                        where ne.TransportEnvelopeName = @TransportName
	                                        limit 1),
	                                        (select e.ID
	                                        from Ncc.Envelope e
	                                        where e.Name = @TransportName
	                                        limit 1))

                                    COMMIT";

                // SingleOrDefault returns null when no envelope matches and throws if the query
                // yields more than one row.
                envelopeInfo = connection.Query<EnvelopInfo>(sqlQuery, new { TransportName = transportName }).SingleOrDefault();
            }
            return envelopeInfo;
        }

        #endregion
    }
}
