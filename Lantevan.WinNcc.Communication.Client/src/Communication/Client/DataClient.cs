using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Settings;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Communication.Client
{
    /// <summary>
    /// Service client
    /// </summary>
    public class DataClient : BaseClient<IDataService>, IDataService
    {
        /// <summary>
        /// This constructor reads its binding and endpoint from Сonfigurator by fixed keys. The
        /// binding key "NetTcpBinding_INetworkManagementService" and the endpoint name
        /// "DataService" must both be present in configuration before a client is built this way.
        /// userName is passed through unchanged, and null is the default.
        /// </summary>
        public DataClient(string userName = null)
            : this(Сonfigurator.Bindings["NetTcpBinding_INetworkManagementService"], Сonfigurator.GetEndpoint("DataService", true), userName)
        {
        }

        /// <summary>
        /// Constructor for the service client
        /// </summary>
        public DataClient(Binding binding, EndpointAddress endpoint, string userName = null)
            : base(binding, endpoint, userName, DefaulRequestCount)
        {
        }

        /// <summary>
        /// Check if zones intersects with zone in other segments.
        /// </summary>
        /// <param name="selfSegmentId">Id of current segment (its intersection will not consider</param>
        /// <param name="zoneName">Zone name</param>
        /// <returns>Is zone intersect with zones in other segments</returns>
        public bool IsDnsZoneIntersectsWithZoneInOtherSegments(int selfSegmentId, string zoneName)
        {
            // The lambda captures selfSegmentId and zoneName, so the service always sees the
            // values from this call however Run invokes the delegate. The zone name is forwarded
            // unchanged, whether null or empty.
            return Run(service => service.IsDnsZoneIntersectsWithZoneInOtherSegments(selfSegmentId, zoneName));
        }

        /// <summary>
        /// Проверить использование координаторов перед удалением
        /// </summary>
        public IDictionary<int, UsageCheckResult> CheckCoordinatorsOnRemoving(CheckCoordinatorAndEndpointUsagesRequest request)
        {
            // The null check is needed because calling ToString on a null request would throw
            // before the service is reached. A null request is logged as an empty string and is
            // still sent to the service unchanged, so rejecting null is left to the far side.
            WinNccLogger.WriteMethodParameters(request == null ? string.Empty : request.ToString(), "RetrievingData");

            return Run(service => service.CheckCoordinatorsOnRemoving(request));
        }

        /// <summary>
        /// Проверить ограничения лицензии для типа объекта в сети
        /// </summary>
        public bool CheckLicenseConstraints(DomainModel domainModel, int networkId)
        {
            return Run(service => service.CheckLicenseConstraints(domainModel, networkId));
        }

        /// <summary>
        /// Проверить срок действия лицензионных объектов
        /// </summary>
        public string CheckLicenseObjectsExpiration()
        {
            return Run(service => service.CheckLicenseObjectsExpiration());
        }

        /// <summary>
        /// Получить данные журнала аудита в усеченном формате
        /// </summary>
        public IEnumerable<AuditJournalDto> GetAuditJournals()
        {
            return Run(service => service.GetAuditJournals());
        }

        /// <summary>
        /// Получить участников события журнала аудита
        /// </summary>
        public IEnumerable<EventParticipantDto> GetAuditJournalParticipants(int actionRecordId)
        {
            return Run(service => service.GetAuditJournalParticipants(actionRecordId));
        }

        /// <summary>
        /// Получить данные журнала конвертов в усеченном формате
        /// </summary>
        public IEnumerable<EnvelopeJournalDto> GetEnvelopeJournals()
        {
            return Run(service => service.GetEnvelopeJournals());
        }

        /// <summary>
        /// Получить содержимое записи журнала конвертов
        /// </summary>
        public IEnumerable<int> GetEnvelopeRecordContents(int envelopeRecordId)
        {
            return Run(service => service.GetEnvelopeRecordContents(envelopeRecordId));
        }

        /// <summary>
        /// Получить ID записи журнала конвертов по транспортному имени
        /// </summary>
        public int GetEnvelopeRecordIdByTransportName(string transportName)
        {
            // The service returns the id as a plain int. Whatever value stands for "not found" is
            // chosen there, not in this client.
            return Run(service => service.GetEnvelopeRecordIdByTransportName(transportName));
        }

        /// <summary>
        /// Получить имя экземпляра БД
        /// </summary>
        public string GetDatabaseInstanceName()
        {
            return Run(service => service.GetDatabaseInstanceName());
        }

        /// <summary>
        /// Получить дату установки
        /// </summary>
        public DateTime GetInstallationDate()
        {
            // The DateTime is returned exactly as the service sends it, and no time zone
            // conversion is applied here.
            return Run(service => service.GetInstallationDate());
        }

        /// <summary>
        /// Получить отфильтрованный список ID СУ по его имени
        /// </summary>
        public IEnumerable<int> FilterNetworkNodesByName(IEnumerable<int> idsOfNodes, string nameFilter)
        {
            // The id list and the name filter are passed straight through. An empty id list still
            // costs a round trip, because no short-circuit is made here.
            return Run(service => service.FilterNetworkNodesByName(idsOfNodes, nameFilter));
        }

        /// <summary>
        /// Получить роли, которые указанная роль может заменить
        /// </summary>
        /// <param name="appliedTaskId">ID роли</param>
        /// <returns>Роли, которые указанная роль может заменить</returns>
        public IEnumerable<AppliedTaskDto> GetAvailableRolesToReplace(int appliedTaskId)
        {
            return Run(service => service.GetAvailableRolesToReplace(appliedTaskId));
        }

        /// <summary>
        /// Return ids of network nodes without registered users
        /// </summary>
        /// <param name="networkNodeIds">Network nodes ids</param>
        /// <param name="userIds">All users ids linked with network node</param>
        /// <returns>Ids of network nodes</returns>
        public IEnumerable<int> GetNetworkNodesWithoutRegisteredUsers(IEnumerable<int> userIds, IEnumerable<int> networkNodeIds)
        {
            // Arguments are forwarded in the order userIds, then networkNodeIds. Both are
            // IEnumerable<int>, so a caller that swaps them still compiles, and the service
            // quietly receives the wrong lists. Keep the caller's argument order matched to this
            // signature.
            return Run(service => service.GetNetworkNodesWithoutRegisteredUsers(userIds, networkNodeIds));
        }

        /// <summary>
        /// Return network nodes which are registred at least on one user
        /// </summary>
        public IEnumerable<NetworkNodeDto> GetNetworkNodesWithRegistredUsers()
        {
            return Run(service => service.GetNetworkNodesWithRegistredUsers());
        }

        /// <summary>
        /// Возвращает все связи пользователей
        /// </summary>
        public IEnumerable<UserUserLinkDto> GetUserLinksByFilter(int userId, IEnumerable<int> networkIds, string nameFilter,int pageNumber, int pageSize)
        {
            // Paging values are passed on without checks. A negative page number, or a zero or
            // negative page size, reaches the service as given, and that is where it is handled.
            return Run(service => service.GetUserLinksByFilter(userId, networkIds, nameFilter, pageNumber, pageSize));
        }

        /// <summary>
        /// Возвращает все связи сетевых узлов
        /// </summary>
        public IEnumerable<NetworkNodesLinkDto> GetNetworkNodesLinksByFilter(int networNodeId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize)
        {
            // This follows the same rule as GetUserLinksByFilter: the id, the network list, the
            // filter and the paging values are all forwarded unvalidated.
            return Run(service => service.GetNetworkNodesLinksByFilter(networNodeId, networkIds, nameFilter, pageNumber, pageSize));
        }

        /// <summary>
        /// Возвращает не связанных с пользователем пользователей в рамках фильтра
        /// </summary>
        /// <returns>Не связанне с пользователем пользователей</returns>
        public IEnumerable<UserDto> GetNotLinkedUsersByFilter(int userId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize)
        {
            // No paging or filter validation happens here. An empty or null networkIds list is
            // sent as given.
            return Run(service => service.GetNotLinkedUsersByFilter(userId, networkIds, nameFilter, pageNumber, pageSize));
        }

        /// <summary>
        /// Получить данные для журнала на основе запроса
        /// </summary>
        /// <returns>data for journal</returns>
        public JournalDataDto GetJournalData(JournalRequest request)
        {
            // The request is forwarded without logging, unlike the RetrieveRequest queries.
            return Run(service => service.GetJournalData(request));
        }

        /// <summary>
        /// Получить глобальные настройки
        /// </summary>
        public SettingsSection GetGlobalSettings(SettingsType settingsType)
        {
            return Run(service => service.GetGlobalSettings(settingsType));
        }

        /// <summary>
        /// Получить лицензию
        /// </summary>
        public LicenseDto GetLicense()
        {
            return Run(service => service.GetLicense());
        }

        /// <summary>
        /// Получить собственную лицензию
        /// </summary>
        public LicenseDto GetOwnLicense()
        {
            return Run(service => service.GetOwnLicense());
        }

        /// <summary>
        /// Получить доступные значения лицензии собственной сети
        /// </summary>
        public LicenseDto GetOwnNetworkAvailableLicenseValues()
        {
            return Run(service => service.GetOwnNetworkAvailableLicenseValues());
        }

        /// <summary>
        /// Получить использованные значения лицензии собственной сети
        /// </summary>
        public LicenseDto GetOwnNetworkUsedLicenseValues()
        {
            return Run(service => service.GetOwnNetworkUsedLicenseValues());
        }

        /// <summary>
        /// Получить доступные ограничения лицензии для сети
        /// </summary>
        public LicenseDto GetAvailableLicenseConstraints(int? networkNumber)
        {
            // A null networkNumber is forwarded as null rather than replaced with a default, so
            // the service decides what a missing number means.
            return Run(service => service.GetAvailableLicenseConstraints(networkNumber));
        }

        /// <summary>
        /// Получить информацию о проверке лицензии
        /// </summary>
        public LicenseValidationInfo GetLicenseValidationInfo()
        {
            return Run(service => service.GetLicenseValidationInfo());
        }

        /// <summary>
        /// Возвращает групп в которые входят оба узла
        /// </summary>
        /// <param name="node1Id">ID CУ1</param>
        /// <param name="node2Id">ID CУ2</param>
        /// <returns>An enumeration of groups</returns>
        public IEnumerable<NetworkGroupDto> GetGroupsWhichLinkNetworkNodes(int node1Id, int node2Id)
        {
            // The two node ids are forwarded in the order given. Whether swapping them gives the
            // same groups depends on the service, not on this client.
            return Run(service => service.GetGroupsWhichLinkNetworkNodes(node1Id, node2Id));
        }

        /// <summary>
        /// Получить общее количество координаторов и абонентских устройств в сети.
        /// </summary>

        public int GetCoordinatorAndEnpointCount(int networkId)
        {
            return Run(service => service.GetCoordinatorAndEnpointCount(networkId));
        }     
 
        /// <summary>
        /// Возвращает данные пула лицензий
        /// </summary>
        public LicensePoolDto GetLicensePool()
        {
            return Run(service => service.GetLicensePool());
        }

        /// <summary>
        /// Получить собственную сеть
        /// </summary>
        public virtual NetworkDto GetOwnNetwork()
        {
            // The method is virtual, so a derived client can replace how the own network is
            // fetched. This implementation does no logging or caching, and every call goes to the
            // service.
            return Run(service => service.GetOwnNetwork());
        }

        /// <summary>
        /// Return segments count
        /// </summary>
        public int GetDnsSegmentsCount()
        {
            return Run(service => service.GetDnsSegmentsCount());
        }

        /// <summary>
        /// Получить список DTO DNS серверов 
        /// </summary>
        /// <param name="nameFilter">Подстрока из названия ПТ серверов, если null или string.Empty, то выборка не производится</param>
        /// <param name="networkIds">Идентификаторы сетей, SU которых могут выступать в роли ПТ серверов, если null или string.Empty, то выборка не производится</param>
        /// <param name="dnsWinsAddressIds">ИД ПТ серверов, которые не не должны попасть в выборку, если null или string.Empty, то выборка не производится</param>
        public IEnumerable<DnsWinsServerDto> GetDnsServers(string nameFilter, IEnumerable<int> networkIds, IEnumerable<int> dnsWinsAddressIds)
        {
            // The filter arguments are forwarded as they are. Any meaning of null or empty values
            // is applied by the service, not here.
            return Run(service => service.GetDnsServers(nameFilter, networkIds, dnsWinsAddressIds));
        }

        /// <summary>
        /// Получить список DTO WINS серверов 
        /// </summary>
        /// <param name="nameFilter">Подстрока из названия ПТ серверов, если null или string.Empty, то выборка не производится</param>
        /// <param name="networkIds">Идентификаторы сетей, SU которых могут выступать в роли ПТ серверов, если null или string.Empty, то выборка не производится</param>
        /// <param name="dnsWinsAddressIds">ИД ПТ серверов, которые не не должны попасть в выборку, если null или string.Empty, то выборка не производится</param>
        public IEnumerable<DnsWinsServerDto> GetWinsServers(string nameFilter, IEnumerable<int> networkIds, IEnumerable<int> dnsWinsAddressIds)
        {
            // This mirrors GetDnsServers with the same three arguments, but calls the WINS
            // operation.
            return Run(service => service.GetWinsServers(nameFilter, networkIds, dnsWinsAddressIds));
        }

        /// <summary>
        /// Returns network node ids for dictionaries creation
        /// </summary>
        public IEnumerable<int> GetNetworkNodeIdsForCreateDictionaries()
        {
            return Run(service => service.GetNetworkNodeIdsForCreateDictionaries());
        }

        /// <summary>
        /// Получить объекты по запросу
        /// </summary>
        public virtual IEnumerable<BaseDto> GetEntityObjectsByQuery(RetrieveRequest request)
        {
            // Unlike CheckCoordinatorsOnRemoving, the request object itself is handed to the
            // logger with no null check here. Whatever the logger does with null therefore decides
            // what is written for a null request. The call sits before Run, so the request is
            // logged even when the service call fails.
            WinNccLogger.WriteMethodParameters(request, "RetrievingData");
            
            // The type argument is written out, so Run returns IEnumerable<BaseDto> whatever the
            // delegate's inferred type would be. Removing it leaves the result to type inference.
            return Run<IEnumerable<BaseDto>>(service => service.GetEntityObjectsByQuery(request));
        }

        /// <summary>
        /// Получить количество экспортированных объектов для сети
        /// </summary>
        public IEnumerable<int> GetExportedObjectsCountForNetwork(int networkId)
        {
            // The bare network id is logged before the call, so it is recorded even if the service
            // call fails.
            WinNccLogger.WriteMethodParameters(networkId, "RetrievingData");

            return Run(service => service.GetExportedObjectsCountForNetwork(networkId));
        }

        /// <summary>
        /// Получить ID объектов базы данных по запросу
        /// </summary>
        public virtual IEnumerable<int> GetObjectIdsByQuery(RetrieveRequest request)
        {
            // The request is logged before the call, with no null check, just as in
            // GetEntityObjectsByQuery. The method is virtual, and an override that does not call
            // the base skips this log entry.
            WinNccLogger.WriteMethodParameters(request, "RetrievingData");

            return Run(service => service.GetObjectIdsByQuery(request));
        }

        /// <summary>
        /// Получить количество объектов базы данных по запросу
        /// </summary>
        public int GetObjectsCountByQuery(RetrieveRequest request)
        {
            // The request is logged before the call with no null check, so a null request is still
            // forwarded.
            WinNccLogger.WriteMethodParameters(request, "RetrievingData");

            return Run(service => service.GetObjectsCountByQuery(request));
        }

        /// <summary>
        /// Получить список DTO СУ зарегистрированных в задаче с постраничной фильтрацией
        /// </summary>
        /// <param name="appliedTaskId">ИД ПЗ, производится выборка сетевых узлов которые зарегистрированы в данной ПЗ</param>
        /// <param name="nodeName">Подстрока из названия сетевых узлов, если null или string.Empty, то выборка не производится</param>
        /// <param name="pageNumber">Номер страницы в выборке (начиная с 0)</param>
        /// <param name="pageSize">Количество элементов выборки</param>
        public IEnumerable<NetworkNodeDto> GetNodesRegisteredInAppliedTask(int appliedTaskId, string nodeName, int pageNumber, int pageSize)
        {
            // pageNumber and pageSize go to the service as given, and no bounds are checked on
            // this side.
            return Run(service => service.GetNodesRegisteredInAppliedTask(appliedTaskId, nodeName, pageNumber, pageSize));
        }

        /// <summary>
        /// Получить список DTO ПЗ, совместимых с указанным типом узла.
        /// </summary>
        /// <param name="templateNodeType">Тип узла шаблона</param>
        /// <param name="existingAppliedTaskIds">Список ПЗ, которые учитываются при подборе совместимых ПЗ</param>
        /// <param name="saveData">Признак того что данные не должны фильтроваться в случае на основе ограничений лицензии</param>
        public IEnumerable<AppliedTaskDto> GetAppliedTasksCompatibleWith(TemplateNodeType templateNodeType, IEnumerable<int> existingAppliedTaskIds, bool saveData)
        {
            // saveData is forwarded unchanged, so the client applies no licence filtering of its
            // own.
            return Run(service => service.GetAppliedTasksCompatibleWith(templateNodeType, existingAppliedTaskIds, saveData));
        }

        /// <summary>
        /// Получить статистику регистрации ПЗ
        /// </summary>
        public AppliedTaskRegistrationStatisticsDto GetAppliedTaskRegistrationStatistics(int networkId, int nodeId)
        {
            // Logging comes before Run, so the network and node ids are recorded even when the
            // service call throws. Moving the log line after the call would lose the entry for
            // exactly the calls that fail. The ids are formatted with string.Format, so both ints
            // always appear in the text, including zero or negative values.
            WinNccLogger.WriteMethodParameters(string.Format("NetworkId : {0}, NodeId = {1}", networkId, nodeId), "RetrievingData");

            return Run(service => service.GetAppliedTaskRegistrationStatistics(networkId, nodeId));
        }

        /// <summary>
        /// Получить список DTO ПЗ, которые не зарегистированы на указанном СУ
        /// </summary>
        /// <param name="networkNodeId">СУ для которого будет произведен поиск всех ПЗ, которые не зарегистрированы на нем</param>
        public IEnumerable<AppliedTaskDto> GetNotRegisteredTasksByNode(int networkNodeId)
        {
            // Only the node id is logged, with a "NetworkNodeId" label, before the service is
            // called.
            WinNccLogger.WriteMethodParameters(string.Format("NetworkNodeId : {0}", networkNodeId), "RetrievingData");

            return Run(service => service.GetNotRegisteredTasksByNode(networkNodeId));
        }

        /// <summary>
        /// Получить список SU зарегистрированных на выбранном ПР
        /// </summary>
        /// <param name="taskId">ИД ПР для которов производится выборка <see cref="NetworkNodeDto"/></param>
        public IEnumerable<int> GetNetworkNodesByTaskId(int taskId)
        {
            // The task id is logged first and then forwarded. Unlike the other logging methods,
            // there is no blank line between the two statements, but the order is the same.
            WinNccLogger.WriteMethodParameters(string.Format("TaskId : {0}", taskId), "RetrievingData");
            return Run(service => service.GetNetworkNodesByTaskId(taskId));
        }

        /// <summary>
        /// Return information about network statistic
        /// </summary>
        public NetworkStatisticsDto GetNetworkStatistics(int networkId)
        {
            // The network id is logged before the call, so it survives a failing request.
            WinNccLogger.WriteMethodParameters(string.Format("NetworkId : {0}", networkId), "RetrievingData");

            return Run(service => service.GetNetworkStatistics(networkId));
        }

        /// <summary>
        /// Возвращает количество связей пользователей с пользователями/подразделениями в другой сети
        /// </summary>
        /// <returns>Количество связи в другой сети</returns>
        public int GetCountOfObjectLinksWithObjectsInOtherNetwork(int firstNetworkId, int secondNetworkId, DomainModel domainModel)
        {
            // domainModel chooses which kind of object links are counted. Both network ids are
            // forwarded in order and are not compared to each other here.
            return Run(service => service.GetCountOfObjectLinksWithObjectsInOtherNetwork(firstNetworkId, secondNetworkId, domainModel));
        }

        /// <summary>
        /// Получить количество незафиксированных объектов по запросу.
        /// </summary>
        public int GetUncommittedObjectsCountByQuery(RetrieveRequest request)
        {
            // This logs the same way as GetObjectsCountByQuery, and the request goes to a separate
            // service operation for uncommitted objects. The two counts come from different calls
            // and are not combined here.
            WinNccLogger.WriteMethodParameters(request, "RetrievingData");

            return Run(service => service.GetUncommittedObjectsCountByQuery(request));
        }

        /// <summary>
        /// Получить список конфликтов
        /// </summary>
        public IEnumerable<ConflictDto> GetConflicts()
        {
            return Run(service => service.GetConflicts());
        }

        /// <summary>
        /// Получить список DTO подразделений, связанных с пользователями в другой сети
        /// </summary>
        /// <param name="firstNetworkId">Сетевой номер сети</param>
        /// <param name="secondNetworkId">Сетевой номер подсети</param>
        public IEnumerable<DivisionDto> GetDivisionsLinkedUsersInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            // firstNetworkId and secondNetworkId go to the service in the order given. This client
            // does not check that they differ.
            return Run(service => service.GetDivisionsLinkedUsersInOtherNetwork(firstNetworkId, secondNetworkId));
        }

        /// <summary>
        /// Получить список DTO координаторов у которых есть связи с СУ в подсети
        /// </summary>
        /// <param name="firstNetworkId">Сетевой номер родительской сети</param>
        /// <param name="secondNetworkId">Сетевой номер подсети</param>
        public IEnumerable<CoordinatorDto> GetCoordinatorsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            // This method forwards the two network ids in order and does not check them.
            return Run(service => service.GetCoordinatorsLinkedWithNodesInOtherNetwork(firstNetworkId, secondNetworkId));
        }

        /// <summary>
        /// Получить список DTO рабочих станций, связанных с СУ в другой сети
        /// </summary>
        /// <param name="firstNetworkId">Сетевой номер сети</param>
        /// <param name="secondNetworkId">Сетевой номер подсети</param>
        public IEnumerable<WorkstationDto> GetWorkstationsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            // The network ids are forwarded unchanged and in order.
            return Run(service => service.GetWorkstationsLinkedWithNodesInOtherNetwork(firstNetworkId, secondNetworkId));
        }

        /// <summary>
        /// Получить список DTO пользователей, связанных с подразделениями в другой сети
        /// </summary>
        /// <param name="firstNetworkId">Сетевой номер сети</param>
        /// <param name="secondNetworkId">Сетевой номер подсети</param>
        public IEnumerable<UserDto> GetUsersLinkedWithDivisionsInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            // Both ids go to the service as given, in order.
            return Run(service => service.GetUsersLinkedWithDivisionsInOtherNetwork(firstNetworkId, secondNetworkId));
        }

        /// <summary>
        /// Получить список DTO связей которые есть у пользователя с пользователями и подразделениями в доверенной сети
        /// </summary>
        /// <param name="userId">Идентификатор пользователя для получения неэкспортированных связей</param>
        /// <param name="trustedNetworkId">идентификатор доверенной сети для получения списка связей</param>
        public IEnumerable<UserUserLinkDto> GetUsersLinkedWithUserInOtherNetwork(int userId, int trustedNetworkId)
        {
            // userId and trustedNetworkId are forwarded with no local checks.
            return Run(service => service.GetUsersLinkedWithUserInOtherNetwork(userId, trustedNetworkId));
        }

        /// <summary>
        /// Возвращает пользователей зарегистрированных на узлах, noded ид которые передаются в виде массиваю
        /// </summary>
        /// <param name="networkNodeIds">Коллекция ИД узлов, связанных с которыми пользователей необходимо вывести</param>
        /// <returns>Список пользователей</returns>
        public IEnumerable<UserDto> GetUsersRegistredOnNetworkNodes(IEnumerable<int> networkNodeIds)
        {
            // The node id collection is sent as is. A null or empty collection is not caught here.
            return Run(service => service.GetUsersRegistredOnNetworkNodes(networkNodeIds));
        }

        /// <summary>
        /// Получить список DTO связей которые есть у сетевомо узла с другими СУ в доверенной сети
        /// </summary>
        /// <param name="networkNodeId">Идентификатор СУ для получения неэкспортированных связей</param>
        /// <param name="networkId">идентификатор доверенной сети для получения списка связей</param>
        /// <returns>Спискок DTO неэкспортированных связей</returns>
        public IEnumerable<NetworkNodesLinkDto> GetNetwrokNodesLinksWithTrustedNetwork(int networkNodeId, int networkId)
        {
            // The node id and the network id are forwarded unchanged.
            return Run(service => service.GetNetwrokNodesLinksWithTrustedNetwork(networkNodeId, networkId));
        }

        /// <summary>
        /// Получить список DTO сетей по собственному шлюзовому координатору
        /// </summary>
        /// <param name="ownGatewayCoordinatorId">Ид собственного НСК</param>
        public IEnumerable<NetworkDto> GetNetworkByOwnGatewayCoordinator(int ownGatewayCoordinatorId)
        {
            return Run(service => service.GetNetworkByOwnGatewayCoordinator(ownGatewayCoordinatorId));
        }

        /// <summary>
        /// Получить список DTO сетей принудительно включенных в перечень сетей доступных для передачи ключей и каталогов в области применения
        /// </summary>
        /// <returns>список групп доступных для передачи криптографического материала и каталогов пользователей</returns>
        public IEnumerable<NetworkGroupDto> GetNetworkGroupsForKeysAndDirectoriesSending(bool filterGroups, string nameFilter)
        {
            // filterGroups and nameFilter are both passed through. Whether a null or empty
            // nameFilter disables filtering is up to the service.
            return Run(service => service.GetNetworkGroupsForKeysAndDirectoriesSending(filterGroups, nameFilter));
        }

        /// <summary>
        /// Определить наличие узлов, в которые возможно ассоциированный с ними пользователей  передача криптографического ключа
        /// </summary>
        /// <returns>true если возможно передача в какой либо шлюз</returns>
        public bool ExistsNodesForKeysAndDirectoriesSending()
        {
            return Run(service => service.ExistsNodesForKeysAndDirectoriesSending());
        }

        /// <summary>
        /// Проверить отсутствие связей пользователей с доверенными узлами.
        /// </summary>
        public bool HasNoUserLinksWithAnyOfTrustedNodes(int networkNodeId, IEnumerable<int> trustedNetworkNodeIds)
        {
            // The result comes straight from the service. An empty trustedNetworkNodeIds list is
            // still sent rather than answered locally.
            return Run(service => service.HasNoUserLinksWithAnyOfTrustedNodes(networkNodeId, trustedNetworkNodeIds));
        }

        /// <summary>
        /// Проверить уникальность имени узла или группы в сети.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="id">Идентификатор сетевого объекта</param>
        /// <param name="networkId">Идентификатор сети сетевого объекта</param>
        /// <returns>Уникально ли имя</returns>
        public bool IsNodeOrNetworkGroupNameUniqueInNetwork(string name, int id, int networkId)
        {
            // id is sent along with the name, so the service can tell the object's own name apart
            // from a clash. No trimming or case change is applied to name on this side.
            return Run(service => service.IsNodeOrNetworkGroupNameUniqueInNetwork(name, id, networkId));
        }

        ///<summary>
        /// Проверить наличие на сервере имени пользователя.
        /// </summary>
        ///<param name="name">имя пользователя</param>
        ///<param name="id">идентификатор пользователя</param>
        ///<param name="networkId">Идентификатор сети данного пользователя</param>
        ///<returns>уникальность имени пользователя</returns>
        public bool IsUserOrDivisionNameUniqueInNetwork(string name, int id, int networkId)
        {
            // As with node names, id and networkId go with the name, and name is forwarded
            // unaltered.
            return Run(service => service.IsUserOrDivisionNameUniqueInNetwork(name, id, networkId));
        }

        /// <summary>
        /// Проверить наличие на сервере псевдонима пользователя.
        /// </summary>
        ///<param name="aliasId">Идентификатор псевдонима</param>
        ///<param name="aliasName">Псевдоним</param>
        public bool IsUserAliasUniqueInNetwork(int aliasId, string aliasName)
        {
            // aliasName is forwarded as given, without normalisation.
            return Run(service => service.IsUserAliasUniqueInNetwork(aliasId, aliasName));
        }

        /// <summary>
        /// Получить список экспортированных на указанную сеть объектов
        /// </summary>
        /// <param name="trustedNetworkId">Сетевой номер сети</param>
        public IEnumerable<NetworkNodeDto> GetExportedNodes(int trustedNetworkId)
        {
            return Run(service => service.GetExportedNodes(trustedNetworkId));
        }

        /// <summary>
        /// Получить список экспортированных на указанную сеть объектов
        /// </summary>
        /// <param name="trustedNetworkId">Сетевой номер сети</param>
        public IEnumerable<UserDto> GetExportedUsers(int trustedNetworkId)
        {
            return Run(service => service.GetExportedUsers(trustedNetworkId));
        }

        /// <summary>
        /// Предложить параметры сетевого узла на основе запрашиваемых шаблонов
        /// </summary>
        /// <param name="templateIds">ID шаблонов, которые будут взяты во внимание</param>
        /// <returns>Предлагаемые параметры сетевого узла</returns>
        /// <exception cref="CommunicationException">При сообщения об ошибке на стороне сервера</exception>
        public ProposedNetworkNodeParamsDto ProposeNetworkNodeParams(IList<int> templateIds)
        {
            // templateIds is forwarded as the same IList instance the caller passed. No copy is
            // made here.
            return Run(service => service.ProposeNetworkNodeParams(templateIds));
        }

        /// <summary>
        /// Проверить имя новой сети на совпадение с существующей
        /// </summary>
        /// <param name="name">Имя новой сети</param>
        /// <returns>наличие сети с введенным именем</returns>
        /// <exception cref="CommunicationException">При сообщения об ошибке на стороне сервера</exception>
        public bool NetworkWithSameNameExists(string name)
        {
            // The name check happens entirely on the service. Nothing is cached, so two calls can
            // return different answers if networks change between them.
            return Run(service => service.NetworkWithSameNameExists(name));
        }

        /// <summary>
        /// Получает пользователей, зарегистрированных в указанной доверенной сети с указанным фильтром имени и, возможно, с ограниченным числом записей (постранично)
        /// </summary>
        /// <param name="divisionId">Идентификатор подразделения, список пользователей зарегистрированных на котором нужно вернуть (если не указан, подразделение не фильтруется)</param>
        /// <param name="userId">Идентификатор пользователя, список пользователей, зарегистрированных которым нужно вернуть (если не указан, пользователь не фильтруется)</param>
        /// <param name="divisionName">Отфильтрованное фрагментом имя подразделения (если не указан, подразделение не фильтруется)</param>
        /// <param name="userName">Отфильтрованное фрагментом имя пользовтелей, зарегистрированных на указанном подразделении (если не указан, зарегистрированных пользователей нефильтруется)</param>
        /// <param name="pageNumber">Номер страницы (начиная с 0)</param>
        /// <param name="pageSize">Количество записей на странице</param>
        public IEnumerable<UserDivisionRegistrationDto> GetUsersRegisteredInDivision(int? divisionId, int? userId, string divisionName, string userName, int pageNumber, int pageSize)
        {
            // The nullable ids are forwarded as null when unset, and the paging values are
            // unchecked.
            return Run(service => service.GetUsersRegisteredInDivision(divisionId, userId, divisionName, userName, pageNumber, pageSize));
        }

        /// <summary>
        /// Получить список шаблонов, использующих указанные сегменты DNS
        /// </summary>
        /// <param name="segmentIds">Ид сегментов</param>
        public List<TemplateContainerDto> GetTemplatesUsesDnsSegments(List<int> segmentIds)
        {
            // The List types of both the parameter and the result are set by the service contract,
            // so callers get a List rather than a lazy sequence.
            return Run(service => service.GetTemplatesUsesDnsSegments(segmentIds));
        }

        /// <summary>
        /// Получить список узлов, использующих указанные сегменты DNS
        /// </summary>
        /// <param name="segmentIds">Ид сегментов</param>
        public List<NetworkNodeDto> GetNodesUsesDnsSegments(List<int> segmentIds)
        {
            // This uses a List parameter and a List result, like GetTemplatesUsesDnsSegments.
            return Run(service => service.GetNodesUsesDnsSegments(segmentIds));
        }

        /// <summary>
        /// Получить список узлов, затрагиваемых изменением сегмента DNS
        /// </summary>
        public IEnumerable<NetworkNodeDto> GetNetworkNodesAffectedByDnsSegmentChange(DnsSegmentDto segment)
        {
            // The segment DTO is sent whole, and nothing about it is inspected on this side.
            return Run(service => service.GetNetworkNodesAffectedByDnsSegmentChange(segment));
        }

        /// <summary>
        /// Получить список шаблонов, затрагиваемых изменением сегмента DNS
        /// </summary>
        public IEnumerable<NamedDto> GetTemplatesAffectedByDnsSegmentChange(DnsSegmentDto segment)
        {
            // This has the same pass-through behaviour as
            // GetNetworkNodesAffectedByDnsSegmentChange, but the result is typed as NamedDto.
            return Run(service => service.GetTemplatesAffectedByDnsSegmentChange(segment));
        }

        /// <summary>
        /// Получить имя по умолчанию для типа объекта
        /// </summary>
        /// <param name="objectType">Тип сетевого объекта </param>
        public string GetDefaultName(DomainModel objectType)
        {
            return Run(service => service.GetDefaultName(objectType));
        }

        /// <summary>
        /// Пересоздать отчет о структуре сети
        /// </summary>
        public void CreateNetworkStructureReport()
        {
            // This uses Run with a delegate that returns nothing, so the caller gets no result.
            // Any failure can only surface as an exception from Run.
            Run(service => service.CreateNetworkStructureReport());
        }

        /// <summary>
        /// Получить список сетевых узлов, для которых применим указанный тип обновлений ПО
        /// </summary>
        public IEnumerable<NetworkNodeDto> GetNetworkNodesForSoftwareUpdate(SoftwareUpdateType softwareUpdateType)
        {
            // The update type is forwarded unchanged, and the client applies no node filtering.
            return Run(service => service.GetNetworkNodesForSoftwareUpdate(softwareUpdateType));
        }

        /// <summary>
        /// Получить список групп, для которых указанный тип обновлений ПО применим.
        /// </summary>
        public IEnumerable<NetworkGroupDto> GetNetworkGroupsForSoftwareUpdate(SoftwareUpdateType softwareUpdateType)
        {
            // This forwards the update type in the same way as GetNetworkNodesForSoftwareUpdate,
            // but returns groups instead of nodes.
            return Run(service => service.GetNetworkGroupsForSoftwareUpdate(softwareUpdateType));
        }

        /// <summary>
        /// Получить список обновлений ПО без содержимого файла обновления
        /// </summary>
        public IEnumerable<SoftwareUpdateDto> GetSoftwareUpdatesWithoutContent()
        {
            return Run(service => service.GetSoftwareUpdatesWithoutContent());
        }

        /// <summary>
        /// Получить группы ПЗ по коду ПЗ
        /// </summary>
        public IEnumerable<AppliedTaskGroup> GetAppliedTaskGroupByAppliedTaskCode(int appliedTaskCode)
        {
            return Run(service => service.GetAppliedTaskGroupByAppliedTaskCode(appliedTaskCode));
        }

        /// <summary>
        /// Check if node with specified role by address exists in network.
        /// </summary>
        /// <param name="networkNumber">Network number.</param>
        /// <param name="address">Address.</param>
        /// <param name="role">Role.</param>        
        public bool IsNetworkNodeWithAddressRegisteredInRole(int networkNumber, string address, AppliedTaskNumber role)
        {
            // The address string is passed unaltered along with the network number and the role.
            return Run(service => service.IsNetworkNodeWithAddressRegisteredInRole(networkNumber, address, role));
        }  

        /// <summary>
        /// Возвращает адрес ЦУС в собственной сети
        /// </summary>
        public string GetNetworAddressOfNccInOwnNetwork()
        {
            return Run(service => service.GetNetworAddressOfNccInOwnNetwork());
        }

        /// <summary>
        /// Return list of network node id for policy list filtration.
        /// </summary>
        public IEnumerable<int> GetNetworkNodesForPolicyManagerManagedNetworkNodesList()
        {
            return Run(service => service.GetNetworkNodesForPolicyManagerManagedNetworkNodesList());
        }

        /// <summary>
        /// Check if network node registred in role
        /// </summary>
        /// <param name="networkNumber">Network number.</param>
        /// <param name="coordinatorNumber">Coordinator number.</param>        
        /// <param name="numberOnCoordinator">Number on coordinator</param>
        /// <param name="role">Role</param>
        public bool IsNetworkNodeRegisteredInRole(int networkNumber, int coordinatorNumber, int numberOnCoordinator, AppliedTaskNumber role)
        {
            // All three numeric parts and the role are forwarded in the order given. Swapping
            // coordinatorNumber and numberOnCoordinator still compiles, because both are int.
            return Run(service => service.IsNetworkNodeRegisteredInRole(networkNumber, coordinatorNumber, numberOnCoordinator, role));
        }

        /// <summary>
        /// Получить упрощенные DTO сетевых узлов по идентификаторам
        /// </summary>
        public IEnumerable<NetworkNodeDto> GetSimpleNetworkNodeDtoByIds(IEnumerable<int> networkNodeIds)
        {
            // The id collection is forwarded unchanged, and an empty collection still triggers a
            // service call.
            return Run(service => service.GetSimpleNetworkNodeDtoByIds(networkNodeIds));
        }

        /// <summary>
        /// Получить упрощенные DTO пользователей по идентификаторам
        /// </summary>
        public IEnumerable<UserDto> GetSimpleUserDtoByIds(IEnumerable<int> userIds)
        {
            // This follows the same rule as GetSimpleNetworkNodeDtoByIds: ids are forwarded as
            // given, with no local de-duplication.
            return Run(service => service.GetSimpleUserDtoByIds(userIds));
        }
    }
}
