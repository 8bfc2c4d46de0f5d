/*
 * Builds the client's event infrastructure. An EventPublisherFactory is created from a WCF
 * binding, an endpoint and the user name, and the event publisher it produces is passed with a new
 * ClientFacade to ModelsFactory.Initialize. The two overloads differ only in where the binding and
 * endpoint come from.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Client;
using Lantevan.WinNcc.Models.Facade;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Factories
{
    public class FactoryBuilder
    {
        public static void Initialize(string userName)
        {
            // The configurator comes from ServiceLocator.Current, so an IClientConfigurator must
            // be registered there before this call. The binding and endpoint are then looked up by
            // their fixed configuration names.
            var configurator = ServiceLocator.Current.Resolve<IClientConfigurator>();
            var factory = new EventPublisherFactory(configurator.Bindings["NetTcpBinding_INotificationService"], configurator.GetEndpoint("NotificationService", true), userName);

            var notificationProvider = factory.GetEventPublisher();
            WinNccLogger.WriteDebug("FactoryBuilder NotificationProvider instantiated.", "Infrastructure");

            var modelFacade = new ClientFacade();

            ModelsFactory.Initialize(notificationProvider, modelFacade);
            WinNccLogger.WriteDebug("FactoryBuilder.Initialize completed", "Infrastructure");
        }

        /// <summary>
        /// Инициализация с заданными привязкой и адресом
        /// </summary>
        public static void Initialize(System.ServiceModel.Channels.Binding binding, EndpointAddress endpoint, string userName)
        {
            // The binding and endpoint passed in by the caller replace the configurator lookup;
            // the remaining steps match the other overload.
            var factory = new EventPublisherFactory(binding, endpoint, userName);

            var notificationProvider = factory.GetEventPublisher();
            WinNccLogger.WriteDebug("FactoryBuilder NotificationProvider instantiated.", "Infrastructure");

            var modelFacade = new ClientFacade();

            ModelsFactory.Initialize(notificationProvider, modelFacade);
            WinNccLogger.WriteDebug("FactoryBuilder.Initialize completed", "Infrastructure");
        }
    }
}
