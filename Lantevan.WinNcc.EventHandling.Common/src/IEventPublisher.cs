namespace Lantevan.WinNcc.EventHandling.Common
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;

    /// <summary>
    /// Сервис опубликовывания событий
    /// </summary>
    [ServiceContract(Namespace = "http://eventhandling.lantevan.ru")]
    public interface IEventPublisher : IEventSource
    {
        /// <summary>
        /// Возбуждение событий
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RaiseEvents(NotificationPackage eventsData);

        /// <summary>
        /// Возбуждение событий
        /// </summary>
        void RaiseEvents(Guid sessionId, Guid requestId, IEnumerable<BaseEventData> eventsData);
    }
}
