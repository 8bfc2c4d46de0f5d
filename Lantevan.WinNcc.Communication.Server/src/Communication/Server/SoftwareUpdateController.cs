/*
 * Deletes the software updates listed in a request, each in its own read-committed transaction.
 * For every update it writes a success or fault audit entry named after the update type's resource
 * description. A failure on one item is recorded in the events cache, and the loop moves on to the
 * next item. The returned event groups cover only the updates whose deletion completed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
    public class SoftwareUpdateController : ModificationController<DeleteSoftwareUpdateRequest>
    {
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, DeleteSoftwareUpdateRequest request, EventHandling.Common.IEventsCache eventsCache)
        {
            var eventsGroupData = new List<EventsGroupData>();

            // Each DTO gets a separate transaction, so a failure on a later item does not undo
            // deletions that were already committed.
            foreach (var dto in request.SoftwareUpdates)
            {
                var softwareUpdateName = EnumHelper.GetResourceDescription(dto.SoftwareUpdateType);

                try
                {
                    using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
                    {
                        var repository = ServiceLocator.Current.Resolve<IEntityRepository>();
                        var softwareUpdate = repository.GetById<SoftwareUpdate>(dto.Id);
                        repository.Delete(softwareUpdate);
                        repository.Save();
                        // Complete is reached only after Delete and Save return; the events group
                        // and success audit below run only once the scope is left without an
                        // exception.
                        scope.Complete();
                    }
                    eventsGroupData.Add(CreateEventsGroup(dto, eventsCache));

                    LogSuccsessAuditEvent(new LogAuditData(sessionId,softwareUpdateName, null, AuditEventType.SoftwareUpdateDeletion));
                }
                catch (Exception ex)
                {
                    // A failed item adds no events group; only a fault audit entry and the
                    // exception details in the events cache record it.
                    LogFaultAuditEvent(new LogAuditData(sessionId, softwareUpdateName, null, AuditEventType.SoftwareUpdateDeletion));
                    ExceptionHandlerHelper.AddExceptionInfoInEventsData(ex, eventsCache);
                }
            }

            // This is empty when the request lists no updates or every deletion failed.
            return eventsGroupData;
        }
    }
}
