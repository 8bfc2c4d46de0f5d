using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.Extensions;
using Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors;
using Lantevan.WinNcc.Edm.NHibernate.Repositories;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.Edm.NetworkStatistic;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.Exceptions;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using NHibernate.Transform;

#pragma warning disable 1591

namespace Lantevan.WinNcc.Edm
{
    public partial class EntityRepository : IEntityRepository, IDisposable
    {
        /// <summary>
        ///     Возвращает статистику по подразделениям
        /// </summary>
        /// <returns>Список информации по подразделениям</returns>
        public List<DivisionInfo> GetAllDivisionsInOwnNetworkForStatistic()
        {
            return NetworkStatisticsRepository.GetAllDivisionsInOwnNetworkForStatistic();
        }

        /// <summary>
        ///     Возвращает статистику по конечным точкам
        /// </summary>
        /// <returns>Список информации по конечным точкам</returns>
        public List<NetworkNodeInfo> GetAllEndpointsInOwnNetworkForStatistic()
        {
            return NetworkStatisticsRepository.GetAllEndpointsInOwnNetworkForStatistic();
        }

        public List<License> GetAllLicenses()
        {
            return GetAll<License>();
        }

        /// <summary>
        ///     Возвращает статистику по пользователям
        /// </summary>
        /// <returns>Список информации по пользователям</returns>
        public List<UserInfo> GetAllUsersInOwnNetworkForStatistic()
        {
            return NetworkStatisticsRepository.GetAllUsersInOwnNetworkForStatistic();
        }

        /// <summary>
        ///     Возвращает статистику по автоматизированным рабочим местам
        /// </summary>
        /// <returns>Список информации по автоматизированным рабочим местам</returns>
        public List<NetworkNodeInfo> GetAllWorkstationsInOwnNetworkForStatistic()
        {
            return NetworkStatisticsRepository.GetAllWorkstationsInOwnNetworkForStatistic();
        }

        /// <summary>
        ///     Получает кол-во дополнительных свойств сети
        /// </summary>
        /// <param name="propertyName">Имя свойства регистрации прикладной задачи</param>
        /// <param name="networkNumber">Номер сети</param>
        /// <param name="ignoredNode">Узел, свойства которого не учитываются</param>
        /// <returns>Сумма значений свойства</returns>
        public int GetAmountOfAdditionalProperties(AppliedTaskRegistrationPropertyName propertyName, 
            int networkNumber, NetworkNode ignoredNode)
        {
            // NetworkNode.Id может быть -1, что не является допустимым значением для EF (валится ошибка) 
            // так как IgnoredNode может быть не сохранен
            int nodeId = -1;
            if (ignoredNode != null)
            {
                // An unsaved node keeps the sentinel -1, which no stored row is assumed to carry,
                // so the filter then excludes nothing.
                nodeId = ignoredNode.Id;
            }

            try
            {
                // The Id is copied into a local before the query so the expression never
                // dereferences a null ignoredNode. NetworkNumber is compared here, not the
                // network's Id.
                var result = unitOfWork.Query<AppliedTaskRegistrationProperty>().Where(x => x.Name == propertyName
                    && x.AppliedTaskRegistration.NetworkNode.NetworkNumber == networkNumber
                    && x.AppliedTaskRegistration.NetworkNode.Id != nodeId)
                    .ToList();

                // Each matching property's Value is parsed with int.Parse, so a null or
                // non-numeric value throws and is rethrown as DataStorageException. An empty match
                // sums to 0; values 3, 5 and 2 give 10.
                return result.Sum(item => int.Parse(item.Value));
            }
            catch (Exception exception)
            {
                // The error is logged before wrapping, so the caller receives only the resource
                // message with the original exception as its inner exception.
                WinNccLogger.WriteError(exception, "DomainLogic");
                throw new DataStorageException(Resources.ErrorOnGettingSumOfValuesOfAttributeRegistrationOnAllNodes, exception);
            }
        }

