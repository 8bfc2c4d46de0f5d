using System;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    ///     Представляет данные о событии, связанном с созданием, обновлением и удалением объектов.
    /// </summary>
    [Serializable]
    public class ObjectChangedEventArgs : DomainEventArgs
    {
        /// <summary>
        /// Event arguments for a single object change; the event type is copied from the data so
        /// handlers can read it without casting.
        /// </summary>
        private const string EntityNameParam = "entityName";
        /// <summary>
        ///     Инициализирует новый экземпляр класса <see cref="ObjectChangedEventArgs" />.
        /// </summary>
        /// <param name="sessionId">
        ///     Сеанс, в который были передан пакет уведомлений.
        /// </param>
        /// <param name="requestId">
        ///     Идентификатор запроса, с которым был связан пакет уведомлений.
        /// </param>
        /// <param name="eventData">Данные о событии</param>
        public ObjectChangedEventArgs(Guid sessionId, Guid requestId, ObjectEventData eventData)
            : base(sessionId, requestId, eventData)
        {
            // A null eventData throws here, unless the base constructor has already rejected it.
            EventType = eventData.EventType;
        }

        /// <summary>
        ///     Получение типа события.
        /// </summary>
        public DomainEventType EventType { get; private set; }

        /// <summary>
        /// Extends the base text with the event type so log lines tell creation, update and
        /// deletion apart.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + "," +
                string.Format("EventType={0}", EventType);
        }
    }
}
