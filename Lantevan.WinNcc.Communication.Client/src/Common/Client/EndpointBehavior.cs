/*
 * Hooks the client side of each endpoint it is added to: outgoing requests pass through
 * MessageInspector, which adds the session headers, and errors in the callback dispatcher go to
 * CallbackErrorHendler. The other behavior hooks do nothing.
 */
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Common.Client;

namespace Lantevan.WinNcc.Common.Client
{
    public class EndpointBehavior : IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(new MessageInspector());

            // The callback dispatcher's handler list may already hold one, and this check keeps a
            // second one from being added when the behavior is applied again.
            if (clientRuntime.CallbackDispatchRuntime.ChannelDispatcher.ErrorHandlers.OfType<CallbackErrorHendler>().Any())
            {
                return;
            }

            clientRuntime.CallbackDispatchRuntime.ChannelDispatcher.ErrorHandlers.Add(new CallbackErrorHendler());
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
