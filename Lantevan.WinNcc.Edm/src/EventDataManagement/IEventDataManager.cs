namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    using System.Collections.Generic;

    using Common = Lantevan.WinNcc.EventHandling.Common;

    /// <summary>
    /// Collects events from changed entities until ClearContext is called.
    /// </summary>
    public interface IEventDataManager
    {
        /// <summary>
        /// Добавляет новую сущность к обработке.
        /// </summary>
        void AddEvent(INccEntity2 entity);

        /// <summary>
        /// Очищает контекст менеджера.
        /// </summary>
        void ClearContext();

        /// <summary>
        /// Получает накопленные данные о событиях.
        /// </summary>
        IEnumerable<Common.BaseEventData> GetEventsData();
    }
}
