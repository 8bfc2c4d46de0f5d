/*
 * Runs each object modification query of a request through an object pipeline and publishes the
 * resulting events to the client, grouped per modified object. Execute handles the queries one at
 * a time. A failing query is turned into an error event in its own group and does not stop the
 * rest. Deletions of software updates and of applied task registrations are also written to the
 * audit log as success or fault, using the two audit-data helpers, which are called only after the
 * matching deletion check. A failure outside the per-query handling is reported as a single error
 * event for the whole request.
 */
namespace Lantevan.WinNcc.Communication.Server
{
    using System;
    using System.Collections.Generic;

    using Contracts;
    using Contracts.Dto;
    using Contracts.Enumerations;
    using Contracts.Helpers;
    using Contracts.Journal;
    using Contracts.QueryObjects;
    using Contracts.Requests;

    using Core;

    using Edm;
    using Edm.Extensions;
    using Edm.NHibernate.Extensions;

    using EventHandling.Common;
    using EventHandling.Common.EventData;
    using EventHandling.Server;

    using Unity;

    using ServiceLocation;

    using Pipelines;

    /// <summary>
    /// Контроллер изменения объектов
    /// </summary>
    public class ObjectModificationController : Controller
    {
        /// <summary>
        /// Лог-данные для обновления по КСЗИ
        /// </summary>
        /// <param name="sessionId">Id сессии</param>
        /// <param name="query">Запрос</param>
        /// <returns>Лог-данные</returns>
        private LogAuditData GetAuditDataForSoftwareUpdateDeletion(Guid sessionId, ObjectModificationQuery query)
        {
            // The Dto is cast to SoftwareUpdateDto without a check, so this is called only after
            // IsSoftwareUpdateDeletionQuery holds. The record is named by the resource description
            // of the update type and carries no identifier.
            return new LogAuditData(sessionId, ((SoftwareUpdateDto)query.Dto).SoftwareUpdateType.GetResourceDescription(), null, global::Lantevan.WinNcc.Contracts.Enumerations.AuditEventType.SoftwareUpdateDeletion);
        }

        /// <summary>
        /// Проверка, является ли запрос удалением обновления по КСЗИ
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <returns>Является ли запрос удалением обновления по КСЗИ</returns>
        private bool IsSoftwareUpdateDeletionQuery(ObjectModificationQuery query)
        {
            // Both the source type and the delete action must match. Creating or changing a
            // software update gives false, so no audit record is written for it.
            return query.SourceType == DomainModel.SoftwareUpdate && query.Dto.ActionType == ActionType.Delete;
        }

        /// <summary>
        /// Выполнить действие
        /// </summary>
        /// <param name="sessionId">Id контекста</param>
        /// <param name="request">Перечень действий</param>
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            try
            {
                var realRequest = request as ObjectModificationRequest; 
                // One events cache is shared by all queries of the request. Its events are popped
                // after each query below, and what it yields there is attached to that query's
                // group.
                var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>(); 
                var eventsGroups = new List<EventsGroupData>();
                foreach (var modificationQuery in realRequest)
                {
                    var events = new List<BaseEventData>();
                    WinNccLogger.WriteMethodParameters(modificationQuery, "NetworkManagement");
                    try
                    {
                        var pipeline = ServiceLocator.Current.Resolve<ObjectPipeline>();
                        pipeline.Execute(modificationQuery);
                        // The audit record is written only after the pipeline has returned without
                        // an exception.
                        if (IsSoftwareUpdateDeletionQuery(modificationQuery))
                        {
                            this.LogSuccsessAuditEvent(this.GetAuditDataForSoftwareUpdateDeletion(sessionId, modificationQuery));
                        }

                        if (IsAppliedTaskRegistrationDeletion(modificationQuery))
                        {
                            LogSuccsessAuditEvent(GetAuditDataForAppliedTaskRegistrationDeletion(
                                    sessionId, modificationQuery));
                        }
                    }
                    catch (Exception ex)
                    {
                        WinNccLogger.WriteError(ex, "Infrastructure");
                        // The full exception text becomes the first event of this query's group,
                        // and events from the cache are appended after it.
                        events.Add(new InformationData{Message = ex.ToString(), MessageType = MessageType.Error});

                        // The same deletion checks run on failure, so a failed deletion is audited
                        // as a fault with the same data a successful one would have.
                        if (IsSoftwareUpdateDeletionQuery(modificationQuery))
                        {
                            this.LogFaultAuditEvent(this.GetAuditDataForSoftwareUpdateDeletion(sessionId, modificationQuery));
                        }

                        if (IsAppliedTaskRegistrationDeletion(modificationQuery))
                        {
                            LogFaultAuditEvent(GetAuditDataForAppliedTaskRegistrationDeletion(
                                    sessionId, modificationQuery));
                        }
                    }

                    events.AddRange(eventsCache.PopEventsData());
                    // SourceType and SourceId are read through Value. A null one throws here, and
                    // the outer handler catches it, so none of the collected groups is raised.
                    eventsGroups.Add(new EventsGroupData(modificationQuery.SourceType.Value, modificationQuery.SourceId.Value, events));
                }

                // All groups are published in one call, with database logging, only after every
                // query has been tried.
                SingletonEventPublisher.Instance.RaiseEventsWithDBLogging(sessionId, realRequest.RequestId, eventsGroups);
            }
            catch (Exception exception)
            {
                // Reached only when something outside the per-query try fails. Examples are a
                // request of another type, which leaves realRequest null, resolving the cache, a
                // null SourceType or SourceId, or publishing. One error event with the exception
                // text is then sent for the request.
                WinNccLogger.WriteError(exception, "NetworkManagement");
                var eventData = new InformationData { MessageType = MessageType.Error, Message = exception.ToString() };
                SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, eventData);
            }
        }

        private static bool IsAppliedTaskRegistrationDeletion(ObjectModificationQuery modificationQuery)
        {
            return modificationQuery.SourceType == DomainModel.AppliedTaskRegistration
                   && modificationQuery.Dto.ActionType == ActionType.Delete;
        }


        private LogAuditData GetAuditDataForAppliedTaskRegistrationDeletion(Guid sessionId,
                                                                            ObjectModificationQuery modificationQuery)
        {
            // The Dto is cast through object, so the cast is checked only at run time; callers
            // first make sure IsAppliedTaskRegistrationDeletion holds.
            var appliedTaskRegistrationDto = (AppliedTaskRegistrationDto)(object)modificationQuery.Dto;
            // A separate repository is opened only to read the network node, and it is disposed
            // once the audit data is built.
            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                var networkNode = repository.GetById<NetworkNode>(appliedTaskRegistrationDto.NetworkNodeId);
                // The deleted applied task is the single participant, identified by its code
                // converted to Int32 through the journal helper.
                var participants = new List<ParticipantAuditData>
                                   {
                                           new ParticipantAuditData(
                                                   appliedTaskRegistrationDto.AppliedTask.Name, 
                                                   JournalHelper.GetAppliedTaskIdentifier(
                                                           (Int32) appliedTaskRegistrationDto.AppliedTask.Code), 
                                                   null, 
                                                   DomainModel.AppliedTask)
                                   };
                var model = networkNode.GetDomainModel();
                // The node that lost the role is the audited object, so the record carries its
                // name, audit identifier and domain model under RoleFromNetworkNodeDeletion.
                return new LogAuditData(
                        sessionId, 
                        networkNode.Name, 
                        networkNode.GetIdentifierForAuditLog(), 
                        AuditEventType.RoleFromNetworkNodeDeletion, 
                        participants, 
                        model);
            }
        }
    }
}
