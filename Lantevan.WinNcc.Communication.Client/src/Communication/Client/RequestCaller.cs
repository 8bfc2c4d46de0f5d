/*
 * Runs a service call through the subclass's ExecuteRequest and retries timeouts and communication
 * failures up to a fixed number of attempts. Each call is registered with an IRequestManager
 * resolved from the service locator. Execute adds a fresh request id before the first attempt,
 * removes it on success and breaks it when an exception escapes. Fault codes for user-not-found,
 * invalid build version and an existing user session cancel the shared token and show the
 * session-abort message instead of throwing, and Execute then returns.
 */
using System;
using System.Threading;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Client
{
    /// <summary>Вызывающее веб-сервисы.</summary>
    internal abstract class RequestCaller<TService>
    {
        /// <summary>
        /// Total number of attempts Execute makes, not the number of retries.
        /// </summary>
        private readonly int requestCount;
        /// <summary>
        /// Resolved once per instance, when the instance is constructed.
        /// </summary>
        private readonly IRequestManager requestManager = ServiceLocator.Current.Resolve<IRequestManager>();

        /// <summary>Конструктор.</summary>
        protected RequestCaller(Func<TService> retrieveChannel, int requestCount)
        {
            this.requestCount = requestCount;

            RetrieveChannel = retrieveChannel;
        }

        /// <summary>Функция, которая получает канал динамической связи.</summary>
        protected Func<TService> RetrieveChannel { get; private set; }

        /// <summary>Вызывает старт запроса.</summary>
        public void Execute(CancellationTokenSource token)
        {
            var guid = Guid.NewGuid();

            requestManager.AddRequest(guid);

            try
            {
                // Each pass checks cancellation first, so a token cancelled by ProcessException on
                // the previous pass ends the method without an exception.
                for (var attempt = 0; attempt < requestCount; attempt++)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    try
                    {
                        ExecuteRequest();

                        requestManager.RemoveRequest(guid);

                        return;
                    }
                    catch (System.TimeoutException ex)
                    {
                        WinNccLogger.WriteError(ex, "ServerInteraction");

                        // CanContinue allows a retry on every attempt but the last: with
                        // requestCount 3, attempts 0 and 1 retry and attempt 2 rethrows.
                        if (!CanContinue((uint) attempt))
                        {
                            throw;
                        }
                    }
                    catch (System.ServiceModel.FaultException ex)
                    {
                        if (!ProcessException(token, guid, ex))
                        {
                            throw;
                        }
                    }
                    catch (System.ServiceModel.Security.MessageSecurityException ex)
                    {
                        // Only a security failure that wraps a FaultException is examined; any
                        // other inner exception gives null, which ProcessException rejects, so the
                        // exception is rethrown.
                        if (!ProcessException(token, guid, ex.InnerException as System.ServiceModel.FaultException))
                        {
                            throw;
                        }
                    }
                    catch (System.ServiceModel.CommunicationException ex)
                    {
                        WinNccLogger.WriteError(ex, "ServerInteraction");

                        if (!CanContinue((uint) attempt))
                        {
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached by any exception rethrown above, so the registered request is broken and
                // the error logged before it propagates.
                requestManager.BreakRequest(guid);

                WinNccLogger.WriteError(ex, "ServerInteraction");

                throw;
            }
        }

        /// <summary>Выполняет последовательный вызов.</summary>
        public void ExecuteSynchronously()
        {
            // A single attempt with no registration, retry, cancellation check or logging.
            ExecuteRequest();
        }

        /// <summary>Выполняет действие на стороне вызывающего клиента</summary>
        protected abstract void ExecuteRequest();

        private bool CanContinue(uint attemptNumber)
        {
            return attemptNumber < requestCount - 1;
        }

        private bool ProcessException(CancellationTokenSource token, Guid requestId, System.ServiceModel.FaultException ex)
        {
            if (ex == null)
            {
                return false;
            }

            requestManager.BreakRequest(requestId);

            // Compares the fault code name with the enum member names; any other fault is logged
            // and reported as unhandled.
            if (ex.Code.Name == AuthenticationResult.UserNotFound.ToString() ||
                ex.Code.Name == AuthenticationResult.InvalidBuildVersion.ToString() ||
                ex.Code.Name == AuthenticationResult.UsersSessionExists.ToString())
            {
                token.Cancel();

                requestManager.ShowSessionAbortError();
                return true;
            }

            WinNccLogger.WriteError(ex, "ServerInteraction");
            return false;
        }
    }
}
