using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    /// <summary>
    /// Кэш операций, созданных в течении одной сессии обновления КС
    /// </summary>
    public interface IImportOperationCache : IDisposable
    {
        #region Собственно кэш

        /// <summary>
        /// Текущая КС на компьютере сетевого узла
        /// </summary>
        Network OwnNetwork { get; }
        
        /// <summary>
        /// Идентификатор номера КС на компьютере сетевого узла собранной из данных ключа реестра
        /// </summary>
        int OwnNetworkNumber { get; }

        /// <summary>
        /// Добавляет операцию в кэш
        /// </summary>
        /// <param name="operation">операция</param>
        void Add(IOperation operation);

        /// <summary>
        /// Получает все операции, существующие в БД при обновлении секретных уровней
        /// в одном контейнере: отчуждение, перерегистрация и переподтверждение полномочий
        /// Переподтверждение и перерегистрация внутри одного контейнера, чтобы определить
        /// смену цересма при смене секретного уровня
        /// </summary>
        /// <returns>контейнер</returns>
        IOperationContainer GetAllRetrieveOperations();

        /// <summary>
        /// Возвращает данные по прикладной задаче
        /// </summary>
        IDictionary<AppliedTaskNumber, Tuple<bool, int>> GetAppliedTaskData();

        /// <summary>
        /// Возвращает id операции, соответствующей сетевому узлу по номеру прикладной задачи
        /// </summary>
        /// <param name="appliedTaskNumber"></param>
        /// <returns></returns>
        Guid GetAppliedTaskOperationId(int appliedTaskNumber);

        /// <summary>
        /// Возвращает множество имен сетевых узлов на компьютере, которые соответствуют
        /// оконечным объектам из текущего обновления
        /// </summary>
        /// <returns>множество имен сетевых узлов</returns>
        HashSet<string> GetCurrentEndpointIdentifiers();

        /// <summary>
        /// Метод возвращает id сетевой операции(необходимо дополнительное исследование контейнера
        /// операций для определения типа сущности в контейнере) по innerNetworkIdentifier.
        /// </summary>
        /// <param name="innerNetworkIdentifier"></param>
        /// <param name="domainModel">доменная модель, в которой искать объект</param>
        /// <returns>id операции соответствующей сетевому или пользовательскому объекту</returns>
        Guid GetEntityObjectByInnerNetworkIdentifier(string innerNetworkIdentifier, DomainModel domainModel);

        /// <summary>
        /// Возвращает id пары с типом "Пользователя Legacy-компонента" и ключом параметра "номер КС"
        /// по типу операции "коллектива объектов из КС"
        /// </summary>
        /// <returns>id пары</returns>
        IEnumerable<Tuple<string, int>> GetLegacyCollectives();

        /// <summary>
        /// Get linkable network object by collective type operation idenity.
        /// </summary>
        /// <param name="collectiveTypeNumber">Коллективный идентификатор </param>
        /// <returns>id объекта</returns>
        Guid GetLinkableNetworkObjectByCollectiveTypeNumber(string collectiveTypeNumber);

        /// <summary>
        /// Get linkable network object by collective type operation idenity.
        /// </summary>
        /// <param name="collectiveTypeNumber">Коллективный идентификатор </param>
        /// <param name="domainModel">Доменная модель для поиска</param>
        /// <returns>id объекта</returns>
        Guid GetLinkableNetworkObjectByCollectiveTypeNumber(string collectiveTypeNumber, DomainModel domainModel);

        /// <summary>
        /// Находит связь по заданным идентификаторам в БД
        /// </summary>
        /// <param name="firstId">Первый идентификатор</param>
        /// <param name="secondId">Второй идентификатор</param>
        /// <returns>Статус</returns>
        LinkStatus? GetLinkStatus(Guid firstId, Guid secondId);

        /// <summary>
        /// Get links for delete by group of delete operations
        /// </summary>
        /// <param name="type"> </param>
        /// <returns>id созданной или удаляемой связи</returns>
        IEnumerable<Tuple<Guid, Guid>> GetLinksToDelete(AssociationType type);

        /// <summary>
        /// Возвращает id КС по её номеру
        /// </summary>
        /// <param name="networkNumber">номер КС</param>
        /// <returns>id КС</returns>
        Guid GetNetworkByNumber(int networkNumber);

        /// <summary>
        /// Метод возвращает id КС по идентификатору из export_packet
        /// </summary>
        /// <param name="objectIdentifier">идентификатор из export_packet</param>
        /// <returns>id операции сетевого или пользовательского объекта</returns>
        Guid GetNetworkByObjectIdentifier(string objectIdentifier);

        /// <summary>
        /// Возвращает id номер подсети, номер сервера и порт из сетевых операций или БД.
        /// </summary>
        /// <param name="operationId">id операции</param>
        /// <returns>Тройка id номер подсети, номер сервера и порт</returns>
        Tuple<int, int, int> GetNetworkNetworkAddressFromDbCache(Guid operationId);

        /// <summary>
        /// Метод возвращает id сетевого узла по сетевому адресу.
        /// </summary>
        /// <param name="networkAddress">сетевой адрес</param>
        /// <returns>id операции сетевого узла</returns>
        Guid GetNetworkNodeByNetworkAddress(string networkAddress);

        /// <summary>
        /// Метод возвращает сетевой узел по innerNetworkIdentifier.
        /// </summary>
        /// <param name="innerNetworkIdentifier"></param>
        /// <returns></returns>
        Communication.Server.NetworkImportManager.DbStateChache.NodeDbCacheObject GetNetworkNodeFromDbCache(string innerNetworkIdentifier);

        /// <summary>
        /// Метод возвращает операцию по id операции.
        /// </summary>
        /// <param name="operationId"></param>
        /// <param name="type">Тип доменной модели, который нужно искать</param>
        /// <returns>id операции сетевого или пользовательского объекта </returns>
        IOperation GetNetworkObjectByOperationId(Guid operationId, DomainModel type);

        /// <summary>
        /// Метод возвращает объект объекта сети по операции.
        /// </summary>
        /// <param name="operation">операция</param>
        /// <returns>объект сети</returns>
        string GetNetworkObjectName(IOperation operation);

        /// <summary>
        /// Get id's collective object operation delete group
        /// </summary>
        /// <param name="type">Тип домена, для которого идет поиск в секции ObjectsToDelete файла обновления.
        /// Объект может находится в обеих доменных моделях одновременно.</param>
        /// <returns>id созданной или удаляемой операции коллектива объектов</returns>
        IEnumerable<Guid> GetNetworkObjectsToDelete(DomainModel type);

        /// <summary>
        /// Возвращает операцию по её id
        /// </summary>
        /// <param name="id">id операции</param>
        /// <returns>операция</returns>
        IOperation GetOperationById(Guid id);

        /// <summary>
        /// Метод возвращает id операции включениях сетевых узлов в сеть.
        /// </summary>
        /// <param name="networkNode">сетевой узел из БД кэша</param>
        /// <returns></returns>
        Guid GetRetrieveOperationForNetworkNode(Communication.Server.NetworkImportManager.DbStateChache.NodeDbCacheObject networkNode);

        /// <summary>
        /// Метод возвращает список сетевых узлов из БД кэшированных для проверки,
        /// не изменилась ли одна из зависящих от них полей-ссылок доверенных КС при добавлении новых
        /// операций, и таких, которые разрешены при выставлении ЗСД на отображение сетевых узлов из доверенных КС
        /// на данном компьютере.
        /// Временно заменой является метод (класс), выбирающий из БД.
        /// </summary>
        /// <returns>cписок хранимых на компьютере сетевых узлов можно является координаторами или активными шлюзами КС</returns>
        List<Communication.Server.NetworkImportManager.DbStateChache.NodeDbCacheObject> GetTrustedCoordinatorsAndEndpoints();

        /// <summary>
        /// Метод возвращает номер КС доверенной КС из операции выливания КС.
        /// Используется на стороне secret в методе TrustedNetworkImportInContainer для определения версии КС
        /// при добавлении сетевой операции.
        /// </summary>
        /// <returns>номер КС доверенной КС из операции выливания</returns>
        Tuple<int, string> GetTrustedNetworkImportVersion();

        /// <summary>
        /// Метод возвращает id операции из среза КС из другой(не из собственной) КС на компьютере
        /// </summary>
        /// <returns>id операции</returns>
        Guid GetTrustedNetworkOperationId();

        /// <summary>
        /// Метод возвращает список пользователей домена для удаления полномочий при смене сетевой роли,
        /// если корневой подразделения доверенной КС, в котором смена, и корневого подразделения своей КС не совпадают
        /// </summary>
        /// <param name="divisionOperationId"></param>
        /// <returns></returns>
        IEnumerable<Guid> GetUsersInDivision(Guid divisionOperationId);

        /// <summary>
        /// Метод получает множество имен рабочих станций, для которых необходимо импортировать данные в файле прикладных задач.
        /// </summary>
        /// <param name="endpointIdentifiers">множество имен сетевых узлах, они будут проигнорированы при обработки</param>
        /// <returns>множество имен рабочих станций, для которых необходимо импортировать данные в файле прикладных задач</returns>
        HashSet<string> GetWorkstationToEndpointSet(HashSet<string> endpointIdentifiers);

        /// <summary>
        /// Проверяет смену внутреннего номера эндпоинта в доверенной сети если:
        /// 1. кеширование доверенных сетевых узлов не собирается кешироваться
        /// 2. доверенных сетевых узлов нет в кеше (окончательно не добавлены в сеть)
        /// 3. доверенный сетевой узел и новый внутренний номер эндпоинта одинаковы 
        /// 4. предыдущий внутренний номер не null
        /// </summary>
        /// <returns></returns>
        bool HasTrustedGatewayCoordinatorChanged(int newInnerNetworkId);

        /// <summary>
        /// Метод проверяет, существует ли связь по её id и типу в базе. Касается только связей со статусом "Действующая".
        /// </summary>
        /// <param name="firstId">id первой операции связи</param>
        /// <param name="secondId">id второй операции связи</param>
        /// <param name="type">тип связи</param>
        /// <returns>признак наличия связи</returns>
        bool IsLinkExists(Guid firstId, Guid secondId, AssociationType type);


        /// <summary>
        /// Метод проверяет использован ли сетевой узел как сервер DNS.
        /// </summary>
        /// <param name="innerNetworkIdentifier"></param>
        /// <returns></returns>
        bool IsNetworkNodeUsedAsDnsServer(string innerNetworkIdentifier);

        /// <summary>
        /// Метод возвращает, использован ли сетевой узел как сервер WINS.
        /// </summary>
        /// <param name="innerNetworkIdentifier"></param>
        /// <returns>True - если сетевой узел использован как WINS-сервер, иначе False.</returns>
        bool IsNetworkNodeUsedAsWinsServer(string innerNetworkIdentifier); 

        /// <summary>
        /// Метод проверяет использован ли сетевой объект в настройках межсетевого экрана.
        /// </summary>
        /// <param name="innerNetworkIdentifier"></param>
        /// <returns></returns>
        bool IsNetworkNodeUsedInFirewallSettings(string innerNetworkIdentifier);

        /// <summary>
        /// Задает множество имен сетевых узлов у которых присутствуют операции в текущем контейнере
        /// </summary>
        /// <param name="identifiers">Множество имен сетевых узлов</param>
        void SetCurrentEndpointIdentifiers(HashSet<string> identifiers);
       
        /// <summary>
        /// Метод ищет объект и получает его id y операций сетевых
        /// </summary>
        /// <param name="innerNetworkIdentifier"></param>
        /// <param name="domainModel">доменная модель, в которой нужно искать объект</param>
        /// <param name="entity">id объекта</param>
        /// <returns>True - если сущность найдена, иначе False</returns>
        bool TryGetEntityObjectByInnerNetworkIdentifier(string innerNetworkIdentifier, DomainModel domainModel, out Guid entity);       

        #endregion
    }
}
