namespace Lantevan.WinNcc.Edm
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using global::NHibernate;
    using global::NHibernate.Linq;
    using global::NHibernate.Transform;
    using global::NHibernate.Type;

    using global::Dapper;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.License.Sections;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Core.Extensions;
    using Lantevan.WinNcc.Edm.Entities;
    using Lantevan.WinNcc.Edm.NetworkStatistic;
    using NetworkNodeInfo = Lantevan.WinNcc.Edm.NetworkStatistic.NetworkNodeInfo;
    using Lantevan.WinNcc.Edm.NHibernate;
    using Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors;
    using Lantevan.WinNcc.Edm.NHibernate.Repositories;
    using Lantevan.WinNcc.Edm.NHibernate.Utils;
    using Lantevan.WinNcc.Exceptions;

    /// <summary>
    /// Репозиторий, реализующий базовые действия над сущностями
    /// </summary>
    public partial class EntityRepository : IEntityRepository, IDisposable
    {
        #region Fields

        /// <summary>Процессор запросов</summary>
        private readonly MainQueryObjectProcessor2 queryProcessor;
        /// <summary>Unit Of Work, который обеспечивает взаимодействия конкретных репозиториев</summary>
        private readonly UnitOfWork unitOfWork;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Инициализирует новый экземпляр класса EntityRepository
        /// </summary>
        /// <param name="unitOfWork">Unit of work</param>
        public EntityRepository(UnitOfWork unitOfWork)
        {
            // The unit of work is required because every query and all the sub-repositories
            // created below share it.
            if (unitOfWork == null)
            {
                throw new ArgumentNullException(
                    "unitOfWork", Lantevan.WinNcc.Edm.Properties.Resources.ContextIsNullExceptionMessage);
            }

            this.unitOfWork = unitOfWork;
            // All sub-repositories are built on the same unit of work, so they share one session
            // and transaction with this repository.
            this.DivisionRepository = new DivisionRepository(unitOfWork);
            this.NetworkGroupRepository = new NetworkGroupRepository(unitOfWork);
            this.NetworkNodeRepository = new NetworkNodeRepository(unitOfWork);
            this.NetworkRepository = new NetworkRepository(unitOfWork);
            this.TemplateRepository = new TemplateRepository(unitOfWork);
            this.UserRepository = new UserRepository(unitOfWork);
            this.NetworkStatisticsRepository = new NetworkStatisticsRepository(unitOfWork);

            this.queryProcessor = new MainQueryObjectProcessor2(this.unitOfWork);
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса EntityRepository
        /// </summary>
        protected EntityRepository()
        {
        }

        #endregion Constructors and Destructors

        #region Public Properties

        /// <summary>
        /// Gets ConnectionString.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // GetConnection is checked for null so that the parameterless constructor, which
                // leaves unitOfWork null, gives an empty string here instead of throwing.
                if (this.unitOfWork != null && this.unitOfWork.GetConnection() != null)
                {
                    return this.unitOfWork.GetConnection().ConnectionString;
                }

                return string.Empty;
            }
        }
        
        /// <summary>
        /// Gets DatabaseInstanceName.
        /// </summary>
        public string DatabaseInstanceName
        {
            get
            {
                string instanceName = new System.Data.SqlClient.SqlConnectionStringBuilder(ConnectionString).DataSource;
                if (instanceName.Contains('\\'))
                {
                    instanceName = instanceName.Split('\\')[1];
                }
                return instanceName;
            }
        }

        /// <summary>
        /// Проверяет, есть ли в базе узлы, которым нужно отправить каталоги, либо ключи.
        /// </summary>
        /// <returns>true/false</returns>
        public bool ExistsNodesForKeysAndDirectoriesSending()
        {
            // The count covers own-network nodes in summary key states 2 to 6 and leaves out any
            // node that takes part in a blocking conflict. Any count above zero means there is
            // something to send.
            const string query =
                @"select count(nodes.ID)
                            from Ncc.NetworkNode nodes
                            join Ncc.NetworkObject nObj on nObj.ID = nodes.ID
                            join Ncc.Network net on net.ID = nObj.NetworkID
                            where net.IsOwnNetwork = 1
	                            and nodes.SummaryKeyInfoStateID in (2, 3, 4, 5, 6)
	                            and not exists
	                            (
		                            SELECT 1 
		                            FROM [Ncc].[vw_NetworkObjectsWithBlockingConflic] conflictParticipant 
		                            WHERE conflictParticipant.NetworkObjectID = nodes.ID
	                            )";

            var resultCount = this.unitOfWork.CreateSqlQuery(query).UniqueResult<int>();
            return resultCount > 0;
        }

        /// <summary>
        /// Gets NetworkRepository.
        /// </summary>
        public NetworkRepository NetworkRepository { get; private set; }

        /// <summary>
        /// Gets or sets UserRepository.
        /// </summary>
        public UserRepository UserRepository { get; set; }

        /// <summary>
        /// Gets or sets DivisionRepository.
        /// </summary>
        private DivisionRepository DivisionRepository { get; set; }

        /// <summary>
        /// Gets or sets NetworkGroupRepository.
        /// </summary>
        private NetworkGroupRepository NetworkGroupRepository { get; set; }

        /// <summary>
        /// Gets or sets NetworkNodeRepository.
        /// </summary>
        private NetworkNodeRepository NetworkNodeRepository { get; set; }

        /// <summary>
        /// Gets or sets NetworkStatisticsRepository.
        /// </summary>
        private NetworkStatisticsRepository NetworkStatisticsRepository { get; set; }

        /// <summary>
        /// Gets or sets TemplateRepository.
        /// </summary>
        private TemplateRepository TemplateRepository { get; set; }
        
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Метод для создания DataTable из списка целочисленных
        /// </summary>
        /// <param name="intArray">Коллекция целочисленных</param>
        /// <returns>DataTable</returns>
        public static DataTable GetDataTableForIdArray(IEnumerable<int> intArray)
        {
            // The single int column named "ID" is the shape used for id-list table parameters.
            // BeginLoadData and EndLoadData suspend notifications and constraint checks while the
            // rows are added. A null sequence throws on ToArray.
            var dataTable = new DataTable();
            dataTable.Columns.Add("ID", typeof(int));
            dataTable.BeginLoadData();
            Array.ForEach(intArray.ToArray(), integer => { dataTable.Rows.Add(integer); });
            dataTable.EndLoadData();
            return dataTable;
        }

        /// <summary>
        /// Добавляет сущность в базу
        /// </summary>
        /// <param name="instance">Сущность, которую необходимо добавить</param>
        public void Add(EntityKeyObject instance)
        {
            this.unitOfWork.Save(instance);
        }

        /// <summary>
        /// Помечает для обновления всех известных координаторов в собственной сети
        /// </summary>
        public void AllCoordinatorsInOwnNetworkRequireDictionaryUpdate()
        {
            // Only coordinators in the own network whose dictionary status is not Actual are
            // loaded. The flag is set on tracked entities and reaches the database only when the
            // unit of work flushes.
            var notDownloadedCoordinatorsInOwnNetwork = unitOfWork.Session.Query<Coordinator>()
                                                                  .Where(x => x.DictionaryStatus != KeyInformationStatus.Loaded && x.Network.IsOwnNetwork)
                                                                  .ToList();

            foreach (var item in notDownloadedCoordinatorsInOwnNetwork)
            {
                item.RequiresDictionaryUpdate();
            }
        }

        /// <summary>
        /// Подключает сущность
        /// </summary>
        /// <param name="instance">Сущность, которую необходимо подключить</param>
        public void Attach(EntityKeyObject instance)
        {
            // A null instance is ignored rather than passed to the unit of work.
            if (instance == null)
            {
                return;
            }

            this.unitOfWork.Attach(instance);
        }

        /// <summary>
        /// Проверяет соответствие версии базы данных с версией EDM
        /// </summary>
        /// <returns>true - если версии соответствуют, false - если нет</returns>
        public bool CheckDataBaseVersion()
        {
            // Only the Internals row with the highest Id is compared, so older version rows are
            // ignored. An empty table is treated as a broken database and throws, while a mismatch
            // only returns false.
            var internals = this.unitOfWork.Query<Internals>().OrderByDescending(i => i.Id).FirstOrDefault();

            if (internals == null)
            {
                throw new DataStorageException(Lantevan.WinNcc.Edm.Properties.Resources.DatabaseVersionNotExists);
            }

            WinNccLogger.WriteInformation(
                string.Format("Версия базы данных: {0}.{1}", internals.MajorDbVersion, internals.MinorDbVersion),
                "Information about Versions");
            WinNccLogger.WriteInformation(
                string.Format("Версия EDM: {0}.{1}", MajorEdmVersion, MinorEdmVersion),
                "Information about Versions");

            // Both the major and minor parts must match exactly, so a newer database with the same
            // major version is also reported as incompatible.
            if (internals.MajorDbVersion != MajorEdmVersion || internals.MinorDbVersion != MinorEdmVersion)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Очищает устаревших координаторов в таблице координаторов
        /// </summary>
        /// <param name="delayInHours">Задержка в часах</param>
        public void CleanPreviousCoordinators(int delayInHours)
        {
            // UniqueResult is used only to run the procedure, and its return value is discarded.
            this.unitOfWork
                .CreateSqlQuery("exec [Ncc].[usp_CleanPreviousCoordinators] @DelayInHours = :DelayInHours")
                .SetParameter("DelayInHours", delayInHours)
                .UniqueResult();
        }

        /// <summary>
        /// Метод для сброса типов и описания конфликтов
        /// </summary>
        public void ClearConflicts()
        {
            this.unitOfWork.CreateSqlQuery("exec [Ncc].[usp_ClearConflicts]").UniqueResult();
        }

        /// <summary>
        /// Создаёт конфликты для прикладного ПО.
        /// </summary>
        /// <param name="networkNodeIds">Идентификаторы нод</param>
        public void CreateAppliedTaskConflicts(IEnumerable<int> networkNodeIds)
        {
            // Unlike the registration check, this method has no default, but the ids still go
            // through the same structured-id conversion.
            this.unitOfWork.CreateSqlQuery("exec [Ncc].[usp_CreateAppliedTaskConflicts] @NetworkNodeIds = :NetworkNodeIds")
                .SetParameterStructuredId("NetworkNodeIds", networkNodeIds.ToDataTable())
                .UniqueResult();
        }

        /// <summary>
        /// Создаёт ноды, данные о которых надо записать в лицензионный файл
        /// при экспорте, но по которым не должно быть никаких конфликтов прикладного ПО.
        /// </summary>
        /// <param name="trustedNetworkId">Доверенная сеть</param>
        public void CreateExportedNodesWithoutAppliedTaskConflicts(int trustedNetworkId)
        {
            this.unitOfWork.CreateSqlQuery("exec [Ncc].[usp_CreateExportedNodesWithoutAppliedTaskConflicts] @trustedNetworkId = :trustedNetworkId")
                .SetParameter("trustedNetworkId", trustedNetworkId)
                .UniqueResult();
        }

        /// <summary>
        /// Создаёт конфликты для прикладного ПО для ролей прикладного лицензирования
        /// </summary>
        /// <param name="roleLicenseCount">Список ролей</param>
        public void CreateLicenseRolesCountConflicts(IEnumerable<RoleLicenseInfo> roleLicenseCount)
        {
            DataTable roleLicenseCountDataTable = GetDataTableForRoleLicenseCount(roleLicenseCount);

            this.unitOfWork
                .CreateSqlQuery("exec [Ncc].[usp_CreateLicenseRolesCountConflicts] @appliedTaskLicenseCount = :appliedTaskLicenseCount")
                .SetParameterStructuredRoleLicenseCount("appliedTaskLicenseCount", roleLicenseCountDataTable)
                .UniqueResult();
        }

        /// <summary>
        /// Проверяет наличие конфликта регистрации узлов.
        /// </summary>
        /// <param name="networkNodeIds">Коллекция идентификаторов узлов</param>
        public void CreateNodeRegistrationConflict(IEnumerable<int> networkNodeIds = null)
        {
            // networkNodeIds defaults to null and is passed through ToDataTable as it is, so what
            // a null list means is left to that extension and to the procedure.
            this.unitOfWork.CreateSqlQuery("exec [Ncc].[usp_CreateNodeRegistrationConflict] @NetworkNodeIds = :NetworkNodeIds")
                .SetParameterStructuredId("NetworkNodeIds", networkNodeIds.ToDataTable())
                .UniqueResult();
        }

        /// <summary>
        /// Создаёт конфликты прикладного ПО
        /// провериями соответствия количества ролей
        /// прикладного лицензирования и количества выданных лицензий по ролям.
        /// </summary>
        /// <param name="conflictTypeNumber">тип конфликта</param>
        public void CreateRoleLicenseExpiredConflict(ConflictTypeNumber conflictTypeNumber)
        {
            this.unitOfWork
                .CreateSqlQuery("exec [Ncc].[usp_CreateLicenseRolesExpiredConflicts] @conflictType = :ConflictTypeNumber")
                .SetParameter("ConflictTypeNumber", conflictTypeNumber)
                .UniqueResult();
        }

        /// <summary>
        /// Проверяет коллекцию пользователей на наличие с совпадающими логинами.
        /// </summary>
        /// <param name="userIds">Коллекция идентификаторов сущностей для проверки.</param>
        public void CreateUserRegistrationConflict(IEnumerable<int> userIds = null)
        {
            // userIds defaults to null in the same way as the node ids above, and its meaning is
            // left to ToDataTable and the procedure.
            this.unitOfWork
                .CreateSqlQuery("exec [Ncc].[usp_CreateUserRegistrationConflict] @UserIds = :UserIds")
                .SetParameterStructuredId("UserIds", userIds.ToDataTable())
                .UniqueResult();
        }

        /// <summary>
        /// Удалить объект
        /// </summary>
        /// <typeparam name="T">Тип реального объекта выбранного узла</typeparam>
        /// <param name="domainObject">Объект для удаления</param>
        public void Delete<T>(T domainObject)
            where T : EntityKeyObject
        {
            // A null object is only logged at debug level and skipped, so callers get no error for
            // a missing object.
            if (domainObject == null)
            {
                WinNccLogger.WriteDebug("Не найден объект для удаления", "DomainLogic");
                return;
            }

            // Delete marks the object for deletion. The row is removed only when the unit of work
            // flushes, as the log message below says.
            this.unitOfWork.Delete(domainObject);

            WinNccLogger.WriteDebug(
                string.Format(
                    Lantevan.WinNcc.Edm.Properties.Resources.ObjectMarkedForDeletion,
                    domainObject.GetRealType().Name,
                    domainObject.Id),
                "DomainLogic");
        }

        /// <summary>
        /// Удаление всех общих словарей
        /// </summary>
        /// <param name="deleteNMatrix">Удалять также и словарь переходов</param>
        public void DeleteAllCommonDictionaries(bool deleteNMatrix)
        {
            this.unitOfWork
                .CreateSqlQuery("exec [Ncc].[usp_DeleteAllCommonDictionaries] @DeleteNMatrix = :DeleteNMatrix")
                .SetParameter("DeleteNMatrix", deleteNMatrix, new BooleanType())
                .UniqueResult();
        }

        /// <summary>
        /// Удаление сегментов DNS
        /// </summary>
        /// <param name="dnsSegments">Сегменты DNS, подлежащие удалению</param>
        public void DeleteDnsSegments(IEnumerable<int> dnsSegments)
        {
            // The affected node ids must be fetched before the loop below deletes the segments,
            // because the procedure works them out from segments that still exist. dnsSegments is
            // enumerated twice, once for the parameter and once in the delete loop, so a lazy
            // sequence must give the same ids both times.
            string query = "EXEC [Ncc].[usp_GetAffectedNodesAfterDnsSegmentDeletion] @SegmentIds = :SegmentIds";
            
            // получаем id сетевых узлов для сброса DnsResolving
            var affectedNetworkNodesIds = this.unitOfWork
                .CreateSqlQuery(query)
                .SetParameterStructuredId("SegmentIds", dnsSegments.ToDataTable())
                .List<int>();

            // сбрасываем DnsResolving для сетевых узлов
            foreach (var affectedNetworkNodeId in affectedNetworkNodesIds)
            {
                var affectedNetworkNode = this.unitOfWork.GetById(affectedNetworkNodeId, typeof(NetworkNode)) as NetworkNode;
                // GetById is cast with "as", so a node id returned by the procedure that cannot be
                // loaded as a NetworkNode gives null here and a NullReferenceException on
                // assignment. The DnsResolving reset relies on the affected-node list being read
                // before any segment or zone is deleted.
                affectedNetworkNode.DnsResolving = DnsResolving.Unavailable;
            }     

            // удаляем сегмент из бд
            foreach (var eachDnsSegmentId in dnsSegments)
            {
                DnsSegment segment = this.unitOfWork.GetById(eachDnsSegmentId, typeof(DnsSegment)) as DnsSegment;

                // Удаляем все принадлежности к другим сегментам связанные с данным
                // доменным именем
                List<DnsZone> dnsZonesToRemove = this.unitOfWork.Query<DnsZone>().Where(x => x.DnsSegment == segment).ToList();

                foreach (var removeZone in dnsZonesToRemove)
                {
                    this.unitOfWork.Delete(removeZone);
                }

                // Чистим все связи по серверам у сегмента
                segment.DnsServers.ToList().ForEach(segment.RemoveDnsServer);

                // Теперь достаточно удалить сегмент - DNS серверы и принадлежности
                // к DNS серверам будут удалены каскадно
                this.unitOfWork.Delete(segment);
            }
        }

        /// <summary>
        /// Удаляет локальные коллективы (только для СУБД, до SQL 2014 включительно).
        /// </summary>
        /// <param name="collectiveId">Идентификатор коллектива.</param>
        public void DeleteLegacyCollective(int collectiveId)
        {
            this.unitOfWork
                 .CreateSqlQuery("exec [Ncc].[usp_Collective_LegacyCollective_Delete] @CollectiveID = :CollectiveID")
                 .SetParameter("CollectiveID", collectiveId)
                 .UniqueResult();
        }

        /// <summary>
        /// Отключает сущность
        /// </summary>
        /// <param name="instance">Сущность, которую необходимо отключить</param>
        public void Detach(EntityKeyObject instance)
        {
            // A null instance is ignored. Otherwise the entity is evicted from the session and its
            // later changes are no longer tracked.
            if (instance == null)
            {
                return;
            }

            this.unitOfWork.Evict(instance);
        }

        /// <summary>
        /// Метод для закрытия соединения
        /// </summary>
        public void Dispose()
        {
            // Disposing releases the shared unit of work, which the sub-repositories also use, so
            // they must not be used after this call.
            if (this.unitOfWork != null)
            {
                this.unitOfWork.Dispose();
            }
        }

        /// <summary>
        /// Удалить кэшированные объекты
        /// </summary>
        /// <typeparam name="T">Тип</typeparam>
        /// <param name="entities">Сущности</param>
        public void Evict<T>(params T[] entities)
            where T : EntityKeyObject
        {
            this.unitOfWork.Evict(entities);
        }

        /// <summary>
        /// Выполняет запрос к БД используя store процедуры
        /// </summary>
        /// <typeparam name="T">Заворачиваемый класс (data-transfer object)</typeparam>
        /// <param name="commandText">текст команды</param>
        /// <param name="parameters">параметры</param>
        /// <returns>результат выполнения</returns>
        public IEnumerable<T> ExecuteStoreQuery<T>(string commandText, params Stubs.SqlServer.SqlParameter[] parameters)
        {
            var query = this.unitOfWork.CreateSqlQuery(commandText);

            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    // Only each parameter's name and Value are copied. SqlDbType, direction and
                    // size on the SqlParameter are ignored, so output parameters are not
                    // supported.
                    query.SetParameter(parameter.ParameterName, parameter.Value);
                }
            }

            // AliasToBean maps result columns to T's properties by alias, so every column name
            // must match a settable property of T.
            return query.SetResultTransformer(Transformers.AliasToBean<T>()).List<T>();
        }

        /// <summary>
        /// Выполняет запрос к БД используя store процедуры
        /// </summary>
        /// <typeparam name="T">Заворачиваемый класс (data-transfer object)</typeparam>
        /// <param name="commandText">текст команды</param>
        /// <param name="parameters">параметры</param>
        /// <returns>результат выполнения</returns>
        public T ExecuteStoreQueryUnique<T>(string commandText, params Stubs.SqlServer.SqlParameter[] parameters)
        {
            var query = this.unitOfWork.CreateSqlQuery(commandText);

            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    query.SetParameter(parameter.ParameterName, parameter.Value);
                }
            }

            return query.UniqueResult<T>();
        }

        /// <summary>
        /// Фильтрация сетевых узлов по части имени
        /// </summary>
        /// <param name="idsOfNodes">Идентификаторы объектов</param>
        /// <param name="nameFilter">Строка фильтрации</param>
        /// <returns>Объекты после фильтрации</returns>
        public IEnumerable<int> FilterNetworkNodesByName(IEnumerable<int> idsOfNodes, string nameFilter)
        {
            // This call goes through Dapper on the raw connection rather than the NHibernate
            // session. The id list is passed as the [Ncc].[IntArray] table type, and ToList runs
            // the query at once, before the connection can change.
            return unitOfWork.GetConnection().Query<int>(
                    "exec [Ncc].[usp_FilterNetworkNodesByName] @NodeList, @NameFilter", 
                    new 
                    { 
                        NodeList = idsOfNodes.ToDataTable().AsTableValuedParameter("[Ncc].[IntArray]"), 
                        NameFilter = nameFilter 
                    }
                ).ToList();
        }
        
        /// <summary>
        /// Получить все доверенные сети узлов
        /// </summary>
        /// <returns>Список всех доверенных сетей узлов</returns>
        public List<Network> GetActiveTrustedNetworks()
        {
            // Only foreign networks whose gateway has both an own and a trusted gate coordinator
            // are returned. The two Fetch/ThenFetch pairs load both coordinators eagerly in the
            // same query.
            return this.Query<Network>()
                .Where(x => !x.IsOwnNetwork)
                .Where(x => x.Gateway.OwnGateCoordinator != null)
                .Where(x => x.Gateway.TrustedGateCoordinator != null)
                .Fetch(x => x.Gateway)
                .ThenFetch(x => x.OwnGateCoordinator)
                .Fetch(x => x.Gateway)
                .ThenFetch(x => x.TrustedGateCoordinator)
                .ToList();
        }

        /// <summary>
        /// Получить все сущности
        /// </summary>
        /// <typeparam name="T">Тип сущности</typeparam>
        /// <returns>Список сущностей</returns>
        public List<T> GetAll<T>() where T : EntityKeyObject
        {
            return this.unitOfWork.Query<T>().ToList();
        }
        
        /// <summary>
        /// Получение всех координаторов в собственной сети. <see cref="NetworkNodeInfo"/>
        /// </summary>
        /// <returns>Список координаторов с информацией, необходимой для рассчета статистики.</returns>
        public List<NetworkNodeInfo> GetAllCoordinatorsInOwnNetworkForStatistic()
        {
            return NetworkStatisticsRepository.GetAllCoordinatorsInOwnNetworkForStatistic();
        }

        /// <summary>
        /// Получить словари на узле
        /// </summary>
        /// <param name="node">Узел</param>
        /// <returns>Словари на узле</returns>
        public List<NetworkDictionaryDto> GetAllDictionariesForNode(NetworkNode node)
        {
            // Common dictionaries are shared, so their DTOs take the node's Id as NetworkNodeId.
            // Node-specific dictionaries keep their own NetworkNodeId. The result lists the common
            // dictionaries first, then the node's own.
            var commonTypes = node.GetCommonDictionariesTypes();

            var common = this.Query<CommonNetworkDictionary>().Where(cnd => commonTypes.Contains(cnd.DictionaryType))
                .Select(dic => new NetworkDictionaryDto
                {
                    Content = dic.Content,
                    DictionaryType = dic.DictionaryType,
                    Id = dic.Id,
                    NetworkNodeId = node.Id,
                    Time = dic.Time,
                    ChangeStamp = dic.ChangeStamp
                }).ToList();

            // node.Dictionaries is read through the entity, so the node must still be attached to
            // an open session if that collection is loaded lazily.
            var networkDictionaries = node.Dictionaries.Select(dict => new NetworkDictionaryDto()
            {
                Content = dict.Content,
                DictionaryType = dict.DictionaryType,
                Id = dict.Id,
                NetworkNodeId = dict.NetworkNode.Id,
                Time = dict.Time,
                ChangeStamp = dict.ChangeStamp
            });

            common.AddRange(networkDictionaries);
            return common;
        }
        
        #endregion Public Methods
    }
}
