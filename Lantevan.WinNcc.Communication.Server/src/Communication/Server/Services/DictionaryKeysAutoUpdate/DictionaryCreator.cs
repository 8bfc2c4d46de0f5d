using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core.DictionaryAutoUpdate;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.ServerAuthentication;
using Lantevan.WinNcc.ServiceLocation;

using Unity;
using Unity.Resolution;

namespace Lantevan.WinNcc.Communication.Server.Services.DictionaryKeysAutoUpdate
{
    /// <summary>
    /// Создает справочники узлам собственной сети, которым они требуются.
    /// </summary>
    public class DictionaryCreator
    {
        /// <summary>
        /// Получить идентификаторы узлов собственной сети, которым требуются справочники.
        /// </summary>
        /// <param name="mode">Режим автоматического обновления.</param>
        /// <returns>Идентификаторы узлов.</returns>
        public virtual IList<int> GetNodeIds(AutoUpdateMode mode)
        {
            // The repository is disposed before returning, so only ids leave this method.
            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                // Materialised because the list is either returned or passed to the second query.
                var nodeIds = repository.GetNetworkNodeIdsForCreateDictionaries().ToList();
                // Outside All mode, only nodes that are Coordinator instances are kept. Example:
                // ids {1, 2, 3} where only 2 is a Coordinator give {2}. OfType also keeps types
                // derived from Coordinator.
                return mode == AutoUpdateMode.All
                    ? nodeIds
                    : repository.GetNetworkNodesByIdList(nodeIds).OfType<Coordinator>().Select(node => node.Id).ToList();
            }
        }

        /// <summary>
        /// Создать справочники узлам.
        /// </summary>
        /// <param name="nodeIds">Идентификаторы узлов.</param>
        /// <param name="timeout">Время, по истечении которого создание справочников прерывается.</param>
        /// <returns>Идентификаторы узлов, для которых справочники созданы.</returns>
        public virtual IList<int> CreateDictionaries(IList<int> nodeIds, TimeSpan timeout)
        {
            var request = new CreateDictionariesRequest();
            request.AddRange(nodeIds);

            var notifier = new OperationProgressNotifier(
                SingletonEventPublisher.Instance,
                ServiceLocator.Current.Resolve<IEventsCache>(),
                UserSessionManager.AutoUpdateDictionariesSession,
                request.RequestId,
                LongRunningOperationType.DictionariesCreation);
            // The reported total is the number of nodes in the request.
            notifier.NotifyAboutOperationStarted(request.Count);

            // The source cancels its token once the timeout passes. Cancellation is cooperative,
            // so creation stops only where the pipeline observes the token.
            using (var cancellation = new CancellationTokenSource(timeout))
            {
                var pipeline = ServiceLocator.Current.Resolve<DirectoriesPipeline>(
                    new DependencyOverride<IOperationProgressNotifier>(notifier));
                // ToList runs the pipeline to the end inside the using block, before the token
                // source is disposed.
                return pipeline.Execute(request, cancellation.Token).ToList();
            }
        }
    }
}
