/*
 * Runs each association query of a request through a freshly resolved pipeline and publishes the
 * resulting events with database logging, one group per query. A failing query becomes an error
 * event in its own group and does not stop later queries. Anything that fails outside a query's
 * pipeline call sends a single ungrouped error event instead.
 */
namespace Lantevan.WinNcc.Communication.Server
{
    using System;
    using System.Collections.Generic;

    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.EntityTranslators;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Common.EventData;
    using Lantevan.WinNcc.EventHandling.Server;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Exceptions;

    using Unity;
    using Contracts;
    using Contracts.QueryObjects;
    using Edm.Repositories;
    using ExceptionHandling;
    using Server.Pipelines;
    public class AssociationModificationController : Communication.Server.Pipelines.Controller
    {
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            try
            {
                // A request of any other type leaves this null, so the loop below throws and the
                // outer catch reports it.
                AssociationModificationRequest associationRequest = request as AssociationModificationRequest;
                var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
                List<EventsGroupData> eventsGroupList = new List<EventsGroupData>();
                foreach (AssociationModificationQuery query in associationRequest)
                {
                    List<BaseEventData> eventsList = new List<BaseEventData>();
                    WinNccLogger.WriteMethodParameters(query, "NetworkManagement");
                    try
                    {
                        AssociationPipeline pipeline = ServiceLocator.Current.Resolve<AssociationPipeline>();
                        pipeline.Execute(query);
                    }
                    catch (Exception ex)
                    {
                        WinNccLogger.WriteError(ex, "Infrastructure");
                        
                        // The error message is added before the cached events, so it comes first
                        // in the query's group.
                        eventsList.Add(new InformationData() { Message = ex.ToString(), MessageType = MessageType.Error });
                    }

                    // This runs after the try, so events cached before a failure are still
                    // collected for this query.
                    eventsList.AddRange(eventsCache.PopEventsData());
                    // A query without a source type or id makes Value throw here, which ends the
                    // whole request in the outer catch.
                    eventsGroupList.Add(new EventsGroupData(query.SourceType.Value, query.SourceId.Value, eventsList));
                }

                SingletonEventPublisher.Instance.RaiseEventsWithDBLogging(
                    sessionId,
                    associationRequest.RequestId,
                    eventsGroupList);
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "NetworkManagement");
                SingletonEventPublisher.Instance.RaiseEvents(
                    sessionId,
                    request.RequestId,
                    new InformationData() { MessageType = MessageType.Error, Message = ex.ToString() });
            }
        }
    }
}
