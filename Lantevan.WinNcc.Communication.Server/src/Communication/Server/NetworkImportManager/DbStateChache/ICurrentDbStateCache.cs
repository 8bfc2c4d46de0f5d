using System;
using System.Collections.Generic;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;

using AppliedTaskData = System.Tuple<bool, int>;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.DbStateChache
{
  /// <summary>
  /// Интерфейс, определяющий механизм работы с кэшированным состоянием базы данных.
  /// </summary>
  public interface ICurrentDbStateCache : IDisposable
  {
    /// <summary>
    /// Загружает из БД сведения о примененных заданиях.
    /// </summary>
    /// <returns>Коллекция кортежей, где первый объект — номер задания, второй - состояние, третий - идентификатор.</returns>
    IDictionary<AppliedTaskNumber, AppliedTaskData> GetAppliedTaskData();

    /// <summary>
    /// Получает идентификатор базы данных примененного задания.
    /// </summary>
    /// <param name="appliedTaskNumber">Номер принятого задания.</param>
    /// <returns>Идентификатор в базе данных принятого задания.</returns>
    int GetAppliedTaskId(int appliedTaskNumber);

    /// <summary>
    /// Получает сетевой объект из БД по <paramref name="innerNetworkIdentifierHash"/>.
    /// </summary>
    /// <param name="innerNetworkIdentifierHash">Хэш внутреннего идентификатора объекта.</param>
    /// <param name="domainModel">WinNccDomainModel объекта в ТС.</param>
    /// <returns>Объект из БД <see cref="LinkableDbCacheObject"/>.</returns>
    LinkableDbCacheObject GetEntityObjectByInnerNetworkIdentifier(int innerNetworkIdentifierHash, DomainModel domainModel);

    /// <summary>
    /// Возвращает коллекцию legacy-объектов.
    /// </summary>
    /// <returns>Идентификаторы объектов.</returns>
    IEnumerable<Tuple<string, int>> GetLegacyCollectives();

    /// <summary>
    /// Получает сетевой объект из БД по хэшу номера.
    /// </summary>
    /// <param name="collectiveTypeNumberHash">Хэш номера объекта из ТС.</param>
    /// <returns>Объект из БД.</returns>
    LinkableDbCacheObject GetLinkableNetworkObjectByCollectiveTypeNumber(int collectiveTypeNumberHash);

    /// <summary>
    /// Получает сетевой объект из БД по хэшу номера.
    /// </summary>
    /// <param name="collectiveTypeNumber">Номер объекта из ТС.</param>
    /// <param name="domainModel">WinNccDomainModel объекта в ТС.</param>
    /// <returns>Объект из БД <see cref="LinkableDbCacheObject"/>.</returns>
    LinkableDbCacheObject GetLinkableNetworkObjectByCollectiveTypeNumber(int collectiveTypeNumber, DomainModel domainModel);

    /// <summary>
    /// Получает данные о линкуемом объекте
    /// </summary>
    /// <param name="objectId">Идентификатор объекта.</param>
    /// <returns>Объект <see cref="LinkableDbCacheObject"/>.</returns>
    LinkableDbCacheObject GetLinkableNetworkObjectById(int objectId);

    /// <summary>
    /// Получает состояние линка.
    /// </summary>
    /// <param name="firstId">Идентификатор первого связываемого объекта (AssociatedId).</param>
    /// <param name="secondId">Идентификатор второго связываемого объекта (HostId).</param>
    /// <returns>Состояние связи, либо <c>null</c>, если связь не найдена.</returns>
    LinkStatus? GetLinkStatus(int firstId, int secondId);    
    
    /// <summary>
    /// Возвращает коллекцию линков, которые помечены для удаления.
    /// </summary>
    /// <param name="type">Тип ассоциации объектов ТС.</param>
    /// <returns>Коллекция метаданных связей.</returns>
    IEnumerable<LinkDbCacheObject> GetLinksToDelete(AssociationType type);

    /// <summary>
    /// Получает документированный узел из базы по сетевому адресу.
    /// </summary>
    /// <param name="networkAddress">Сетевой адрес.</param>
    /// <returns>Документированный узел, удовлетворяющий условию.</returns>
    NodeDbCacheObject GetNetworkNodeByNetworkAddress(string networkAddress);

    /// <summary>
    /// Получает сетевой объект по идентификатору.
    /// </summary>
    /// <param name="objectId">Идентификатор сетевого объекта.</param>
    /// <returns>Сетевой объект, удовлетворяющий условию.</returns>
    NodeDbCacheObject GetNetworkObjectById(int objectId);

    /// <summary>
    /// Получает имя сетевого объекта по его идентификатору и типу WinNcc.
    /// </summary>
    /// <param name="objectId">Идентификатор объекта.</param>
    /// <param name="type">WinNcc.</param>
    /// <returns>Имя объекта.</returns>
    string GetNetworkObjectName(int objectId, DomainModel type);

    /// <summary>
    /// Возвращает коллекцию идентификаторов объектов данного типа, которые помечены для удаления.
    /// </summary>
    /// <param name="type">Тип объекта сетевой модели.</param>
    /// <returns>Коллекция идентификаторов с флагом начала удаления.</returns>
    IEnumerable<int> GetNetworkObjectsToDelete(DomainModel type);

    /// <summary>
    /// Возвращает кэшированный объект самой сети.
    /// </summary>
    /// <returns>Сеть.</returns>
    Network GetOwnNetwork();

    /// <summary>
    /// Возвращает список доверенных координаторов и конечных точек.
    /// </summary>
    /// <returns>Список объектов <see cref="NodeDbCacheObject"/>.</returns>
    List<NodeDbCacheObject> GetTrustedCoordinatorsAndEndpoints();

    /// <summary>
    /// Получает доверенный координатор-шлюз.
    /// </summary>
    /// <returns>Координатор, исходно опрошенный по RLU.</returns>
    Coordinator GetTrustedNetworkGatewayCoordinator();

    /// <summary>
    /// Возвращает метаданные об импортируемой доверенной сети.
    /// </summary>
    /// <returns>Кортеж: <see cref="int"/> OwnerId; <see cref="string"/> Версия импорта. </returns>
    Tuple<int, string> GetTrustedNetworkImportVersion();   
    
    /// <summary>
    /// Возвращает последовательность пользователей, принадлежащих указанной группе.
    /// </summary>
    /// <param name="divisionId">Идентификатор группы пользователей.</param>
    /// <returns>Коллекция объектов "пользователь".</returns>
    IEnumerable<LinkableDbCacheObject> GetUsersInDivision(int divisionId);
    
    /// <summary>
    /// Проверяет существование связи по идентификатору первого объекта и идентификатору второго объекта.
    /// </summary>
    /// <param name="firstId">Идентификатор первого объекта.</param>
    /// <param name="secondId">Идентификатор второго объекта.</param>
    /// <param name="type">Тип ассоциации объектов ТС.</param>
    /// <param name="firstType">Тип первого объекта.</param>
    /// <param name="secondType">Тип второго объекта.</param> 
    /// <returns><c>True</c>, если связь существует, иначе <c>False</c>.</returns>
    bool IsLinkExists(int firstId, int secondId, AssociationType type, DomainModel firstType, DomainModel secondType);

    /// <summary>
    /// Проверяет, является ли объект драйвером ДНС-клиента.
    /// </summary>
    /// <param name="innerNetworkIdentifier">Внутренний идентификатор объекта ТС.</param>
    /// <returns><c>true</c>, если является.</returns>
    bool IsNetworkNodeUsedAsDnsServer(string innerNetworkIdentifier);

    /// <summary>
    /// Проверяет, является ли объект драйвером WINS-сервера.
    /// </summary>
    /// <param name="innerNetworkIdentifier">Внутренний идентификатор объекта ТС.</param>
    /// <returns><c>true</c>, если является.</returns>
    bool IsNetworkNodeUsedAsWinsServer(string innerNetworkIdentifier);

    /// <summary>
    /// Проверяет, используется ли объект с конкретным сетевым именем в создании FwRule.
    /// </summary>
    /// <param name="innerNetworkIdentifier">Внутренний идентификатор объекта ТС.</param>
    /// <returns><c>true</c>, если является.</returns>
    bool IsNetworkNodeUsedInFirewallSettings(string innerNetworkIdentifier);

    /// <summary>
    /// Удаляет объект из кэша.
    /// </summary>
    /// <param name="objectId"> Идентификатор объекта. </param>
    /// <param name="objectType"> Тип объекта. </param>
    void RemoveNetworkObject(int objectId, DomainModel objectType);

    /// <summary>
    /// Обновляет объект в кэше.
    /// </summary>
    /// <param name="objectId">Идентификатор объекта.</param>
    /// <param name="objectType">Тип объекта.</param>
    /// <param name="propertyName">Название обновляемого свойства.</param>
    /// <param name="newValue">Новое значение свойства.</param>
    void UpdateNetworkObject(int objectId, DomainModel objectType, string propertyName, object newValue);
  }
}
