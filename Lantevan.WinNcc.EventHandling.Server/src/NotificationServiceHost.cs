/*
 * Hosts NotificationService and ties a NotificationController to its lifetime: the controller
 * starts forwarding the given publisher's events when the host is built and is detached when the
 * host closes.
 */
using System.ServiceModel;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.EventHandling.Server
{
    /// <summary>
    /// Хост службы нотификации может обновлять клиентов о событиях объектов.
    /// </summary>
    public class NotificationServiceHost : ServiceHost
    {
        private readonly NotificationController controller;
        public NotificationServiceHost(IEventPublisher eventPublisher)
            : base(typeof (NotificationService))
        {
            controller = new NotificationController(eventPublisher);
            this.Closed += (sender, e) => controller.Unsubscribe();
        }
    }
}
