/*
 * Client-side proxy for server state control: status checks, cancelling operations, and turning
 * complex, database and server blocks on and off, including the blocks used around conversion.
 * Each method forwards to a service operation through the inherited Run helper, and the Enable
 * methods return the service's boolean answer as it comes back. Enabling and clearing are separate
 * calls, so pairing each Enable with its Clear is left to the caller. CancelOperation is the only
 * method that logs its request.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Communication.Client
{
    public class ServerStateClient : BaseClient<IServerStateService>, IServerStateService
    {
        /// <summary>
        /// This path gives no request count, so the second constructor's default of 0 reaches the
        /// base, whereas the other clients pass DefaulRequestCount.
        /// </summary>
        public ServerStateClient(string userName = null)
            : this(Сonfigurator.Bindings["NetTcpBinding_INetworkManagementService"],
                Сonfigurator.GetEndpoint("ServerStateService"),
                userName
            )
        { }

        /// <summary>
        /// requestCount is forwarded to BaseClient as received; callers who omit it get 0.
        /// </summary>
        public ServerStateClient(Binding binding, EndpointAddress endpoint, string userName = null, int requestCount = 0)
            : base(binding, endpoint, userName, requestCount)
        { }

        public void CancelOperation(CancelRequest request)
        {
            WinNccLogger.WriteMethodParameters(request, "ServerInteraction");
            Run(service => service.CancelOperation(request));
        }

        public ServerStatusDto CheckServerStatus(BaseRequest baseRequest)
        {
            // The BaseRequest is sent as the caller built it; no session id is filled in here.
            return Run(service => service.CheckServerStatus(baseRequest));
        }

        public void ClearComplexBlock()
        {
            Run(service => service.ClearComplexBlock());
        }

        public void ClearDbBlock()
        {
            Run(service => service.ClearDbBlock());
        }

        public void ClearServerBlock()
        {
            Run(service => service.ClearServerBlock());
        }

        public void ClearServerBlockForConvertation()
        {
            Run(service => service.ClearServerBlock());
        }

        /// <summary>
        /// The defaults here (NccModifyData lock, client notification on, timeOut 5000) apply only
        /// when the caller holds a ServerStateClient reference. A call through IServerStateService
        /// uses the interface's defaults, because C# takes optional values from the static type at
        /// the call site. All six values are forwarded as received.
        /// </summary>
        public bool EnableComplexBlock(string blockMessage, Guid sessionId, Guid requestId,
            InternalLockState lockState = InternalLockState.NccModifyData, bool shouldNotifyClient = true,
            int timeOut = 5000)
        {
            return Run(service => service.EnableComplexBlock(blockMessage, sessionId, requestId, lockState, shouldNotifyClient, timeOut));
        }

        public bool EnableDbBlock(string blockMessage, Guid sessionId, Guid requestId,
            InternalLockState lockState = InternalLockState.NccModifyData, bool shouldNotifyClient = true,
            int timeOut = 5000)
        {
            // Forwards in the same way as EnableComplexBlock but targets the database block, with
            // the same lock state and timeout defaults.
            return Run(service => service.EnableDbBlock(blockMessage, sessionId, requestId, lockState, shouldNotifyClient, timeOut));
        }

        /// <summary>
        /// No lock state parameter here; the server block takes only the message, the two ids, the
        /// notify flag and the timeout.
        /// </summary>
        public bool EnableServerBlock(string blockMessage, Guid sessionId, Guid requestId, bool shouldNotifyClient = true, int timeOut = 5000)
        {
           return Run(service => service.EnableServerBlock(blockMessage, sessionId, requestId, shouldNotifyClient, timeOut));
        }

        public bool EnableServerBlockForConvertation(string blockMessage, Guid sessionId, Guid requestId, bool shouldNotifyClient = true,
           int timeOut = 5000)
        {
            // Has the same parameter list and defaults as EnableServerBlock, but calls the
            // service's conversion-specific operation.
            return Run(service => service.EnableServerBlockForConvertation(blockMessage, sessionId, requestId, shouldNotifyClient, timeOut));
        }

        public void NotifyAboutConvertationCompleted()
        {
            Run(service => service.NotifyAboutConvertationCompleted());
        }

        /// <summary>
        /// The start notification carries a session id; the completion notification above sends
        /// none.
        /// </summary>
        public void NotifyAboutConvertationStarted(Guid sessionId)
        {
            Run(service => service.NotifyAboutConvertationStarted(sessionId));
        }
    }
}
