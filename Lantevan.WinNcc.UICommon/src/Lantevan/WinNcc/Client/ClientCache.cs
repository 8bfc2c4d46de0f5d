/*
 * Keeps two client-side caches in front of the data service: a top cache that maps each query to
 * the list of object ids it returned, and a low cache that maps an id plus a root type to the
 * loaded object. Reads first resolve ids through the top cache, then serve objects from the low
 * cache and fetch only the misses from the server in one batch. Change events from the publisher
 * are queued and handled on a background task, which drops affected entries before passing each
 * event on to subscribers. Two lock objects guard the caches, and where both are held the
 * low-cache lock is taken first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Lantevan.WinNcc.Communication.Client;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Enumerations;
using System.Collections.ObjectModel;


namespace Lantevan.WinNcc.Client
{
    public class ClientCache : DataClient, IEventSource
    {
        /// <summary>
        /// Guards the low cache; GetEntityObjectsByQuery holds it for the whole read, so the nested
        /// FillCache and RefillObjectsToCache calls run under it.
        /// </summary>
        private readonly Object lowCacheLocker = new Object();
        /// <summary>
        /// Состояния объектов, которые подгружаются из базы при инициализации кэша.
        /// </summary>
        private readonly DomainModel[] objectsBeingLoadedInitially =
            {
                DomainModel.Network, 
                DomainModel.Division
            };

        /// <summary>
        /// Guards the top cache; it is taken either alone or nested inside lowCacheLocker, never
        /// the other way round.
        /// </summary>
        private readonly Object topCacheLocker = new Object();        
        /// <summary>
        /// Takes the binding and endpoint from the shared configurator and goes on to the overload
        /// that uses the default sliding time from settings.
        /// </summary>
        public ClientCache(IEventSource eventPublisher, string userName)
            :
                this(eventPublisher, BaseClient<IDataService>.Сonfigurator.Bindings["NetTcpBinding_INetworkManagementService"], BaseClient<IDataService>.Сonfigurator.GetEndpoint("DataService", true), userName)
        {
        }

        public ClientCache(IEventSource eventPublisher, Binding binding, System.ServiceModel.EndpointAddress address, string userName)
            : base(binding, address, userName)
        {
            // Cache managers, the event queue and the worker task exist only after this call, so
            // no member may be used before a constructor finishes.
            Initialize(eventPublisher, ClientCacheSettings.Default.TopCacheSlidingTime);
        }

        public ClientCache(IEventSource eventPublisher, uint topCacheSlidingTime, Binding binding, System.ServiceModel.EndpointAddress endpoint, string userName)
            : base(binding, endpoint, userName)
        {
            Initialize(eventPublisher, topCacheSlidingTime);
        }
        /// <summary>
        /// Raised once per processed event batch, after the caches have been updated for it, so
        /// subscribers that re-read data do not get stale entries.
        /// </summary>
        public event EventHandler<VipNetEventArgs> EventsOccured;

        /// <summary>
        /// Deep loads and plain (non-derived) Network queries skip both caches and go straight to
        /// the server.
        /// </summary>
        public override IEnumerable<BaseDto> GetEntityObjectsByQuery(RetrieveRequest request)
        {
            if (request.Query.IsDeepLoad ||
                (request.Query.TargetType == DomainModel.Network &&
                 request.Query.GetType() == typeof (QueryObject)))
            {
                return base.GetEntityObjectsByQuery(request);
            }
            // Получаем список идентификаторов объектов
            lock (lowCacheLocker)
            {
                // Link queries get ids from the server each time; every other query type is first
                // answered by the top cache, filling it on a miss.
                IEnumerable<int> objectIds = null;
                if (request.Query.GetType() == typeof (QueryLinkObject))
                {
                    // Данные по таблицам, не предназначенным для отображения, не кэшируются
                    objectIds = base.GetObjectIdsByQuery(request);
                }
                else
                {
                    // On a top-cache miss FillCache loads the full objects once, so the id lookup
                    // that follows and the low-cache checks below are normally hits.
                    if (!topCacheManager.Contains(request.Query))
                    {
                        FillCache(request);
                    }
                    // Calls the override, not the base, so the ids come from the top cache if
                    // FillCache stored them, and from the server otherwise.
                    objectIds = GetObjectIdsByQuery(request);
                }
                var result = new List<BaseDto>();
                if (objectIds == null)
                {
                    return result; // пустой массив
                }

                var objectIdsForLoad = new Collection<int>();
                foreach (int id in objectIds)
                {
                    // Keys use the root parent type, so an object stored while answering a query
                    // for one derived type is found by a query for another type with the same
                    // root.
                    var compositeId = new EntityObjectCompositeIdentifier(id, GetRootParentType(request.Query.TargetType.Value));
                    // Если объект есть в низком кэше, 
                    // то происходит его добавление в результирующий массив.
                    if (lowCacheManager.Contains(compositeId))
                    {
                        result.Add(lowCacheManager.GetData(compositeId));
                    }
                    // Если объекта нет - загружается с сервера и добавляется в результирующий массив.
                    else
                    {
                        // Misses are collected rather than loaded one by one, so any number of
                        // missing ids costs a single server call.
                        objectIdsForLoad.Add(id);
                    }
                }

                if (objectIdsForLoad.Count > 0)
                {
                    // Loaded objects are appended after the cached ones, so the result order
                    // follows cache hits first, not the order of objectIds. For example, ids 4, 9,
                    // 2 with only 9 cached give 9 first, then whatever order the server returns 4
                    // and 2.
                    IEnumerable<BaseDto> refillResult = RefillObjectsToCache(request.Query.TargetType.Value, objectIdsForLoad);
                    result.AddRange(refillResult);
                }
                return result;
            }
        }


        /// <summary>
        /// Returns cached ids when the top cache holds a non-null list for the query; otherwise
        /// asks the server and stores a non-empty answer.
        /// </summary>
        public override IEnumerable<int> GetObjectIdsByQuery(RetrieveRequest request)
        {
            // Это специальный вызов для того, чтобы обойти кэш.
            if (request.Query.GetType() == typeof (QueryLinkObject))
            {
                return base.GetObjectIdsByQuery(request);
            }
            
            // Проверяем тип кэша верхнего уровня. Если кэш есть, обращаемся к нему.
            lock (topCacheLocker)
            {
                // A cached entry whose value is null counts as a miss and falls through to the
                // server.
                if (topCacheManager.Contains(request.Query))
                {
                    IEnumerable<int> ids = topCacheManager.GetData(request.Query);
                    if (ids != null)
                        return ids;
                }
            }
            // Если верхнего кэша нет, то обращаемся к серверу.
            IEnumerable<int> idsFromServer = base.GetObjectIdsByQuery(request);
            // Сохраняем данные в кэш.
            lock (topCacheLocker)
            {
                // Null or empty answers are not stored, so a query that finds nothing reaches the
                // server again on every call.
                if (idsFromServer != null && idsFromServer.Count() != 0)
                {
                    topCacheManager.Add(request.Query, idsFromServer);
                }
            }
            return idsFromServer;
        }

        /// <summary>
        /// Получить запись о собственной сети. В данном переопределении запись ищется в 
        /// нижнем кэше. Если она там не найдена, то обращение происходит к серверу, а 
        /// запись помещается в нижний кэш.
        /// </summary>
        /// <returns>Собственная сеть, если она существует, либо null.</returns>
        public override NetworkDto GetOwnNetwork()
        {
            // Resolves the own network's id through the top cache, then looks for the object in
            // the low cache before asking the server.
            var query = new QueryObject
                            {
                                TargetType = DomainModel.Network
                            };
            query.Filters["IsOwnNetwork"] = true;
            IEnumerable<int> networkIds = GetObjectIdsByQuery(new RetrieveRequest(query));
            if (networkIds == null || !networkIds.Any())
            {
                return null;
            }
            lock (lowCacheLocker)
            {
                // Only the first id is used; if the filter matched several networks, the rest are
                // ignored.
                var identifier = new EntityObjectCompositeIdentifier(networkIds.First(), GetRootParentType(DomainModel.Network));
                if (lowCacheManager.Contains(identifier))
                {
                    var dtoObj = lowCacheManager.GetData(identifier) as NetworkDto;
                    if (dtoObj != null)
                    {
                        return dtoObj;
                    }
                }
                // The base call runs its own server query, and its result is stored under the id
                // found above, not under the returned object's own Id.
                var networkObj = base.GetOwnNetwork();
                if (networkObj != null)
                {
                    lowCacheManager.Add(identifier, networkObj);
                }
                return networkObj;
            }
        }

        /// <summary>
        ///     Инициализация кэша.
        /// </summary>
        public void Initialize()
        {
            // очищаем кэш:
            lowCacheManager.Flush();
            // Both caches are emptied before reloading, so entries left over from an earlier
            // session or network are not mixed with the new load.
            topCacheManager.Flush();

            // получкаем собственную сеть:
            NetworkDto ownNetwork = GetOwnNetwork();
            if (ownNetwork == null)
            {
                return; // все не заработает, кэшировать в этом случае ничего не нужно
            }
            // вне собственной сети ничего не будем кэшировать
            foreach (DomainModel objectType in objectsBeingLoadedInitially)
            {
                // AppliedTaskRegistration and Division are never preloaded directly; they can only
                // be loaded as the side loads in the branches below.
                if (objectType != DomainModel.AppliedTaskRegistration && objectType != DomainModel.Division)
                {
                    var query = new QueryObject
                                {
                                    TargetType = objectType, IsDeepLoad = false
                                };
                    // The Network query itself gets no network filter; any other preloaded type is
                    // limited to the own network's id.
                    if (objectType != DomainModel.Network)
                    {
                        // ШЛЮЗЫ и точки безопасности не могут иметь фильтр по id сети
                        query.Filters["Network.Id"] = ownNetwork.Id;
                    }
                    // нижний кэш используется только для сущностей, которые могут содержаться в других сущноетях. 
                    // Иначе идет сильное замедление работы 
                    if (IsNetworkNodeDomainModel(objectType) && objectsBeingLoadedInitially.Contains(DomainModel.AppliedTaskRegistration)) // узлы заполнить кэш ресурсов
                    {
                        // вызвантить все ресурсы по узлам
                        var resourcesQuery = new QueryObject(DomainModel.AppliedTaskRegistration, false, false)
                                                 {
                                                     IsDeepLoad = false
                                                 };
                        // Loads the nodes first, then uses their ids as an In filter on
                        // registrations, so both sets land in the low cache with two server calls.
                        IEnumerable<BaseDto> networkNodesResponse = GetEntityObjectsByQuery(new RetrieveRequest(query));
                        IEnumerable<int> networkNodeIds = networkNodesResponse.Select(node => node.Id);
                       
                        resourcesQuery.Filters.AddProperty("NetworkNode", networkNodeIds.ToArray(), FilterOperator.In);
                        GetEntityObjectsByQuery(new RetrieveRequest(resourcesQuery));
                    }
                    else if (objectType == DomainModel.AppliedTask &&
                             objectsBeingLoadedInitially.Contains(DomainModel.Division)) // для прикладных сервисов заполнить подразделения
                    {
                        // вызвантить все подразделения по прикладным сервисам
                        var divisionQuery = new QueryObject(DomainModel.Division, false, false)
                                                {
                                                    IsDeepLoad = false
                                                };
                        // The loaded objects' ids become an In filter on the "division" property,
                        // so divisions are loaded in one extra call.
                        IEnumerable<BaseDto> networkApplicationsResponse = GetEntityObjectsByQuery(new RetrieveRequest(query));
                        IEnumerable<int> networkApplicationIds = networkApplicationsResponse.Select(division => division.Id);
                        divisionQuery.Filters.AddProperty("division", 
                            networkApplicationIds.ToArray(), FilterOperator.In);
                        GetEntityObjectsByQuery(new RetrieveRequest(divisionQuery));
                    }
                    else
                    {
                        GetEntityObjectsByQuery(new RetrieveRequest(query));
                    }
                }
            }
        }

        /// <summary>
        /// Matches only these three exact values and does not test flag subsets the way the type
        /// helpers below do.
        /// </summary>
        private static bool IsNetworkNodeDomainModel(DomainModel objectType)
        {
            return objectType == DomainModel.Coordinator || objectType == DomainModel.Workstation ||
                   objectType == DomainModel.NetworkNode;
        }

        /// <summary>
        /// Called when a restore finishes or when one of the listed long operations completes; it
        /// takes neither lock.
        /// </summary>
        private void ClearCache()
        {
            lowCacheManager.Flush();
            topCacheManager.Flush();
        }

        /// <summary>
        /// Runs until cancellation, waking on each signal or every AutoResetEventWaitTimeout
        /// milliseconds to check the token. After each wake it drains the whole queue, since
        /// several enqueues may share one signal of the AutoResetEvent.
        /// </summary>
        private void EventQueueHandler()
        {
            try
            {
                while (true)
                {
                    if (eventQueueToken != null && eventQueueToken.IsCancellationRequested)
                        return;
                    if (waitForEvent.WaitOne(AutoResetEventWaitTimeout))
                    {
                        Tuple<object, VipNetEventArgs> item = null;
                        while (eventQueue.TryDequeue(out item))
                        {
                            // Cancellation is also checked between items, so a stop request leaves
                            // the remaining items in the queue unprocessed.
                            if (eventQueueToken != null && eventQueueToken.IsCancellationRequested)
                                return;
                            if (item != null)
                            {
                                try
                                {
                                    SystemEventHandler(item.Item1, item.Item2);
                                }
                                catch (Exception exc)
                                {
                                    // A failure in one batch is logged and the loop goes on with
                                    // the next item, so one bad event does not stop cache
                                    // invalidation.
                                    WinNccLogger.WriteError(exc, "Ошибка работы потока, который обрабатывает события в клиентском кэше.");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                WinNccLogger.WriteError(exc, "Ошибка работы потока, который обрабатывает события в клиентском кэше.");
                // Anything escaping the inner catch is logged and rethrown, which faults the task
                // and ends event processing for this instance.
                throw;
            }
        }

        /// <summary>
        /// Adds one top-cache entry per id under a query filtered only by that Id. For example, a
        /// Network query returning ids 5 and 7 adds Id=5 mapped to [5] and Id=7 mapped to [7], so
        /// later single-object lookups hit the top cache.
        /// </summary>
        private void FillBranchedQueries(QueryObject query, IEnumerable<int> objectIds)
        {
            // A query already filtered by Id is not split, which also stops the entries added here
            // from being split again.
            if (query.Filters.Contains("Id"))
                return;

            foreach (int id in objectIds)
            {
                // Проверку на наличие в кэше объекта с такими параметрами запроса делать не нужно, поскольку
                // список идентификаторов был получен по такому запросу, и раз список пришел, то объекта в кэше точно нет.
                var clonedQuery = new QueryObject(query.TargetType, false, false);
                // The cloned query keeps only the target type and the Id filter; every other
                // filter of the original query is dropped.
                clonedQuery.Filters["Id"] = id;
                if (!topCacheManager.Contains(clonedQuery))
                {
                    topCacheManager.Add(clonedQuery, new[] {id});
                }
            }
        }

        /// <summary>
        /// Loads full objects for the request, stores their ids in the top cache under the
        /// request's query, and puts each object into the low cache. The caller holds
        /// lowCacheLocker, so the low-cache loop below runs under it.
        /// </summary>
        private void FillCache(RetrieveRequest request)
        {
            IEnumerable<BaseDto> objects = base.GetEntityObjectsByQuery(request);
            List<int> objectIds = objects.Select(item => item.Id).ToList();
            lock (topCacheLocker)
            {
                // Top-cache entries are written only for a non-empty result, so an empty query is
                // not remembered and reaches the server again next time.
                if (objects != null && objects.Any())
                {
                    //В случае запросов, которые не возвращают список, закэшируется null, т.к. результат 
                    //запроса будет null и в кэше появится объект с идентификаторами null
                    topCacheManager.Add(request.Query, objectIds);
                    FillBranchedQueries(request.Query, objectIds);
                }
            }
            foreach (BaseDto obj in objects)
            {
                var identifier = new EntityObjectCompositeIdentifier(obj.Id, GetRootParentType(request.Query.TargetType.Value));
                // An object already in the low cache is kept, not replaced by the fresh copy from
                // this load.
                if (!lowCacheManager.Contains(identifier))
                {
                    lowCacheManager.Add(identifier, obj);
                }
            }
        }

        /// <summary>
        ///     Получить список типов TKM_BASE_CACHE, не равных данному, в которых может содержаться объект.
        /// </summary>
        /// <param name="entityType">Тип объекта, чье вхождение необходимо найти.</param>
        private List<DomainModel> GetContainingTypes(DomainModel entityType)
        {
            // Checks each of the three types with the flag subset test: a type is included when
            // all of entityType's bits are set in it. A value equal to one of them also passes,
            // since x & x equals x.
            var types = new List<DomainModel>();
            DomainModel[] subclassTypes = {DomainModel.AppliedTaskRegistration, DomainModel.Division, DomainModel.NetworkObject};
            foreach (DomainModel subclassType in subclassTypes)
            {
                if ((entityType & subclassType) == entityType)
                {
                    types.Add(subclassType);
                }
            }
            return types;
        }

        /// <summary>
        /// Walks the hierarchy from the widest type down, adding each level only when derivedType's
        /// bits are a subset of it and of every level above it. For example, a type inside
        /// LinkableNetworkObject and NetworkObject but not NetworkNode gives
        /// [LinkableNetworkObject, NetworkObject]; a type outside LinkableNetworkObject gives an
        /// empty list.
        /// </summary>
        private List<DomainModel> GetParentTypes(DomainModel derivedType)
        {
            var result = new List<DomainModel>();
            if ((derivedType & DomainModel.LinkableNetworkObject) == derivedType)
            {
                result.Add(DomainModel.LinkableNetworkObject);
                {
                    if ((derivedType & DomainModel.NetworkObject) == derivedType)
                    {
                        result.Add(DomainModel.NetworkObject);
                        if ((derivedType & DomainModel.NetworkNode) == derivedType)
                        {
                            result.Add(DomainModel.NetworkNode);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Everything within LinkableNetworkObject shares that single type in low-cache keys; any
        /// other type is its own root. Adding, reading and removing entries must all use this same
        /// mapping, or they miss each other.
        /// </summary>
        private DomainModel GetRootParentType(DomainModel derivedType)
        {
            if ((derivedType & DomainModel.LinkableNetworkObject) == derivedType)
            {
                return DomainModel.LinkableNetworkObject;
            }
            return derivedType;
        }

        private void Initialize(IEventSource eventPublisher, uint topCacheSlidingTime)
        {
            topCacheManager = new TopCacheManager(topCacheSlidingTime);
            lowCacheManager = new LowCacheManager();
            // Created already signaled, so the worker's first wait returns at once.
            waitForEvent = new AutoResetEvent(true);
            eventQueue = new ConcurrentQueue<Tuple<object, VipNetEventArgs>>();
            eventQueueToken = new CancellationTokenSource();
            // The task gets the token, so if cancellation is requested before it starts it never
            // runs.
            eventQueueTask = new Task(EventQueueHandler, eventQueueToken.Token);
            eventQueueTask.Start();
            // Subscribes last, after the queue, event and task exist, so an event arriving at once
            // finds everything ready.
            eventPublisher.EventsOccured += OnEventsOccured;
        }

        private bool IsRestoringCompleted(VipNetEventArgs vipNetEventArgs)
        {
            bool restoringCompleted =
                vipNetEventArgs.EventsData.OfType<BlockOperationEventData>()
                    .Any(x => x.BlockOperationType == BlockOperationType.RestoringCompleted);
            return restoringCompleted;
        }

        /// <summary>
        /// Runs on the publisher's thread and does only logging, enqueueing and signalling; all
        /// cache work happens later on the worker task.
        /// </summary>
        private void OnEventsOccured(object sender, VipNetEventArgs e)
        {
            EventLogHelper.LogEvents(e.EventsData, "ClientCache.OnEventsOccured");
            eventQueue.Enqueue(new Tuple<object, VipNetEventArgs>(sender, e));
            waitForEvent.Set();
        }

        /// <summary>
        /// A new object has no low-cache entries yet, so only the id lists are dropped: queries on
        /// its type or an ancestor type may now be missing the new id.
        /// </summary>
        private void OnObjectAdded(DomainModel objectType)
        {
            lock (topCacheLocker)
            {
                // Сбрасываем кэш по добавляемому типу
                topCacheManager.Remove(objectType);
                // Сбрасываем кэш по всем предковым типам
                List<DomainModel> parentTypes = GetParentTypes(objectType);
                foreach (DomainModel parentType in parentTypes)
                {
                    topCacheManager.Remove(parentType);
                }
            }
        }

        private void OnObjectDeleted(DomainModel objectType, IEnumerable<int> objectIds)
        {
            // Проверяем объекты в низком кэше и удаляем их
            lock (lowCacheLocker)
            {
                // Removes each deleted object's own entry first, using the same root-type key that
                // the read paths use.
                foreach (int id in objectIds)
                {
                    EntityObjectCompositeIdentifier identifier =
                        new EntityObjectCompositeIdentifier(id, GetRootParentType(objectType));
                    lowCacheManager.Remove(identifier);
                }

                // Сбрасываем кэш по удаляемому типу и всем типам-предкам
                lock (topCacheLocker)
                {
                    // Lists for the type and its ancestors are dropped, since they may still
                    // contain the deleted ids.
                    topCacheManager.Remove(objectType);
                    List<DomainModel> parentTypes = GetParentTypes(objectType);
                    foreach (DomainModel parentType in parentTypes)
                    {
                        topCacheManager.Remove(parentType);
                    }

                    // Проверяем объекты содержащие удаляемый тип, в горячем кэше
                    List<DomainModel> containingTypes = GetContainingTypes(objectType);
                    foreach (DomainModel containingType in containingTypes)
                    {
                        // The ids are read from the top cache after the removals above; objects of
                        // containing types whose ids are still listed are dropped from the low
                        // cache, since their loaded copies may still hold the deleted object.
                        IEnumerable<int> containingObjectIds = topCacheManager.GetObjectIdsByEntityType(containingType);
                        foreach (int id in containingObjectIds)
                        {
                            var identifier =
                                new EntityObjectCompositeIdentifier(id, GetRootParentType(containingType));
                            lowCacheManager.Remove(identifier);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Modified objects lose both their query lists and their loaded copies, so the next read
        /// reloads them from the server.
        /// </summary>
        private void OnObjectModified(DomainModel objectType, IEnumerable<int> objectIds)
        {
            // The two locks are taken one after the other, not nested, so a reader may briefly see
            // fresh top-cache lists with old low-cache objects.
            lock (topCacheLocker)
            {
                // Сбрасываем кэш по изменяемому типу и всем типам-предкам
                topCacheManager.Remove(objectType);
                List<DomainModel> parentTypes = GetParentTypes(objectType);
                foreach (DomainModel parentType in parentTypes)
                {
                    topCacheManager.Remove(parentType);
                }
            }
            // Проверяем объекты в низком кэше и сбрасываем их
            lock (lowCacheLocker)
            {
                foreach (int id in objectIds)
                {
                    var identifier =
                        new EntityObjectCompositeIdentifier(id, GetRootParentType(objectType));
                    lowCacheManager.Remove(identifier);
                }
            }
        }

        private IEnumerable<BaseDto> RefillObjectsToCache(DomainModel targetType,
                                                          IEnumerable<int> objectsToLoadFromServer)
        {
            // Fetches all requested ids with one In-filtered query and stores every returned
            // object in the low cache. The caller holds lowCacheLocker. Ids the server does not
            // return are left out of the result with no error.
            var refillResult = new Collection<BaseDto>();
            var loadQuery = new QueryObject
                                {
                                    TargetType = targetType
                                };
            loadQuery.Filters.AddProperty("Id", objectsToLoadFromServer, FilterOperator.In);
            IEnumerable<BaseDto> itemsFromServer = base.GetEntityObjectsByQuery(new RetrieveRequest(loadQuery));
            foreach (BaseDto item in itemsFromServer)
            {
                var identifier = new EntityObjectCompositeIdentifier(item.Id, GetRootParentType(targetType));
                // Uses Add without the Contains check that FillCache makes; the callers pass only
                // ids that just missed the low cache under the same lock.
                lowCacheManager.Add(identifier, item);
                refillResult.Add(item);
            }
            return refillResult;
        }

        /// <summary>
        ///     Обрабатывает поступившее системное событие и вызывает внешние обработчики событиий, если таковые есть.
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="e">Аргументы события.</param>
        private void SystemEventHandler(object sender, VipNetEventArgs e)
        {
            // протоколируем все
            EventLogHelper.LogEvents(e.EventsData, "ClientCache.SystemEventHandler");
            // при восстановлении данных очищаем кэш целиком, 
            // в остальных случаях - сбрасываем в зависимости от добавленного объекта
            if (IsRestoringCompleted(e))
            {
                ClearCache();
            }
            var objectsWithIdentifiers =
                e.EventsData.OfType<CompositeObjectEventData>().ToArray();
            // Each item carries its own type and ids, so one batch can mix adds, changes and
            // deletes of different types; other event types are ignored by the switch.
            foreach (CompositeObjectEventData item in objectsWithIdentifiers)
            {
                switch (item.EventType)
                {
                    case DomainEventType.Added:
                        OnObjectAdded(item.EntityType);
                        break;
                    case DomainEventType.Modified:
                        OnObjectModified(item.EntityType, item.ObjectIdentifiers);
                        break;
                    case DomainEventType.Deleted:
                        OnObjectDeleted(item.EntityType, item.ObjectIdentifiers);
                        break;
                }
            }

            foreach (SummaryKeyInfoStateEventData item in e.EventsData.OfType<SummaryKeyInfoStateEventData>())
            {
                // A key-state change for a single object is treated as a change of that object.
                OnObjectModified(item.EntityType, new[] {item.ObjectId});
            }
            // Completion of any of these long operations clears everything, as their effect is not
            // tied to particular event items.
            if (e.EventsData.Any(item =>
            {
                var data = item as ProgressChangedEventData;
                return data != null && data.WorkState == WorkState.WorkCompleted &&
                       (data.OperationType == LongRunningOperationType.KeyCastingWithLoading
                        || data.OperationType == LongRunningOperationType.CertificateIssuingOrCrlCreating
                        || data.OperationType == LongRunningOperationType.ActivateBaseByPartner
                        || data.OperationType == LongRunningOperationType.ActiveBaseSendingToPartner
                        || data.OperationType == LongRunningOperationType.UpdateFirewallMatrix);
            }))
            {
                ClearCache();
            }

            // Subscribers run on the WPF dispatcher at Background priority when an application
            // exists; otherwise they run here on the worker thread, before the next queued batch
            // starts.
            if (EventsOccured != null)
            {
                if (System.Windows.Application.Current != null)
                {
                    // BeginInvoke returns at once, so the log line below can be written before the
                    // subscribers have run.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(
                        new Action(() => EventsOccured(sender, e)), DispatcherPriority.Background);
                }
                else
                {
                    EventsOccured(sender, e);
                }
            }
            EventLogHelper.LogEvents(e.EventsData, "ClientCache.EventsOccured");
        }

        private TopCacheManager topCacheManager;
        private LowCacheManager lowCacheManager;
        private AutoResetEvent waitForEvent;
        private ConcurrentQueue<Tuple<object, VipNetEventArgs>> eventQueue;
        private Task eventQueueTask;
        private CancellationTokenSource eventQueueToken;
        /// <summary>
        /// Upper bound in milliseconds on how long the idle worker waits before checking
        /// cancellation again.
        /// </summary>
        private const int AutoResetEventWaitTimeout = 100;
    }
}
