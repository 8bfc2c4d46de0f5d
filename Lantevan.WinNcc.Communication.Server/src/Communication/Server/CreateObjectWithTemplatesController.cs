/*
 * Creates a batch of objects and then applies templates to them. Each query runs through an
 * ObjectPipeline, and the ids of the objects it creates are collected. Events popped from the
 * shared cache after each query are grouped under that query's source, along with any error from
 * the query. Templates are applied only when no group holds an Error message. The event groups are
 * then published with database logging. A failure outside the per-query handling is logged and
 * reported as one error event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.QueryObject;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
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
    public class CreateObjectWithTemplatesController : Controller
    {
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            // Ids returned by the pipeline, in query order; a query that throws adds no id.
            List<int> objectsIds = new List<int>();
            bool hasErrors = false;
            CreateWithTemplatesRequest createRequest = null;

            try
            {
                createRequest = request as CreateWithTemplatesRequest;

                // One cache serves the whole batch and is drained after each query, so each group
                // holds the events popped right after its own query ran.
                var cache = ServiceLocator.Current.Resolve<IEventsCache>();
                var eventsGroups = new List<EventsGroupData>();

                foreach (ObjectModificationQueryWithTemplates query in createRequest)
                {
                    var events = new List<BaseEventData>();
                    WinNccLogger.WriteMethodParameters(query, "NetworkManagement");

                    // The inner try isolates each query, so a failing query becomes an error event
                    // in its own group and the loop goes on to the next query.
                    try
                    {
                        var pipeline = ServiceLocator.Current.Resolve<ObjectPipeline>();
                        // Execute returns the id of the created object, and these ids are later
                        // handed to template processing.
                        objectsIds.Add(pipeline.Execute(query));
                    }
                    catch (Exception exception)
                    {
                        WinNccLogger.WriteError(exception, "Infrastructure");

                        // The full exception text (ToString) is stored, and because the type is
                        // Error it also sets hasErrors below.
                        events.Add(new InformationData
                                       {
                                           Message = exception.ToString(),
                                           MessageType =
                                               MessageType.Error
                                       });
                    }

                    events.AddRange(cache.PopEventsData());
                    // SourceType and SourceId are read through .Value, so every query must carry
                    // both or the outer handler takes over.
                    eventsGroups.Add(
                        new EventsGroupData(query.SourceType.Value, query.SourceId.Value, events));

                    // Accumulated over every pass, so an error in any query prevents templates
                    // from being applied below.
                    hasErrors |= events.OfType<InformationData>().Any(item => item.MessageType == MessageType.Error);
                }

                // Objects already created stay in place even when hasErrors is set; only the
                // notification and the templates are skipped.
                if (!hasErrors)
                {
                    var creationFinished = new InformationData { MessageType = MessageType.NewNetworkNodeCreated };
                    SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, new[] { creationFinished });

                    // Each item's templates are passed with the full list of created ids. For
                    // example, templates [1] and [2] with created ids 10 and 11 give two processor
                    // calls: ([1], [10, 11]) and ([2], [10, 11]).
                    foreach (var rq in createRequest.Items)
                    {
                        ApplyTemplates(sessionId, rq.Templates, objectsIds, createRequest.RequestId);
                    }
                }

                // Groups are published whether or not errors occurred, so per-query errors reach
                // the client here. If the outer catch fires before this line, the gathered groups
                // are not published.
                SingletonEventPublisher.Instance.RaiseEventsWithDBLogging(sessionId, createRequest.RequestId, eventsGroups);
            }
            catch (Exception exception)
            {
                WinNccLogger.WriteError(exception, "NetworkManagement");

                var informationData = new InformationData { MessageType = MessageType.Error, Message = exception.ToString() };
                SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, new[] { informationData });
            }
        }

        private void ApplyTemplates(
            Guid sessionId, IEnumerable<int> templateIds, IEnumerable<int> objectsIds, Guid requestId)
        {
            // Nothing is created or raised when either list is empty.
            if (!templateIds.Any() || !objectsIds.Any())
            {
                return;
            }

            // A fresh id separates this template run's progress and events from the request id.
            Guid operationId = Guid.NewGuid();

            try
            {
                var notifier = new OperationProgressNotifier(SingletonEventPublisher.Instance,
                                                             ServiceLocator.Current.Resolve<IEventsCache>(),
                                                             sessionId,
                                                             operationId,
                                                             LongRunningOperationType.ApplyTemplates)
                {
                    OnGetError = () =>
                    {
                        // The notifier's error callback raises this notice under the request id,
                        // while the operation's other events go under the operation id.
                        var notificationData = new InformationData { MessageType = MessageType.ApplyTemplateWithErrors };
                        SingletonEventPublisher.Instance.RaiseEvents(sessionId, requestId, new[] { notificationData });
                    }
                };

                var processor = new TemplateProcessor(ServiceLocator.Current.Resolve<Edm.IEntityRepository>(),
                                                      notifier,
                                                      ServiceLocator.Current.Resolve<IAuditEventsLogger>(),
                                                      sessionId);

                processor.ProcessTemplatesForNewNodes(templateIds, objectsIds);
                SingletonEventPublisher.Instance.RaiseEventsWithDBLogging(sessionId, operationId, processor.EventsGroupCache);
            }
            catch (Exception exception)
            {
                WinNccLogger.WriteError(exception, "NetworkManagement");

                // Unlike the request-level handler, only Message is sent here, and it goes under
                // the operation id.
                var informationData = new InformationData { MessageType = MessageType.Error, Message = exception.Message };
                SingletonEventPublisher.Instance.RaiseEvents(sessionId, operationId, new[] { informationData });
            }
        }
    }
}
