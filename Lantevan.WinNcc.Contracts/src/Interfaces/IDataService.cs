using System;
using System.Collections.Generic;
using System.ServiceModel;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Contracts.Settings;

namespace Lantevan.WinNcc.Contracts.Interfaces
{
    /// <summary>
    /// Интерфейс контракта операций с данными.
    /// </summary>
    [ServiceContract(Namespace = "http://winncc.lantevan.ru")]
    public interface IDataService
    {
        /// <summary>
        /// Проверяет наличие координаторов с указанным идентификатором в других объектах.
        /// </summary>
        /// <param name="request">Запрос в службу.</param>
        /// <returns>Словарь, где ключом является идентификатор координатора, а значением - результат проверки.</returns>
        [OperationContract]
        IDictionary<int, UsageCheckResult> CheckCoordinatorsOnRemoving(CheckCoordinatorAndEndpointUsagesRequest request);

        /// <summary>
        /// Проверить ограничения лицензий на объекты для элементов перечислений domainRole, domainEventCategory, domainEventType.
        /// </summary>
        /// <param name="domainModel">Элемент перечисления domainRole, domainEventCategory, domainEventType.</param>
        /// <param name="networkId">Идентификатор сети, где возвращаем true/false.</param>
        /// <returns></returns>
        [OperationContract]
        bool CheckLicenseConstraints(DomainModel domainModel, int networkId);

        /// <summary>
        /// Проверяет, истекло ли время действия учетных записей клиентского АРМ и координаторов.
        /// </summary>
        /// <returns>Сообщение, в котором указаны истекшие собственные узлы и количество найденных истекших узлов других сетей</returns>
        [OperationContract]
        String CheckLicenseObjectsExpiration();

        /// <summary>
        /// Создать отчет о структуре сети.
        /// </summary>
        [OperationContract]
        void CreateNetworkStructureReport();

        /// <summary>
        /// Есть ли сетевые узлы для формирования и отправки ключевой информации и справочников
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        bool ExistsNodesForKeysAndDirectoriesSending();

        /// <summary>
        /// Фильтрация списка идентификаторов сетевых узлов по свойству Имя
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<int> FilterNetworkNodesByName(IEnumerable<int> idsOfNodes, string nameFilter);

        /// <summary>
        /// Получение группы прикладных задач по регистрационному номеру прикладной задачи
        /// </summary>
        /// <param name="appliedTaskCode"></param>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<AppliedTaskGroup> GetAppliedTaskGroupByAppliedTaskCode(int appliedTaskCode);

        /// <summary>
        /// Получение статистики прикладных задач узла
        /// </summary>
        /// <param name="networkId"></param>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        [OperationContract]
        AppliedTaskRegistrationStatisticsDto GetAppliedTaskRegistrationStatistics(int networkId, int nodeId);

        /// <summary>
        /// Получает список прикладных задач, доступных для привязки
        /// к обобщенному сетевому узлу
        /// </summary>
        /// <returns>Список прикладных задач, доступных для привязки к шаблону</returns>
        [OperationContract]
        IEnumerable<AppliedTaskDto> GetAppliedTasksCompatibleWith(TemplateNodeType templateNodeType, IEnumerable<int> existingAppliedTaskIds, bool saveData);

        /// <summary>
        /// Список параметров события журнала
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<EventParticipantDto> GetAuditJournalParticipants(int actionRecordId);

        /// <summary>
        /// Список событий журнала регистрации
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<AuditJournalDto> GetAuditJournals();

        /// <summary>
        /// Возвращаем оставшееся в наличии кол-во значений лицензирования для свойства объекта PropertyDefs.LicenseRestriction
        /// </summary>
        /// <returns>LicenseDto - для проверки необходимого кол-ва лицензий первый конструктор LicenseDto(AvailableAvailableObjectTypesNotInOwnNetwork , AvailableObjectType.Template). Второй конструктор LicenseDto(AvailableObjectTypes, AvailableObjectType,  LicenseType.Own). </returns>
        [OperationContract]
        LicenseDto GetAvailableLicenseConstraints(Int32? networkNumber);

