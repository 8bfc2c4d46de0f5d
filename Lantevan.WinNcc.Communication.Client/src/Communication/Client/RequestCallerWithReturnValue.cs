/*
 * Wraps a request that returns a value and keeps the value from the latest successful
 * ExecuteRequest call, exposing it through Result, which throws until a call has succeeded.
 */
using System;
using Lantevan.WinNcc.Communication.Client.Properties;

namespace Lantevan.WinNcc.Communication.Client
{
    /// <summary>Вызывает веб-сервисы со свойствомо результата в ответ.</summary>
    internal sealed class RequestCallerWithReturnValue<TService, TReturnType> : RequestCaller<TService>
    {
        private readonly Func<TService, TReturnType> request;
        private bool executed;
        private TReturnType result;

        /// <summary>Конструктор.</summary>
        public RequestCallerWithReturnValue(Func<TService, TReturnType> request, Func<TService> retrieveChannel, int requestCount)
            : base(retrieveChannel, requestCount)
        {
            this.request = request;
        }

        /// <summary>Результат вызова.</summary>
        public TReturnType Result
        {
            get
            {
                // Stops a read of the default TReturnType value before any call has completed.
                if (!executed)
                {
                    throw new InvalidOperationException(Resources.ServiceWasNotCalled);
                }

                return result;
            }
        }

        /// <summary>Выполняет действие на стороне вызывающего клиента</summary>
        protected override void ExecuteRequest()
        {
            result = request(RetrieveChannel());
            // Set only after the request returns, so a call that throws on its first attempt
            // leaves Result unavailable.
            executed = true;
        }
    }
}
