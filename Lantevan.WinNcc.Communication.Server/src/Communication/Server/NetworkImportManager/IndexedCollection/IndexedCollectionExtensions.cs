using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.IndexedCollection
{
    /// <summary>
    /// Поиск в индексированной коллекции по значению индексированного свойства.
    /// </summary>
    public static class IndexedCollectionExtensions
    {
        /// <summary>
        /// Возвращает первый объект, у которого свойство <paramref name="propertyName"/> равно <paramref name="value"/>.
        /// </summary>
        public static T FirstOrDefault<T>(this IIndexedCollection<T> collection, string propertyName, object value)
        {
            return collection.FirstOrDefault(propertyName, value, item => true);
        }

        /// <summary>
        /// Возвращает первый объект, у которого свойство <paramref name="propertyName"/> равно <paramref name="value"/>
        /// и который удовлетворяет условию. Без индекса по свойству коллекция просматривается целиком.
        /// </summary>
        public static T FirstOrDefault<T>(this IIndexedCollection<T> collection, string propertyName, object value, Func<T, bool> predicate)
        {
            var index = collection.GetIndexByPropertyName(propertyName);
            if (index == null)
            {
                return collection.FirstOrDefault(item => object.Equals(new ProxyObject(propertyName, item).PropertyValue, value) && predicate(item));
            }

            IList<ProxyObject> bucket;
            if (value == null || !index.TryGetValue(value.GetHashCode(), out bucket))
            {
                return default(T);
            }

            return bucket.Where(proxy => proxy.Equals(value)).Select(proxy => (T)proxy.SourceObject).FirstOrDefault(predicate);
        }
    }
}
