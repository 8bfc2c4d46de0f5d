// Stand-in for Microsoft Enterprise Library 5 Caching Application Block (Enterprise Library is not served).
// Replaces CacheFactory/ICacheManager, CacheItemPriority, ICacheItemRefreshAction, CacheItemRemovedReason and the
// SlidingTime expiration, as used by the client caches (TopCacheManager, LowCacheManager). It is a real in-memory
// cache: one named cache per name, items expire by their expirations (checked on access and by a poll every
// 60 seconds, the block's default), and refresh actions are called on the thread pool when an item leaves the cache.
namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Expirations;

    /// <summary>
    /// Приоритет элемента кэша.
    /// </summary>
    public enum CacheItemPriority
    {
        None = 0,
        Low = 1,
        Normal = 2,
        High = 3,
        NotRemovable = 4
    }

    /// <summary>
    /// Причина удаления элемента из кэша.
    /// </summary>
    public enum CacheItemRemovedReason
    {
        Expired = 0,
        Removed = 1,
        Scavenged = 2,
        Unknown = 9999
    }

    /// <summary>
    /// Действие, выполняемое при удалении элемента из кэша.
    /// </summary>
    public interface ICacheItemRefreshAction
    {
        void Refresh(string removedKey, object expiredValue, CacheItemRemovedReason removalReason);
    }

    /// <summary>
    /// Менеджер кэша.
    /// </summary>
    public interface ICacheManager
    {
        void Add(string key, object value);

        void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations);

        bool Contains(string key);

        object GetData(string key);

        void Remove(string key);

        void Flush();
    }

    /// <summary>
    /// Фабрика именованных кэшей.
    /// </summary>
    public static class CacheFactory
    {
        private static readonly Dictionary<string, ICacheManager> Managers = new Dictionary<string, ICacheManager>();

        public static ICacheManager GetCacheManager(string cacheManagerName)
        {
            lock (Managers)
            {
                ICacheManager manager;
                if (!Managers.TryGetValue(cacheManagerName, out manager))
                {
                    manager = new CacheManager();
                    Managers.Add(cacheManagerName, manager);
                }

                return manager;
            }
        }
    }

    /// <summary>
    /// Кэш в памяти.
    /// </summary>
    public class CacheManager : ICacheManager
    {
        private readonly Dictionary<string, Item> items = new Dictionary<string, Item>();
        private readonly Timer pollTimer;

        public CacheManager()
        {
            pollTimer = new Timer(_ => RemoveExpired(), null, TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(60));
        }

        public void Add(string key, object value)
        {
            Add(key, value, CacheItemPriority.Normal, null);
        }

        public void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations)
        {
            Item old;
            lock (items)
            {
                items.TryGetValue(key, out old);
                items[key] = new Item { Value = value, RefreshAction = refreshAction, Expirations = expirations ?? new ICacheItemExpiration[0] };
            }

            if (old != null)
            {
                Notify(key, old, CacheItemRemovedReason.Removed);
            }
        }

        public bool Contains(string key)
        {
            return GetItem(key, false) != null;
        }

        public object GetData(string key)
        {
            var item = GetItem(key, true);
            return item == null ? null : item.Value;
        }

        public void Remove(string key)
        {
            Item item;
            lock (items)
            {
                if (!items.TryGetValue(key, out item))
                {
                    return;
                }

                items.Remove(key);
            }

            Notify(key, item, CacheItemRemovedReason.Removed);
        }

        public void Flush()
        {
            List<KeyValuePair<string, Item>> removed;
            lock (items)
            {
                removed = items.ToList();
                items.Clear();
            }

            removed.ForEach(x => Notify(x.Key, x.Value, CacheItemRemovedReason.Removed));
        }

        private Item GetItem(string key, bool touch)
        {
            Item item;
            lock (items)
            {
                if (!items.TryGetValue(key, out item))
                {
                    return null;
                }

                if (!item.Expirations.Any(e => e.HasExpired()))
                {
                    if (touch)
                    {
                        Array.ForEach(item.Expirations, e => e.Notify());
                    }

                    return item;
                }

                items.Remove(key);
            }

            Notify(key, item, CacheItemRemovedReason.Expired);
            return null;
        }

        private void RemoveExpired()
        {
            List<KeyValuePair<string, Item>> expired;
            lock (items)
            {
                expired = items.Where(x => x.Value.Expirations.Any(e => e.HasExpired())).ToList();
                expired.ForEach(x => items.Remove(x.Key));
            }

            expired.ForEach(x => Notify(x.Key, x.Value, CacheItemRemovedReason.Expired));
        }

        private static void Notify(string key, Item item, CacheItemRemovedReason reason)
        {
            // Как и в Enterprise Library, действие вызывается асинхронно, вне блокировок кэша.
            if (item.RefreshAction != null)
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    // Как и в Enterprise Library, ошибка действия не прерывает работу кэша, а только протоколируется.
                    try
                    {
                        item.RefreshAction.Refresh(key, item.Value, reason);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.TraceError(ex.ToString());
                    }
                });
            }
        }

        private class Item
        {
            public object Value;
            public ICacheItemRefreshAction RefreshAction;
            public ICacheItemExpiration[] Expirations;
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Caching.Expirations
{
    using System;

    /// <summary>
    /// Условие устаревания элемента кэша.
    /// </summary>
    public interface ICacheItemExpiration
    {
        bool HasExpired();

        void Notify();
    }

    /// <summary>
    /// Скользящее время жизни: элемент устаревает, если к нему не обращались заданное время.
    /// </summary>
    public class SlidingTime : ICacheItemExpiration
    {
        private readonly TimeSpan itemSlidingExpiration;
        private DateTime timeLastUsed = DateTime.Now;

        public SlidingTime(TimeSpan slidingExpiration)
        {
            itemSlidingExpiration = slidingExpiration;
        }

        public bool HasExpired()
        {
            return DateTime.Now - timeLastUsed >= itemSlidingExpiration;
        }

        public void Notify()
        {
            timeLastUsed = DateTime.Now;
        }
    }
}
