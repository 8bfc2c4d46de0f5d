namespace Lantevan.WinNcc.KcaInteraction
{
    using System;
    using System.Data.Entity.Core.EntityClient;
    using System.Linq;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm.Connections;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.KcaIntegration;
    using Lantevan.WinNcc.ServiceLocation;
    using Unity;

    /// <summary>
    /// Записывает исходящие сообщения для УКЦ (<see cref="OutcomingMessage"/>) об изменении объектов ЦУС.
    /// </summary>
    public static class MessageWriter
    {
        /// <summary>
        /// Модель EF очереди сообщений (контейнер KcaInteractionContext).
        /// </summary>
        private const string Metadata = "res://*/KcaInteraction.csdl|res://*/KcaInteraction.ssdl|res://*/KcaInteraction.msl";

        /// <summary>
        /// Записывает сообщение об изменении объекта.
        /// </summary>
        /// <param name="connectionString">Строка подключения SqlClient к БД ЦУС.</param>
        /// <param name="objectId">Идентификатор объекта.</param>
        /// <param name="model">Тип объекта.</param>
        /// <param name="eventType">Вид изменения.</param>
        public static void PostEventManually(string connectionString, int objectId, DomainModel model, KcaDomainEventType eventType)
        {
            var entityConnectionString = new EntityConnectionStringBuilder
            {
                Metadata = Metadata,
                Provider = "System.Data.SqlClient",
                ProviderConnectionString = connectionString
            };

            using (var context = new KcaInteractionContext(entityConnectionString.ConnectionString))
            {
                var message = OutcomingMessage.CreateOutcomingMessage(0, objectId, DateTime.Now);
                message.EntityType = model;
                message.ActionType = eventType;
                context.AddToOutcomingMessage(message);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Записывает сообщение об изменении лицензии (лицензия в целом, без идентификатора объекта).
        /// </summary>
        public static void PostLicenseChangedEvent(string connectionString)
        {
            PostEventManually(connectionString, 0, DomainModel.License, KcaDomainEventType.Modified);
        }

        /// <summary>
        /// Подписывает запись сообщений на события публикатора: о каждом добавлении, изменении
        /// или удалении объекта пишется сообщение для УКЦ.
        /// </summary>
        public static void Subscribe(IEventPublisher publisher)
        {
            publisher.EventsOccured += OnEventsOccured;
        }

        private static void OnEventsOccured(object sender, VipNetEventArgs e)
        {
            var connectionString = ServiceLocator.Current.Resolve<ConnectionFactory>().ConnectionString;
            foreach (var eventData in e.EventsData.OfType<ObjectEventData>())
            {
                switch (eventData.EventType)
                {
                    case DomainEventType.Added:
                        PostEventManually(connectionString, eventData.ObjectId, eventData.EntityType, KcaDomainEventType.Added);
                        break;
                    case DomainEventType.Modified:
                        PostEventManually(connectionString, eventData.ObjectId, eventData.EntityType, KcaDomainEventType.Modified);
                        break;
                    case DomainEventType.Deleted:
                        PostEventManually(connectionString, eventData.ObjectId, eventData.EntityType, KcaDomainEventType.Deleted);
                        break;
                }
            }
        }
    }
}
