/*
 * Generates the network structure report as a long-running operation. It announces the start
 * through an OperationProgressNotifier, lets NetworkStructureReportBuilder write into an XML
 * writer supplied by NetworkStructureStorage, and then announces completion. If any step throws,
 * the exception is logged and published as a NetworkReportStructureError event instead.
 */
using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.Logging;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Communication.Server.NetworkStatistic;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using Lantevan.WinNcc.EventHandling.Server;

namespace Lantevan.WinNcc.Communication.Server.Controllers
{
    public class NetworkStructureReportGeneratorController
    {
        public void Execute()
        {
            // Guid.Empty is passed for both ids, the same values used when the error event is
            // raised below.
            var notifier = new OperationProgressNotifier(SingletonEventPublisher.Instance,
                ServiceLocator.Current.Resolve<IEventsCache>(), Guid.Empty,
                Guid.Empty, LongRunningOperationType.NetworkStructureReportCreating);

            try
            {
                notifier.NotifyAboutOperationStarted(1);
                var strucutureBuilder = ServiceLocator.Current.Resolve<NetworkStructureReportBuilder>();
                var structureStorage = ServiceLocator.Current.Resolve<NetworkStructureStorage>();

                using (var writer = structureStorage.CreateXmlWriter())
                {
                    strucutureBuilder.Build(writer);
                    // Close is called inside the using block, so the built XML is finished before
                    // completion is reported.
                    writer.Close();
                }

                notifier.NotifyAboutOperationCompleted(true);
            }
            catch (Exception exc)
            {
                // A failure at any step ends here, including resolving the services. Completion is
                // not notified, and the error reaches listeners as an InformationData event rather
                // than as an exception.
                WinNccLogger.WriteError(exc, "RetrievingData");
                var information = new InformationData() { MessageType = EventHandling.Common.MessageType.NetworkReportStructureError };
                SingletonEventPublisher.Instance.RaiseEvents(Guid.Empty, Guid.Empty, information);
            }
        }
    }
}
