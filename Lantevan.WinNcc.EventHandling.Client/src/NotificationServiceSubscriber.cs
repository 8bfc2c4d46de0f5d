using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Threading;
using Lantevan.WinNcc.Common.Client;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.EventHandling.Client
{
    /// <summary>
    /// Подписчик службы уведомлений: принимает обратные вызовы <see cref="INotificationService"/>
    /// и возбуждает полученные события.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class NotificationServiceSubscriber : EventPublisher, IDisposablePublisher
    {
        /// <summary>
        /// Период возобновления подписки. Подписка обновляет сессию пользователя на сервере (она
        /// удаляется через 10 минут без обновления), а сервер исключает подписчика при ошибке
        /// отправки, поэтому подписка повторяется, а оборванный канал создаётся заново.
        /// </summary>
        private static readonly TimeSpan RenewPeriod = TimeSpan.FromSeconds(5);

        private readonly DuplexChannelFactory<INotificationService> factory;
        private readonly Timer timer;
        private readonly object syncRoot = new object();
        private INotificationService channel;
        private bool disposed;

        /// <summary>
        /// Инициализирует новый экземпляр <see cref="NotificationServiceSubscriber"/>.
        /// </summary>
        /// <param name="binding">Привязка службы уведомлений.</param>
        /// <param name="endpoint">Адрес службы уведомлений.</param>
        /// <param name="userName">Имя пользователя.</param>
        public NotificationServiceSubscriber(Binding binding, EndpointAddress endpoint, string userName)
        {
            factory = new DuplexChannelFactory<INotificationService>(new InstanceContext(this), binding, endpoint);
            factory.Credentials.UserName.UserName = userName;
            factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.PeerTrust;
            factory.Credentials.ServiceCertificate.Authentication.TrustedStoreLocation = StoreLocation.LocalMachine;
            factory.Endpoint.Behaviors.Add(new EndpointBehavior());
            timer = new Timer(state => Subscribe(), null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Оформляет (возобновляет) подписку на службу уведомлений, при необходимости открывая новый
        /// канал. Ошибка записывается в журнал, и подписка повторяется через <see cref="RenewPeriod"/>.
        /// </summary>
        public void Subscribe()
        {
            lock (syncRoot)
            {
                if (disposed)
                {
                    return;
                }

                try
                {
                    if (channel == null || ((ICommunicationObject)channel).State != CommunicationState.Opened)
                    {
                        AbortChannel();
                        channel = factory.CreateChannel();
                    }
                    channel.Subscribe();
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, "Events");
                    AbortChannel();
                }

                timer.Change(RenewPeriod, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>
        /// Отменяет подписку и закрывает канал службы уведомлений.
        /// </summary>
        public void Dispose()
        {
            lock (syncRoot)
            {
                if (disposed)
                {
                    return;
                }
                disposed = true;
                timer.Dispose();

                try
                {
                    if (channel != null && ((ICommunicationObject)channel).State == CommunicationState.Opened)
                    {
                        channel.Unsubscribe();
                        ((ICommunicationObject)channel).Close();
                    }
                    factory.Close();
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, "Events");
                    AbortChannel();
                    factory.Abort();
                }
            }
        }

        private void AbortChannel()
        {
            if (channel != null)
            {
                ((ICommunicationObject)channel).Abort();
                channel = null;
            }
        }
    }
}
