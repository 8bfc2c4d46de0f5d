/*
 * Calls a remote connection service over net.tcp with transport security off. Each public call
 * goes through Run, which hands the request and the GetChannel factory to a request caller and
 * returns that caller's result. GetChannel uses the client's own channel when the client is open,
 * and otherwise reuses or rebuilds a cached channel.
 */
namespace Lantevan.WinNcc.Communication.Client
{
    using System;
    using System.ServiceModel;
    using Contracts.Interfaces;
    using Unity;
    using ServiceLocation;

    public class ConnectionClient<TService> : ClientBase<TService>, IConnectionService where TService : class, IConnectionService
    {
        /// <summary>
        /// Static in a generic class, so it is resolved once per closed TService type on first use;
        /// the service locator must be ready before then.
        /// </summary>
        private static readonly IClientConfigurator Сonfigurator = ServiceLocator.Current.Resolve<IClientConfigurator>();

        private TService customChannel;

        public ConnectionClient()
            : base(new NetTcpBinding { Security = new NetTcpSecurity { Mode = SecurityMode.None } }, Сonfigurator.GetEndpoint("ConnectionService", false))
        {
        }

        public int GetCultureLCID()
        {
            return Run(service => service.GetCultureLCID());
        }

        public Version GetServerAssemblyVersion()
        {
            return Run(service => service.GetServerAssemblyVersion());
        }

        private TService GetChannel()
        {
            if (this.State == CommunicationState.Opened)
            {
                return this.Channel;
            }

            // Rebuilds the cached channel when there is none or it has left the Opened state, for
            // example after a fault.
            if (this.customChannel == null || ((ICommunicationObject)this.customChannel).State != CommunicationState.Opened)
            {
                this.customChannel = this.CreateChannel();
            }

            return this.customChannel;
        }

        private TReturnType Run<TReturnType>(Func<TService, TReturnType> request)
        {
            // GetChannel is passed as a delegate, not as a channel instance, so a channel is
            // fetched only when the caller invokes it.
            var requestCaller = new RequestCallerWithReturnValue<TService, TReturnType>(request, this.GetChannel, 3);
            requestCaller.ExecuteSynchronously();
            return requestCaller.Result;
        }
    }
}
