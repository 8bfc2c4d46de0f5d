using System;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.EventHandling.Client
{
    /// <summary>
    /// Методы преобразования полученных данных о событиях в аргументы событий.
    /// </summary>
    internal static class EventDataExtensions
    {
        /// <summary>
        /// Преобразует данные об изменении объекта в аргументы события.
        /// </summary>
        /// <param name="eventData">Данные о событии.</param>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="requestId">Идентификатор запроса.</param>
        public static ObjectChangedEventArgs ToObjectChangedEventArgs(this ObjectEventData eventData, Guid sessionId, Guid requestId)
        {
            return new ObjectChangedEventArgs(sessionId, requestId, eventData);
        }

        /// <summary>
        /// Преобразует данные об изменении связи объекта в аргументы события.
        /// </summary>
        /// <param name="eventData">Данные о событии.</param>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="requestId">Идентификатор запроса.</param>
        public static AssociationEventArgs ToAssociationEventArgs(this AssociationEventData eventData, Guid sessionId, Guid requestId)
        {
            return new AssociationEventArgs(sessionId, requestId, eventData);
        }

        /// <summary>
        /// Преобразует информационное сообщение в аргументы события.
        /// </summary>
        /// <param name="eventData">Данные о событии.</param>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="requestId">Идентификатор запроса.</param>
        public static MessageRecievedEventArgs ToInformationEventArgs(this InformationData eventData, Guid sessionId, Guid requestId)
        {
            return new MessageRecievedEventArgs(eventData.Message, eventData.MessageType, sessionId, requestId, eventData.MessageSentDateTime);
        }

        /// <summary>
        /// Преобразует данные о ходе выполнения длительной операции в аргументы события.
        /// </summary>
        /// <param name="eventData">Данные о событии.</param>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="requestId">Идентификатор запроса.</param>
        public static WorkProgressChangedEventArgs ToInformationEventArgs(this ProgressChangedEventData eventData, Guid sessionId, Guid requestId)
        {
            return new WorkProgressChangedEventArgs(sessionId, requestId, eventData);
        }

        /// <summary>
        /// Преобразует данные о блокирующей операции в аргументы события.
        /// </summary>
        /// <param name="eventData">Данные о событии.</param>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="requestId">Идентификатор запроса.</param>
        public static BlockOperationEventArgs ToInformationEventArgs(this BlockOperationEventData eventData, Guid sessionId, Guid requestId)
        {
            return new BlockOperationEventArgs(sessionId, requestId, eventData);
        }
    }
}
