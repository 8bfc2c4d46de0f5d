/*
 * Base for service clients: each call is wrapped in a request caller that receives the lambda,
 * GetChannel and RequestCount, then runs either on the calling thread or on a worker task. During
 * a worker task the calling thread polls once a second, refreshing the waiting dialog, and closes
 * the dialog at the end. The configurator and request manager come from the service locator once
 * per closed generic type, so both must be registered before the first client is built.
 */
using System;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;
using System.Threading.Tasks;
using Lantevan.WinNcc.Common.Client;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Core;
using Unity;

namespace Lantevan.WinNcc.Communication.Client
{
    public class BaseClient<TService> : ClientBase<TService> where TService : class
    {
        protected static readonly IClientConfigurator Сonfigurator = ServiceLocator.Current.Resolve<IClientConfigurator>();
        private static readonly IRequestManager requestManager = ServiceLocator.Current.Resolve<IRequestManager>();
        protected const int DefaulRequestCount = 3;
        private TService customChannel;

        protected BaseClient(Binding binding, EndpointAddress endpoint, string userName, int requestCount = DefaulRequestCount) : 
            base(binding, endpoint)
        {
            ClientCredentials.UserName.UserName = userName;
            // Non-positive counts fall back to the default: 0 or -2 gives 3, while 5 stays 5.
            RequestCount = requestCount <= 0 ? DefaulRequestCount : requestCount;

            // Added in the constructor so it is in place before the channel factory opens and
            // applies endpoint behaviors.
            Endpoint.Behaviors.Add(new EndpointBehavior());

            if (Сonfigurator.UseAuthenthication)
            {
                // With PeerTrust the server certificate is accepted when it is in the Trusted
                // People store of the local machine.
                ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerTrust;
                ClientCredentials.ServiceCertificate.Authentication.TrustedStoreLocation = System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine;
            }

            DataContractSerializerOperationBehavior dataContractBehavior;
            foreach (OperationDescription op in Endpoint.Contract.Operations)
            {
                dataContractBehavior = op.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (dataContractBehavior != null)
                {
                    // Lifts the serializer's object-count limit for every operation, so large
                    // object graphs in messages are not rejected.
                    dataContractBehavior.MaxItemsInObjectGraph = int.MaxValue;
                }
            }
        }

        protected int RequestCount { get; private set; }

        protected TReturnType Run<TReturnType>(Func<TService, TReturnType> request)
        {
            try
            {
                var caller = new RequestCallerWithReturnValue<TService, TReturnType>(request, GetChannel, RequestCount);
                RunAsynchronously(caller);
                return caller.Result;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is logged as a warning and swallowed, so the caller gets
                // default(TReturnType), e.g. false for bool or null for a reference type; any
                // other failure is logged and rethrown.
                WinNccLogger.WriteWarning("Сессия сервера изменилась. Обращение к серверу отменено.", "RetrievingData");
            }
            catch (Exception exception)
            {
                WinNccLogger.WriteError(exception, "RetrievingData");
                throw;
            }

            return default(TReturnType);
        }

        protected void Run(Action<TService> request)
        {
            var caller = new RequestCallerWithNoReturnValue<TService>(request, GetChannel, RequestCount);
            RunAsynchronously(caller);
        }

        protected TReturnType RunSynchronously<TReturnType>(Func<TService, TReturnType> request)
        {
            var caller = new RequestCallerWithReturnValue<TService, TReturnType>(request, GetChannel, RequestCount);
            caller.ExecuteSynchronously();
            return caller.Result;
        }

        protected void RunSynchronously(Action<TService> request)
        {
            var caller = new RequestCallerWithNoReturnValue<TService>(request, GetChannel, RequestCount);
            caller.ExecuteSynchronously();
        }

        private TService GetChannel()
        {
            // A ClientBase that is already open reuses its own channel; otherwise a separately
            // created channel is kept and replaced only once its state is no longer Opened.
            if (State == CommunicationState.Opened)
            {
                return Channel;
            }

            if (customChannel == null || ((ICommunicationObject)customChannel).State != CommunicationState.Opened)
            {
                customChannel = CreateChannel();
            }

            return customChannel;
        }

        private void RunAsynchronously(RequestCaller<TService> caller)
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = cancellationTokenSource.Token;
            // The source itself is handed to the caller; if it gets cancelled, Wait below throws
            // OperationCanceledException out of this method instead of returning.
            Task task = Task.Run(() => caller.Execute(cancellationTokenSource), cancellationToken);
            try
            {
                // Wait returns false after each second the task is still running, and each time
                // the waiting dialog is updated. A faulted task makes Wait throw
                // AggregateException.
                while (!task.Wait(1000, cancellationToken))
                {
                    requestManager.UpdateWaitingDialog();
                }
            }
            finally
            {
                requestManager.CloseWaitingDialog();
            }
        }
    }
}
