/*
 * Checks conflicts for a set of trusted networks, optionally leaving out some conflict types, and
 * reports progress for the request's session. Networks are looked up by number with one
 * repository, which is saved and disposed before the conflict manager runs. Errors at either stage
 * are reported through the progress notifier. The finally block sends completion in every case,
 * including after errors.
 */
namespace Lantevan.WinNcc.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Contracts;
    using Contracts.Enumerations;
    using Contracts.Requests;
    using Edm;
    using EventHandling.Common;
    using EventHandling.Server;
    using EntityTranslators;
    using ServiceLocation;
    using Unity;
    using Communication.Server.Pipelines;
    using Workflow.ConflictManagement;

    public class CheckConflictsController : Controller
    {
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            var checkConflictsRequest = request as CheckConflictsRequest;
            var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
            var notifier = new OperationProgressNotifier(SingletonEventPublisher.Instance, eventsCache, sessionId, checkConflictsRequest.RequestId, LongRunningOperationType.CheckConflicts);

            try
            {
                try
                {
                    notifier.NotifyAboutOperationStarted(1);

                    var networksToCheck = new List<INccEntity2>();
                    using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                    {
                        // Networks are added in the order of the requested numbers, and repeated
                        // numbers are not removed.
                        foreach (var trustedNetworkNumber in checkConflictsRequest.TrustedNetworkNumbers)
                        {
                            var network = repository.GetNetworkByNumber(trustedNetworkNumber);
                            networksToCheck.Add(network);
                        }

                        repository.Save();
                    }

                    using (var conflictManager = ServiceLocator.Current.Resolve<IConflictManager>())
                    {
                        try
                        {
                            // A null or empty exclusion list passes null as the type set;
                            // otherwise every conflict type is checked except the excluded ones.
                            if (checkConflictsRequest.ConflictsToExclude == null ||
                                !checkConflictsRequest.ConflictsToExclude.Any())
                            {
                                conflictManager.Check(null, networksToCheck);
                            }
                            else
                            {
                                // Except also removes duplicates and is evaluated lazily. For
                                // example, types A, B, C minus B gives A and C once Check
                                // enumerates it.
                                var conflictsToProccess =
                                    Enum.GetValues(typeof(ConflictTypeNumber))
                                        .OfType<ConflictTypeNumber>()
                                        .Except(checkConflictsRequest.ConflictsToExclude);
                                conflictManager.Check(conflictsToProccess, networksToCheck);

                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors from the check are handled here; the outer catch covers
                            // lookup and start-up failures.
                            notifier.NotifyAboutError(ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    notifier.NotifyAboutError(ex);
                }
            }
            finally
            {
                notifier.NotifyAboutOperationCompleted(true);
            }
        }
    }
}
