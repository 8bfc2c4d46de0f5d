namespace Lantevan.WinNcc.EventHandling.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// Кэш событий.
    /// </summary>
    public interface IEventsCache
    {
        /// <summary>
        /// Все накопленные события.
        /// </summary>
        IEnumerable<BaseEventData> AllEventsData { get; }

        /// <summary>
        /// Все накопленные события, отфильтрованные по методу фильтрации.
        /// </summary>
        IEnumerable<BaseEventData> FilteredEventsData { get; }

        /// <summary>
        /// Добавить событие в кэш.
        /// </summary>
        /// <param name="eventData">Экземпляр события.</param>
        void Add(BaseEventData eventData);

        /// <summary>
        /// Добавить набор событий в кэш.
        /// </summary>
        /// <param name="eventsData">Экземпляры событий.</param>
        void Add(IEnumerable<BaseEventData> eventsData);

        /// <summary>
        /// Очистить кэш.
        /// </summary>
        void Clear();
        
        /// <summary>
        /// Вытащить все накопленные события - удаляет события из кеша.
        /// </summary>
        /// <returns>Отфильтрованные события, если на сервер записали их используя ConcurrentNotifier,
        /// неотфильтрованные события если использовали Notifier</returns>
        IEnumerable<BaseEventData> PopEventsData();
    }
}
