using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.UICommon.SessionLogs
{
    /// <summary>
    /// Запись журнала сеанса: изменение объекта или связи, полученное от сервера.
    /// </summary>
    public class SessionEvent
    {
        /// <summary>
        /// Время отправки сообщения сервером.
        /// </summary>
        public DateTime Time { get; private set; }

        /// <summary>
        /// Тип объекта.
        /// </summary>
        public DomainModel EntityType { get; private set; }

        /// <summary>
        /// Идентификатор объекта.
        /// </summary>
        public int ObjectId { get; private set; }

        /// <summary>
        /// Тип события.
        /// </summary>
        public DomainEventType EventType { get; private set; }

        /// <summary>
        /// Тип связи (для событий изменения связей).
        /// </summary>
        public AssociationType? AssociationType { get; private set; }

        /// <summary>
        /// Текст сообщения.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Создаёт запись по событию изменения связи.
        /// </summary>
        public static SessionEvent Create(AssociationEventData data)
        {
            var result = Create((DomainEventData)data);
            result.AssociationType = data.AssociationType;
            return result;
        }

        /// <summary>
        /// Создаёт запись по событию изменения объекта.
        /// </summary>
        public static SessionEvent Create(ObjectEventData data)
        {
            return Create((DomainEventData)data);
        }

        private static SessionEvent Create(DomainEventData data)
        {
            return new SessionEvent
            {
                Time = data.MessageSentDateTime,
                EntityType = data.EntityType,
                ObjectId = data.ObjectId,
                EventType = data.EventType,
                Message = data.Message
            };
        }
    }
}
