/*
 * Caches the id lists returned by queries, keyed by the lowercase hex SHA-256 of each query's
 * HashCode string, and keeps a side index from each query's target entity type to the keys stored
 * for it. Add writes the entry with a sliding expiration and records its key in the index.
 * Remove(entityType) uses the index to drop every cached query for that type at once, and
 * GetObjectIdsByEntityType merges the ids of all cached queries of a type. When an entry expires
 * or is scavenged, a refresh action deletes its key from the index. The index and the hash
 * provider are shared state guarded by one lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Exceptions;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.UICommon.Properties;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using System.Text;

namespace Lantevan.WinNcc.Client
{
    /// <summary>
    /// Кэш для выборки (Query объектов) на клиенте. Обеспечивает функциональность обновления кэшированного объекта,
    /// когда изменяется один из объектов из его выборки
    /// </summary>
    internal class TopCacheManager
    {
        private const string Name = "TopCacheManager";

        /// <summary>
        /// Внутренний кэш, хранящий набор ключей ассоциированного с Query объектом в разрезе типов сущностей репозитория
        /// </summary>
        private readonly Dictionary<DomainModel, HashSet<string>> cacheKeysByEntityType;

        /// <summary>
        /// Внутренний кэш
        /// </summary>
        private readonly ICacheManager innerCache;

        /// <summary>
        /// Время жизни элемента кэша
        /// </summary>
        private readonly uint slidingTimeInSeconds;

        /// <summary>
        /// Генератор хэшей
        /// </summary>
        private readonly SHA256CryptoServiceProvider shaProvider = new SHA256CryptoServiceProvider();

        /// <summary>
        /// Ссылка на объект синхронизации
        /// </summary>
        private readonly object locker = new object();

        #region nested types

        /// <summary>
        /// Add attaches this callback to every entry it stores. The caching library calls Refresh
        /// when that entry leaves the cache, and the callback keeps cacheKeysByEntityType in step
        /// with the cache.
        /// </summary>
        private class CacheItemRefreshAction : ICacheItemRefreshAction
        {
            private readonly TopCacheManager owner;

            public CacheItemRefreshAction(TopCacheManager owner)
            {
                this.owner = owner;
            }

            public void Refresh(string removedKey, object expiredValue, CacheItemRemovedReason removalReason)
            {
                // если элемент вытеснен из кэша, то актуализируем ассоциированный объект в cacheKeysByEntityType
                switch (removalReason)
                {
                    // Only expiry and scavenging change the index. Explicit removal falls through
                    // the switch and does nothing, because Remove(entityType) deletes the index
                    // entry for the type itself.
                    case CacheItemRemovedReason.Expired:
                    case CacheItemRemovedReason.Scavenged:
                        {
                            lock (owner.locker)
                            {
                                DomainModel? entityType = null;
                                // This scans every type's set to find the key. The first set that
                                // contains it is taken, so only that type's set is updated.
                                foreach (var item in owner.cacheKeysByEntityType)
                                {
                                    if (item.Value.Contains(removedKey))
                                    {
                                        entityType = item.Key;
                                        break;
                                    }
                                }

                                if (entityType.HasValue)
                                {
                                    // HashSet.Remove returns false only when the key is absent,
                                    // which the scan above, done under the same lock, has just
                                    // ruled out.
                                    if (!owner.cacheKeysByEntityType[entityType.Value].Remove(removedKey))
                                    {
                                        throw new CacheInconsistencyException(
                                            "Ошибка при попытке удаления элемента из кэша. Кэш находится в несогласованном состоянии");
                                    }

                                    // Emptied sets are dropped so that no type maps to an empty
                                    // set. GetObjectIdsByEntityType, Add and Remove treat an empty
                                    // set as an inconsistent state.
                                    if ((owner.cacheKeysByEntityType[entityType.Value].Count == 0) &&
                                        (!owner.cacheKeysByEntityType.Remove(entityType.Value)))
                                    {
                                        throw new CacheInconsistencyException(
                                                "Ошибка при попытке удаления элемента из кэша. Кэш находится в несогласованном состоянии");
                                    }
                                }
                                else
                                {
                                    // An expiring key that is found in no set means the index and
                                    // the cache have diverged. The exception is thrown from inside
                                    // the callback.
                                    throw new CacheInconsistencyException("В кэше не найден элемент " + removedKey +
                                        ". Кэш находится в несогласованном состоянии");
                                }
                            }

                            break;
                        }
                }
            }
        }

        #endregion

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public TopCacheManager(uint slidingTimeInSeconds)
        {
            this.innerCache = CacheFactory.GetCacheManager(Name);
            this.slidingTimeInSeconds = slidingTimeInSeconds;
            this.cacheKeysByEntityType = new Dictionary<DomainModel, HashSet<string>>();
        }

        /// <summary>
        /// Быстрый поиск объектов по типу сущности без учета параметров фильтрации
        /// </summary>
        /// <param name="entityType">тип сущности</param>
        /// <returns>Запрошенная коллекция идентификаторов объектов</returns>
        public IEnumerable<int> GetObjectIdsByEntityType(DomainModel entityType)
        {
            // Duplicates are filtered with Collection.Contains, so each id appears once, in
            // first-seen order. For example, two cached queries holding [1, 2] and [2, 3] yield 1,
            // 2 and 3, each once.
            Collection<int> result = new Collection<int>();
            lock (locker)
            {
                if (cacheKeysByEntityType.ContainsKey(entityType))
                {
                    HashSet<string> cacheKeys = cacheKeysByEntityType[entityType];
                    // A listed type is expected to have a non-empty set. Add creates each set with
                    // one key, and both the refresh action and Remove delete sets once they are
                    // empty.
                    if ((cacheKeys == null) || (cacheKeys.Count == 0))
                    {
                        throw new Exception(Resources.TopCacheIsInInconsistentState);
                    }

                    foreach (var item in cacheKeys)
                    {
                        // An indexed key may have no cached entry. For instance, Flush clears only
                        // the inner cache and leaves the index as it is. A null or non-matching
                        // result is skipped.
                        var objectIdsCollection = innerCache.GetData(item) as IEnumerable<int>;
                        if (objectIdsCollection != null)
                        {
                            foreach (var objectId in objectIdsCollection)
                            {
                                if (!result.Contains(objectId))
                                {
                                    result.Add(objectId);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Добавить в кэш набор идентификаторов объектов, полученных по результатам выполнения Query
        /// </summary>
        /// <param name="query">Query </param>
        /// <param name="idsCollection">Набор идентификаторов объектов</param>
        public void Add(QueryObject query, IEnumerable<int> idsCollection)
        {
            lock (locker)
            {

                // The cache key is the hex SHA-256 of the query's HashCode. Queries with equal
                // HashCode strings share one entry, and a later Add replaces the earlier id list.
                string sha = this.GetSha(query.HashCode);
                // A SlidingTime expiration restarts on each access, so an entry lives for
                // slidingTimeInSeconds after its last use. Each entry gets its own refresh action
                // pointing back at this manager.
                this.innerCache.Add(sha, 
                    idsCollection,
                    CacheItemPriority.Normal,
                    new CacheItemRefreshAction(this),
                    new SlidingTime(TimeSpan.FromSeconds(this.slidingTimeInSeconds)));

                HashSet<string> hashSetForEntityType = null;
                // TargetType is nullable. Reading .Value requires the query to have a target type.
                if (this.cacheKeysByEntityType.ContainsKey(query.TargetType.Value))
                {
                    hashSetForEntityType = this.cacheKeysByEntityType[query.TargetType.Value];
                    if ((hashSetForEntityType == null) || (hashSetForEntityType.Count == 0))
                    {
                        throw new Exception(Resources.TopCacheIsInInconsistentState);
                    }

                    if (!hashSetForEntityType.Contains(sha))
                    {
                        hashSetForEntityType.Add(sha);
                    }
                }
                else
                {
                    // This is the first query for this type. The set starts with one key, which
                    // keeps every set in the index non-empty.
                    hashSetForEntityType = new HashSet<string>();
                    hashSetForEntityType.Add(sha);
                    this.cacheKeysByEntityType.Add(query.TargetType.Value, hashSetForEntityType);
                }
            }
        }

        /// <summary>
        /// Проверить наличие Query объекта в кэше
        /// </summary>
        /// <param name="query">Запрашиваемый Query</param>
        /// <returns>Есть ли объект в кэше</returns>
        public bool Contains(QueryObject query)
        {
            // Contains and GetData read only the inner cache, not the index. The only lock they
            // take is the one inside GetSha.
            return this.innerCache.Contains(GetSha(query.HashCode));
        }

        /// <summary>
        /// Очистить кэш
        /// </summary>
        public void Flush()
        {
            this.innerCache.Flush();
        }

        /// <summary>
        /// Получить объект из кэша. Предварительно необходимо проверить присутствует ли он в кэше
        /// </summary>
        /// <param name="query">Запрашиваемый Query</param>
        /// <returns>Запрошенный объект</returns>
        public IEnumerable<int> GetData(QueryObject query)
        {
            string sha = GetSha(query.HashCode);
            // For a key that is not cached, the library's GetData returns null, so this returns
            // null. Callers are expected to check Contains first.
            return (IEnumerable<int>)this.innerCache.GetData(sha);
        }

        /// <summary>
        /// Удалить из кэша все Query, ассоциированные с типом сущности
        /// </summary>
        /// <param name="entityType">Тип сущности</param>
        public void Remove(DomainModel entityType)
        {
            lock (locker)
            {
                // Удаляем все Query объекты, ассоциированные с сущностью entityType
                if (!cacheKeysByEntityType.ContainsKey(entityType))
                {
                    return;
                }

                HashSet<string> queryObjectsHashCodes = cacheKeysByEntityType[entityType];
                if ((queryObjectsHashCodes == null) || (queryObjectsHashCodes.Count == 0))
                {
                    throw new Exception(Resources.TopCacheIsInInconsistentState);
                }
                // Explicit removal reports the Removed reason, which the refresh action ignores.
                // As a result, the set being enumerated here is not modified during the loop.
                foreach (var queryObjectsHashCode in queryObjectsHashCodes)
                {
                    this.innerCache.Remove(queryObjectsHashCode);
                }

                // The type's index entry is dropped only after all its cache entries are gone, so
                // the type no longer appears in the index.
                if (!this.cacheKeysByEntityType.Remove(entityType))
                {
                    throw new CacheInconsistencyException("Ошибка при попытке удаления элемента из кэша. Кэш находится в несогласованном состоянии");
                }
            }
        }

        private string GetSha(string value)
        {
            byte[] dataBytes;
            // One provider instance is shared by all callers, so ComputeHash runs under the shared
            // lock. Add already holds this lock when it calls GetSha, and Monitor locks are
            // reentrant for the same thread.
            lock (this.locker)
            {
                dataBytes = this.shaProvider.ComputeHash(Encoding.UTF8.GetBytes(value));
            }
            StringBuilder result = new StringBuilder(dataBytes.Length);
            // Each byte becomes two lowercase hex digits, so the 32-byte digest gives a
            // 64-character key. For example, byte 10 becomes "0a".
            for (int i = 0; i < dataBytes.Length; i++)
            {
                result.Append(dataBytes[i].ToString("x2"));
            }

            return result.ToString();
        }
    }
}
