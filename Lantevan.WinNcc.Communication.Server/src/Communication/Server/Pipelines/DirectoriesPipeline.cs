/*
 * Creates directory modules for a batch of network node ids. One background task builds the common
 * dictionaries for the whole request, while the node ids are split into batches that run as
 * parallel tasks, throttled by a semaphore sized from table row statistics. A separate task
 * reports progress every 300 ms from the shared currentCount and currentName fields until all
 * batches finish. The ids each batch processed are then gathered: if the common dictionaries
 * changed, those nodes are resent, and if common creation failed, nodes with NodeXnw or
 * drametecXml common dictionaries are reset and dropped from the result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stubs.SqlServer;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.Extensions;
using Lantevan.WinNcc.Directories;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
    /// <summary>
    /// Пайплайн создания локальных справочных модулей.
    /// </summary>
    public class DirectoriesPipeline
    {
        /// <summary>
        /// Used both as a splitting parameter and as the cap on concurrent batches when the link
        /// tables are large.
        /// </summary>
        private const int MinBatchCount = 10;
        private const int MinBatchSize = 10;
        private readonly object notifierLockObject = new object();
        private readonly IOperationProgressNotifier notifier;
        /// <summary>
        /// Progress counter shared by all batch tasks, which increment it through Interlocked, and
        /// read by NotifyProgress; it is kept below the requested node count.
        /// </summary>
        private int currentCount;
        /// <summary>
        /// Name of the node finished most recently by any batch task; the progress loop reads it on
        /// every report.
        /// </summary>
        private string currentName = string.Empty;
        /// <summary>
        /// Both fields are set by InitializeBatchSize, which must run before any batch task starts,
        /// because CreateDictionariesBatch waits on the semaphore.
        /// </summary>
        private int maxBatchSize;
        private SemaphoreSlim semaphore;

        /// <summary>
        /// Инициализирует новый экземпляр класса DirectoriesPipeline.
        /// </summary>
        /// <param name="notifier">Нотификатор.</param>
        public DirectoriesPipeline(IOperationProgressNotifier notifier)
        {
            // The notifier is used from several threads; only SendInformation calls go through the
            // lock in Notify.
            this.notifier = notifier;
        }

        /// <summary>
        /// Выполнить пайплайн.
        /// </summary>
        /// <param name="request">Пакетный запрос.</param>
        /// <returns>Список минимальных идентификаторов удаленных доменов пользователей, для которых были созданы справочные модули.</returns>
        public IEnumerable<int> Execute(BatchRequest<int> request)
        {
            // A default token is never cancelled, so this overload stops early only when an
            // exception is thrown.
            return Execute(request, default(CancellationToken));
        }

        /// <summary>
        /// Выполнить пайплайн.
        /// </summary>
        /// <param name="request">Пакетный запрос.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Список минимальных идентификаторов удаленных доменов пользователей, для которых были созданы справочные модули.</returns>
        public IEnumerable<int> Execute(BatchRequest<int> request, CancellationToken cancellationToken)
        {
            try
            {
                return CreateDictionaries(request, cancellationToken);
            }
            catch (Exception exception)
            {
                string message;
                // An IOException is shown to the user as a fixed resource message; any other
                // exception's own message is shown as is.
                if (exception is IOException)
                {
                    message = Properties.Resources.DictionaryCreationImposible;
                }
                else
                {
                    message = exception.Message;
                }

                Notify(message);
                WinNccLogger.WriteError(exception, "DomainLogic");
                // Both counts are request.Count, so every requested node is reported as failed
                // even if some batches had already finished.
                this.notifier.NotifyAboutOperationCompletedWithError((uint)request.Count, (uint)request.Count, true);
                // On failure the caller gets an empty sequence, not the nodes that were done
                // before the exception.
                return Enumerable.Empty<int>();
            }
        }

        private static TransactionOptions GetTransactionOptionsForCreateDictionaries()
        {
            // Shared by the common-dictionary scope and every per-node scope: reads do not wait
            // for other transactions' locks, and the timeout is the machine maximum rather than
            // the default.
            var transactionOptions = new TransactionOptions
            {
                IsolationLevel = IsolationLevel.ReadUncommitted,
                Timeout = TransactionManager.MaximumTimeout
            };
            return transactionOptions;
        }

        private bool CreateCommonDictionaries(IEnumerable<int> nodeIds)
        {
            var directoriesManagerFactory = ServiceLocator.Current.Resolve<DirectoriesManagerFactory>();
            // The common dictionaries get their own RequiresNew transaction, so their outcome does
            // not depend on any per-node transaction.
            using (IEntityRepository entityRepository = new EntityRepository(new UnitOfWork(eventsCache: null)))
            {
                var transactionOptions = GetTransactionOptionsForCreateDictionaries();
                using (var transactionScope = new TransactionScopeDecorator(TransactionScopeOption.RequiresNew, transactionOptions))
                {
                    using (DirectoriesManager directoriesManager = directoriesManagerFactory.GetDirectoriesManager())
                    {
                        bool commonDictionariesChanged = directoriesManager.CreateCommonDictionaries(nodeIds, entityRepository);
                        // Save runs before Complete so the changes are flushed inside the scope;
                        // if CreateCommonDictionaries throws, the scope is disposed uncompleted
                        // and the exception reaches StartCommonDictionaryCreationTask.
                        entityRepository.Save();
                        transactionScope.Complete();
                        return commonDictionariesChanged;
                    }
                }
            }
        }

        private IEnumerable<int> CreateDictionaries(BatchRequest<int> request, CancellationToken cancellationToken)
        {
            // Checked before any task starts, so a request cancelled up front sends only the abort
            // notification.
            if (cancellationToken.IsCancellationRequested)
            {
                notifier.NotifyAboutOperationAborted(true);
                return Enumerable.Empty<int>();
            }

            var tasks = new List<Task>();
            // Started first so common dictionaries are built alongside the per-node batches.
            Task<CommonDictionariesCreationResult> commonDictionariesTask = StartCommonDictionaryCreationTask(request);
            tasks.Add(commonDictionariesTask);

            var notifierCancellationTokenSource = new CancellationTokenSource();
            Task notifierTask = Task.Run(() => NotifyProgress(notifierCancellationTokenSource.Token));

            List<int> completedNodes = new List<int>();
            try
            {
                // This also sizes the semaphore and batches; if it throws, the finally block still
                // stops the progress task, and Execute reports the error.
                List<Task<List<int>>> nodesTasks = StartDictionariesCreationTasksForBatches(request, cancellationToken);
                tasks.AddRange(nodesTasks);

                // Results are read only after every task has finished, so the Result calls below
                // do not block.
                Task.WaitAll(tasks.ToArray());

                foreach (Task<List<int>> nodesTask in nodesTasks)
                {
                    completedNodes.AddRange(nodesTask.Result);
                }

                CommonDictionariesCreationResult commonDictionariesCreationResult = commonDictionariesTask.Result;
                // For example, if common dictionaries changed and nodes 1, 2 and 3 completed, each
                // of the three has its dictionaries resent.
                if (commonDictionariesCreationResult.CommonDictionariesChanged)
                {
                    UpdateDictionaryStatus(completedNodes);
                }

                if (commonDictionariesCreationResult.CommonDictionariesFailed)
                {
                    // For example, with completed nodes {1, 2, 3} and reset returning {2}, the
                    // result is {1, 3}; the reset nodes are reported as creation errors inside
                    // ResetCommonDictionaryStatus.
                    completedNodes = completedNodes.Except(ResetCommonDictionaryStatus(completedNodes)).ToList();
                }
            }
            finally
            {
                // Stopping and joining the progress task here ensures no progress report follows
                // the final abort or completion notification below.
                notifierCancellationTokenSource.Cancel();
                notifierTask.Wait();
            }

            // A cancellation during the run still returns the nodes finished so far, but reports
            // an abort instead of completion.
            if (cancellationToken.IsCancellationRequested)
            {
                notifier.NotifyAboutOperationAborted(true);
                return completedNodes;
            }

            NotifyOperationDone(request, completedNodes);

            return completedNodes;
        }

        private List<int> CreateDictionariesBatch(ICollection<int> batch, NodeMapGraph graphForNodeMap, IEventsCache eventCache, CancellationToken cancellationToken, int nodesСount)
        {
            // The wait sits outside the try so the Release in finally matches only a wait that
            // succeeded; at most as many batches run as the semaphore allows.
            this.semaphore.Wait();
            var processedItems = new List<int>();
            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    // A batch cancelled before it starts returns nothing, so its nodes count as
                    // not completed.
                    return processedItems;
                }

                var directoriesManagerFactory = ServiceLocator.Current.Resolve<DirectoriesManagerFactory>();

                // Common data for the whole batch is loaded into the shared factory before any
                // per-node manager is created from it.
                directoriesManagerFactory.InitializeCommonData(batch, graphForNodeMap);

                foreach (int nodeId in batch)
                {
                    // Each node gets its own unit of work and repository, while the events cache
                    // is shared by all batches.
                    var unitOfWork = new UnitOfWork(eventCache);
                    using (IEntityRepository entityRepository = new EntityRepository(unitOfWork))
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            // Breaking here leaves the rest of the batch out of processedItems.
                            break;
                        }

                        var transactionOptions = GetTransactionOptionsForCreateDictionaries();
                        using (var transactionScope = new TransactionScopeDecorator(TransactionScopeOption.RequiresNew, transactionOptions))
                        {
                            NetworkNode node = entityRepository.GetById<NetworkNode>(nodeId);

                            // Every continue below skips both Complete and processedItems.Add, so
                            // the scope is disposed uncompleted and the node is not returned as
                            // completed.
                            if (node == null)
                            {
                                WinNccLogger.WriteWarning(string.Format("Узел с id={0} не найден.", nodeId), "Dictionary");
                                continue;
                            }

                            WinNccLogger.WriteDebug(string.Format("Началось создание справочников для узла с id={0}, имя={1}, сетевой адрес={2}", node.Id, node.Name, node.NetworkAddress), "Dictionary");

                            // Nodes whose summary key info is not Accepted are skipped without any
                            // log entry or user message.
                            if (node.SummaryKeyInfoState != SummaryKeyInfoState.Accepted)
                            {
                                continue;
                            }

                            // Nodes with blocking directory conflicts or with no registered user
                            // are warned about in the log and to the user, then skipped.
                            if (entityRepository.IsBlockingDirectoriesConflictsExisting(node))
                            {
                                string conflictsOnNetworkNode = string.Format(Properties.Resources.ConflictsOnNetworkNode, node.Name, node.ViPNetIdentifier);
                                WinNccLogger.WriteWarning(conflictsOnNetworkNode, "Dictionary");
                                Notify(conflictsOnNetworkNode);
                                continue;
                            }

                            if (!entityRepository.HasNodeRegisteredUser(node.Id))
                            {
                                string noUsersOnNetworkNode = string.Format(Properties.Resources.NoUsersOnNetworkNode, node.Name, node.ViPNetIdentifier);
                                WinNccLogger.WriteWarning(noUsersOnNetworkNode, "Dictionary");
                                Notify(noUsersOnNetworkNode);
                                continue;
                            }

                            try
                            {
                                using (DirectoriesManager directoriesManager = directoriesManagerFactory.GetDirectoriesManager())
                                {
                                    directoriesManager.CreateDirectories(node, entityRepository);
                                }

                                // The counter stays below the total; for example, with 50
                                // requested nodes it stops at 49.
                                if (this.currentCount < nodesСount - 1)
                                {
                                    Interlocked.Increment(ref this.currentCount);
                                }

                                // Read by the progress loop as the name to show with the counter.
                                this.currentName = node.Name;
                            }
                            catch (Exception ex)
                            {
                                WinNccLogger.WriteError(ex, "Dictionary");
                                string dictionaryCreationError = string.Format(Properties.Resources.DictionaryCreationError, node.Name, node.ViPNetIdentifier);
                                Notify(dictionaryCreationError);
                                // A failure in CreateDirectories affects only this node: it is
                                // logged and reported, and the batch goes on with the next node.
                                continue;
                            }

                            // Complete is reached only on the success path; every skip above and
                            // a caught error dispose the scope without completing it.
                            transactionScope.Complete();
                        }

                        // Only nodes whose scope was completed reach this line.
                        processedItems.Add(nodeId);
                    }
                }
            }
            catch (Exception exception)
            {
                // An exception outside the per-node handling, such as from resolving the factory
                // or InitializeCommonData, ends the batch; nodes already added stay in the result.
                WinNccLogger.WriteError(exception, "Dictionary");
                Notify(exception.Message);
            }
            finally
            {
                this.semaphore.Release();
            }

            return processedItems;
        }

        private void InitializeBatchSize()
        {
            using (IEntityRepository entityRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                // Sums rows of two link tables as a size measure, from the server's row statistics.
                // Ported to PostgreSQL: pg_class.reltuples for sys.dm_db_partition_stats.row_count and
                // to_regclass for object_id(); PostgreSQL tables are heaps (SQL Server's index_id 0, no
                // clustered index_id 1), so the condition keeps the two tables. No "::" (NHibernate
                // reads ":name" as a parameter).
                string query = "select cast(sum(greatest(c.reltuples, 0)) as bigint) from pg_catalog.pg_class c where c.oid in (to_regclass('ncc.networknode_networknode'), to_regclass('ncc.collective_collective'))";
                // The statistics query returns a single row count used to choose the concurrency
                // level.
                long countNodes = entityRepository.ExecuteStoreQueryUnique<long>(query);

                // For example, 12,000,000 rows on an 8-core machine gives 8 concurrent batches of
                // at most 5 nodes, while 1,000,000 rows gives 8 concurrent batches of up to 100;
                // on 16 cores the large case is capped at 10.
                if (countNodes > 11000000)
                {
                    this.semaphore = new SemaphoreSlim(Math.Min(MinBatchCount, Environment.ProcessorCount));
                    this.maxBatchSize = 5;
                }
                else
                {
                    this.semaphore = new SemaphoreSlim(Environment.ProcessorCount);
                    this.maxBatchSize = 100;
                }
            }
        }

        private void Notify(string message)
        {
            // The lock serializes messages sent from batch tasks, the parallel reset loop and
            // Execute's error path.
            lock (notifierLockObject)
            {
                notifier.SendInformation(message);
            }
        }

        private void NotifyOperationDone(BatchRequest<int> request, List<int> completedNodes)
        {
            // For example, with 20 nodes requested and 17 completed, the error reports 20 in total
            // and 3 failed.
            if (completedNodes.Count != request.Count)
            {
                notifier.NotifyAboutOperationCompletedWithError((uint)request.Count, (uint)(request.Count - completedNodes.Count), true);
            }
            else
            {
                notifier.NotifyAboutOperationCompleted(true);
            }
        }

        private void NotifyProgress(CancellationToken cancellationToken)
        {
            while (true)
            {
                // The token is checked once per cycle, so after cancellation the loop exits within
                // about one 300 ms sleep, which bounds the Wait in CreateDictionaries.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                notifier.NotifyAboutOperationProgress(this.currentName, (uint)this.currentCount, 0);
                Thread.Sleep(300);
            }
        }

        private HashSet<int> ResetCommonDictionaryStatus(List<int> comletedNodes)
        {
            var resetedNodes = new ConcurrentBag<int>();
            // Runs in parallel with a repository per node, which is why Notify takes a lock.
            Parallel.ForEach(comletedNodes, nodeId =>
            {
                using (IEntityRepository entityRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    var node = entityRepository.GetById<NetworkNode>(nodeId);
                    // Only nodes whose common dictionary types include NodeXnw or drametecXml are
                    // reset to NotRequested; other completed nodes keep their status and stay in
                    // the result.
                    if (node.GetCommonDictionariesTypes().Any(x => x == DictionaryType.NodeXnw || x == DictionaryType.drametecXml))
                    {
                        node.SetDictionaryStatus(KeyInformationStatus.NotRequested);
                        entityRepository.Save();
                        WinNccLogger.WriteDebug(string.Format("Сброшен статус справочников для узла с id={0}", nodeId), "Dictionary");
                        resetedNodes.Add(nodeId);
                        string dictionaryCreationError = string.Format(Properties.Resources.DictionaryCreationError, node.Name, node.ViPNetIdentifier);
                        Notify(dictionaryCreationError);
                    }
                }
            });

            // Returned as a set for the Except call in CreateDictionaries.
            return new HashSet<int>(resetedNodes);
        }

        private Task<CommonDictionariesCreationResult> StartCommonDictionaryCreationTask(BatchRequest<int> request)
        {
            // Any exception inside the body is turned into a result flag, so CreateDictionaries
            // learns of a failure from CommonDictionariesFailed.
            return Task.Run(() =>
            {
                try
                {
                    bool commonDictionariesChanged = CreateCommonDictionaries(request);
                    WinNccLogger.WriteDebug("Созданы общие справочники", "Dictionary");
                    return new CommonDictionariesCreationResult { CommonDictionariesChanged = commonDictionariesChanged };
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, "Ошибка создания общих справочников", "Dictionary");
                    // On failure CommonDictionariesChanged stays false, so UpdateDictionaryStatus
                    // is not run.
                    return new CommonDictionariesCreationResult { CommonDictionariesFailed = true };
                }
            });
        }

        private List<Task<List<int>>> StartDictionariesCreationTasksForBatches(BatchRequest<int> request, CancellationToken cancellationToken)
        {
            var tasks = new List<Task<List<int>>>();
            // Must run before the split and before any batch task, since it sets maxBatchSize and
            // the semaphore.
            InitializeBatchSize();
            List<List<int>> batches = request.Items.SplitInBatches(MinBatchCount, this.maxBatchSize, MinBatchSize);

            // An empty request starts no batch tasks and resolves neither the events cache nor the
            // node map graph.
            if (!batches.Any())
            {
                return tasks;
            }

            var eventCache = ServiceLocator.Current.Resolve<IEventsCache>();
            // One events cache and one node map graph are shared by all batches.
            NodeMapGraph graphForNodeMap = DirectoriesManagerFactory.GetInitializedNodeMapGraph();
            foreach (List<int> batch in batches)
            {
                var batchLocal = batch;
                // The full item count is passed to every batch as the upper limit for the shared
                // progress counter.
                Task<List<int>> task = Task.Run(() => this.CreateDictionariesBatch(batchLocal, graphForNodeMap, eventCache, cancellationToken, request.Items.Count));
                tasks.Add(task);
            }

            return tasks;
        }

        private void UpdateDictionaryStatus(IEnumerable<int> items)
        {
            // Each node is loaded in its own repository, gets ResendDictionaries, and is saved on
            // its own, in parallel.
            Parallel.ForEach(items, nodeId =>
            {
                using (IEntityRepository entitiyRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    NetworkNode node = entitiyRepository.GetById<NetworkNode>(nodeId);
                    node.ResendDictionaries(entitiyRepository);
                    entitiyRepository.Save();
                    WinNccLogger.WriteDebug(string.Format("Сброшен статус справочников для узла с id={0}", nodeId), "Dictionary");
                }
            });
        }

        /// <summary>
        /// Both flags false means the common dictionaries were built without changes.
        /// </summary>
        private class CommonDictionariesCreationResult
        {
            public bool CommonDictionariesChanged { get; set; }

            public bool CommonDictionariesFailed { get; set; }
        }
    }
}
