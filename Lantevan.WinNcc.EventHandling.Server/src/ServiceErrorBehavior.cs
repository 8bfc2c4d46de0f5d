/*
 * Installs a catch-all WCF error handler: applied as a service attribute, the behavior adds a
 * ServiceErrorHendler to the host's channel dispatchers, and that handler logs each unhandled
 * service exception under the UnexpectedError category.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Linq;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.EventHandling.Server
{
    /// <summary>
    ///     Обработчик ошибок службы
    /// </summary>
    public class ServiceErrorBehaviorAttribute : Attribute, IServiceBehavior
    {
        public void AddBindingParameters(ServiceDescription serviceDescription,
            ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints,
            BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription,
            ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers)
            {
                // Stops at the first dispatcher that already has a ServiceErrorHendler, so
                // applying the behavior again adds no duplicate there.
                if (channelDispatcher.ErrorHandlers.OfType<ServiceErrorHendler>().Any())
                    return;
                channelDispatcher.ErrorHandlers.Add(new ServiceErrorHendler());
            }
        }

        public void Validate(ServiceDescription serviceDescription,
            ServiceHostBase serviceHostBase)
        {
        }
    }

    /// <summary>
    ///     Обработчик ошибок службы
    /// </summary>
    public class ServiceErrorHendler : IErrorHandler
    {
        public bool HandleError(Exception error)
        {
            WinNccLogger.WriteError(error, "UnexpectedError");
            // Returning true tells WCF the error is handled, so the session and instance context
            // are not aborted.
            return true;
        }

        /// <summary>
        /// The fault message is left as WCF passed it in.
        /// </summary>
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
        }
    }
}
