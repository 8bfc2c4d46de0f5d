/*
 * Deletes a set of DNS segments and reports the result through a progress notifier for the session
 * and request. It derives straight from Controller, so it casts the request itself and skips the
 * validation and events-group steps of ModificationController. Failures are logged, passed to the
 * notifier and also published as an error message, and the repository is disposed in every case.
 */
using System;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Server
{
    /// <summary>
    /// Контроллер для удаления сегментов ДНС.
    /// </summary>
    public sealed class DeleteDnsSegmentController : Controller
    {
        /// <summary>
        /// Запустить выполнение контроллера.
        /// </summary>
        /// <param name="sessionId"> Идентификатор сессии. </param>
        /// <param name="request"> Запрос. </param>
        /// <remarks>
        /// Пользователь не может удалить сегмент ДНС, если сегмент определен для узла.
        /// </remarks>
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            var req = (DeleteDnsSegmentRequest)request;
            var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
            var notifier = new OperationProgressNotifier(SingletonEventPublisher.Instance, eventsCache, sessionId, request.RequestId, LongRunningOperationType.DnsSegmentDeleting);
            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                try
                {
                    repository.DeleteDnsSegments(req.DnsSegmentsIds);
                    // Deletion is only persisted by Save, and completion is reported only after
                    // both steps succeed.
                    repository.Save();
                    notifier.NotifyAboutOperationCompleted(true);
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, "NetworkManagement");
                    notifier.NotifyAboutError(ex);
                    var exceptionEvent = new InformationData { MessageType = MessageType.Error, Message = ex.Message };
                    // The same error also goes out as a standalone error message, matching what
                    // ModificationController.Execute sends.
                    SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, new[] { exceptionEvent });
                }
            }
        }
    }
}
