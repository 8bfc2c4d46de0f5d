using System.ServiceModel;
using System.ServiceModel.Channels;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.EventHandling.Client
{
    /// <summary>
    /// Фабрика поставщиков событий, подписанных на службу уведомлений сервера.
    /// </summary>
    public class EventPublisherFactory
    {
        private readonly Binding binding;
        private readonly EndpointAddress endpoint;
        private readonly string userName;

        /// <summary>
        /// Инициализирует новый экземпляр <see cref="EventPublisherFactory"/>.
        /// </summary>
        /// <param name="binding">Привязка службы уведомлений.</param>
        /// <param name="endpoint">Адрес службы уведомлений.</param>
        /// <param name="userName">Имя пользователя.</param>
        public EventPublisherFactory(Binding binding, EndpointAddress endpoint, string userName)
        {
            this.binding = binding;
            this.endpoint = endpoint;
            this.userName = userName;
        }

        /// <summary>
        /// Создаёт поставщика событий и оформляет его подписку на службу уведомлений.
        /// </summary>
        /// <returns>Поставщик событий, освобождение которого отменяет подписку.</returns>
        public IDisposablePublisher GetEventPublisher()
        {
            var subscriber = new NotificationServiceSubscriber(binding, endpoint, userName);
            subscriber.Subscribe();
            return subscriber;
        }
    }
}
