/*
 * Builds and sends envelopes with directories and keys for the nodes in a request, reports
 * progress to the session and writes an audit record. ExecuteCore takes the own network number
 * from the license and turns every request node into an audit participant. It then creates a
 * progress notifier and resolves an envelope wrapper that is given that notifier. The audit
 * outcome follows the notifier: errors it holds, or an exception, give a fault record, and
 * otherwise the record is a success. Exceptions are reported through the notifier and not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Wrappers;
using Unity;
using Unity.Resolution;

namespace Lantevan.WinNcc.Communication.Server.Controllers
{
    /// <summary>
    /// Контроллер для создания и отправки конвертов с метаданными.
    /// </summary>
    public class SendDictionariesController : ModificationController<DictionaryRequest>
    {
        /// <summary>
        /// Позволяет выполнить команду, имеющую определенный тип, и связанное с ней событие модификации.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="request">Запрос.</param>
        /// <param name="eventsCache">Кеш оповещений.</param>
        /// <returns>Список дтошек сущеностей, над которыми производилась операции.</returns>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, DictionaryRequest request, IEventsCache eventsCache)
        {
            WinNccLogger.WriteMethodParameters(request, "Dictionary");

            var container = ServiceLocator.Current.Resolve<Edm.ILicenseContainer>();
            int networkNumber = container.LicenseInfo.NetworkInformation.NetworkNumber;

            // Participants are built before the try so all three audit branches share them; a node
            // without an inner network identifier is journaled with 0.
            var participants = request.Select(node => new ParticipantAuditData(
                node.Name,
                JournalHelper.GetIdentifier(networkNumber, node.InnerNetworkIdentifier ?? 0),
                networkNumber,
                node.DomainModel)).ToList();

            OperationProgressNotifier notifier = this.CreateNotifier(request.RequestId, sessionId, LongRunningOperationType.EnvelopesCreation);

            // The dependency override hands this notifier to the wrapper in place of whatever the
            // container would resolve, and useTransportCatalog is passed as true.
            var wrapper = ServiceLocator.Current.Resolve<EnvelopeWrapperWithNotification>(
                new DependencyOverride<EventHandling.Common.Contracts.IOperationProgressNotifier>(notifier),
                new ParameterOverride("useTransportCatalog", true));
            try
            {
                wrapper.CreateDirectoriesAndKeysEnvelope(request);
                // Errors reported to the notifier without an exception still produce a fault audit
                // record.
                if (!notifier.HasErrors())
                {
                    this.LogSuccsessAuditEvent(new LogAuditData(sessionId, AuditEventsLoggerConsts.OwnNetworkDescription, null, AuditEventType.DictionariesSending, participants, Contracts.DomainModel.Network));
                }
                else
                {
                    this.LogFaultAuditEvent(new LogAuditData(sessionId, AuditEventsLoggerConsts.OwnNetworkDescription, null, AuditEventType.DictionariesSending, participants, Contracts.DomainModel.Network));
                }
            }
            catch (Exception ex)
            {
                notifier.NotifyAboutError(ex);
                // Both counts are the number of request nodes, so a request with 3 nodes is
                // reported as (3, 3) completed with error.
                notifier.NotifyAboutOperationCompletedWithError((uint)request.Count, (uint)request.Count);
                this.LogFaultAuditEvent(new LogAuditData(sessionId, AuditEventsLoggerConsts.OwnNetworkDescription, null, AuditEventType.DictionariesSending, participants, Contracts.DomainModel.Network));
            }

            // No events groups are returned; the base Execute still publishes whatever remains in
            // its own events cache.
            return Enumerable.Empty<EventsGroupData>().ToList();
        }

        /// <summary>
        /// The notifier gets the shared event publisher and an events cache resolved here, not the
        /// cache passed to ExecuteCore.
        /// </summary>
        private OperationProgressNotifier CreateNotifier(Guid requestId, Guid sessionId, LongRunningOperationType operationType)
        {
            return new OperationProgressNotifier(
                SingletonEventPublisher.Instance,
                ServiceLocator.Current.Resolve<IEventsCache>(),
                sessionId,
                requestId,
                operationType);
        }
    }
}
