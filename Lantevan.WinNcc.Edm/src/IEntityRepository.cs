using System;
using System.Collections.Generic;
using Stubs.SqlServer;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm.NetworkStatistic;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Репозиторий для Entity Framework модели
    /// </summary>
    public interface IEntityRepository : IDisposable
    {
        /// <summary>
        /// Строка соединения к базе данных
        /// </summary>
        string ConnectionString { get; }
        /// <summary>
        /// Exposed next to ConnectionString as a separate read-only value.
        /// </summary>
        string DatabaseInstanceName { get; }
        /// <summary>
        /// Обновляет словари, для всех координаторов нашей сети
        /// </summary>
        void AllCoordinatorsInOwnNetworkRequireDictionaryUpdate();
        /// <summary>
        /// Добавление объекта в контекст модели.
        /// </summary>
        /// <param name="instance">Добавляемый объект.</param>
        void Add(EntityKeyObject instance);
        
        /// <summary>
        /// Присоединение объекта в контекст модели
        /// </summary>
        /// <param name="instance">Присоединяемый объект</param>
        void Attach(EntityKeyObject instance);

        /// <summary>
        /// Удаляет координоторов из предыдущих координаторов для которых сквозной ключ не сгенерирован
        /// </summary>
        /// <param name="delayInHours">Ожидание после просроченного ключа</param>
        void CleanPreviousCoordinators(int delayInHours);

        /// <summary>
        /// Очистка конфликтов.
        /// </summary>
        void ClearConflicts();

        /// <summary>
        /// Создает конфликты назначенного задания для набора узлов.
        /// </summary>
        /// <param name="networkNodeIds">Идентификаторы конфликтных узлов.</param>
        void CreateAppliedTaskConflicts(IEnumerable<int> networkNodeIds = null);
        
        /// <summary>
        /// Создает конфликты назначенных заданий на узлах внешней сети.
        /// </summary>
        /// <param name="trustedNetworkId">Идентификатор доверенной сети, для которой производится экспорт.</param>
        void CreateExportedNodesWithoutAppliedTaskConflicts(int trustedNetworkId);

        /// <summary>
        /// Создает конфликты лицензий для ролей.
        /// </summary>
        /// <param name="roleLicenseCount">Сведения о количестве используемых ролей.</param>
        void CreateLicenseRolesCountConflicts(IEnumerable<RoleLicenseInfo> roleLicenseCount);

        /// <summary>
        /// Создает конфликты связанные с регистрацией узла в программном комплексе.
        /// </summary>
        /// <param name="networkNodeIds">Идентификторы инетересующих узлов.</param>
        void CreateNodeRegistrationConflict(IEnumerable<int> networkNodeIds = null);

        /// <summary>
        /// Создает конфликты просроченных лицензий ролей.
        /// </summary>
        /// <param name="conflictTypeNumber">Номер типа конфликта</param>
        void CreateRoleLicenseExpiredConflict(ConflictTypeNumber conflictTypeNumber);
        /// <summary>
        /// Создает конфликты связанные с регистрацией пользователей в программном комплексе.
        /// </summary>
        /// <param name="userIds">Идентификаторы инетересующих пользователей</param>
        void CreateUserRegistrationConflict(IEnumerable<int> userIds = null);

        /// <summary>
        /// Удалить сущность из контекста модели.
        /// </summary>
        /// <typeparam name="T">Тип сущности.</typeparam>
        /// <param name="domainObject">Сущность.</param>
        void Delete<T>(T domainObject) where T : EntityKeyObject;

        /// <summary>
        /// Удаляет справочники.
        /// </summary>
        /// <param name="deleteNMatrix">True, если нужно удалить справочник N-матрица.</param>
        void DeleteAllCommonDictionaries(bool deleteNMatrix);

        /// <summary>
        /// Удаляет сегменты без узлов.
        /// </summary>
        /// <param name="dnsSegments">Сегменты для удаления.</param>
        void DeleteDnsSegments(IEnumerable<int> dnsSegments);

        /// <summary>
        /// Удаляет коллектив.
        /// </summary>
        /// <param name="collectiveId">Идентификатор коллектива.</param>
        void DeleteLegacyCollective(int collectiveId);

        /// <summary>
        /// Отсоединение объекта от контекста модели.
        /// </summary>
        /// <param name="entity">Объект для отсоединения.</param>
        void Detach(EntityKeyObject entity);

        /// <summary>
        /// Перестает отслеживать объект.
        /// </summary>
        /// <param name="entities">Объекты.</param>
        void Evict<T>(params T[] entities) where T : EntityKeyObject;

        /// <summary>
        /// Выполнение запроса описываемого на TSQL языке.
        /// </summary>
        /// <typeparam name="T">Тип возвращаемых объектов.</typeparam>
        /// <param name="commandText">Строка запроса.</param>
        /// <param name="parameters">Параметры запроса.</param>
        /// <returns>Возвращает результат выполнения запроса.</returns>
        IEnumerable<T> ExecuteStoreQuery<T>(string commandText, params SqlParameter[] parameters);

        /// <summary>
        /// Выполнение запроса описываемого на TSQL языке.
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого объекта.</typeparam>
        /// <param name="commandText">Строка запроса.</param>
        /// <param name="parameters">Параметры запроса.</param>
        /// <returns>Возвращает результат выполнения запроса.</returns>
        T ExecuteStoreQueryUnique<T>(string commandText, params SqlParameter[] parameters);

        /// <summary>
        /// Проверка на то, существуют ли доверенные узлы/ подсетевые координаторы/ не привязанные пользователи
        /// </summary>
        bool ExistsNodesForKeysAndDirectoriesSending();

         /// <summary>
        /// Фильтрация узлов сети по имени
        /// </summary>
        IEnumerable<int> FilterNetworkNodesByName(IEnumerable<int> idsOfNodes, string nameFilter);

        /// <summary>
        /// Возвращает все доверенные активные сети
        /// </summary>
        /// <returns>Активные доверенные сети</returns> 
        List<Network> GetActiveTrustedNetworks();

        /// <summary>
        /// Получить все элементы модели.
        /// </summary>
        /// <typeparam name="T">Тип элемента.</typeparam>
        /// <returns>Возвращает все элементы модели требуемого типа.</returns>
        List<T> GetAll<T>() where T : EntityKeyObject;

        /// <summary>
        /// Получить все координаторы в нашей сети
        /// </summary>
        /// <returns>Возвращаем все координаторы в нашей сети</returns>
        List<NetworkNodeInfo> GetAllCoordinatorsInOwnNetworkForStatistic();

        /// <summary>
        /// Возвращает словари для одного узла
        /// </summary>
        /// <returns>Словари для одного узла</returns>
        List<NetworkDictionaryDto> GetAllDictionariesForNode(NetworkNode node);

        /// <summary>
        /// Получить все подразделения в нашей сети
        /// </summary>
        /// <returns>Возвращаем все подразделения в нашей сети</returns>
        List<DivisionInfo> GetAllDivisionsInOwnNetworkForStatistic();

        /// <summary>
        /// Получить все конечные узлы в нашей сети
        /// </summary>
        /// <returns>Возвращаем все свитчи и конечные узлы в нашей сети</returns>
        List<NetworkNodeInfo> GetAllEndpointsInOwnNetworkForStatistic();

        /// <summary>
        /// Получить список лицензий.
        /// </summary>
        /// <returns>Возвращает список лицензий.</returns>
        List<License> GetAllLicenses();

        /// <summary>
        /// Получить всех пользователей в нашей сети
        /// </summary>
        /// <returns>Возвращаем всех пользователей в нашей сети</returns>
        List<UserInfo> GetAllUsersInOwnNetworkForStatistic();


        /// <summary>
        /// Получить все рабочие станции в нашей сети
        /// </summary>
        /// <returns>Возвращаем все рабочие станции в нашей сети</returns>
        List<NetworkNodeInfo> GetAllWorkstationsInOwnNetworkForStatistic();

        /// <summary>
        /// Возвращает количество назначенной задаче в ВУ.
        /// </summary>
        /// <param name="propertyName">Наименование свойства.</param>
        /// <param name="networkNumber">Номер локальной сети.</param>
        /// <param name="ignoredNode">Игнорируемый ВУ.</param>
        /// <returns>Возвращает количество назначенной задаче на ВУ.</returns>
        int GetAmountOfAdditionalProperties(AppliedTaskRegistrationPropertyName propertyName, int networkNumber, NetworkNode ignoredNode);
        
        /// <summary>
        /// Both network ids are plain ints, so swapping the first and second id still compiles.
        /// Callers must keep the argument order the implementation expects.
        /// </summary>
        int GetAmountOfCoordinatorLinksWithCoordinatorsInOtherNetwork(int firstNetworkId, int secondNetworkId);

        /// <summary>
        /// Get amount of division links with users in other trusted network
        /// </summary>
        /// <param name="firstNetworkId"> First network id</param>
        /// <param name="secondNetworkId"> Second network id</param>
        /// <returns>Amount of division links with users in other trusted network</returns>
        int GetAmountOfDivisionLinksWithUsersInOtherNetwork(int firstNetworkId, int secondNetworkId);
        
        /// <summary>
        /// Получает количество экспортированных объектов для сети.
        /// </summary>
        /// <param name="networkId">Идентификатор доверенной сети.</param>
        /// <returns>Возвращает количество экспортированных объектов для сети: группы, координаторы, рабочие станции, узлы доступа.</returns>
        IEnumerable<int> GetAmountOfExportedObjectsForNetwork(int networkId);

        /// <summary>
        /// Получить количество узлов в сети.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        /// <returns>Возвращает количество узлов в сети.</returns>
        int GetAmountOfNetworkNodesByNetwork(int networkId);

        /// <summary>
        /// Both network ids are plain ints, so swapping them still compiles. Keep the argument
        /// order the implementation expects.
        /// </summary>
        int GetAmountOfNodeLinksWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId);

        /// <summary>
        /// Возвращает количество туннелей с ролью "Нефиксированный туннельный узел"
        /// </summary>
        /// <returns>Количество туннелей с ролью "Нефиксированный туннельный узел".</returns>
        int GetAmountOfNotFixedTunnels();

        /// <summary>
        /// Получение количества объектов по запросу.
        /// </summary>
        /// <param name="query">Запрос.</param>
        /// <returns>Возвращает количество объектов удовлетворяющих параметрам запроса.</returns>
        int GetAmountOfObjectsByQuery(QueryObject query);

        /// <summary>
        /// Получение количества шаблонов с тем же именем что и переданное.
        /// </summary>
        /// <param name="name">Имя шаблона.</param>
        /// <param name="currentId">Идентификатор текущего шаблона.</param>
        /// <returns>Возвращает количество шаблонов с тем же именем что и переданное.</returns>
        int GetAmountOfTemplatesByName(string name, int currentId);

        /// <summary>
        /// Both network ids are plain ints, so swapping them still compiles. Keep the argument
        /// order the implementation expects.
        /// </summary>
        int GetAmountOfUserLinksWithUsersAndDivisionsInOtherNetworks(int firstNetworkId, int secondNetworkId);

        /// <summary>
        /// Получить количество пользователей в сети, включая наследников.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        /// <returns>Возвращает количество пользователей в сети, включая наследников.</returns>
        int GetAmountOfUsersByNetwork(int networkId);

        /// <summary>
        /// Both network ids are plain ints, so swapping them still compiles. Keep the argument
        /// order the implementation expects.
        /// </summary>
        int GetAmountOfWorkstationLinksWithWorkstationsInOtherNetwork(int firstNetworkId, int secondNetworkId);

        /// <summary>
        /// Возвращает группы с задачами по коду задачи.
        /// </summary>
        /// <param name="appliedTaskCode">Код задачи.</param>
        /// <returns>Возвращает группы с задачами по коду задачи.</returns>
        IEnumerable<AppliedTaskGroup> GetAppliedTaskGroupByAppliedTaskCode(int appliedTaskCode);

        /// <summary>
        /// Возвращает код задач по группе.
        /// </summary>
        /// <param name="appliedTaskGroup">Группа задач.</param>
        /// <returns>Возвращает код задач по группе.</returns>
        IEnumerable<AppliedTaskNumber> GetAppliedTaskNumbersByAppliedTaskGroup(AppliedTaskGroup appliedTaskGroup);

        /// <summary>
        /// Получить регистрацию узла в задании или null.
        /// </summary>
        /// <param name="networkNodeId">Идентификатор узла.</param>
        /// <param name="appliedTaskId">Идентификатор задачи.</param>
        /// <returns>Возвращает регистрацию узла в задании или null.</returns>
        AppliedTaskRegistration GetAppliedTaskRegistration(int networkNodeId, int appliedTaskId);

        /// <summary>
        /// Получить регистрацию назначенной задачи для узла.
        /// </summary>
        /// <param name="networkNode">Узел.</param>
        /// <param name="appliedTaskNumber">Код назначенной задачи.</param>
        /// <returns>Регистрация назначенной задачи для узла.</returns>
        AppliedTaskRegistration GetAppliedTaskRegistrationForNode(NetworkNode networkNode, AppliedTaskNumber appliedTaskNumber);

        /// <summary>
        /// Получает свойства для регистрации задания из собственной сети.
        /// </summary>
        /// <returns>Возвращает свойства для регистрации задания из собственной сети.</returns>
        IEnumerable<AppliedTaskRegistrationProperty> GetAppliedTaskRegistrationPropertiesByOwnNetwork();

        /// <summary>
        /// Возвращает свойства для регистрации задания из собственной сети по имени свойства.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        /// <returns>Возвращает свойства для регистрации задания из собственной сети по имени свойства.</returns>
        List<AppliedTaskRegistrationProperty> GetAppliedTaskRegistrationPropertiesByOwnNetworkByName(AppliedTaskRegistrationPropertyName propertyName);

        /// <summary>
        /// Получить регистрации в задании.
        /// </summary>
        /// <param name="appliedTaskNumber">Код задачи.</param>
        /// <returns>Возвращает регистрации в задании.</returns>
        IList<AppliedTaskRegistration> GetAppliedTaskRegistrations(AppliedTaskNumber appliedTaskNumber);

        /// <summary>
        /// Возвращает регистрации в задачах.
        /// </summary>
        /// <param name="networkId">Идентификатор доверенной сети.</param>
        /// <param name="appliedTaskIds">Идентификаторы задач.</param>
        /// <returns>Возвращает регистрации в задачах.</returns>
        IList<AppliedTaskRegistration> GetAppliedTaskRegistrations(int networkId, List<int> appliedTaskIds);

        /// <summary>
        /// Возвращает количество координаторов и ВУ которые зарегистрированы есть в определенной сети
        /// который запущено назначенных задание
        /// </summary>
        /// <param name="networkId">Сеть</param>
        /// <returns>Словарь: ключ - код роли, значение - сведения о лицензии роли</returns>
        IDictionary<int, RoleLicenseInfo> GetAppliedTasksLicenseCountForNetwork(int networkId);

        /// <summary>
        /// Получает перечень назначенных задач, которые могут быть зарегистрированы в узле.
        /// </summary>
        /// <param name="licenseProperties">Перечень лицензионных свойст.</param>
        /// <returns>Перечень назначенных заданий, которые могут быть регистрированными в узле.</returns>
        List<AppliedTask> GetAppropriateAppliedTasks(IEnumerable<LicenseProperty> licenseProperties);

        /// <summary>
        /// Извелчь все правила межсетевого экрана, ассоциированные с узлом.
        /// </summary>
        /// <param name="networkNode">Узел сети.</param>
        /// <returns>Набор правил межсетевого экрана, ассоциированных с узлом.</returns>
        List<FirewallSettings> GetAssociatedFirewallSettings(NetworkNode networkNode);

        /// <summary>
        /// Получение хоста системы по идентификатору из репозитория.
        /// </summary>
        /// <typeparam name="T">Тип получаемого объекта.</typeparam>
        /// <param name="id">Идентификатор объекта.</param>
        /// <returns>Возвращает объект хоста по идентификатору.</returns>
        T GetById<T>(int id) where T : EntityKeyObject;

        /// <summary>
        /// Возвращает объект по идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="type">Тип получаемого объекта.</param>
        /// <returns>Возвращает объект по идентификатору.</returns>
        object GetById(int id, Type type);

        /// <summary>
        /// Возвращает объекты моделии по идентификаторам.
        /// </summary>
        /// <param name="idList">Идентификаторы объектов.</param>
        /// <typeparam name="T">Тип элемента.</typeparam>
        /// <returns>Возвращает объекты.</returns>
        List<T> GetByIdList<T>(List<int> idList) where T : DomainObject;

        /// <summary>
        /// Возвращает коллектив по идентификатору узла и идентификатору связуемого сетевого владельца.
        /// </summary>
        /// <param name="networkNodeId">Идентификатор узла.</param>
        /// <param name="linkableNetworkObjectId">Идентификатор связуемого сетевого владельца.</param>
        /// <returns>Возвращает коллектив по идентификатору узла и идентификатору связуемого сетевого владельца.</returns>
        Collective GetCollectiveByNetworkNodeIdAndLinkableNetworkObjectId(int networkNodeId, int linkableNetworkObjectId);

        /// <summary>
        /// Возвращает коллективы для удаления при удалении регистрации пользователя на подразделении.
        /// </summary>
        /// <param name="userId">Идентификатор пользователя.</param>
        /// <param name="divisionId">Идентификатор регистрации подразделения.</param>
        /// <returns>Возвращает коллективы для удаления.</returns>
        IEnumerable<Collective> GetCollectivesForDeletingOnUserDivisionRegistrationDeleting(int userId, int divisionId);

        /// <summary>
        /// Получение списка словарей
        /// </summary>
        /// <returns>Общие справочники</returns>
        IEnumerable<CommonNetworkDictionary> GetCommonDictionaries();

        /// <summary>
        /// Возвращает идентификаторы координаторов, для которых есть конфликт о некорректном приватном ip-адресе сервера подключений.
        /// </summary>
        /// <returns>Идентификаторы координаторов, для которых есть конфликт о некорректном приватном ip-адресе сервера подключений.</returns>
        List<int> GetConflictDynCoordinatorsWithoutConnectionServer();

        /// <summary>
        /// Получить конфликты.
        /// </summary>
        /// <param name="networkObject">Сетевой владелец.</param>
        /// <returns>Возвращает конфликты.</returns>
        List<Conflict> GetConflicts(NetworkObject networkObject);

        /// <summary>
        /// Получает активное соединение.
        /// </summary>
        /// <returns>Возвращает активное соединение.</returns>
        System.Data.IDbConnection GetConnection();

        /// <summary>
        /// Returns a single combined count for the network with the given id.
        /// </summary>
        int GetCoordinatorAndEndpointCount(int networkId);

        /// <summary>
        /// Извлечь координатора по номеру ВУ.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        /// <param name="innerNetworkIdentifier">Номер ВУ.</param>
        /// <returns>Координатор.</returns>
        Coordinator GetCoordinatorByInnerNetworkIdentifier(
            int networkId, 
            int innerNetworkIdentifier);

        /// <summary>
        /// Извлечь координатора по номеру ВУ.
        /// </summary>
        /// <param name="networkNumber">Номер ЛВС.</param>
        /// <param name="numberInsideNetwork">Номер ВУ.</param>
        /// <returns>Координатор.</returns>
        Coordinator GetCoordinatorByNumberInsideNetwork(int networkNumber, int numberInsideNetwork);

        /// <summary>
        /// Извлечь координатора по номеру ВУ.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        /// <param name="numberInsideNetwork">Номер ВУ.</param>
        /// <returns>Координатор.</returns>
        Coordinator GetCoordinatorByNumberInsideNetworkAndNetworkId(int networkId, int numberInsideNetwork);

        /// <summary>
        /// Возвращает идентификаторы координаторов, для которых есть конфликт о некорректном приватном ip-адресе сервера подключений.
        /// </summary>
        /// <param name="connectionServerId">Идентификатор координатора сервера подключений.</param>
        /// <returns>Идентификаторы координаторов, для которых есть конфликт о некорректном приватном ip-адресе сервера подключений.</returns>
        List<int> GetCoordinatorClientsWhoUsesConnectionServerIps(int connectionServerId);

        /// <summary>
        /// Returns coordinator ids as a list.
        /// </summary>
        List<int> GetCoordinatorIdsForSendDictionaries();

        /// <summary>
        /// Accepts any sequence of ids. An empty sequence is a valid argument.
        /// </summary>
        IEnumerable<Coordinator> GetCoordinatorsByIdList(IEnumerable<int> idList);

        /// <summary>
        /// Возвращает КЦ, которые не зарегистрированы в ролях для определенных УЗ
        /// </summary>
        /// <param name="networkNodeIds">Идентификаторы УЗ</param>
        /// <param name="taskNumbers">Назначенные задачи для исключения</param>
        /// <returns>Количество координаторов</returns>
        int GetCoordinatorsCountExceptRoles(IEnumerable<int> networkNodeIds, IEnumerable<int> taskNumbers);

        /// <summary>
        /// Возвращает количество координаторов, которые зарегистрированы в определённых узлах
        /// </summary>
        /// <param name="networkNodeIds">Идентификаторы УЗ, для выборки степени их регистрации на координаторах</param>
        /// <returns>>Количество координаторов, которые зарегистрированы в определённых узлах</returns>
        int GetCoordinatorsCountForNodeList(IEnumerable<int> networkNodeIds);

        /// <summary>
        /// Same two-network-id pair as the link counters above. Swapping the ids compiles silently.
        /// </summary>
        IEnumerable<Coordinator> GetCoordinatorsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId);

        /// <summary>
        /// Returns ids as a lazily typed IEnumerable, so callers that enumerate more than once may
        /// repeat the work.
        /// </summary>
        IEnumerable<int> GetCoorinatorIdsForCreateDictionaries();

        /// <summary>
        /// Map keyed by int with an int count per key. The single-task form is the next method.
        /// </summary>
        IDictionary<int, int> GetCountOfAllNodesRegisteredInAppliedTask();

        /// <summary>
        /// Single-task form of the map above.
        /// </summary>
        int GetCountOfNodesRegisteredInAppliedTask(int appliedTaskId);

        /// <summary>
        /// Получить число зарегистрированных как в ручную так и в автоматическом режиме узлов.
        /// </summary>
        /// <param name="appliedTaskId">Идентификатор зарегистрированной задачи.</param>
        /// <returns>Число зарегистрированных как в ручную так и в автоматическом режиме узлов.</returns>
        int GetCountOfRegistrationInTask(int appliedTaskId);

        /// <summary>
        /// Counts registered users for one network id.
        /// </summary>
        int GetCountOfRegistredUsers(int networkId);

        IList<NetworkNode> GetCrlDistributionList();

        /// <summary>
        /// Возвращает назначенную задачу по коду.
        /// </summary>
        /// <param name="code">Код назначенной задачи.</param>
        /// <returns>Назначенная задача собственной сети.</returns>
        AppliedTask GetDefaultAppliedTaskByCode(AppliedTaskNumber code);

        /// <summary>
        /// Builds a default name from the given base name and separator.
        /// </summary>
        string GetDefaultNameForDivision(string defaultName, string nameSeparator);

        /// <summary>
        /// Builds a default name from the given base name and separator.
        /// </summary>
        string GetDefaultNameForDnsSegment(string dnsSegmentDefaultName, string defaultSeparator);

        /// <summary>
        /// Builds a default name from the given base name and separator.
        /// </summary>
        string GetDefaultNameForNetworkGroup(string defaultName, string nameSeparator);

        /// <summary>
        /// Builds a default name from the given base name and separator.
        /// </summary>
        string GetDefaultNameForNetworkNode(string defaultName, string nameSeparator);

        /// <summary>
        /// Builds a default name from the given base name and separator.
        /// </summary>
        string GetDefaultNameForTemplateContainer(string defaultName, string nameSeparator);

        /// <summary>
        /// Builds a default name from the given base name and separator.
        /// </summary>
        string GetDefaultNameForUser(string defaultName, string nameSeparator);

        /// <summary>
        /// Returns a single group for the network id.
        /// </summary>
        NetworkGroup GetDefaultNetworkGroup(int networkId);

        /// <summary>
        /// One int value per DictionaryType key. A type can appear at most once.
        /// </summary>
        Dictionary<DictionaryType, int> GetDictionaryTypesForNode(int nodeId);

        /// <summary>
        /// The collective type is given by an int identifier, unlike the list-based enabled variant
        /// further down.
        /// </summary>
        List<ForbiddenCollective> GetDisabledForbiddenCollectivesByCollectiveType(int collectiveTypeIdentifier);

        List<int> GetDivisionIdsOfUserForStatistic(UserInfo user);

        /// <summary>
        /// A HashSet, so duplicate division names collapse into one entry.
        /// </summary>
        HashSet<string> GetDivisionNames(int trustedNetworkNumber);

        /// <summary>
        /// Same two-network-id pair as the link counters above. Swapping the ids compiles silently.
        /// </summary>
        IEnumerable<Division> GetDivisionsLinkedUsersInOtherNetwork(int firstNetworkId, int secondNetworkId);

        /// <summary>
        /// Получает количество сегментов.
        /// </summary>
        /// <returns>Возвращает количество сегментов.</returns>
        int GetDnsSegmentsCount();

        /// <summary>
        /// Получить список DNS серверов
        /// </summary>
        IEnumerable<Lantevan.WinNcc.Edm.NHibernate.DnsAddress> GetDnsServers(string nameFilter, IEnumerable<int> networkIds, IEnumerable<int> dnsWinsAddressIds);

        /// <summary>
        /// Returns ids only, not server entities.
        /// </summary>
        List<int> GetDnsServersWithNoSegments();
        
        /// <summary>
        /// Returns ids only.
        /// </summary>
        List<int> GetDynamicCoordinatorsWithoutAddressesConflicts();

        /// <summary>
        /// Получить незакрытые запрещенные объединения для категории совместного использования
        /// </summary>
        /// <param name="collectiveTypeIdentifiers">Идентификаторы категории типов совместного использования, для которой извлекаются запрещенные объединения</param>
        /// <returns>Список не закрытых запрещенных объединений для категории совместного использования</returns>
        List<ForbiddenCollective> GetEnabledForbiddenCollectivesByCollectiveType(List<int> collectiveTypeIdentifiers);

        List<int> GetEndpointIdsOnCoordinatorForStatistic(NetworkNodeInfo coordinator);

        /// <summary>
        /// Получить список конечных узлов, чьи адреса назначены координатору согласно сети ip-адресации координатора.
        /// </summary>
        /// <param name="ipAddressServer">Координатор, сервер ip-адресации.</param>
        /// <returns>Список конечных узлов, чьи адреса назначены координатору согласно сети ip-адресации координатора.</returns>
        List<Endpoint> GetEndpointsForIpAddressServer(Coordinator ipAddressServer);

        IList<Endpoint> GetEndpointsOnCoordinator(Coordinator coordinator);

        /// <summary>
        /// Получить объекты модели по идентификаторам.
        /// </summary>
        /// <param name="idList">Множество первичных ключей.</param>
        /// <typeparam name="T">Тип элементов.</typeparam>
        /// <returns>Возвращает объекты модели с соответствующиим первичными ключами.</returns>
        List<T> GetEntitiesByIdList<T>(IEnumerable<int> idList) where T : EntityKeyObject;

        /// <summary>
        /// Generic over NetworkObject. The object is located by network id plus its number within
        /// that network.
        /// </summary>
        IEnumerable<T> GetEntityObjectsByNetworkAndInnerNetworkIdentifier<T>(int networkId, int networkObjectNumber) 
            where T : NetworkObject;

        /// <summary>
        /// Получение перечня объектов по запросу.
        /// </summary>
        /// <param name="query">Запрос.</param>
        /// <returns>Возвращает объекты удовлетворяющие условиям запроса.</returns>
        IEnumerable<EntityKeyObject> GetEntityObjectsByQuery(QueryObject query);


        /// <summary>
        /// Получение перечня объектов определенного типа по запросу.
        /// </summary>
        /// <typeparam name="T">Тип объектов.</typeparam>
        /// <param name="query">Запрос.</param>
        /// <returns>Возвращает объекты указанного типа, удовлетворяющие условиям запроса.</returns>
        IEnumerable<T> GetEntityObjectsByQuery<T>(QueryObject query) where T : EntityKeyObject;

        /// <summary>
        /// Фильтрует объекты доменной модели согласно указанному запросу для Hql запроса.
        /// </summary>
        /// <typeparam name="TEntityKeyObject">Тип доменного объекта.</typeparam>
        /// <param name="query">Объект переноса данных по ключу.</param>
        /// <returns>Общий список получаемых доменных объектов по переданным параметрам.</returns>
        List<TEntityKeyObject> GetEntityObjectsByQuery<TEntityKeyObject>(Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.QueryObjects.DomainQueryObject<TEntityKeyObject> query) where TEntityKeyObject : EntityKeyObject;

        /// <summary>
        /// Looks up by transport name string.
        /// </summary>
        EnvelopInfo GetEnvelopeByTransportName(string transportName);

        /// <summary>
        /// Получает список экспортированных объектов доверенной сети.
        /// </summary>
        /// <typeparam name="T">Тип сетевого объекта</typeparam>
        /// <param name="trustedNetworkId">Доверенная сеть.</param>
        /// <returns>Возвращает список экспортированных объектов доверенной сети.</returns>
        IQueryable<T> GetExportedObjects<T>(int trustedNetworkId) where T : NetworkObject;

        /// <summary>
        /// Map with int keys and int values for the node id.
        /// </summary>
        IDictionary<int, int> GetFirewallSettingsNetworkNodeRelations(int nodeId);

        /// <summary>
        /// Returns a single user: the first one, not all of them.
        /// </summary>
        User GetFirstUserRegistredOnNetworkNode(int networkNodeId);

        /// <summary>
        /// Keyed by the inner node id.
        /// </summary>
        List<ForbiddenCollective> GetForbiddenCollectives(int innerNodeId);

        FreeCollectiveType GetFreeCollectiveType();

        /// <summary>
        /// Возвращает основную лицензию нашей сети.
        /// </summary>
        /// <returns>Возвращает основную лицензию нашей сети.</returns>
        License GetGeneralLicense();

        /// <summary>
        /// Takes two node ids. The result is a list of group DTOs, not entities.
        /// </summary>
        List<Contracts.Dto.NetworkGroupDto> GetGroupsWhichLinkNetworkNodes(int node1Id, int node2Id);

        /// <summary>
        /// Takes the node id and returns the ids of the nodes that refer to it.
        /// </summary>
        IEnumerable<int> GetIdOfNetworkNodesWichUseNodeInFirewallSettings(int nodeId);

        /// <summary>
        /// Получить содержание импорта для доверенной сети.
        /// </summary>
        /// <param name="trustedNetworkNumber">Номер доверенной сети.</param>
        /// <returns>Возвращает объект <see cref="ImportContent"/>.</returns>
        ImportContent GetImportContent(int trustedNetworkNumber);

        /// <summary>
        /// Returns a count as int.
        /// </summary>
        int GetIssuedInnerCertificates();

        /// <summary>
        /// Returns a count as int.
        /// </summary>
        int GetIssuedOuterCertificates();

        /// <summary>
        /// Returns raw bytes for the type id given as int.
        /// </summary>
        byte[] GetKcaDictionaryContentByType(int typeId);

        /// <summary>
        /// Returns a single status for the node id.
        /// </summary>
        KeyInformationStatus GetKeyDiskStatusForNode(int nodeId);

        LicensePool GetLicensePool();

        IEnumerable<LinkedCollective> GetLinkedCollectivesByNetworkNodeId(int networkNodeId);

        /// <summary>
        /// Returns ids only.
        /// </summary>
        List<int> GetLinkedDivisionIdsForStatistic(UserInfo user);

        /// <summary>
        /// Извлечь все ВУ, входящие в оба ПЕС
        /// </summary>
        /// <param name="lno1">ПЕС 1</param>
        /// <param name="lno2">ПЕС 2</param>
        /// <returns>Перечень ВУ, входящих в оба ПЕС</returns>
        IEnumerable<int> GetLinkedNetworkNodesByLinkableNetworkObjects(LinkableNetworkObject lno1, LinkableNetworkObject lno2);

        /// <summary>
        /// Returns ids only.
        /// </summary>
        List<int> GetLinkedNodeIdsForStatistic(NetworkNodeInfo node);

        /// <summary>
        /// Returns ids only.
        /// </summary>
        List<int> GetLinkedUserIdsForStatistic(UserInfo user);

        /// <summary>
        /// Получение списка связей, для которых надо изменить статус.
        /// </summary>
        /// <param name="trustedNetworkId">Идентификатор доверенной сети.</param>
        /// <param name="linkType">Тип связи.</param>
        /// <returns>Возвращает объекты переноса данных описывающие связи между объектами модели.</returns>
        IEnumerable<IObjectsLink2> GetLinksToSetStatus(int trustedNetworkId, DomainModel linkType);

        /// <summary>
        /// Получить локальную копию объекта.
        /// </summary>
        /// <typeparam name="T">Тип объекта.</typeparam>
        /// <param name="entityObject">Объект.</param>
        /// <returns>Возвращает локальную копию объекта.</returns>
        T GetLocalCopy<T>(T entityObject) where T : EntityKeyObject;

        /// <summary>
        /// Получить максимально число для масок имен узлов.
        /// </summary>
        /// <param name="maskPrefix">Префикс маски имени.</param>
        /// <param name="maskPostfix">Постфикс маски имени.</param>
        int GetMaxNumberForNetworkNodeNameMask(string maskPrefix, string maskPostfix);

        /// <summary>
        /// Максимальный номер на координаторе
        /// </summary>
        int GetMaxNumberOnCoordinator(int coordinatorId);

        /// <summary>
        /// Извлечь назначенную задачу "ЦУС НЦУ" нашей сети.
        /// </summary>
        /// <returns>Возвращает "ЦУС НЦУ" нашей сети.</returns>
        AppliedTask GetNccAppliedTask();

        /// <summary>
        /// Извлечь сетевой адрес нашей сети.
        /// </summary>
        /// <returns>Возвращает сетевой адрес нашей сети.</returns>
        string GetNetworAddressOfNccInOwnNetwork();

        /// <summary>
        /// Извлечь объект модели сети по номеру.
        /// </summary>
        /// <param name="networkNumber">Номер сети.</param>
        /// <returns>Сетевой объект.</returns>
        Network GetNetworkByNumber(int networkNumber);

        /// <summary>
        /// Can return several networks for one coordinator id.
        /// </summary>
        IEnumerable<Network> GetNetworkByOwnGatewayCoordinator(int ownGatewayCoordinatorId);

        /// <summary>
        /// Returns ids only. The next overload returns entities and takes a Network rather than an
        /// id.
        /// </summary>
        IList<int> GetNetworkExportedObjectIdsByNetwork(int networkId);

        /// <summary>
        /// Takes the Network entity, not its id.
        /// </summary>
        IList<NetworkObject> GetNetworkExportedObjectsByNetwork(Network network);

        /// <summary>
        /// Takes any sequence of group ids.
        /// </summary>
        List<NetworkGroup> GetNetworkGroupsByIdList(IEnumerable<int> networkGroupIds);

        /// <summary>
        /// filterGroups and nameFilter are passed separately, so the name filter can be given
        /// together with a false flag.
        /// </summary>
        IEnumerable<Contracts.Dto.NetworkGroupDto> GetNetworkGroupsForKeysAndDirectoriesSending(bool filterGroups, string nameFilter);

        /// <summary>
        /// Takes node ids and returns the groups those nodes belong to.
        /// </summary>
        List<NetworkGroup> GetNetworkGroupsOfNetworkNodes(IEnumerable<int> nodes);

        /// <summary>
        /// Located by network number plus inner network id.
        /// </summary>
        NetworkNode GetNetworkNodeByInnerNetworkId(int networkNumber, int innerNetworkId);

        /// <summary>
        /// Node identifiers are passed as strings here, not ints. Ids are returned.
        /// </summary>
        List<int> GetNetworkNodeIdsAintInIpLir(List<string> nodes);

        /// <summary>
        /// Returns ids as a lazily typed IEnumerable, so callers that enumerate more than once may
        /// repeat the work.
        /// </summary>
        IEnumerable<int> GetNetworkNodeIdsForCreateDictionaries();

        /// <summary>
        /// Извлечь список УЗ, которым можно сделать связь между пользователями
        /// </summary>
        /// <param name="firstUserId">Идентификатор пользователя, для отмены связи с которым нужно извлечь список ВУ</param>
        /// <param name="secondUserNodeId">Идентификатор УЗ, для отмены связи с которым нужно извлечь список ВУ</param>
        /// <returns>Список словарей, которые хранят идентификаторы классов из ДС "Типы активных задач" и подключения хотя бы одной из сторон к КЦ или одного из возможных распространителей ключей.</returns>
        List<NetworkNodeIDsForLinking> GetNetworkNodeIDsForLinking(int firstUserId, int secondUserNodeId);
                
        /// <summary>
        /// Получить список идентификаторов ВУ для сброса словарей
        /// </summary>
        /// <returns>Ключ - идентификатор УЗ, значение - тип УЗ</returns>
        Dictionary<int, NetworkNodeType> GetNetworkNodeIdsForResetDictionaries(params NetworkNodeType[] nodeTypes);

        /// <summary>
        /// Node-id counterpart of the coordinator-id list above.
        /// </summary>
        List<int> GetNetworkNodeIdsForSendDictionaries();

        /// <summary>
        /// A node is addressed by three numbers: network, coordinator and number on coordinator.
        /// </summary>
        Lantevan.WinNcc.Edm.NHibernate.NetworkNodeInfo GetNetworkNodeInfo(int networkNumber, int coordinatorNumber, int numberOnCoordinator);

        /// <summary>
        /// Takes two node entities.
        /// </summary>
        NetworkNodesLink GetNetworkNodeLink(NetworkNode firstNode, NetworkNode secondNode);

        /// <summary>
        /// Извлечь связи, которые были установлены в соответствии с флагами причин.
        /// </summary>
        /// <param name="linkFlagsMask">Флаги причин связи.</param>
        /// <returns>Список связей, которые были установлены в соответствии с флагами причин.</returns>
        /// <remarks>Возвращает связи, в процессе создания которых использовались флаги <paramref name="linkFlagsMask"/>.</remarks>
        IEnumerable<NetworkNodesLink> GetNetworkNodeLinksWithFlags(TechnicalLinkReasons linkFlagsMask);

        /// <summary>
        /// Получить узлы подсети, которые связаны с узлом.
        /// </summary>
        /// <param name="trustedNetworkId">Идентификатор доверенной сети.</param>
        /// <param name="networkNodeId">Идентификатор узла.</param>
        /// <returns>Узлы из ДС "ВУ" сети, которые связаны с узлом сети.</returns>
        IEnumerable<NetworkNode> GetNetworkNodeLinksWithNetworkNodesInTrustedNetwork(int trustedNetworkId, int networkNodeId);

        /// <summary>
        /// Both the network and the collective type are given by number.
        /// </summary>
        IEnumerable<NetworkNode> GetNetworkNodesByCollectiveType(int networkNumber, int collectiveTypeNumber);

        /// <summary>
        /// Возвращает список ВУ по списку их id.
        /// </summary>
        /// <param name="idList">Список id.</param>
        /// <returns>Список ВУ.</returns>
        List<NetworkNode> GetNetworkNodesByIdList(IEnumerable<int> idList);

        /// <summary>
        /// Получить узлы сети по списку идентификаторов.
        /// </summary>
        /// <param name="listOfIds">Перечень идентификаторов.</param>
        /// <returns>Перечень идентификаторов узлов.</returns>
        List<NetworkNode> GetNetworkNodesByListOfIds(IEnumerable<int> listOfIds);

        /// <summary>
        /// Получение перечня узлов по запросу.
        /// </summary>
        /// <param name="query">Запрос.</param>
        /// <returns>Возвращает узлы удовлетворяющие условиям запроса.</returns>
        IEnumerable<NetworkNode> GetNetworkNodesByQuery(QueryObject query);

        /// <summary>
        /// Returns an array rather than a list.
        /// </summary>
        NetworkNodeIDsForLinking[] GetNetworkNodesForIplirCreation(IEnumerable<int> nodes);

        /// <summary>
        /// Both ids are nullable, so either the node, the linked object or both may be passed as
        /// null.
        /// </summary>
        IEnumerable<NetworkNode> GetNetworkNodesForKeyInfoStateUpdateWhenCollectiveIsCreated(int? nodeId, int? linkObjectId);
        
        /// <summary>
        /// Returns ids only.
        /// </summary>
        IEnumerable<int> GetNetworkNodesForPolicyManagerManagedNetworkNodesList();   
     
        /// <summary>
        /// Filtered by the update type. The result is DTOs.
        /// </summary>
        List<NetworkNodeDto> GetNetworkNodesForSoftwareUpdate(SoftwareUpdateType softwareUpdateType); 
        
        /// <summary>
        /// dictionaryStatusId is nullable but has no default, so every caller must pass a status or
        /// an explicit null.
        /// </summary>
        IEnumerable<NetworkNode> GetNetworkNodesFromOwnNetworkLinkedWithNetworkNode(
            int networkNodeId,
            KeyInformationStatus? dictionaryStatusId);

        /// <summary>
        /// The key status here is a plain int, while the sibling method above takes a nullable
        /// KeyInformationStatus. The two are not interchangeable at the call site.
        /// </summary>
        IEnumerable<NetworkNode> GetNetworkNodesFromOwnNetworkLinkedWithNetworkNodeExceptKeyStatus(int networkNodeId, int keyStatus);

        /// <summary>
        /// Both status filters are nullable and default to null, so a caller can pass only the
        /// collective id.
        /// </summary>
        IEnumerable<NetworkNode> GetNetworkNodesFromOwnNetworkOfCollectivesLinkedWithCollective(int collectiveId, KeyInformationStatus? keySetStatusId = null, KeyInformationStatus? dictionaryStatusId = null);
        
        /// <summary>
        /// Mixes a node entity with a plain linked node id.
        /// </summary>
        NetworkNodesLink GetNetworkNodesLinkByLinkedNodeId(NetworkNode node, int linkedNodeId);

        /// <summary>
        /// Results are paged by pageNumber and pageSize and filtered by network ids and a name
        /// filter.
        /// </summary>
        IEnumerable<Lantevan.WinNcc.Contracts.Dto.NetworkNodesLinkDto> GetNetworkNodesLinksByFilter(int networNodeId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize);


        /// <summary>
        /// Both arguments are id lists.
        /// </summary>
        List<int> GetNetworkNodesWhithoutCurrentUsers(List<int> userIds, List<int> networkNodeIds);


        /// <summary>
        /// Takes the group itself, not an id.
        /// </summary>
        List<NetworkNode> GetNetworkNodesWithAnyTaskInGroupForDictionaryReset(AppliedTaskGroup appliedTaskGroup);

        /// <summary>
        /// Returns nodes of the network that have the task code. The complement is
        /// GetNetworkNodesWithoutAppliedTask.
        /// </summary>
        IEnumerable<NetworkNode> GetNetworkNodesWithAppliedTask(int networkId, AppliedTaskNumber taskCode);

        /// <summary>
        /// Извлечь УЗ, на которых зарегистрирована назначенная задача собственной сети.
        /// </summary>
        /// <param name="appliedTaskNumber">Номер назначенной задачи.</param>
        /// <returns>Список ВУ</returns>
        List<NetworkNode> GetNetworkNodesWithAppliedTaskCodeForOwnNetwork(AppliedTaskNumber appliedTaskNumber);

        /// <summary>
        /// Takes server address ids. Other lookups here take the address entities.
        /// </summary>
        List<NetworkNode> GetNetworkNodesWithDnsAddresses(List<int> dnsAddressesIds);

        /// <summary>
        /// Возвращает ВУ, использующие указанные сегменты
        /// </summary>
        /// <param name="segmentIds">Сегменты</param>
        /// <returns>ВУ, использующие указанные сегменты</returns>
        List<NetworkNode> GetNetworkNodesWithDnsSegments(List<int> segmentIds);

        /// <summary>
        /// Извлечь узлы, в которых зарегистрирован только 1 пользователь для сетей импорта и которые не участвуют в экспорте
        /// </summary>
        /// <param name="userId">Идентификатор пользователя</param>
        /// <param name="trustedNetworkId">Доверенная сеть</param>
        /// <returns>Список узлов, в которых зарегистрирован только 1 пользователь для сетей импорта и которые не участвуют в экспорте</returns>
        IEnumerable<NetworkNode> GetNetworkNodesWithOneUserInExport(int userId, int trustedNetworkId);

        /// <summary>
        /// Complement of GetNetworkNodesWithAppliedTask for the same network and task code.
        /// </summary>
        IEnumerable<NetworkNode> GetNetworkNodesWithoutAppliedTask(
            int networkId, AppliedTaskNumber taskCode);

        /// <summary>
        /// Возвращает усзлы, на которых зарегистрирован пользователь
        /// </summary>
        /// <returns>Упрощённые дто узлов</returns>
        IEnumerable<Contracts.Dto.NetworkNodeDto> GetNetworkNodesWithRegistredUsers();

        /// <summary>
        /// Generic over NetworkObject. Filtered by network id.
        /// </summary>
        IEnumerable<T> GetNetworkObjectsByNetwork<T>(int networkId) where T : NetworkObject;

        /// <summary>
        /// получить статистику по объектам сети
        /// </summary>
        NetworkStatisticsDto GetNetworkObjectsCount(int networkId);

        /// <summary>
        /// Takes a list of object ids. The next method takes one id.
        /// </summary>
        List<Network> GetNetworksForChangeStatus(List<int> networkObjectIds);

        /// <summary>
        /// Single-object counterpart of the list form above.
        /// </summary>
        IEnumerable<Network> GetNetworksForChangeStatusForCurrentObject(int objectsChangedId);

        /// <summary>
        /// Получить способствующие изменению статуса импорта сети
        /// </summary>
        /// <param name="objectId">Объект сетевоего владельца</param>
        /// <returns>Cети способствующие изменению статуса импорта сети</returns>
        List<Network> GetNetworksWhichExportIncludesCurrentObject(int objectId);

        /// <summary>
        /// Возвращает список сетей, которым данный координатор является координатором шлюза рабочей станций
        /// </summary>
        /// <param name="coordinatorId">Идентификатор координатора</param>
        /// <returns>Список сетей, которым данный координатор является координатором шлюза рабочей станций</returns>
        List<Network> GetNetworksWithOwnGateCoordinator(int coordinatorId);

        /// <summary>
        /// Takes a node id and a network id.
        /// </summary>
        List<NetworkNodesLink> GetNetwrokNodesLinksWithTrustedNetwork(int networkNodeId, int networkId);

        /// <summary>
        /// Returns the next number to use for a new coordinator in the network.
        /// </summary>
        int GetNextCoordinatorNumberInsideNetwork(
            int networkId);

        /// <summary>
        /// Statistic reader for one node.
        /// </summary>
        List<AppliedTaskInfo> GetNodeAppliedTasksForStatistic(NetworkNodeInfo node);

        /// <summary>
        /// Statistic reader for one node.
        /// </summary>
        List<DnsNameInfo> GetNodeDnsNamesForStatistic(NetworkNodeInfo node);

        /// <summary>
        /// Statistic reader for one node.
        /// </summary>
        List<OwnIpAddressInfo> GetNodeIpAddressesForStatistic(NetworkNodeInfo node);

        /// <summary>
        /// The source is a group id but the target is a node id.
        /// </summary>
        IEnumerable<int> GetNodeLinksBeetweenNetworgGroupsForRemoval(int sourceNetworkGroupId, int targetNetworkNodeId);

        /// <summary>
        /// Statistic reader for one node.
        /// </summary>
        List<NetworkGroupInfo> GetNodeNetworkGroupsForStatistic(NetworkNodeInfo node);

        /// <summary>
        /// Takes node ids and returns ids.
        /// </summary>
        List<int> GetNodesInFirewallSettings(List<int> nodes);

        /// <summary>
        /// Получить перечень назначенных задач, зарегистрированных на узле.
        /// </summary>
        /// <param name="appliedTaskId">Идентификатор задачи.</param>
        /// <param name="nodeName">Имя узла.</param>
        /// <param name="pageNumber">Номер страницы.</param>
        /// <param name="pageSize">Размер страници.</param>
        /// <returns>Перечень назначенных задач, зарегистрированных на узлах.</returns>
        IEnumerable<NetworkNodeDto> GetNodesRegisteredInAppliedTask(int appliedTaskId, string nodeName, int pageNumber, int pageSize);

        /// <summary>
        /// Statistic reader for one node.
        /// </summary>
        List<TunnelIpRangeInfo> GetNodeTunnelsForStatistic(NetworkNodeInfo node);
        
        /// <summary>
        /// Получить узел с назначенной задачей "ЦУС НЦУ".
        /// </summary>
        /// <param name="number">Номер ЛВС.</param>
        /// <returns>Возвращает узел с назначенной задачей "ЦУС НЦУ".</returns>
        NetworkNode GetNodeWithNccTask(int number);

        /// <summary>
        /// Each result item carries the ids used to build a conflict.
        /// </summary>
        List<CoordinatorIDsForConflict> GetNotLinkedCoordinatorAndGatewayForLinkBetweenOwnCoordinatorAndTrustedWorkstation();

        /// <summary>
        /// Each result item carries the ids used to build a conflict.
        /// </summary>
        List<CoordinatorIDsForConflict> GetNotLinkedCoordinatorAndGatewayForLinkBetweenOwnWorkstationAndTrustedNode();

        /// <summary>
        /// Each result item carries the ids used to build a conflict.
        /// </summary>
        List<CoordinatorIDsForConflict> GetNotLinkedCoordinatorsForLinkedWorkstationAndCoordinatorConflicts();

        /// <summary>
        /// Each result item carries the ids used to build a conflict.
        /// </summary>
        List<CoordinatorIDsForConflict> GetNotLinkedCoordinatorsWithLinkedNodesConflicts();

        /// <summary>
        /// Results are paged by pageNumber and pageSize and filtered by network ids and a name
        /// filter.
        /// </summary>
        IEnumerable<Contracts.Dto.UserDto> GetNotLinkedUsersByFilter(int userId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize);

        /// <summary>
        /// Извлечь перечень номеров ВУ 2-го уровня для координаторов собственной сети.
        /// </summary>
        /// <returns>Перечень номеров 2-го уровня для координаторов собственной сети.</returns>
        IList<int> GetNumberInsideNetworksForOwnCoordinators();

        /// <summary>
        /// Получение перечня идентификаторов объектов по запросу.
        /// </summary>
        /// <param name="query">Запрос.</param>
        /// <returns>Возвращает перечень идентификаторов объектов, удовлетворяющих запросу.</returns>
        IEnumerable<int> GetObjectIdsByQuery(QueryObject query);

        /// <summary>
        /// Each channel is returned as a pair of ints.
        /// </summary>
        IEnumerable<IntegerPair> GetOwnInterserverChaneles();

        /// <summary>
        /// Returns the license of the own network. GetGeneralLicense is a separate method.
        /// </summary>
        License GetOwnLicense();

        /// <summary>
        /// Returns the own network.
        /// </summary>
        Network GetOwnNetwork();

        /// <summary>
        /// Извлечь назначенную задачу "Включение в состав УП" собственной сети.
        /// </summary>
        /// <returns>Назначенная задача "Включение в состав УП" собственной сети.</returns>
        AppliedTask GetPolicyManagerDefaultAppliedTask();

        /// <summary>
        /// Возвращает количество узлов с назначенной задачей "управление политиками"
        /// </summary>
        /// <returns>Количество узлов с назначенной задачей "управление политиками"</returns>
        int GetPolicyManagerNetworkNodesCount();

        /// <summary>
        /// Both trailing arguments are optional. linkId defaults to 0 when omitted, and
        /// proposedLinkStatus is nullable, so null is a valid value.
        /// </summary>
        IEnumerable<NetworkNodesLink> GetPossibleNetworkNodeLinksForProposedUsersLink(int linkableObject1Id, int linkableObject2Id, LinkStatus? proposedLinkStatus = LinkStatus.EnabledInOwnNetwork, int linkId = 0);

        /// <summary>
        /// Возвращает значение параметра "Количество конфигураций координаторов"
        /// </summary>
        /// <returns>Количество конфигураций координаторов</returns>
        int GetPreviousCoordinators(int innerNetworkIdentifier);

        /// <summary>
        /// Keyed by the coordinator id.
        /// </summary>
        IEnumerable<PreviousCoordinator> GetPreviousListForNewCoordinator(int coordinatorId);

        /// <summary>
        /// Извлечь связи между двумя объектами с указанным статусом связи.
        /// </summary>
        /// <param name="userId">Идентификатор пользователя.</param>
        /// <param name="nodeId">Идентификатор узла.</param>
        /// <param name="shouldDelete">Статус удаления запрашиваемых связей.</param>
        /// <returns>Связи между объектами.</returns>
        IEnumerable<NetworkNodesLink> GetProposedNetworkNodeLinkStatusesForUserNodeRelation(int userId, int nodeId, bool shouldDelete = false);

        /// <summary>
        /// Returns ids only.
        /// </summary>
        List<int> GetRegisteredUserIdsForStatistic(NetworkNodeInfo node);
        
        /// <summary>
        /// Получить координаторы по идентификаторам.
        /// </summary>
        /// <param name="idList">Множество идентификаторов координаторов.</param>
        /// <returns>Множество упрощенных объектов переноса данных. Содержит идентификатора, наименование, номер в сети и сетевой адрес.</returns>
        IEnumerable<NetworkNodeDto> GetSimpleCoordinatorDtoByIdList(IEnumerable<int> idList);

        /// <summary>
        /// Получить конечные узлы по идентификаторам.
        /// </summary>
        /// <param name="idList">Множество идентификаторов конечных узлов.</param>
        /// <returns>Множество упрощенных объектов переноса данных. Содержит идентификатора, наименование, номер в сети и сетевой адрес.</returns>
        IEnumerable<NetworkNodeDto> GetSimpleEndpointDtoByIdList(IEnumerable<int> idList);

        /// <summary>
        /// Получить упрощённые дто пользователей по идентификаторам
        /// </summary>
        /// <param name="userIds">Множество идентификаторов пользователя</param>
        /// <returns>Упрощённые дто пользователей</returns>
        IEnumerable<Contracts.Dto.UserDto> GetSimpleUserDtoByIdList(IEnumerable<int> userIds);

        /// <summary>
        /// Returns user DTOs for the given node ids.
        /// </summary>
        List<Contracts.Dto.UserDto> GetSimpleUsersRegistredOnNetworkNodes(List<int> networkNodeIds);

        /// <summary>
        /// Получить рабочие станции по идентификаторам.
        /// </summary>
        /// <param name="idList">Множество идентификаторов рабочих станций.</param>
        /// <returns>Множество упрощенных объектов переноса данных. Содержит идентификатора, наименование, номер в сети и сетевой адрес.</returns>
        IEnumerable<NetworkNodeDto> GetSimpleWorkstationDtoByIdList(IEnumerable<int> idList);

        /// <summary>
        /// Возвращает обновления ПО не содержащие содержимого.
        /// </summary>
        /// <returns>Обновления ПО не содержащие содержимого.</returns>
        IEnumerable<SoftwareUpdate> GetSoftwareUpdatesWithoutContent();

        /// <summary>
        /// Вернуть системную учетную запись.
        /// </summary>
        /// <param name="login">Имя.</param>
        /// <returns>Возвращает системную учетную запись удовлетворяющую условию. Или null.</returns>
        SystemUser GetSystemUserByLogin(string login);

        /// <summary>
        /// Получить подразделения для шаблонной связи пользователей.
        /// </summary>
        /// <param name="userId">Идентификатор пользователя.</param>
        /// <param name="templateUserId">Идентификатор шаблонного пользователя.</param>
        /// <returns>Cписок подразделений для шаблонной связи</returns>
        IEnumerable<Lantevan.WinNcc.Edm.NHibernate.UserDivisionLinkByTemplate> GetTemplatedDivisionsForLink(int userId, int templateUserId);

        /// <summary>
        /// Получить перечень для выполнения шаблонной связи.
        /// </summary>
        /// <param name="userId">Идентификатор пользователя.</param>
        /// <param name="templateUserId">Идентификатор пользователя-шаблона.</param>
        /// <returns>
        /// Перечень для выполнения шаблонной связи: 
        /// <see cref="TemplateUserLinkInformation.IsUserLinkedWithTemplateUser"/> - можно ли выполнить связь с пользователем-шаблоном,
        /// <see cref="TemplateUserLinkInformation.CollectivesCountBeforeLink"/> - количество коллективов до связи,
        /// <see cref="TemplateUserLinkInformation.CollectivesCountAfterLink"/> - количество коллективов после связи,
        /// <see cref="TemplateUserLinkInformation.MaximumCollectivesCount"/> - максимально допустимое количество коллективов.
        /// </returns>
        IEnumerable<TemplateUserLinkInformation> GetTemplatedUsersToLink(int userId, int templateUserId);

        /// <summary>
        /// Takes segment ids.
        /// </summary>
        List<TemplateContainer> GetTemplatesUsesDnsSegments(List<int> segmentIds);

        /// <summary>
        /// This overload takes address entities. The next takes ids.
        /// </summary>
        List<TemplateContainer> GetTemplatesWithDnsAddresses(IEnumerable<Lantevan.WinNcc.Edm.NHibernate.DnsAddress> dnsAddresses);

        /// <summary>
        /// Id form of the overload above.
        /// </summary>
        List<TemplateContainer> GetTemplatesWithDnsAddresses(List<int> dnsAddressesIds);

        /// <summary>
        /// WINS counterpart, taking address entities.
        /// </summary>
        List<TemplateContainer> GetTemplatesWithWinsAddresses(IEnumerable<Lantevan.WinNcc.Edm.NHibernate.WinsAddress> winsAddresses);
        
        /// <summary>
        /// Returns all trusted networks. GetActiveTrustedNetworks narrows them to active ones.
        /// </summary>
        List<Network> GetTrustedNetworks();

        /// <summary>
        /// Извлечь связь пользователя с подразделением
        /// </summary>
        /// <param name="userId">Идентификатор пользователя</param>
        /// <param name="divisionId">Идентификатор подразделения</param>
        /// <returns>Связь пользователя с подразделением</returns>
        UserDivisionLink GetUserDivisionLink(int userId, int divisionId);


        /// <summary>
        /// Извлечь связи пользователей подразделения с пользователями подразделения
        /// </summary>
        /// <param name="firstNode">УЗ 1</param>
        /// <param name="secondNode">УЗ 2</param>
        /// <returns>Список связей пользователей подразделения с пользователями подразделения</returns>
        IEnumerable<UserDivisionLink> GetUserDivisionLinksBetweenTwoNodes(NetworkNode firstNode, NetworkNode secondNode);

        /// <summary>
        /// Извлечь связь между пользователями
        /// </summary>
        /// <param name="firstUserId">Идентификатор первого пользователя</param>
        /// <param name="secondUserId">Идентификатор второго пользовтаеля</param>
        /// <returns>Связь пользователей</returns>
        UsersLink GetUserLink(int firstUserId, int secondUserId);
        
        /// <summary>
        /// Извлечь связи пользователей из УЗ 1 с пользователями из УЗ 2
        /// </summary>
        /// <param name="firstNode">УЗ 1</param>
        /// <param name="secondNode">УЗ 2</param>
        /// <returns>Список связей пользователей из УЗ 1 с пользователями из УЗ 2</returns>
        IEnumerable<UsersLink> GetUserLinksBetweenTwoNodes(NetworkNode firstNode, NetworkNode secondNode);


        /// <summary>
        /// Results are paged by pageNumber and pageSize and filtered by network ids and a name
        /// filter.
        /// </summary>
        List<UserUserLinkDto> GetUserLinksByFilter(int userId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize);
        
        /// <summary>
        /// Получает перечень подразделений с которыми связан пользователь.
        /// </summary>
        /// <param name="userId">Идентификатор пользователя.</param>
        /// <param name="trustedNetworkId">Доверенная сеть, которую требуется исключить из рассмотрения.</param>
        /// <returns>Перечень подразделений с которыми связан пользователь.</returns>
        List<Division> GetUserLinksWithDivisionsInTrustedNetwork(int userId, int trustedNetworkId);
        
        /// <summary>
        /// Получает перечень пользователей, с которыми связан пользователь.
        /// </summary>
        /// <param name="userId">Идентификатор пользователя.</param>
        /// <param name="trustedNetworkId">Доверенная сеть, которую требуется исключить из рассмотрения.</param>
        /// <returns>Перечень пользователей, с которыми связан пользователь.</returns>
        List<User> GetUserLinksWithUsersInTrustedNetwork(int userId, int trustedNetworkId);


        /// <summary>
        /// Возвращает узлы подсети, которые используют пользователей импортируемых внешних сетей для регистрации
        /// на этих узлах. Исключает узел с переданным идентификатором.
        /// </summary>
        /// <param name="networkNodeId">Идентификатора УЗ исключаемого из рассмотрения</param>
        /// <param name="trustedNetworkId">Исключаемая внешняя сеть</param>
        /// <returns>Узлы подсети, которые используют пользователей импортируемых внешних сетей для регистрации</returns>
        IEnumerable<User> GetUsersAreNotInExportRegisterInNetworkNode(int networkNodeId, int trustedNetworkId);

        /// <summary>
        /// Takes a list of ids.
        /// </summary>
        List<User> GetUsersByIdList(List<int> idList);

        /// <summary>
        /// Returns user ids.
        /// </summary>
        IEnumerable<int> GetUsersFromNetworkNodeRegisteredInExport(int networkNodeId, int trustedNetworkId);

        /// <summary>
        /// Same two-network-id pair as the link counters above. Swapping the ids compiles silently.
        /// </summary>
        List<Contracts.Dto.UserDto> GetUsersLinkedWithDivisionsInOtherNetwork(int firstNetworkId, int secondNetworkId);
        
        /// <summary>
        /// Takes one user id and a trusted network id.
        /// </summary>
        IEnumerable<Contracts.Dto.UserUserLinkDto> GetUsersLinkedWithUserInOtherNetwork(int userId, int trustedNetworkId);


        /// <summary>
        /// divisionId and userId are nullable, and the name filters are strings. The result is
        /// paged by pageNumber and pageSize.
        /// </summary>
        IEnumerable<Lantevan.WinNcc.Contracts.Dto.UserDivisionRegistrationDto> GetUsersRegisteredInDivision(int? divisionId, int? userId, string divisionName, string userName, int pageNumber, int pageSize);

        /// <summary>
        /// Returns a count for the network id.
        /// </summary>
        int GetUsersRegistrationsOnNodesCount(int networkId);

        /// <summary>
        /// Извлечь пользователей, которые зарегистрированы лишь на одном заданном УЗ.
        /// </summary>
        /// <param name="networkNodesId">Перечень идентификаторов ВУ.</param>
        /// <returns>Перечень пользователей.</returns>
        /// <remarks>Возвращает перечень пользоватлей, которые зарегистрированы на следующих предопределенных УЗ: <paramref name="networkNodesId"/>.</remarks>
        IEnumerable<User> GetUsersRegistredOnNodesOnce(string networkNodesId);
        
        /// <summary>
        /// Takes the node id.
        /// </summary>
        List<User> GetUsersWhichHaveMainCollectiveWithNetworkNode(int networNodeId);

        /// <summary>
        /// Извлечь пользователей, которые зарегистрированы лишь на заданном УЗ для сетей импорта и которые не участвуют в экспорте
        /// </summary>
        /// <param name="networkNodeId">Идентификатор ВУ.</param>
        /// <param name="trustedNetworkId">Доверенная сеть</param>
        /// <returns>Список пользователей, которые зарегистрированы лишь на заданном УЗ для сетей импорта и которые не участвуют в экспорте</returns>
        IEnumerable<User> GetUsersWithOneNetworkNodeInExport(int networkNodeId, int trustedNetworkId);

        /// <summary>
        /// WINS counterpart of GetDnsServers with the same filter parameters.
        /// </summary>
        IEnumerable<Lantevan.WinNcc.Edm.NHibernate.WinsAddress> GetWinsServers(string nameFilter, IEnumerable<int> networkIds, IEnumerable<int> dnsWinsAddressIds);

        /// <summary>
        /// Looked up by coordinator entity plus number on coordinator.
        /// </summary>
        Workstation GetWorkstationByCoordinatorAndNumberOnCoordinator(Coordinator coordinator, int numberOnCoordinator);

        /// <summary>
        /// Returns ids for the user id.
        /// </summary>
        IEnumerable<int> GetWorkstationIdsByUserForRplDelete(int userId);

        /// <summary>
        /// Returns ids for the coordinator.
        /// </summary>
        List<int> GetWorkstationIdsOnCoordinatorForStatistic(NetworkNodeInfo coordinator);

        /// <summary>
        /// Получить список рабочих станций, чьи адреса назначены координатору согласно сети ip-адресации координатора.
        /// </summary>
        /// <param name="ipAddressServer">Координатор, сервер ip-адресации.</param>
        /// <returns>Список рабочих станций, чьи адреса назначены координатору согласно сети ip-адресации координатора.</returns>
        List<Workstation> GetWorkstationsForIpAddressServer(Coordinator ipAddressServer);

        /// <summary>
        /// Same two-network-id pair as the link counters above. Swapping the ids compiles silently.
        /// </summary>
        List<Contracts.Dto.WorkstationDto> GetWorkstationsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId);

        /// <summary>
        /// Takes the coordinator entity. The list form is a sibling method for endpoints.
        /// </summary>
        IList<Workstation> GetWorkstationsOnCoordinator(Coordinator coordinator);

        /// <summary>
        /// Проверка нужно ли выгружать базу в помимомашинный импорт
        /// </summary>
        /// <param name="networkNumber">Номер доверенной сети</param>
        /// <returns>Истина - если нужно</returns>
        bool HasLastProcessImport(int networkNumber);

        /// <summary>
        /// Есть ли зарегистрированные пользователи на узле
        /// </summary>
        /// <param name="networkNodeId">Идентификатор узла</param>
        /// <returns>true, если есть зарегистрированные пользователи.</returns>
        bool HasNodeRegisteredUser(int networkNodeId);
        
        /// <summary>
        /// Проверить отсутствие связей пользователей из доверенных сетей с пользователями собственной сети
        /// </summary>
        /// <param name="networkNodeId">Идентификатор узла</param>
        /// <param name="trustedNetworkNodeIds">Идентификаторы доверенных узлов</param>
        /// <returns>true, если отсутствуют какие-либо связи пользователей доверенных сетей с пользователями собственной</returns>
        bool HasNoUserLinksWithAnyOfTrustedNodes(int networkNodeId, IEnumerable<int> trustedNetworkNodeIds);

		/// <summary>
		/// Inserts one common dictionary entry.
		/// </summary>
		void InsertCommonDictionary(CommonNetworkDictionary commonDicDictionary);

        /// <summary>
        /// Проверить существование межсерверного канала между координаторами
        /// </summary>
        /// <param name="firstCoordinatorId">Идентификатор первого координатора</param>
        /// <param name="secondCoordinatorId">Идентификатор второго координатора</param>
        /// <returns>true, если межсерверный канал существует и не помечен как удалённый.</returns>
        bool InterserverChannelExists(int firstCoordinatorId, int secondCoordinatorId);

		/// <summary>
		/// Проверить наличие конфликтов, блокирующих рассылку справочников и разбор.
		/// </summary>
		/// <param name="networkObject">Сетевой владелец.</param>
		/// <returns>Возвращает признак наличия блокирующих конфликов.</returns>
		bool IsBlockingDirectoriesConflictsExisting(NetworkObject networkObject);

        /// <summary>
        /// Takes a request id as int.
        /// </summary>
        bool IsCertificateRejectedInKCA(int requestId);

        /// <summary>
        /// Проверить, находится ли координатор в списке предыдущих координаторов
        /// </summary>
        /// <param name="coordinatorId">Идентификатор координатора</param>
        /// <returns>true, если сущесвует конфигурация координатора, у которой значение поля preCoordinatorId установлено в значение проверяемого координатора</returns>
        bool IsCoordinatorInPreviousList(int coordinatorId);

		/// <summary>
		/// The segment's own id is passed so that it can be excluded from the comparison.
		/// </summary>
		bool IsDnsZoneIntersectsWithZoneInOtherSegments(int selfSegmentId, string zoneName);

        /// <summary>
        /// The envelope is identified by id, content type and inner network identifier together.
        /// </summary>
        bool IsEnvelopeLast(int id, EnvelopeContentType contentType, int innerNetworkIdentifier);

        /// <summary>
        /// Takes object rather than EntityKeyObject, so the compiler does not restrict what is
        /// passed.
        /// </summary>
        bool IsLoaded(object entity);

        /// <summary>
        /// The group is given by id.
        /// </summary>
        bool IsNetworkNodeRegisteredInAppliedTaskGroup(int networkNodeId, int appliedTaskGroupID);

        /// <summary>
        /// Проверяет, что два ВУ связаны.
        /// </summary>
        /// <param name="firstNode">Первый узел.</param>
        /// <param name="secondNode">Второй узел.</param>
        /// <returns>Возвращает булево значение, указывающее есть ли связь между переданными ВУ.</returns>
        bool IsNetworkNodesLinked(NetworkNode firstNode, NetworkNode secondNode);

        /// <summary>
        /// Uses the same three-part node address as GetNetworkNodeInfo plus a role.
        /// </summary>
        bool IsNetworkNodeWithAddressRegisteredInRole(int networkNumber, int coordinatorNumber, int numberOnCoordinator, AppliedTaskNumber role);

        /// <summary>
        /// Takes a server id.
        /// </summary>
        bool IsNodesWithDnsServerExists(int serverId);

        /// <summary>
        /// Takes a server id.
        /// </summary>
        bool IsNodesWithWinsServerExists(int serverId);

        /// <summary>
        /// The boolean says whether the task is registered in the network, and the node id comes
        /// back through the out parameter. Callers must supply a variable for it and should rely on
        /// it only when the result is true.
        /// </summary>
        bool IsTaskRegisteredInNetwork(AppliedTaskNumber appliedTaskNumber, int networkId, out int nodeId);
         
        /// <summary>
        /// Зарегистрирована ли задача на данном узле
        /// </summary>
        /// <param name="taskCode">Код задачи</param>
        /// <param name="nodeId">Идентификатор узла</param>
        /// <returns>Зарегистрирована ли задача на данном узле</returns>
        bool IsTaskRegisteredOnNetworkNode(AppliedTaskNumber taskCode, int nodeId);

        /// <summary>
        /// Проверяет, является ли псевдоним уникальным в сети
        /// </summary>
        /// <param name="aliasId">Id редактируемого псевдонима (0 для нового псевдонима)</param>
        /// <param name="aliasName">Имя редактируемого псевдонима</param>
        /// <returns>Возвращает результат проверки уникальности псевдонима</returns>
        bool IsUserAliasUniqueInNetwork(int aliasId, string aliasName);

        /// <summary>
        /// Список пользователей, которые зарегистрированы только на одном узле
        /// </summary>
        /// <param name="userId">Идентификатор пользователя</param>
        /// <returns>Список пользователей, которые зарегистрированы только на одном узле</returns>
        IEnumerable<int> IsUserLastOnCoordinator(int userId);

        /// <summary>
        /// Takes two user ids.
        /// </summary>
        bool IsUsersLinked(int firstUserId, int secondUserId);

        /// <summary>
        /// Takes two user entities.
        /// </summary>
        void LinkUsersInInitialization(User first, User second);

        /// <summary>
        /// Takes two node entities.
        /// </summary>
        void LinkWithNetworkNodeInInitialization(NetworkNode first, NetworkNode second);
    
        /// <summary>
        /// Takes object rather than a typed property, so the compiler does not restrict what is
        /// passed.
        /// </summary>
        void LoadProperty(object property);

        /// <summary>
        /// Exact-name existence check. SuchNetworkExists is a separate method.
        /// </summary>
        bool NetworkWithSameNameExists(string name);

        /// <summary>
        /// Проверить необработанный пакет импорта для сетей
        /// </summary>
        /// <param name="networkIds">Идентификаторы сетей</param>
        /// <returns>true, если есть необработанный пакет импорта для сетей</returns>
        bool NotProcessedImportExists(List<int> networkIds);
        
        /// <summary>
        /// Создание запроса к хранилищу сущностей модели.
        /// </summary>
        /// <typeparam name="T">Тип объекта модели.</typeparam>
        /// <returns>Возвращает линк запрос к существующей базе модели.</returns>
        IQueryable<T> Query<T>();
        
        /// <summary>
        /// Collection overload of Refresh. The single-entity form follows.
        /// </summary>
        void Refresh(IEnumerable<EntityKeyObject> entities);

        /// <summary>
        /// Single-entity overload of Refresh.
        /// </summary>
        void Refresh(EntityKeyObject entity);

        /// <summary>
        /// Получить свежий объект если он отсоединен от контекста.
        /// </summary>
        /// <param name="entity">Предыдущий объект модели.</param>
        /// <typeparam name="T">Тип объекта модели.</typeparam>
        /// <returns>Возвращает доменный объект, которые сравнитель тем же ключом с существующим в базе.</returns>
		T ReGet<T>(T entity) where T : EntityKeyObject;

        /// <summary>
        /// Acts on one node id.
        /// </summary>
        void RemoveAllDictionariesForNode(int nodeId);

        /// <summary>
        /// Acts on any sequence of ids.
        /// </summary>
        void ResetDictionaries(IEnumerable<int> ids);

        /// <summary>
        /// Parameterless overload of Save. The overload taking an entity carries its own note on
        /// attached and detached objects.
        /// </summary>
        void Save();

        /// <summary>
        /// Сохранить изменения.
        /// </summary>
        /// <param name="entity">Следует передать параметр - объект из контекста или не присоединённый. <see cref="Attach"/> - по умолчанию объект считается новым К СОЖАЛЕНИЮ.</param>
        void Save(EntityKeyObject entity);

        /// <summary>
        /// Задать сущность с пометкой изменения 
        /// </summary>
        /// <param name="entity">Сущность</param>
        void SetObjectStateEntryAsModified(INccEntity2 entity);

        /// <summary>
        /// Проверить существование сегмента DNS с таким именем
        /// </summary>
        /// <param name="name">Имя сегмента DNS</param>
        /// <returns>true, если сущесвует сегмент DNS с переданным именем и не равен данному</returns>
        bool SuchDnsSegmentExists(string name);

        /// <summary>
        /// Проверить существование зоны DNS сервера с таким именем у других сегментов
        /// </summary>
        /// <param name="name">Имя зоны</param>
        /// <returns>true, если сущесвует такая зоны</returns>
        bool SuchDnsZoneExists(string name);

        /// <summary>
        /// Проверить существование сети с таким именем
        /// </summary>
        /// <param name="name">Имя сети</param>
        /// <returns>true, если сущесвует сеть с переданным именем и не равна текущей.</returns>
        bool SuchNetworkExists(string name);

        /// <summary>
        /// Проверк на существование группы или ОУ с таким имменем. 
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="id">Id исключения.</param>
        /// <param name="networkId">Id сети.</param>
        bool SuchNetworkNodeOrNetworkGroupExists(string name, int id, int networkId);

        /// <summary>
        /// Проверить существование связи регистрации пользователя на подразделении с таким именем подразделением или пользователем
        /// </summary>
        /// <param name="userNameOrDivisionName">Имя пользователя или подразделения</param>
        /// <param name="networkObjectId">Идентификатор ИП регистрации</param>
        /// <param name="networkId">Идентификатор сети</param>
        bool SuchUserNameOrDivisionNameExists(string userNameOrDivisionName, int networkObjectId, int networkId);

        /// <summary>
        /// Replaces stored content for the dictionary with the given id. The byte array and time
        /// are passed together, so callers supply both in one call.
        /// </summary>
        void UpdateDictionaryContent(byte[] content, DateTime time, int id);

        /// <summary>
        /// Takes license info.
        /// </summary>
        void UpdatePolicyManagerUsage(LicenseInfo licenseInfo);

        /// <summary>
        /// Returns an int, not a boolean.
        /// </summary>
        int ValidatePolicyManageNetworkNode(int networkNodeId);
    }
}
