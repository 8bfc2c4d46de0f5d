/*
 * Removes networks from the trusted list. A progress notifier is bound to the session, the request
 * and the RemoveTrustedNetwork operation type. It is injected into a NetworkController resolved
 * from the service locator, which removes the networks whose numbers the request lists. On success
 * an event group list is published with database logging. On failure the exception is logged and
 * sent to the client as an error. In both cases the notifier reports the operation as completed.
 */
namespace Lantevan.WinNcc.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Communication.Server.Pipelines;
    using Lantevan.WinNcc.Contracts.QueryObject;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Common.Contracts;
    using Lantevan.WinNcc.EventHandling.Server;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Workflow;

    using Unity;
    using Unity.Resolution;

    /// <summary>
    /// Контроллер, который удаляет локальную сеть из списка доверенных.
    /// </summary>
    public class RemoveTrustedNetworkController : Controller
    {
        /// <summary>
        /// Выполняет действие, в зависимости от полученного пакета.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="request">Запрос.</param>
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            var requestParam = request as NetworkRemovalRequest;
            WinNccLogger.WriteMethodParameters(requestParam, "NetworkManagement");
            var notifier = new OperationProgressNotifier(
                SingletonEventPublisher.Instance,
                ServiceLocator.Current.Resolve<IEventsCache>(),
                sessionId,
                requestParam.RequestId,
                LongRunningOperationType.RemoveTrustedNetwork);

            try
            {
                // Nothing is added to this list in this method, so the call below publishes it as
                // built here.
                var groups = new List<EventHandling.Common.EventData.EventsGroupData>();

                // The DependencyOverride makes the container supply this notifier for the
                // controller's IOperationProgressNotifier dependency. Progress reported by the
                // controller therefore goes to this session and request.
                using (var controller = ServiceLocator.Current.Resolve<NetworkController>(new DependencyOverride<IOperationProgressNotifier>(notifier)))
                {
                    // The request is enumerated item by item. For example, items numbered 3 and 7
                    // give the list [3, 7], which is built fully before the removal call.
                    var networkIds = requestParam.Select(i => i.NetworkNumber).ToList();
                    controller.RemoveTrustedNetworks(sessionId, networkIds);
                }

                SingletonEventPublisher.Instance.RaiseEventsWithDBLogging(sessionId, requestParam.RequestId, groups);
            }
            catch (Exception exception)
            {
                WinNccLogger.WriteError(exception, "NetworkManagement");
                var resultStatistic = new InformationData { MessageType = MessageType.Error, Message = exception.Message };

                SingletonEventPublisher.Instance.RaiseEvents(sessionId, requestParam.RequestId, new[] { resultStatistic });
            }
            finally
            {
                // The finally block runs after both the success path and the error path. The
                // client therefore always receives the completion notice, with true passed
                // whatever the outcome.
                notifier.NotifyAboutOperationCompleted(true);
            }
        }
    }
}
