using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.EventDataManagement;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Класс, являющийся менеджером журналирования системных событий.
    /// </summary>
    public class ContextEventDataManager : IEventDataManager
    {
        #region private members

        /// <summary>
        /// Буфер сущностей, информация для журналирования которых будет сохранена по методу IEventDataManger.SaveEvents().
        /// </summary>
        private readonly ISet<INccEntity2> eventBuffer = new HashSet<INccEntity2>();
        #endregion

        #region IEventDataManager implementation

        /// <summary>
        /// Добавляет сущность в журнал событий.
        /// </summary>
        /// <param name="entity">
        ///  Сущность,  которая участвует в записи журнала событий.
        /// </param>
        public void AddEvent(INccEntity2 entity)
        {
            // Null entities and entities already buffered are ignored, so each entity appears at
            // most once however many times it changes.
            if (entity == null || eventBuffer.Contains(entity))
                return;

            eventBuffer.Add(entity);
        }

        /// <summary>
        /// Очищает контекст журналирования событий.
        /// </summary>
        public void ClearContext()
        {
            // Each entity's tracked state is reset before the buffer is emptied; otherwise old
            // changes would show up in the next journal.
            foreach (var entity in eventBuffer)
                entity.EntityStateEntry.ClearState();

            eventBuffer.Clear();
        }

        /// <summary>
        /// Выполняет освобождение неуправляемых ресурсов, используемых объектом.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Получить список записей журнала событийна основании данных об изменениях сущностей.
        /// </summary>
        public IEnumerable<BaseEventData> GetEventsData()
        {
            // The buffer is copied first so that building items cannot change the set while it is
            // being enumerated; items of the NetMgmt model are never journaled.
            return eventBuffer.ToList()
                .SelectMany(x => BufferItemsBuilderFactory.CreateBufferItemsBuilder(x))
                .SelectMany(x => x.GetBufferItems())
                .Where(x => x.EntityType != DomainModel.NetMgmt)
                .Select(x => x.ToEventData2())
                .FilterEventsDataSet();
        }

        #endregion



    }
}