        /// <summary>
        /// Получает список прикладных задач для замены
        /// </summary>
        /// <param name="appliedTaskId">Идентификатор прикладной задачи</param>
        /// <returns>Список прикладных задач для замены</returns>
        [OperationContract]
        IEnumerable<AppliedTaskDto> GetAvailableRolesToReplace(int appliedTaskId);

        /// <summary>
        /// Получает коллекцию дto конфликтующих объектов.
        /// </summary>
        /// <returns>Коллекция дto конфликтующих объектов.</returns>
        [OperationContract]
        IEnumerable<ConflictDto> GetConflicts();

        /// <summary>
        /// Получить количество координаторов и оконечных узлов, определенных в данной сети.
        /// </summary>
        /// <param name="networkId">идентфиикатор сети</param>
        /// <returns>Количество координаторов координаторов и оконечных узлов, определенных в данной сети</returns>
        [OperationContract]
        Int32 GetCoordinatorAndEnpointCount(Int32 networkId);

        /// <summary>
        /// Определяет координаторы, к которым есть обращение из сетевых узлов
        /// за разделом сети, с помощью явных связей, связей по группам сетевых узлов
        /// и технических связей. Координатор при этом не должен значиться в определении
        /// раздела сети, обращения к которому присутствуют.
        /// </summary>
        /// <returns>Координаторы, к которым есть обращение из сетевых узлов за разделом сети,
        /// но координатор не принадлежит сети.</returns>
        [OperationContract]
        IEnumerable<CoordinatorDto> GetCoordinatorsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId);

        /// <summary>
        /// Подсчет количества связей объекта с объектами из других групп.
        /// </summary>
        /// <param name="firstNetworkId">Идентификатор первой сети.</param>
        /// <param name="secondNetworkId">Идентификатор второй сети.</param>
        /// <param name="domainModel">Тип объекта.</param>
        /// <returns>Количество зависимостей.</returns>
        [OperationContract]
        Int32 GetCountOfObjectLinksWithObjectsInOtherNetwork(int firstNetworkId, int secondNetworkId, DomainModel domainModel);

        /// <summary>
        /// Получает название экземпляра БД, к которой подключено приложение.
        /// </summary>
        /// <returns>Название экземпляра БД.</returns>
        [OperationContract]
        String GetDatabaseInstanceName();

        /// <summary>
        /// Возвращает имя по умолчанию для выбранного типа объекта.
        /// </summary>
        /// <param name="objectType">Тип объекта.</param>
        /// <returns>Имя по умолчанию.</returns>
        [OperationContract]
        string GetDefaultName(DomainModel objectType);

        /// <summary>
        /// Определяет подразделения, к которым есть обращение из пользователей за разделом сети, с помощью явных связей.
        /// Подразделение при этом не должно значится в определении раздела сети, обращения к которому присутствуют.
        /// </summary>
        /// <param name="firstNetworkId"></param>
        /// <param name="secondNetworkId"></param>
        /// <returns>Подразделения, к которым есть обращение из пользователей за разделом сети, но подразделение не принадлежит сети.</returns>
        [OperationContract]
        IEnumerable<DivisionDto> GetDivisionsLinkedUsersInOtherNetwork(int firstNetworkId, int secondNetworkId);

        /// <summary>
        /// Проверяет, есть ли хоть один DNS-сегмент на в этой БД
        /// </summary>
        [OperationContract]
        Int32 GetDnsSegmentsCount();

