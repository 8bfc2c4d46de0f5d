using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    ///     Данные событий.
    /// </summary>
    public class EventsCache : IEventsCache
    {
        #region Поля

        /// <summary>
        /// A thread-safe stack, so the newest event is on top and enumeration runs from newest to
        /// oldest.
        /// </summary>
        private readonly ConcurrentStack<BaseEventData> cache = new ConcurrentStack<BaseEventData>();

        #endregion

        #region Свойства

        #region Public

        public IEnumerable<BaseEventData> AllEventsData
        {
            // Returns a snapshot copy, so later pushes do not change what a caller already holds.
            get { return cache.ToList().AsReadOnly(); }
        }

        public IEnumerable<BaseEventData> FilteredEventsData
        {
            get
            {
                return cache.ToList().AsReadOnly().FilterEventsDataSet();
            }
        }

        #endregion

        #endregion

        #region Методы

        #region Public

        public void Add(BaseEventData eventData)
        {
            this.cache.Push(eventData);
        }

        public void Add(IEnumerable<BaseEventData> eventsData)
        {
            if (eventsData.Any())
            {
                // PushRange pushes the batch in its order, so it ends up in the same order as
                // single Adds made one by one.
                this.cache.PushRange(eventsData.ToArray());
            }
        }

        public void Clear()
        {
            cache.Clear();
        }

        /// <summary>
        /// Events are popped one by one, so events added meanwhile are either returned or kept.
        /// </summary>
        public IEnumerable<BaseEventData> PopEventsData()
        {
            var popped = new List<BaseEventData>();
            BaseEventData eventData;
            while (cache.TryPop(out eventData))
            {
                popped.Add(eventData);
            }
            return popped.AsReadOnly().FilterEventsDataSet();
        }

        #endregion

        #endregion
    }
}
