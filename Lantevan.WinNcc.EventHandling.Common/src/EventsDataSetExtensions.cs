using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.EventHandling.Common.EventData;

namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    ///     Предоставляет методы расширения для множества данных о событиях.
    /// </summary>
    public static class EventsDataSetExtensions
    {
        /// <summary>
        ///     Provides a mechanism to filter the sequence of data about events.
        /// </summary>
        /// <param name="eventsData">
        ///     The sequence of data about events.
        /// </param>
        /// <returns>
        ///     Filtered of the sequence of data about events.
        /// </returns>
        public static IEnumerable<BaseEventData> FilterEventsDataSet(this IEnumerable<BaseEventData> eventsData)
        {
            // Removes duplicates, then keeps at most one object event per entity type and object
            // id; other events pass through in their original order.
            var resEvents = new List<BaseEventData>();
            // Keyed by entity type and object id, so the same id under two entity types stays as
            // two separate events.
            var eventsIndex = new Dictionary<Tuple<DomainModel, int>, ObjectEventData>();

            // Duplicates are dropped first so that identical object events do not compete in the
            // priority step below.
            IEnumerable<BaseEventData> disinctEventsData = eventsData.Distinct(new EventDataEqualityComparer());

            foreach (var eventItem in disinctEventsData)
            {
                var objectEventData = eventItem as ObjectEventData;
                if (objectEventData != null)
                {
                    AddObjectEventData(resEvents, eventsIndex, objectEventData);
                }
                else
                {
                    resEvents.Add(eventItem);
                }
            }

            return resEvents;
        }

        /// <summary>
        /// Добавляет событие объекта в лист событий. Алгоритм, в порядке убывания приоритета: Первый добавлен, последний добавлен, изменение заменяет создание, удаление заменяет все.
        /// </summary>
        /// <param name="listEventData">лист событий</param>
        /// <param name="index">индекс событий</param>
        /// <param name="objectEventData">объект события</param>
        private static void AddObjectEventData(ICollection<BaseEventData> listEventData,
                                               Dictionary<Tuple<DomainModel, int>, ObjectEventData> index,
                                               ObjectEventData objectEventData)
        {
            ObjectEventData foundObjectEventData = null;
            Tuple<DomainModel, int> eventKeyInfo =
                Tuple.Create(objectEventData.EntityType, objectEventData.ObjectId);

            index.TryGetValue(eventKeyInfo, out foundObjectEventData);
            // A lower event type value wins: a later event replaces the stored one only when its
            // type ranks lower, and on a tie the first one is kept.
            if (foundObjectEventData == null || (objectEventData.EventType < foundObjectEventData.EventType))
            {
                //Add or Replace
                listEventData.Remove(foundObjectEventData);
                // A replacing event goes to the end of the list, so its position follows the later
                // event, not the one it replaced.
                listEventData.Add(objectEventData);
                index[eventKeyInfo] = objectEventData;
            }
        }
    }
}
