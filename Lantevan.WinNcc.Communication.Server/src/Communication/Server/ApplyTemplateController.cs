/*
 * Handles a request to apply a template to a set of network nodes. It checks the request and
 * creates a long-running operation notifier whose type follows the request's notification type. It
 * then runs a TemplateProcessor over the nodes and publishes the event groups the processor
 * collected. Failures are written to the log and sent back to the requesting session as one error
 * message; they are not rethrown.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow;
using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
    /// <summary>
    /// Контроллер применения шаблона.
    /// </summary>
    public class ApplyTemplateController : Controller
    {
        /// <summary>
        /// Выполнить алгоритм контроллера.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии запроса.</param>
        /// <param name="request">Запрос.</param>
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            var templateApplyingRequest = request as TemplateApplyingRequest;

            // An empty node list or a container id of zero or less ends the request silently: no
            // processing runs and no event, not even an error, reaches the session.
            if (!templateApplyingRequest.NetworkNodeIds.Any() || templateApplyingRequest.TemplateContainerId <= 0)
            {
                return;
            }

            try
            {
                // Регистрируем долгую операцию
                var notifier = new OperationProgressNotifier(
                    SingletonEventPublisher.Instance,
                    ServiceLocator.Current.Resolve<IEventsCache>(),
                    sessionId,
                    request.RequestId,
                    this.GetLongRunningOperationTypeForApplyTemplate(templateApplyingRequest.NotificationType));

                // The processor gets the notifier, so any progress it reports goes out under the
                // session and request ids given to the notifier above.
                var processor = new TemplateProcessor(
                    ServiceLocator.Current.Resolve<IEntityRepository>(),
                    notifier,
                    ServiceLocator.Current.Resolve<IAuditEventsLogger>(),
                    sessionId);
                processor.ProcessTemplateForNetwokNodes(
                    templateApplyingRequest.TemplateContainerId,
                    templateApplyingRequest.NetworkNodeIds);

                // The processor's events are read only after ProcessTemplateForNetwokNodes
                // returns. They are published in one call that also logs them to the database.
                var events = processor.EventsGroupCache;

                SingletonEventPublisher.Instance.RaiseEventsWithDBLogging(sessionId, request.RequestId, events);
            }
            catch (Exception exc)
            {
                WinNccLogger.WriteError(exc, "NetworkManagement");
                // The client receives only the exception message; the full exception goes to the
                // log above.
                var info =
                    new InformationData { MessageType = MessageType.Error, Message = exc.Message };

                SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, info);
            }
        }

        private LongRunningOperationType GetLongRunningOperationTypeForApplyTemplate(DomainModel? notificationType)
        {
            // A null notification type and any value not listed fall to the default, which gives
            // the same result as User: ApplyTemplateToEndpoint.
            switch (notificationType)
            {
                case DomainModel.NetworkNode:
                    return LongRunningOperationType.ApplyTemplateToNetworkObjects;
                case DomainModel.Coordinator:
                    return LongRunningOperationType.ApplyTemplateToCoordinators;
                case DomainModel.Workstation:
                    return LongRunningOperationType.ApplyTemplateToWorkstations;
                case DomainModel.User:
                    return LongRunningOperationType.ApplyTemplateToEndpoint;
                default:
                    return LongRunningOperationType.ApplyTemplateToEndpoint;
            }
        }
    }
}
