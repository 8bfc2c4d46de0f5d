/*
 * Rejects an incoming import on behalf of a client session. The import processor is resolved from
 * the service locator and asked to reject the import named in the request. The events gathered in
 * the events cache are then published to the session under the request's id. Any exception is
 * logged and turned into a single error message sent to the same session and request.
 */
namespace Lantevan.WinNcc.Server
{
    using System;
    using System.Collections.Generic;

    using Lantevan.WinNcc.Communication.Server.NetworkImportManager;
    using Lantevan.WinNcc.Communication.Server.Pipelines;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Server;
    using Lantevan.WinNcc.ServiceLocation;

    using Unity;

    /// <summary>
    /// Контроллер отклонения входящих каналов.
    /// </summary>
    public class RejectIncomingImportController : Controller
    {
        /// <summary>
        /// Выполняет действие.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="request">Запрос.</param>
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            var importRejectionRequest = request as ImportRejectionRequest;
            try
            {
                var operationEvents = new List<BaseEventData>();

                // The using block disposes the processor before the events cache is read, so the
                // rejection has finished when its events are collected.
                using (var incomingImportProcessor = ServiceLocator.Current.Resolve<IncomingImportProcessor>())
                {
                    incomingImportProcessor.RejectIncomingImport(sessionId, importRejectionRequest.ImportId);
                }

                // The events read here are those the cache holds after the rejection, and they
                // become the reply to this request.
                var eventLogData = ServiceLocator.Current.Resolve<IEventsCache>().PopEventsData();
                operationEvents.AddRange(eventLogData);
                SingletonEventPublisher.Instance.RaiseEvents(sessionId, importRejectionRequest.RequestId, operationEvents);
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "NetworkManagement");
                var resultStatistic = new InformationData
                {
                   MessageType = MessageType.Error,
                   Message = ex.Message
                };

                // The error reply carries the same request id as a successful reply, so the client
                // can match the failure to its request.
                SingletonEventPublisher.Instance.RaiseEvents(sessionId, importRejectionRequest.RequestId, new[] { resultStatistic });
            }
        }
    }
}