        /// <summary>
        ///     Подсчитывает кол-во связей в сети обычного координатора с сетями обычных координаторов
        /// </summary>
        /// <param name="firstNetworkId">ID сети первого координатора</param>
        /// <param name="secondNetworkId">ID сети второго координатора</param>
        /// <returns>Количество связей обычного координатора с сетями обычных координаторов</returns>
        public int GetAmountOfCoordinatorLinksWithCoordinatorsInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            // Parameters are bound by name, so the order of the procedure's arguments does not
            // matter here. UniqueResult expects exactly one scalar row.
            return
                unitOfWork.CreateSqlQuery(
                    "exec [Ncc].usp_GetAmountOfCoordinatorLinksWithCoordinatorsInOtherNetwork " +
                    "@FirstNetworkId=:FirstNetworkId, @SecondNetworkId=:SecondNetworkId")
                    .SetParameter("FirstNetworkId", firstNetworkId)
                    .SetParameter("SecondNetworkId", secondNetworkId)
                    .UniqueResult<int>();
        }

        /// <summary>
        ///     Подсчитывает кол-во связей в сети подразделений с пользователями
        /// </summary>
        /// <param name="firstNetworkId">ID сети первого подразделения</param>
        /// <param name="secondNetworkId">ID сети второго подразделения</param>
        /// <returns>Количество связей подразделений с пользователями</returns>
        public int GetAmountOfDivisionLinksWithUsersInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            return
                unitOfWork.CreateSqlQuery(
                    "exec [Ncc].usp_GetAmountOfDivisionLinksWithUsersInOtherNetwork " +
                    "@FirstNetworkId=:FirstNetworkId, @SecondNetworkId=:SecondNetworkId")
                    .SetParameter("FirstNetworkId", firstNetworkId)
                    .SetParameter("SecondNetworkId", secondNetworkId)
                    .UniqueResult<int>();
        }

        /// <summary>
        ///     Получает количество объектов соответствующих сетям узлов,
        ///     в которых выполняется экспорт по ID конкретной сети
        /// </summary>
        /// <param name="networkId">ID сети</param>
        /// <returns>Количество объектов</returns>
        public IEnumerable<int> GetAmountOfExportedObjectsForNetwork(int networkId)
        {
            // One count is returned per row the procedure yields, and the result may be empty.
            return
                unitOfWork.CreateSqlQuery(
                    "exec [Ncc].[usp_GetAmountOfExportedObjectsForNetwork] @networkId = :networkId")
                    .SetParameter("networkId", networkId)
                    .List<int>();
        }

        /// <summary>
        ///     получает кол-во узлов в сети
        /// </summary>
        public int GetAmountOfNetworkNodesByNetwork(int networkId)
        {
            // Nodes are matched to a network through the shared NetworkObject ID, so only nodes
            // that have a NetworkObject row are counted.
            return
                unitOfWork.CreateSqlQuery(@"
SELECT COUNT(1) 
FROM Ncc.NetworkNode nn 
JOIN Ncc.NetworkObject nObj ON nObj.ID = nn.ID 
WHERE nObj.NetworkID = :NetworkID")
                    .SetParameter("NetworkID", networkId)
                    .UniqueResult<int>();
        }

        /// <summary>
        ///     Подсчитывает кол-во связей в сети узла с узлами
        /// </summary>
        /// <param name="firstNetworkId">ID сети первого узла</param>
        /// <param name="secondNetworkId">ID сети второго узла</param>
        /// <returns>Количество связей узлов с узлами</returns>
        public int GetAmountOfNodeLinksWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            return
                unitOfWork.CreateSqlQuery(
                    "exec [Ncc].usp_GetAmountOfNodeLinksWithNodesInOtherNetwork " +
                    "@FirstNetworkId=:FirstNetworkId, @SecondNetworkId=:SecondNetworkId")
                    .SetParameter("FirstNetworkId", firstNetworkId)
                    .SetParameter("SecondNetworkId", secondNetworkId)
                    .UniqueResult<int>();
        }

        /// <summary>
        /// Получает количетсов туннелей
        /// </summary>
        public int GetAmountOfNotFixedTunnels()
        {
            const string Query = "exec [Ncc].[usp_GetAmountOfNotFixedTunnels]";

            return unitOfWork.CreateSqlQuery(Query).UniqueResult<int>();
        }

        /// <summary>
        /// Возвращает количество объектов по запросу
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <returns>Количество объектов</returns>
        public int GetAmountOfObjectsByQuery(QueryObject query)
        {
            try
            {
                return queryProcessor.GetAmountOfObjects(query);
            }
            catch (Exception exception)
            {
                // When the handler reports that the exception must propagate, it is rethrown with
                // its stack intact. Otherwise callers get -1, which they must tell apart from a
                // real count of 0.
                if (ExceptionHandlerHelper.HandleException(exception))
                {
                    throw;
                }
                // -1 is never a valid count, so callers treat it as "could not be counted".
                return -1;
            }
        }

        /// <summary>
        /// Возвращает количество шаблонов, которые имеют совпадение по имени
        /// Если шаблон с таким именем уже был сохранен (его идентификатор совпадает с данным идентификатором),
        /// такие шаблоны в запрос не входят
        /// </summary>
        /// <param name="name">Имя шаблона</param>
        /// <param name="currentId">Идентификатор шаблона</param>
        /// <returns>Количество шаблонов с аналогичным именем</returns>
        public int GetAmountOfTemplatesByName(string name, int currentId)
        {
            return TemplateRepository.GetAmountOfTemplatesByName(name, currentId);
        }

        /// <summary>
        ///     Подсчитывает кол-во связей в сети пользователей с пользователями и подразделениями
        /// </summary>
        /// <param name="firstNetworkId">ID сети первого пользователя</param>
        /// <param name="secondNetworkId">ID сети второго пользователя</param>
        /// <returns>Количество связей пользователей с пользователями и подразделениями</returns>
        public int GetAmountOfUserLinksWithUsersAndDivisionsInOtherNetworks(
            int firstNetworkId, int secondNetworkId)
        {
            return
                unitOfWork.CreateSqlQuery(
                    "exec [Ncc].usp_GetAmountOfUserLinksWithUsersAndDivisionsInOtherNetworks " +
                    "@FirstNetworkId=:FirstNetworkId, @SecondNetworkId=:SecondNetworkId")
                    .SetParameter("FirstNetworkId", firstNetworkId)
                    .SetParameter("SecondNetworkId", secondNetworkId)
                    .UniqueResult<int>();
        }

        /// <summary>
        ///     Получает количеств Пользователей по идентификатору сети
        /// </summary>
        public int GetAmountOfUsersByNetwork(int networkId)
        {
            // Users are joined to NetworkObject on the shared ID, in the same way as nodes are.
            return unitOfWork.CreateSqlQuery(@"
SELECT COUNT(1)
FROM Ncc.[User] u 
JOIN Ncc.NetworkObject nObj ON nObj.ID = u.ID
WHERE nObj.NetworkID = :NetworkID").SetParameter("NetworkID", networkId).UniqueResult<int>();
        }

        /// <summary>
        ///     Подсчитывает кол-во связей в сети АРМ с другими АРМ в другой сети
        /// </summary>
        /// <param name="firstNetworkId">ID сети первого АРМ</param>
        /// <param name="secondNetworkId">ID сети второго АРМ</param>
        /// <returns>Количество связей АРМ с другими АРМ в другой сети</returns>
        public int GetAmountOfWorkstationLinksWithWorkstationsInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            return
                unitOfWork.CreateSqlQuery(
                    "exec [Ncc].usp_GetAmountOfWorkstationLinksWithWorkstationsInOtherNetwork " +
                    "@FirstNetworkId=:FirstNetworkId, @SecondNetworkId=:SecondNetworkId")
                    .SetParameter("FirstNetworkId", firstNetworkId)
                    .SetParameter("SecondNetworkId", secondNetworkId)
                    .UniqueResult<int>();
        }

        /// <summary>
        /// Получить список групп задач которым принадлежит код прикладной задачи
        /// </summary>
        public IEnumerable<AppliedTaskGroup> GetAppliedTaskGroupByAppliedTaskCode(int appliedTaskCode)
        {
            // ToArray materialises the result so the caller does not hold the session's list.
            return unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetAppliedTaskGroupByAppliedTaskCode] @AppliedTaskCode = :AppliedTaskCode")
                .SetParameter("AppliedTaskCode", appliedTaskCode)
                .List<AppliedTaskGroup>()
                .ToArray();
        }

        /// <summary>
        ///     Получает номера прикладных задач, которыми может управлять пользователь, имеющий привелегии
        ///     в группе указанного типа
        /// </summary>
        /// <param name="appliedTaskGroup">Группа прикладных задач</param>
        /// <returns>Номера прикладных задач</returns>
        public IEnumerable<AppliedTaskNumber> GetAppliedTaskNumbersByAppliedTaskGroup(AppliedTaskGroup appliedTaskGroup)
        {
            // The check and the add are separate steps, so two threads missing the same group at
            // once may both run the procedure. TryAdd keeps the first set and discards the second,
            // and the read below returns whichever set was stored.
            if (!AppliedTaskGroupCache.ContainsKey(appliedTaskGroup))
            {
                var query = unitOfWork.CreateSqlQuery(
                    "exec [Ncc].[usp_GetAppliedTaskCodesByGroupId] @AppliedTaskGroupID =:AppliedTaskGroupID")
                    .SetParameter("AppliedTaskGroupID", (int)appliedTaskGroup);

                // Entries are never removed here, so later changes to group membership in the
                // database are not seen through this cache. Duplicate codes from the procedure
                // collapse into one entry of the set.
                AppliedTaskGroupCache.TryAdd(appliedTaskGroup, new HashSet<AppliedTaskNumber>(query.List<AppliedTaskNumber>()));
            }

            // The cached HashSet itself is returned, so a caller that casts and modifies it
            // changes what every later caller sees.
            return AppliedTaskGroupCache[appliedTaskGroup];
        }

        /// <summary>
        /// Получить регистрацию конкректного типа для конкретной прикладной задачи
        /// </summary>
        public AppliedTaskRegistration GetAppliedTaskRegistration(int networkNodeId, int appliedTaskId)
        {
            var query = unitOfWork.CreateCriteria<AppliedTaskRegistration>()
                .CreateAlias("NetworkNode", "node")
                .CreateAlias("AppliedTask", "task")
                .Add(Restrictions.Eq("node.Id", networkNodeId))
                .Add(Restrictions.Eq("task.Id", appliedTaskId));

            // UniqueResult throws if more than one registration exists for the node and task pair.
            // It returns null if there is none.
            return query.UniqueResult<AppliedTaskRegistration>();
        }

        /// <summary>
        /// Получить регистрацию конкретного типа для конкретного узла сети
        /// </summary>
        /// <param name="networkNode">Узел сети</param>
        /// <param name="appliedTaskNumber">Номер прикладной задачи</param>
        public AppliedTaskRegistration GetAppliedTaskRegistrationForNode(NetworkNode networkNode, AppliedTaskNumber appliedTaskNumber)
        {
            // networkNode must not be null, because its Id is read inside the predicate. When
            // several registrations match, the first one is returned.
            return Query<AppliedTaskRegistration>().FirstOrDefault(
                x => x.AppliedTask.Code == appliedTaskNumber && x.NetworkNode.Id == networkNode.Id);
        }

        /// <summary>
        /// Получает список свойств регистраций прикладных задач для собственной сети
        /// </summary>
        public IEnumerable<AppliedTaskRegistrationProperty> GetAppliedTaskRegistrationPropertiesByOwnNetwork()
        {
            // проецируется выражение AppliedTaskRegistrationProperty.AppliedTaskRegistration.NetworkNode.Network.IsOwnNetwork
            // в SQL:
            // AppliedTaskRegistrationProperty.AppliedTaskRegistration.NetworkNode.NetworkId IN
            // (SELECT Network.Id FROM Network WHERE Network.IsOwnNetwork == true)
            return Query<AppliedTaskRegistrationProperty>().Where(x =>
                x.AppliedTaskRegistration.NetworkNode.Network.IsOwnNetwork).ToList();
        }

        /// <summary>
        /// Получает список регистраций прикладных задач по имени для собственной сети
        /// </summary>
        /// <param name="propertyName">Имя свойства регистрации прикладной задачи</param>
        public List<AppliedTaskRegistrationProperty> GetAppliedTaskRegistrationPropertiesByOwnNetworkByName(
            AppliedTaskRegistrationPropertyName propertyName)
        {
            return
                Query<AppliedTaskRegistrationProperty>().Where(x => x.Name == propertyName)
                    .Where(x => x.AppliedTaskRegistration.NetworkNode.Network.IsOwnNetwork)
                    .ToList();
        }

        /// <summary>
        /// Получить список всех регистраций прикладных задач
        /// </summary>
        public IList<AppliedTaskRegistration> GetAppliedTaskRegistrations(AppliedTaskNumber appliedTaskNumber)
        {
            // The enum is cast to int so the criteria compares against the stored integer code.
            var query = unitOfWork.CreateCriteria<AppliedTaskRegistration>()
                .CreateAlias("AppliedTask", "at")
                .Add(Restrictions.Eq("at.Code", (int)appliedTaskNumber));

            return query.List<AppliedTaskRegistration>();
        }

        public IList<AppliedTaskRegistration> GetAppliedTaskRegistrations(int networkId, List<int> appliedTaskIds)
        {
            // Ids are sent in batches of 500 so the IN list stays under the SQL Server parameter
            // limit. The networkId argument is compared with NetworkNumber, not with the network's
            // Id.
            return new Batcher<int>(appliedTaskIds, 500)
                .Query<AppliedTaskRegistration>(
                    idList => unitOfWork.CreateCriteria<AppliedTaskRegistration>()
                        .CreateAlias("AppliedTask", "at")
                        .CreateAlias("NetworkNode", "nn")
                        .Add(Restrictions.Eq("nn.NetworkNumber", networkId))
                        .Add(Restrictions.In("at.Id", idList)).List<AppliedTaskRegistration>().ToList());
        }

        /// <summary>
        /// Получить список лицензий ролей(прикладных задач) по идентификатору сети
        /// </summary>
        public IDictionary<int, RoleLicenseInfo> GetAppliedTasksLicenseCountForNetwork(int networkId)
        {
            // Each row is read through AliasToEntityMap by column name, so the procedure must
            // return ID, Code, Count, MaxVersion, ActivationDate, ExpirationDate and
            // LicenseObjectId. A duplicate ID makes ToDictionary throw ArgumentException.
            var taskCount = unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetAppliedTasksLicenseCountStatistics] :NetworkId")
                     .SetParameter("NetworkId", networkId)
                     .SetResultTransformer(Transformers.AliasToEntityMap)
                     .List<Hashtable>()
                     .ToDictionary(x => (int)x["ID"], x => new RoleLicenseInfo((AppliedTaskNumber)x["Code"], (int)x["Count"],
                         new LicenseObjectAttributes
                         {
                             MaxVersion = (string)x["MaxVersion"],
                             ActivationDate = (DateTime?)x["ActivationDate"],
                             ExpirationDate = (DateTime?)x["ExpirationDate"],
                             LicenseObjectId = (string)x["LicenseObjectId"]
                         }));

            return taskCount;
        }

        public List<AppliedTask> GetAppropriateAppliedTasks(IEnumerable<LicenseProperty> licenseProperties)
        {
            // Properties with no role are dropped. Only the role codes narrow the database query;
            // the attribute comparison below runs in memory.
            var roleCodes = licenseProperties.Select(x => x.Role).Where(x => x != null).Select(x => x.Value).ToArray();

            // The first ToList materialises the tasks so that GetLicenseObjectAttributes and the
            // equality on LicenseObjectAttributes run in memory, where the LINQ provider cannot
            // translate them. licenseProperties is enumerated again for every task, so a lazy
            // sequence is re-evaluated each time.
            var appliedTasks = Query<AppliedTask>().Where(x => roleCodes.Contains(x.Code)).ToList()
                .Where(x => licenseProperties.Any(y => y.Role == x.Code && y.LicenseObjectAttributes == x.GetLicenseObjectAttributes()))
                .ToList();
            return appliedTasks;
        }

        /// <summary>
        ///     Получает список используемых узлом настроек для межсетевого экрана
        /// </summary>
        /// <param name="networkNode">Узел сети</param>
        /// <returns>Список используемых узлом настроек для межсетевого экрана</returns>
        public List<FirewallSettings> GetAssociatedFirewallSettings(NetworkNode networkNode)
        {
            // Contains on the collection is translated into a membership subquery, which uses the
            // node's identity.
            return this.Query<FirewallSettings>().Where(fs => fs.UsedNodes.Contains(networkNode)).ToList();
        }

        /// <summary>
        ///     Получить объект по идентификатору
        /// </summary>
        public T GetById<T>(int id) where T : EntityKeyObject
        {
            return unitOfWork.Get<T>(id);
        }

        /// <summary>
        ///     Получить объект по идентификатору
        /// </summary>
        public object GetById(int id, Type type)
        {
            return unitOfWork.GetById(id, type);
        }

        /// <summary>
        ///     Получает доменые объекты, перечисленные в идентификаторах
        /// </summary>
        /// <param name="idList">Список идентификаторов доменних объектов</param>
        public List<T> GetByIdList<T>(List<int> idList) where T : DomainObject
        {
            // Ids are fetched in batches so that long lists do not exceed the statement parameter
            // limit. An empty list gives an empty result.
            return
                Batch(idList)
                    .Query<T>(GetNetworkObjectByIds<T>);
        }

        /// <summary>
        ///     Получить администратора по идентификатору узла сети и идентификатору объекта связи
        /// </summary>
        /// <param name="networkNodeId">Идентификатор узла сети</param>
        /// <param name="linkableNetworkObjectId">Идентификатор объекта связи</param>
        /// <returns>Администратор</returns>
        public Collective GetCollectiveByNetworkNodeIdAndLinkableNetworkObjectId(int networkNodeId,
            int linkableNetworkObjectId)
        {
            // Take(1) keeps SingleOrDefault from throwing when duplicates exist. Which duplicate
            // is returned is not fixed, because no order is given.
            return unitOfWork.Session.QueryOver<Collective>()
                .Where(x => x.NetworkNode.Id == networkNodeId && x.LinkableNetworkObject.Id == linkableNetworkObjectId)
                .Take(1)
                .SingleOrDefault();
        }

        /// <summary>
        /// Получает администраторов подлежащих удалению при удаленнии регистрации пользователя на подразделение
        /// </summary>
        /// <param name="userId">id пользователя</param>
        /// <param name="divisionId">id подразделения</param>
        /// <returns>список администраторов</returns>
        public IEnumerable<Collective> GetCollectivesForDeletingOnUserDivisionRegistrationDeleting(int userId,
            int divisionId)
        {
            // The procedure returns only ids; the first column of each row must be an int. The
            // entities are then loaded in a second query.
            var sqlResult = unitOfWork.CreateSqlQuery(
                "exec  [Ncc].[usp_GetCollectivesForDeletingOnUserDivisionRegistrationDeleting] " +
                "                                            @userId =:userId, @divisionId =:divisionId")
                .SetParameter("userId", userId)
                .SetParameter("divisionId", divisionId)
                .List<object[]>();

            var collectiveIds = sqlResult.Select(x => (int)x[0]).ToList();

            // When the procedure returns no rows, this query gets an empty IN list.
            return unitOfWork.Session.QueryOver<Collective>().WhereRestrictionOn(c => c.Id).IsIn(collectiveIds).List();
        }

        /// <summary>
        /// Получает общие словари сетевых узлов
        /// </summary>
        /// <returns>Общие словари сетевых узлов</returns>
        public IEnumerable<CommonNetworkDictionary> GetCommonDictionaries()
        {
            return NetworkNodeRepository.GetCommonDictionaries();
        }

        /// <summary>
        /// Возвращает список координаторов, подключенных, согласно Статусу ключа обобщения, в рабочей сети, имеющих
        /// конфликты в роли Динамический координатов к каналу связи, в котором отсутствуют ip адреса на Серверах связи с клиентами,
        /// получающих роли Сервера связи и Сервер связи с клиентами.
        /// </summary>
        /// <returns>Cписок NetworkNodeId координаторов</returns>
        public List<int> GetConflictDynCoordinatorsWithoutConnectionServer()
        {
            // The procedure must return a single int column of NetworkNodeId values.
            return
                unitOfWork.CreateSqlQuery("exec [Ncc].[usp_CheckConflictsForDynCoordinatorWithoutConnectionServer]")
                    .List<int>().ToList();
        }

        /// <summary>
        /// Получает список конфликтов для сетевого объекта
        /// </summary>
        /// <param name="networkObject">Сетевой объект</param>
        /// <returns>Cписок конфликтов</returns>
        public List<Conflict> GetConflicts(NetworkObject networkObject)
        {
            // The result is materialised so the caller does not enumerate a deferred sequence
            // later.
            return GetConflictsInternal(networkObject).ToList();
        }

        /// <summary>
        /// Получить ADO.net провайдер
        /// </summary>
        public IDbConnection GetConnection()
        {
            return unitOfWork.GetConnection();
        }

        /// <summary>
        ///     Получить количество координаторов и конечных точек по идентификатору сети
        /// </summary>
        public int GetCoordinatorAndEndpointCount(int networkId)
        {
            // Two separate count queries run here, so the sum can mix states when rows change
            // between them.
            var coordinatorAmount = Query<Coordinator>().Count(x => x.Network.Id == networkId);
            var endpointAmount = Query<Endpoint>().Count(x => x.Network.Id == networkId);
            return coordinatorAmount + endpointAmount;
        }

        /// <summary>
        /// Получить координатора по идентификатору сети и уникального внутреннего идентификатора
        /// </summary>
        /// <param name="networkId">идентификатор сети</param>
        /// <param name="innerNetworkIdentifier">уникальный внутренний идентификатор</param>
        public Coordinator GetCoordinatorByInnerNetworkIdentifier(int networkId, int innerNetworkIdentifier)
        {
            return Query<Coordinator>().FirstOrDefault(x => x.Network.Id == networkId && x.InnerNetworkIdentifier == innerNetworkIdentifier);
        }

        /// <summary>
        /// Возвращает координатор по его номеру в сети
        /// </summary>
        /// <param name="networkNumber">Номер сети</param>
        /// <param name="numberInsideNetwork">Номер в сети</param>
        public Coordinator GetCoordinatorByNumberInsideNetwork(int networkNumber, int numberInsideNetwork)
        {
            // This matches on NetworkNumber, while the next method matches on the network's Id.
            // Take(1) returns an arbitrary match when several exist.
            return unitOfWork.Session.QueryOver<Coordinator>()
                .Where(x => x.NetworkNumber == networkNumber && x.NumberInsideNetwork == numberInsideNetwork)
                .Take(1)
                .SingleOrDefault();
        }

        /// <summary>
        /// Возвращает координатор по его номеру в сети и идентификатору сети
        /// </summary>
        /// <param name="networkId">Идентификатор сети</param>
        /// <param name="numberInsideNetwork">Номер в сети</param>
        public Coordinator GetCoordinatorByNumberInsideNetworkAndNetworkId(int networkId, int numberInsideNetwork)
        {
            return unitOfWork.Session.QueryOver<Coordinator>()
                .Where(x => x.NumberInsideNetwork == numberInsideNetwork && x.Network.Id == networkId)
                .Take(1)
                .SingleOrDefault();
        }

        /// <summary>
        ///     Найти все координаторы в рабочей сети, у которых конфликтующий клиент сервера связи использует ip адрес сервера связи connectionServerId
        /// </summary>
        /// <param name="connectionServerId">Идентификатор сервера связи</param>
        /// <returns>Список идентификаторов сетевого объекта</returns>
        public List<int> GetCoordinatorClientsWhoUsesConnectionServerIps(int connectionServerId)
        {
            return unitOfWork.CreateSqlQuery(
                "exec [Ncc].[usp_GetCoordinatorClientsWhoUsesConnectionServerIps] @ConnectionServerId= :ConnectionServerId")
                .SetParameter("ConnectionServerId", connectionServerId)
                .List<int>()
                .ToList();
        }

        /// <summary>
        ///     Найти все координаторы в собственной сети, у которых статус ключа обобщения
        ///     (если имеется запись в таблице summarykeyinfo)
        ///     = не актуально
        /// </summary>
        /// <returns>Список идентификаторов сетевого объекта</returns>
        public List<int> GetCoordinatorIdsForSendDictionaries()
        {
            // SummaryKeyInfoStateID 2 selects the coordinators whose summary key is marked as not
            // current. Only nodes of the own network are considered.
            const string query = "SELECT nn.ID FROM Ncc.NetworkNode nn \r\n" +
                "                        JOIN Ncc.Coordinator c ON c.ID = nn.ID\r\n" +
                "                        JOIN Ncc.NetworkObject no ON no.ID = nn.ID \r\n" +
                "                        JOIN Ncc.Network n ON n.ID = no.NetworkID \r\n" +
                "                        WHERE n.IsOwnNetwork = 1  AND nn.SummaryKeyInfoStateID = 2";
            return unitOfWork.CreateSqlQuery(query)
                .List<int>().ToList();
        }

        /// <summary>
        /// Получает координаторов по списку идентификаторов
        /// </summary>
        /// <returns>Координаторы</returns>
        public IEnumerable<Coordinator> GetCoordinatorsByIdList(IEnumerable<int> ids)
        {
            // An empty sequence returns early without touching the database. ids is enumerated
            // more than once, so a lazy source runs again.
            if (!ids.Any())
            {
                return Enumerable.Empty<Coordinator>();
            }

            return
                Batch(ids.ToList())
                    .Query(GetNetworkObjectByIds<Coordinator>);
        }

        /// <summary>
        /// Получить количество координаторов в списке узлов исключая таски из списка
        /// </summary>
        public int GetCoordinatorsCountExceptRoles(IEnumerable<int> networkNodeIds, IEnumerable<int> taskNumbers)
        {
            // Both lists travel as table-valued parameters, so their length does not add statement
            // parameters.
            var networkNodeIdsParameter = networkNodeIds.ToDataTable();
            var taskNumbersParameter = taskNumbers.ToDataTable();
            return
                unitOfWork.CreateSqlQuery(
                    "exec [Ncc].[usp_GetCoordinatorsCountExceptRoles] @NodeList = :NodeList, @RoleList = :RoleList")
                    .SetParameterStructuredId("NodeList", networkNodeIdsParameter)
                    .SetParameterStructuredId("RoleList", taskNumbersParameter)
                    .UniqueResult<int>();
        }

        /// <summary>
        /// Получить количество координаторов в списке узлов
        /// </summary>
        ///<param name="networkNodeIds">Список id узлов</param>
        public int GetCoordinatorsCountForNodeList(IEnumerable<int> networkNodeIds)
        {
            DataTable networkNodeIdsParameter = networkNodeIds.ToDataTable();
            return unitOfWork.CreateSqlQuery(
                "exec [Ncc].[usp_GetCoordinatorsCount] @NodeList = :NodeList")
                .SetParameterStructuredId("NodeList", networkNodeIdsParameter)
                .UniqueResult<int>();
        }

        /// <summary>
        /// Получить все координаторы, каналы связи с которыми заведены
        /// в сетях узлов, сети которых отличны от заданной.
        /// </summary>
        /// <param name="firstNetworkId">ID первой сети</param>
        /// <param name="secondNetworkId">ID второй сети</param>
        /// <returns>Список координаторов</returns>
        public IEnumerable<Coordinator> GetCoordinatorsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            // The ids are left lazy. They are enumerated when the LINQ query below is translated,
            // which runs the procedure at that point.
            var coordinatorsIds = unitOfWork.CreateSqlQuery(
                "exec [Ncc].[usp_GetCoordinatorsLinkedWithNodesInOtherNetwork] @FirstNetworkId = :firstNetworkId, " +
                "@SecondNetworkId = :secondNetworkId")
                .SetParameter("firstNetworkId", firstNetworkId)
                .SetParameter("secondNetworkId", secondNetworkId)
                .SetResultTransformer(Transformers.AliasToEntityMap)
                .List<Hashtable>().Select(x => x["ID"]);

            // The ids come back as object, so Contains relies on them holding ints that the
            // provider can turn into an IN list.
            return Query<Coordinator>().Where(x => coordinatorsIds.Contains(x.Id)).ToList();
        }

        /// <summary>
        ///     Получить список идентификаторов координаторов для создания словарей
        /// </summary>
        public IEnumerable<int> GetCoorinatorIdsForCreateDictionaries()
        {
            // This differs from GetCoordinatorIdsForSendDictionaries only in requiring state 0
            // instead of 2.
            const string query = "SELECT nn.ID FROM Ncc.NetworkNode nn " +
                                    "JOIN Ncc.Coordinator c ON c.ID = nn.ID " +
                                    "JOIN Ncc.NetworkObject no ON no.ID = nn.ID " +
                                    "JOIN Ncc.Network n ON n.ID = no.NetworkID " +
                                    "WHERE n.IsOwnNetwork = 1 " +
                                    " AND nn.SummaryKeyInfoStateID = 0";
            return unitOfWork.CreateSqlQuery(query)
                .List<int>();
        }

        /// <summary>
        /// Получает информацию о количестве зарегистрированных прикладных задач на узлах сети.
        /// </summary>
        public IDictionary<int, int> GetCountOfAllNodesRegisteredInAppliedTask()
        {
            // The procedure must return columns named "id" and "value" as ints. A repeated id
            // throws in ToDictionary.
            var appliedTaskNodesCount = unitOfWork.CreateSqlQuery(
                "exec [Ncc].[usp_GetCountOfAllNodesRegisteredInAppliedTask]")
                .SetResultTransformer(Transformers.AliasToEntityMap).List<Hashtable>()
                .ToDictionary(x => (int)x["id"], x => (int)x["value"]);

            return appliedTaskNodesCount;
        }
    }
}
