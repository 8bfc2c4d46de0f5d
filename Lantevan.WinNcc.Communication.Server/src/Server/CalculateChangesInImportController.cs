/*
 * Runs the import analysis for a trusted network number and a network while reporting progress and
 * a block-operation state to the session. Errors from the analyzer itself are reported through the
 * progress notifier, and the completion messages are still sent. Failures elsewhere, including in
 * the notifier calls, are reported as errors and skip the completion messages.
 */
namespace Lantevan.WinNcc.Server
{
    using System;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.QueryObject;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.EntityTranslators;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Server;

    using Unity;

    using Communication.Server.Pipelines;

    public class CalculateChangesInImportController : Controller
    {
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            CalculateChangesInImportRequest calculateChangesInImportRequest = request as CalculateChangesInImportRequest;
            var notifier = new OperationProgressNotifier(SingletonEventPublisher.Instance, ServiceLocator.Current.Resolve<IEventsCache>(), sessionId, calculateChangesInImportRequest.RequestId, LongRunningOperationType.CalculateChangesInImport);
            var teamworkNotifier = new BlockOperationNotifier(SingletonEventPublisher.Instance, sessionId, calculateChangesInImportRequest.RequestId);

            try
            {
                // In progress is sent before the work and Completed after it; Completed is not
                // sent if anything outside the analyzer call throws.
                teamworkNotifier.NotifyAboutBlockOperation(BlockOperationType.InProgress);
                notifier.NotifyAboutOperationStarted(1);
                // The analyzer is disposed before completion is announced.
                using (var importAnalyzer = ServiceLocator.Current.Resolve<Communication.Server.NetworkImportManager.ImportAnalyzer>())
                {
                    try
                    {
                        importAnalyzer.Analyze(calculateChangesInImportRequest.TrustedNetworkNumber, calculateChangesInImportRequest.NetworkDto);
                    }
                    catch (Exception ex)
                    {
                        notifier.NotifyAboutError(ex);
                    }
                }

                // Completion is reported as true even when the analysis raised an error above.
                notifier.NotifyAboutOperationCompleted(true);
                teamworkNotifier.NotifyAboutBlockOperation(BlockOperationType.Completed);
            }
            catch (Exception ex)
            {
                notifier.NotifyAboutError(ex);
            }
        }
    }
}
