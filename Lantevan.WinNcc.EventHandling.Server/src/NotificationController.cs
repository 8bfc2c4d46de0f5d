/*
 * Bridges a server event source to the notification service: the constructor attaches a handler to
 * the publisher's EventsOccured event, each batch it raises is copied into a NotificationPackage
 * with the same request and session ids and passed to NotificationService for broadcast, and
 * Unsubscribe detaches the handler.
 */
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.EventHandling.Server
{
    /// <summary>
    /// Контроллер уведомлений
    /// </summary>
    public class NotificationController
    {
        /// <summary>
        /// Объект публикующий события
        /// </summary>
        private readonly IEventPublisher eventPublisher;

        /// <summary>
        /// Конструктор <seealso cref="NotificationController"></seealso>
        /// </summary>
        /// <param name="eventPublisher"></param>
        public NotificationController(IEventPublisher eventPublisher)
        {
            //Источник событий
            this.eventPublisher = eventPublisher;
            this.eventPublisher.EventsOccured += EventOccured;
        }

        /// <summary>
        ///     Отписка от событий
        /// </summary>
        internal void Unsubscribe()
        {
            eventPublisher.EventsOccured -= EventOccured;
        }

        private void EventOccured(object sender, VipNetEventArgs e)
        {
            var eventsData = new NotificationPackage
            {
                RequestId = e.RequestId,
                SessionId = e.SessionId,
            };
            eventsData.AddRange(e.EventsData);
            // The package goes to every registered subscriber, whatever session its SessionId
            // names.
            NotificationService.RaisEventOnSubscribers(eventsData);
        }
    }
}