        /// <summary>
        /// Получает DNS-сервера, согласно заданным параметрам выборки
        /// </summary>
        /// <param name="nameFilter">Фильтр имени (может быть null, пустой или любой строкой)</param>
        /// <param name="networkIds">Фильтр сетей (обязательный)</param>
        /// <param name="dnsWinsAddressIds">Фильтр выбранных адресов (обязательный)</param>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<DnsWinsServerDto> GetDnsServers(String nameFilter,
            IEnumerable<Int32> networkIds, IEnumerable<Int32> dnsWinsAddressIds);

        /// <summary>
        /// Выполнение запроса к базе ключевой информации
        /// </summary>
        /// <param name="request">Запрос к базе ключевой информации</param>
        [OperationContract]
        IEnumerable<BaseDto> GetEntityObjectsByQuery(RetrieveRequest request);

        /// <summary>
        /// Список конвертов
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<EnvelopeJournalDto> GetEnvelopeJournals();

        /// <summary>
        /// Список содержимого конверта
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<Int32> GetEnvelopeRecordContents(Int32 envelopeRecordId);

        /// <summary>
        /// Получает идентификатор конверта по имени транспортного файла
        /// </summary>
        [OperationContract]
        Int32 GetEnvelopeRecordIdByTransportName(String transportName);

        /// <summary>
        /// Получение сетевых узлов для экспорта ключей и справочников 
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<NetworkNodeDto> GetExportedNodes(Int32 trustedNetworkId);

        /// <summary>
        /// Получение списка идентификаторов объектов данной сети для экспорта
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<Int32> GetExportedObjectsCountForNetwork(Int32 networkId);

        /// <summary>
        /// Получение пользователей, для экспорта ключей и справочников
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<UserDto> GetExportedUsers(Int32 trustedNetworkId);

        /// <summary>
        /// Получает класс, содержащий список настроек  
        /// </summary>
        /// <returns>Список настроек</returns>
        [OperationContract]
        SettingsSection GetGlobalSettings(SettingsType settingsType);

        /// <summary>
        /// Получение списка групп сетевых узлов которые имеют связи с одним из выбранных узлов,
        /// </summary>
        /// <param name="node1Id">Id первого сетевого узла</param>
        /// <param name="node2Id">Id второго сетевого узла</param>
        [OperationContract]
        IEnumerable<NetworkGroupDto> GetGroupsWhichLinkNetworkNodes(Int32 node1Id, Int32 node2Id);

        /// <summary>
        /// Получает дату создания БД.
        /// </summary>
        /// <returns>Дата создания БД.</returns>
        [OperationContract]
        DateTime GetInstallationDate();

        /// <summary>
        /// Возвращает данные для отображения в журнале.
        /// </summary>
        /// <param name="request">Запрос в службу.</param>
        /// <returns>Данные для отображения в журнале</returns>
        [OperationContract]
        JournalDataDto GetJournalData(JournalRequest request);

        /// <summary>
        /// Получает лицензию, которая связана с собственным сервером.
        /// </summary>
        [OperationContract]
        LicenseDto GetLicense();

        /// <summary>
        /// Получить пул лицензий, связанный с собственным сервером
        /// </summary>
        [OperationContract]
        LicensePoolDto GetLicensePool();

        /// <summary>
        /// Получает информацию для валидации лицензии
        /// </summary>
        [OperationContract]
        LicenseValidationInfo GetLicenseValidationInfo();

        /// <summary>
        /// Получить сетевой адрес сервера приложений своей сети
        /// </summary>
        [OperationContract]
        string GetNetworAddressOfNccInOwnNetwork();

        /// <summary>
        /// Получает список сетей, где собственный координатор является шлюзом в сеть.
        /// </summary>
        /// <param name="ownGatewayCoordinatorId">Собственный координатор - шлюз в сеть.</param>
        /// <returns>Список сетей.</returns>
        [OperationContract]
        IEnumerable<NetworkDto> GetNetworkByOwnGatewayCoordinator(Int32 ownGatewayCoordinatorId);

        /// <summary>
        /// Получение групп сетевых узлов для отправки ключевой информации и словарей
        /// </summary>
        [OperationContract]
        IEnumerable<NetworkGroupDto> GetNetworkGroupsForKeysAndDirectoriesSending(bool filterGroups, string nameFilter);

        /// <summary>
        /// Получение списка групп с количеством узлов, в которые будет отправлено ПО
        /// </summary>
        /// <returns>Список групп с количеством узлов</returns>
        [OperationContract]
        IEnumerable<NetworkGroupDto> GetNetworkGroupsForSoftwareUpdate(SoftwareUpdateType softwareUpdateType);

        /// <summary>
        /// Получение списка сетевых узлов для формирования словаря
        /// </summary>
        [OperationContract]
        IEnumerable<Int32> GetNetworkNodeIdsForCreateDictionaries();

        /// <summary>
        /// Получить id сетевых узлов, которым назначены прикладные задачи,
        /// использующие указанный DNS-сегмент
        /// </summary>
        [OperationContract]
        IEnumerable<NetworkNodeDto> GetNetworkNodesAffectedByDnsSegmentChange(DnsSegmentDto segment);

        /// <summary>
        /// Получение сетевых узлов, для формирования и отправки ключевой информации и справочников
        /// или для отправки ключевой информации и справочников.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<Int32> GetNetworkNodesByTaskId(int taskId);

        /// <summary>
        /// Получить сетевые узлы, доступные для добавления в список управляемых сетевых узлов
        /// в параметрах сетевого узла PolicyManager.
        /// </summary>
        /// <returns>Список сетевых узлов доступных для добавления.</returns>
        [OperationContract]
        IEnumerable<Int32> GetNetworkNodesForPolicyManagerManagedNetworkNodesList();

        /// <summary>
        /// Получить список сетевых узлов для отправки ПО
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<NetworkNodeDto> GetNetworkNodesForSoftwareUpdate(SoftwareUpdateType softwareUpdateType);

        /// <summary>
        /// Возвращает список связей сетевого узла, упорядоченный по имени с заданным фильтром.
        /// </summary>
        /// <param name="networNodeId">Идентификатор сетевого узла.</param>
        /// <param name="networkIds">Идентификаторы сетей, с фильтром которым отображаются связи.</param>
        /// <param name="nameFilter">Фильтр по имени для отображаемых связей.</param>
        /// <param name="pageNumber">Номер страницы.</param>
        /// <param name="pageSize">Размер страницы.</param>
        /// <returns>Список связей сетевого узла.</returns>
        [OperationContract]
        IEnumerable<NetworkNodesLinkDto> GetNetworkNodesLinksByFilter(Int32 networNodeId,
            IEnumerable<Int32> networkIds, string nameFilter, Int32 pageNumber, Int32 pageSize);

        /// <summary>
        /// Получить сетевые узлы без зарегистрированных пользователей и сгруппированные по идентификаторам запрашиваемых пользователей.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<Int32> GetNetworkNodesWithoutRegisteredUsers(IEnumerable<Int32> userIds, IEnumerable<Int32> networkNodeIds);

        /// <summary>
        /// Получить сетевые узлы с зарегистрированными пользователями и сгруппированные по идентификаторам запрашиваемых пользователей
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<NetworkNodeDto> GetNetworkNodesWithRegistredUsers();

        /// <summary>
        /// Получить статистику по объектам в указанной сети.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        /// <returns>Статистика по объектам в сети.</returns>
        [OperationContract]
        NetworkStatisticsDto GetNetworkStatistics(int networkId);

        /// <summary>
        /// Возвращает список связей сетевого узла с доверяемой сетью.
        /// </summary>
        /// <param name="networkNodeId">Идентификатор сетевого узла.</param>
        /// <param name="networkId">Идентфиикатор сети.</param>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<NetworkNodesLinkDto> GetNetwrokNodesLinksWithTrustedNetwork(int networkNodeId, int networkId);

        /// <summary>
        /// Получает список сетевых узлов, которым назначена указанная прикладная задача.
        /// </summary>
        /// <param name="appliedTaskId">Идентификатор прикладной задачи.</param>
        /// <param name="nodeName">Имя запрашиваемых сетевых узлов.</param>
        /// <param name="pageNumber">Номер страницы.</param>
        /// <param name="pageSize">Размер страницы.</param>
        /// <returns>Список сетевых узлов</returns>
        [OperationContract]
        IEnumerable<NetworkNodeDto> GetNodesRegisteredInAppliedTask(int appliedTaskId, string nodeName, int pageNumber, int pageSize);

        /// <summary>
        /// Получить сетевые узлы, котороым назначены прикладные задачи,
        /// использующие указанные DNS-сегменты
        /// </summary>
        [OperationContract]
        List<NetworkNodeDto> GetNodesUsesDnsSegments(List<Int32> segmentIds);

        /// <summary>
        /// Получить пользователей, не связанных явно с указанным пользователем, по фильтру с учетом сетей.
        /// </summary>
        /// <param name="userId">Идентификатор пользователя.</param>
        /// <param name="networkIds">Идентификаторы сетей.</param>
        /// <param name="nameFilter">Имя для поиска.</param>
        /// <param name="pageNumber">Номер страницы.</param>
        /// <param name="pageSize">Размер страницы.</param>
        /// <returns>Список пользователей, не связанных с указанным пользователем, удовлетворяющих фильтру.</returns>
        [OperationContract]
        IEnumerable<UserDto> GetNotLinkedUsersByFilter(Int32 userId,
            IEnumerable<Int32> networkIds, String nameFilter, int pageNumber, int pageSize);

        /// <summary>
        /// Получить прикладные задачи, которые не назначены указанному сетевому узлу.
        /// </summary>
        /// <param name="networkNodeId">Идентификатоор сетевого узла.</param>
        /// <returns>Прикладные задачи.</returns>
        [OperationContract]
        IEnumerable<AppliedTaskDto> GetNotRegisteredTasksByNode(int networkNodeId);

        /// <summary>
        /// Выполнение запроса к базе ключевой информации для получения идентификаторов объектов
        /// </summary>
        /// <param name="request">Запрос к базе ключевой информации</param>
        [OperationContract]
        IEnumerable<int> GetObjectIdsByQuery(RetrieveRequest request);

        /// <summary>
        /// Выполнение запроса к базе ключевой информации для подсчета количества объектов
        /// </summary>
        /// <param name="request">Запрос к базе ключевой информации</param>
        [OperationContract]
        int GetObjectsCountByQuery(RetrieveRequest request);

        /// <summary>
        /// Получает лицензию, которая связана с собственным сервером.
        /// </summary>
        [OperationContract]
        LicenseDto GetOwnLicense();

        /// <summary>
        /// Получает собственную сеть.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        NetworkDto GetOwnNetwork();

        /// <summary>
        /// Вычисление количества лицензий доступных в собственной сети для создания объектов.
        /// </summary>
        /// <returns>указание значение для LicenseLimitationType int.MinValue не ограничено, 
        /// LicenseLimitationType int.MaxValue ограничение по зонируемости. </returns>
        [OperationContract]
        LicenseDto GetOwnNetworkAvailableLicenseValues();

        /// <summary>
        /// Вычисление количества используемых своей сетью лицензий.
        /// </summary>
        [OperationContract]
        LicenseDto GetOwnNetworkUsedLicenseValues();

        /// <summary>
        /// Получить краткую информацию по сетевым узлам.
        /// </summary>
        /// <param name="networkNodeIds">Идентификаторы сетевых узлов.</param>
        /// <returns>Краткая информация.</returns>
        [OperationContract]
        IEnumerable<NetworkNodeDto> GetSimpleNetworkNodeDtoByIds(IEnumerable<int> networkNodeIds);

        /// <summary>
        /// Получить краткую информацию по пользователям.
        /// </summary>
        /// <param name="userIds">Идентификаторы пользователей.</param>
        /// <returns>Краткая информация.</returns>
        [OperationContract]
        IEnumerable<UserDto> GetSimpleUserDtoByIds(IEnumerable<int> userIds);

        /// <summary>
        /// Получение списка программных обновлений без контента
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<SoftwareUpdateDto> GetSoftwareUpdatesWithoutContent();

        /// <summary>
        /// Получить идентификаторы и названия шаблонов, использующих указанный DNS-сегмент
        /// </summary>
        [OperationContract]
        IEnumerable<NamedDto> GetTemplatesAffectedByDnsSegmentChange(DnsSegmentDto segment);

        /// <summary>
        /// Получить идентификаторы, имена и типы шаблонов обобщенного сетевого узла,
        /// использующих DNS-сегменты с указанными идентификаторами
        /// </summary>
        [OperationContract]
        List<TemplateContainerDto> GetTemplatesUsesDnsSegments(List<Int32> segmentIds);

        /// <summary>
        /// Выполнение запроса к базе ключевой информации для подсчета количества объектов
        /// </summary>
        /// <param name="request">Запрос к базе ключевой информации</param>
        [OperationContract]
        int GetUncommittedObjectsCountByQuery(RetrieveRequest request);

        /// <summary>
        /// Возвращает список межсетевых связей пользователя с координатора, упорядоченный по имени с заданным фильтром.
        /// </summary>
        /// <param name="userId">Идентификатор пользователя.</param>
        /// <param name="networkIds">Идентификаторы сетей, с фильтром которым отображаются связи.</param>
        /// <param name="nameFilter">Фильтр по имени для отображаемых связей.</param>
        /// <param name="pageNumber">Номер страницы.</param>
        /// <param name="pageSize">Размер страницы.</param>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<UserUserLinkDto> GetUserLinksByFilter(Int32 userId,
            IEnumerable<Int32> networkIds, String nameFilter, Int32 pageNumber, Int32 pageSize);

        /// <summary>
        /// Определяет пользователей, к которым есть обращение из подразделений за разделом сети, 
        /// с помощью связей по подразделениям.
        /// Пользователь при этом не должен значиться в определении раздела сети, обращение к которому присутствует.
        /// </summary>
        /// <param name="firstNetworkId"></param>
        /// <param name="secondNetworkId"></param>
        /// <returns>Пользователи, к которым есть обращение из подразделений за разделом сети, но пользователь не принадлежит сети.</returns>
        [OperationContract]
        IEnumerable<UserDto> GetUsersLinkedWithDivisionsInOtherNetwork(int firstNetworkId, int secondNetworkId);

        /// <summary>
        /// Возвращает список связей трансляционной сети пользователя с сетевыми узлами заданной сети.
        /// </summary>
        /// <param name="userId">Идентификатор пользователя.</param>
        /// <param name="trustedNetworkId">Идентификатор доверяемой сети.</param>
        /// <returns>Список</returns>
        [OperationContract]
        IEnumerable<UserUserLinkDto> GetUsersLinkedWithUserInOtherNetwork(Int32 userId, Int32 trustedNetworkId);

        /// <summary>
        /// Получить связи с сетевыми узлами для пользователей, зарегистрированных в указанном подразделении, по составному ключу.
        /// </summary>
        /// <param name="divisionId">Идентификатор подразделения.</param>
        /// <param name="userId">Идентификатор пользователя.</param>
        /// <param name="divisionName">Имя подразделения.</param>
        /// <param name="userName">Имя пользователя.</param>
        /// <param name="pageNumber">Номер страницы.</param>
        /// <param name="pageSize">Размер страницы.</param>
        /// <returns>Связи пользователей с узлами в заданных границах.</returns>
        [OperationContract]
        IEnumerable<UserDivisionRegistrationDto> GetUsersRegisteredInDivision(Int32? divisionId,
            Int32? userId, string divisionName, string userName, Int32 pageNumber, Int32 pageSize);

        /// <summary>
        /// Получить информацию о пользователях, зарегистрированных на сетевых узлах,
        /// сгруппированных по идентификатору объекта сетевого узла.
        /// </summary>
        /// <param name="networkNodeIds">Идентификаторы сетевых узлов.</param>
        /// <returns>Информация о пользователях.</returns>
        [OperationContract]
        IEnumerable<UserDto> GetUsersRegistredOnNetworkNodes(IEnumerable<int> networkNodeIds);

        /// <summary>
        /// Получает коллекцию DTO WINS-серверов с указанными параметрами фильтрации
        /// </summary>
        /// <param name="nameFilter">Фильтр по имени (если пустое или null - без фильтра)</param>
        /// <param name="networkIds">Обязательный фильтр по идентификаторам сетей</param>
        /// <param name="dnsWinsAddressIds">Обязательный фильтр по идентификаторам выбранных адресов</param>
        [OperationContract]
        IEnumerable<DnsWinsServerDto> GetWinsServers(String nameFilter,
            IEnumerable<Int32> networkIds, IEnumerable<Int32> dnsWinsAddressIds);

        /// <summary>
        /// Определяет рабочие станции, к которым есть обращение из сетевых узлов
        /// за разделом сети, с помощью явных связей, связей по группам сетевых узлов
        /// и технических связей. Рабочая станция при этом не должна значиться в определении
        /// раздела сети, обращения к которому присутствуют.
        /// </summary>
        /// <returns>Рабочие станции, к которым есть обращение из сетевых узлов за разделом сети,
        /// но рабочая станция не принадлежит сети.</returns>
        [OperationContract]
        IEnumerable<WorkstationDto> GetWorkstationsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId);

        /// <summary>
        /// Проверяет отсутствие связей пользователей сетевого узла с указанными доверенными сетевыми узлами.
        /// </summary>
        /// <param name="networkNodeId">Идентификатор сетевого узла</param>
        /// <param name="trustedNetworkNodeIds">Идентификаторы доверенных сетевых узлов</param>
        [OperationContract]
        bool HasNoUserLinksWithAnyOfTrustedNodes(int networkNodeId, IEnumerable<int> trustedNetworkNodeIds);

        /// <summary>
        /// Проверяет, пересекается ли указанная зона с зонами в других DNS-сегментах
        /// </summary>
        /// <param name="selfSegmentId">Идентификатор сегмента</param>
        /// <param name="zoneName">Имя зоны</param>
        [OperationContract]
        bool IsDnsZoneIntersectsWithZoneInOtherSegments(Int32 selfSegmentId, string zoneName);

        /// <summary>
        /// Проверяет, зарегистрирован ли сетевой узел с заданной ролью.
        /// </summary>
        /// <param name="networkNumber">Номер сети</param>
        /// <param name="coordinatorNumber">Регистрационный номер координатора</param>
        /// <param name="numberOnCoordinator">Регистрационный номер на координаторе</param>
        /// <param name="role">Регистрационный номер задачи</param>
        /// <returns>true - узел зарегистрирован с данной ролью, false - иначе</returns>
        [OperationContract]
        bool IsNetworkNodeRegisteredInRole(int networkNumber, int coordinatorNumber, int numberOnCoordinator,
            AppliedTaskNumber role);

        /// <summary>
        /// Проверяет, зарегистрирован ли сетевой узел с заданной ролью.
        /// </summary>
        /// <returns>true - узел зарегистрирован с данной ролью, false - иначе</returns>
        [OperationContract]
        bool IsNetworkNodeWithAddressRegisteredInRole(int networkNumber, string address,
            AppliedTaskNumber role);

        /// <summary>
        /// Проверяет уникальность названий сетевого узла/группы.
        /// </summary>
        /// <param name="name">Название сетевого узла/группы.</param>
        /// <param name="id">Id сетевого узла/группы, уже имеющего данное имя.</param>
        /// <param name="networkId">Id сети, в которой необходимо проверить.</param>
        /// <returns>true - название с таким именем уже есть.</returns>
        [OperationContract]
        bool IsNodeOrNetworkGroupNameUniqueInNetwork(string name, int id, int networkId);

        /// <summary>
        /// Проверяет уникальность названий псевдонимов пользователей в пределах сети.
        /// </summary>
        /// <param name="aliasId">ID псевдонима, имя которого проверяется.</param>
        /// <param name="aliasName">Имя псевдонима, которое  проверяется.</param>
        /// <returns>true - название с таким именем уже есть.</returns>
        [OperationContract]
        bool IsUserAliasUniqueInNetwork(int aliasId, string aliasName);

        /// <summary>
        /// Проверяет уникальность названий подразделений/пользователей.
        /// </summary>
        /// <param name="name">Название подразделения/пользователя.</param>
        /// <param name="id">Id подразделения/пользователя, уже имеющего данное имя.</param>
        /// <param name="networkId">Id сети, в которой необходимо проверить.</param>
        /// <returns>true - название с таким именем уже есть.</returns>
        [OperationContract]
        bool IsUserOrDivisionNameUniqueInNetwork(string name, int id, int networkId);

        /// <summary>
        /// Существует ли сеть с заданным именем
        /// </summary>
        /// <param name="name">Имя сети</param>
        /// <returns>true - сеть с таким именем существует, иначе - false</returns>
        [OperationContract]
        bool NetworkWithSameNameExists(string name);

        /// <summary>
        /// Получает все возможные значения параметров обобщенного узла, определяемых шаблонами.
        /// </summary>
        /// <param name="templateIds">Коллекция идентификаторов обобщённых сетевых узлов</param>
        /// <returns>Все возможные значения параметров обобщенного узла, определяемых шаблонами.</returns>
        [OperationContract]
        ProposedNetworkNodeParamsDto ProposeNetworkNodeParams(System.Collections.Generic.IList<int> templateIds);
    }
}
