/*
 * Clears the record of the last processed import for one network and audits the outcome.
 * ExecuteCore first reads the network's name and id from the repository. It then asks the import
 * processor to clear the import by network number, logs a success audit and returns one events
 * group keyed to the network id. Any failure is audited as a fault and rethrown, so
 * ModificationController.Execute can log it and publish an error to the session.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Communication.Server.NetworkImportManager;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server.Controllers
{
    /// <summary>
    /// Контроллер для очистки информации о последнем обработанном импорте.
    /// </summary>
    public class ClearLastProcessedImportController : ModificationController<ClearLastProcessedImportRequest>
    {
        /// <summary>
        /// Позволяет выполнить команду, имеющую определенный тип, и связанное с ней событие модификации.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="request">Запрос.</param>
        /// <param name="eventsCache">Кеш оповещений.</param>
        /// <returns>Список дтошек сущеностей, над которыми производилась операции.</returns>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, ClearLastProcessedImportRequest request, IEventsCache eventsCache)
        {
            var result = new List<EventsGroupData>();
            // Stays null until the repository lookup succeeds, so the fault audit can fall back to
            // the network number as text; for network 7 with a failed lookup the audit record is
            // named "7".
            string networkName = null;
            try
            {
                int networkId;
                using (var container = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    var network = container.GetNetworkByNumber(request.NetworkNumber);
                    networkName = network.Name;
                    networkId = network.Id;
                }

                using (var importManager = ServiceLocator.Current.Resolve<IncomingImportProcessor>())
                {
                    importManager.ClearLastProcessedImport(request.NetworkNumber);
                }

                this.LogSuccsessAuditEvent(this.CreateAuditEventData(sessionId, networkName, request.NetworkNumber));

                // Events popped from the cache while clearing are grouped under the network id,
                // and ModificationController.Execute passes this group on to its modified-object
                // notification and event-raising steps.
                result.Add(new EventsGroupData(DomainModel.Network, networkId, eventsCache.PopEventsData()));
                return result;
            }
            catch (Exception)
            {
                this.LogFaultAuditEvent(this.CreateAuditEventData(sessionId, networkName ?? request.NetworkNumber.ToString(), request.NetworkNumber));
                // Rethrowing lets the base Execute write the error log and send an error message
                // to the session.
                throw;
            }
        }

        /// <summary>
        /// Success and fault records are built here alike, so both carry the same network
        /// identifier and event type.
        /// </summary>
        private LogAuditData CreateAuditEventData(Guid sessionId, string name, int networkNumber)
        {
            var identifier = JournalHelper.GetNetworkIdentifier(networkNumber);
            return new LogAuditData(
                sessionId,
                name,
                identifier,
                AuditEventType.ClearLastProcessedImport);
        }
    }
}
