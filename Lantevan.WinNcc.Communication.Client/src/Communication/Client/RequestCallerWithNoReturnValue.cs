using System;

namespace Lantevan.WinNcc.Communication.Client
{
    /// <summary>Вызывает веб-сервисы без получения данных в ответ.</summary>
    internal sealed class RequestCallerWithNoReturnValue<TService> : RequestCaller<TService>
    {
        private readonly Action<TService> request;

        /// <summary>Конструктор.</summary>
        public RequestCallerWithNoReturnValue(Action<TService> request, Func<TService> retrieveChannel, int requestCount)
            : base(retrieveChannel, requestCount)
        {
            this.request = request;
        }

        /// <summary>Выполняет действие на стороне вызывающего клиента</summary>
        protected override void ExecuteRequest()
        {
            // A channel is fetched anew on every attempt, so a retry never reuses the channel from
            // a failed call.
            request(RetrieveChannel());
        }
    }
}
