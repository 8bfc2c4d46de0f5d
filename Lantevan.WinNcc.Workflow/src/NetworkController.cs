/*
 * Deletes trusted networks one at a time by number, reporting progress to a notifier, writing an
 * audit record for each outcome and adding a deletion event to the events cache on success.
 * RemoveTrustedNetworks stores the total count, then calls RemoveTrustedNetwork for each number.
 * That method validates the network, then removes exported objects, then network objects in a
 * fixed type order, then the gateway, export, import and the network record. Each of these steps
 * works in its own short-lived repositories, with saves in between. The fields networksCount and
 * opertion are shared by every step to compute the progress percentage. A failure on one network
 * is caught and reported, and the loop moves on to the next number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Workflow
{
    /// <summary>
    /// Действия по управлению сетями.
    /// </summary>
    public class NetworkController : IDisposable
    {
        #region Поля

        /// <summary>
        /// Журнал аудита.
        /// </summary>
        private readonly IAuditEventsLogger auditEventsLogger;

        /// <summary>
        /// Кеш событий.
        /// </summary>
        private readonly IEventsCache eventsCache;

        /// <summary>
        /// Генератор событий для пользователя.
        /// </summary>
        private readonly IOperationProgressNotifier notifier;

        /// <summary>
        /// Общее количество выполняемых операций.
        /// </summary>
        private uint networksCount;

        /// <summary>
        /// Порядковый номер текущей операции.
        /// </summary>
        private uint opertion;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="NetworkController"/>.
        /// </summary>
        public NetworkController(IOperationProgressNotifier notifier, IAuditEventsLogger auditEventsLogger, IEventsCache eventsCache)
        {
            // The constructor rejects a null for any of the three dependencies, so later code uses
            // them without checks.
            if (notifier == null)
            {
                throw new ArgumentNullException("notifier");
            }

            if (auditEventsLogger == null)
            {
                throw new ArgumentNullException("auditEventsLogger");
            }

            if (eventsCache == null)
            {
                throw new ArgumentNullException("eventsCache");
            }

            this.eventsCache = eventsCache;
            this.auditEventsLogger = auditEventsLogger;
            this.notifier = notifier;
        }

        #endregion

        #region Методы

        /// <summary>
        /// Удаление доверительных сетей.
        /// </summary>
        /// <param name="networkNumbers">Номера удаляемых сетей.</param>
        /// <param name="sessionId">Идентификатор сессии пользователя, выполняющего операцию.</param>
        public void RemoveTrustedNetworks(Guid sessionId, IEnumerable<int> networkNumbers)
        {
            // Count() enumerates networkNumbers once here and the foreach enumerates it again.
            // With an empty sequence the count is 0, the loop body never runs, and
            // GetPercentageForSubStep is never reached with a zero divisor.
            networksCount = (uint)networkNumbers.Count();

            this.notifier.NotifyAboutOperationStarted(networksCount);
            
            foreach (int networkNumber in networkNumbers)
            {
                // Each call increments opertion in its finally block, so the progress base grows
                // by one per network, whether it succeeded or failed.
                RemoveTrustedNetwork(sessionId, networkNumber);
            }
        }

        /// <summary>
        /// Освобождение занятых ресурсов.
        /// </summary>
        public void Dispose()
        {
            // The constructor already guarantees a non-null logger. Only the audit logger is
            // disposed here; the notifier and events cache are left to their owner.
            if (this.auditEventsLogger != null)
            {
                this.auditEventsLogger.Dispose();
            }
        }

        /// <summary>
        /// Вычисление процента выполнения текущей операции.
        /// </summary>
        /// <param name="stepIndex">Порядковый номер подоперации.</param>
        /// <param name="countSteps">Количество подопераций.</param>
        /// <returns>Процент выполнения текущей операции.</returns>
        private byte GetPercentageForSubStep(uint stepIndex, uint countSteps)
        {
            // Finished networks count as whole units and the current one as the fraction
            // stepIndex/countSteps. Example: networksCount 4, opertion 1, stepIndex 2, countSteps
            // 4 gives 100 * (1 + 0.5) / 4 = 37.5. The byte cast truncates this to 37.
            double percentage = 100.0 * (this.opertion + ((double)stepIndex / countSteps)) / this.networksCount;

            return (byte)percentage;
        }

        /// <summary>
        /// Удаление экспортируемых объектов.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        private void RemoveExportedObjects(int networkId)
        {
            IList<int> exportedObjectsIds;

            // The ids are read first in a repository that is disposed. Each removal below then
            // loads the network and object again in a new repository and saves after that single
            // object.
            using (IEntityRepository repository = RepositoryFactory.CreateWithoutEvents())
            {
                exportedObjectsIds = repository.GetNetworkExportedObjectIdsByNetwork(networkId);
                repository.Save();
            }

            foreach (int id in exportedObjectsIds)
            {
                IEntityRepository repository = RepositoryFactory.CreateWithoutEvents();
                Network network = repository.GetById<Network>(networkId);
                NetworkObject networkObject = repository.GetById<NetworkObject>(id);

                // Only users and network nodes get removed from the export. Any other object type
                // is loaded and saved unchanged.
                var user = networkObject as User;

                if (user != null)
                {
                    network.RemoveExportedUser(user, repository);
                }

                var networkNode = networkObject as NetworkNode;

                if (networkNode != null)
                {
                    network.RemoveExportedNetworkNode(networkNode, repository);
                }

                repository.Save();
            }
        }

        /// <summary>
        /// Удаление объекта сети по его идентификатору.
        /// </summary>
        /// <param name="nodeId">Идентификатор объекта сети.</param>
        private void RemoveNetworkObject(int nodeId)
        {
            using (IEntityRepository repository = RepositoryFactory.CreateWithoutEvents())
            {
                NetworkObject networkObject = repository.GetById<NetworkObject>(nodeId);

                repository.Delete(networkObject);
                repository.Save();
            }
        }

        /// <summary>
        /// Удаление объектов сети, принадлежащих удаляемой сети.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        private void RemoveNetworkObjects(int networkId)
        {
            IEntityRepository repository = RepositoryFactory.CreateWithoutEvents();

            Network network = repository.GetById<Network>(networkId);
            // Step 0 of 1 reports the percentage of the networks already finished, because the
            // current network adds no fraction yet.
            this.notifier.NotifyAboutOperationProgress(network.Name, this.opertion, GetPercentageForSubStep(0, 1));

            // A network with no object collection has nothing to delete. The repository is saved
            // and the method returns, and RemoveOtherObjects still runs afterwards.
            if (network.NetworkObjects == null)
            {
                repository.Save();
                return;
            }

            // The objects are copied to a list, and the ids are grouped by type before any
            // deletion starts. This keeps deletions from changing a collection that is still being
            // read. Objects of any type other than these five are not deleted by this method.
            List<NetworkObject> networkObjects = network.NetworkObjects.ToList();
            
            //порядок удаления объектов имеет значение
            var divisions = networkObjects.Where(item => item.IsType<Division>()).Select(x => x.Id).ToList();
            var users = networkObjects.Where(item => item.IsType<User>()).Select(x => x.Id).ToList();
            var endpoints = networkObjects.Where(item => item.IsType<Endpoint>()).Select(x => x.Id).ToList();
            var workstations = networkObjects.Where(item => item.IsType<Workstation>()).Select(x => x.Id).ToList();
            var coordinators = networkObjects.Where(item => item.IsType<Coordinator>()).Select(x => x.Id).ToList();
            repository.Save();

            // Every id is deleted and saved in its own repository. If one deletion throws, the
            // deletions already saved stay committed, and the exception goes to
            // RemoveTrustedNetwork's catch.
            divisions.ForEach(x => RemoveNetworkObject(x));
            users.ForEach(x => RemoveNetworkObject(x));
            endpoints.ForEach(x => RemoveNetworkObject(x));
            workstations.ForEach(x => RemoveNetworkObject(x));
            coordinators.ForEach(x => RemoveNetworkObject(x));
        }

        /// <summary>
        /// Удаление остальных объектов, принадлежащих удаляемой сети.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        private void RemoveOtherObjects(int networkId)
        {
            IEntityRepository repository = RepositoryFactory.CreateWithoutEvents();
            Network network = repository.GetById<Network>(networkId);
            // Step 2 of 4 adds half a network to the progress, for example 62% when opertion is 1
            // of 2 networks.
            this.notifier.NotifyAboutOperationProgress(network.Name, this.opertion, GetPercentageForSubStep(2, 4));
            network.RemoveGateway(repository);

            if (network.Export != null)
            {
                repository.Delete(network.Export);
            }

            if (network.Import != null)
            {
                if (network.Import.ImportContent != null)
                {
                    repository.Delete(network.Import.ImportContent);
                }
                network.RemoveImport(repository);
            }
            var ownNetwork = repository.GetOwnNetwork();
            // The network record is deleted only if it has no parent and is not the parent of the
            // own network. Otherwise the record stays, and only its gateway, export and import are
            // removed.
            if (network.Parent == null && !(ownNetwork.Parent != null && ownNetwork.Parent.Id == network.Id))
            {
                repository.Delete(network);
            }
            repository.Save();
        }

        /// <summary>
        /// Удаление доверительной сети по её номеру.
        /// </summary>
        /// <param name="networkNumber">Номер доверительной сети.</param>
        /// <param name="sessionId">Идентификатор сессии пользователя, выполняющего операцию.</param>
        private void RemoveTrustedNetwork(Guid sessionId, int networkNumber)
        {
            using (IEntityRepository repository = RepositoryFactory.CreateWithoutEvents())
            {
                Network network = repository.GetNetworkByNumber(networkNumber);

                // Business rule exceptions are caught here along with any other failure. This
                // covers a missing number, the own network and an untrusted network. The error is
                // sent to the notifier, audited as a fault and logged, and it is not rethrown.
                try
                {
                    if (network == null)
                    {
                        throw new BusinessRuleException(Properties.Resources.NetworkWithNumberNotFound, networkNumber);
                    }

                    this.notifier.NotifyAboutOperationProgress(network.Name, this.opertion, 0);

                    // Validation runs before any removal, so a rejected network loses nothing.
                    ValidateNetwork(network);
                    repository.Save();

                    RemoveExportedObjects(network.Id);
                    RemoveNetworkObjects(network.Id);
                    RemoveOtherObjects(network.Id);

                    // Step 3 of 4 is reported after all removals, so the fraction for this network
                    // is 0.75.
                    this.notifier.NotifyAboutOperationProgress(network.Name, this.opertion, GetPercentageForSubStep(3, 4));
                    this.auditEventsLogger.CreateRecord(
                        sessionId,
                        network.Name,
                        network.GetIdentifierForAuditLog(),
                        DomainModel.Network,
                        AuditEventType.TrustedNetworkDeletion,
                        AuditEventState.Success);

                    // The deletion event is only added when every step before it completed without
                    // an exception.
                    this.eventsCache.Add(new ObjectEventData(network.Id, DomainModel.Network, DomainEventType.Deleted));
                }
                catch (Exception ex)
                {
                    this.notifier.NotifyAboutError(ex.Message);

                    // When the network was not found, its number in text form takes the place of
                    // the name in the fault record.
                    auditEventsLogger.CreateRecord(
                        sessionId,
                        network != null ? network.Name : networkNumber.ToString(),
                        JournalHelper.GetNetworkIdentifier(networkNumber),
                        DomainModel.Network,
                        AuditEventType.TrustedNetworkDeletion,
                        AuditEventState.Fault);

                    WinNccLogger.WriteError(ex, WinNccCategory.DomainLogic.ToString());
                }
                finally
                {
                    // Incrementing in finally moves the progress base forward even after a
                    // failure, so later networks report higher percentages.
                    this.opertion++;
                }
            }
        }

        /// <summary>
        /// Проверяет существует ли сеть с указанным номером.
        /// </summary>
        /// <param name="network">Доверительная сеть.</param>
        private void ValidateNetwork(Network network)
        {
            // The own-network check comes first, so the own network gets its specific message even
            // if it is also untrusted.
            if (network.IsOwnNetwork)
            {
                throw new BusinessRuleException(Properties.Resources.UnableToCompleteInternetworkCommunicationWithOwnNetwork);
            }

            if (!network.IsTrusted)
            {
                throw new BusinessRuleException(Properties.Resources.UnableToCompleteInternetworkCommunication, network.Name);
            }
        }

        #endregion
    }
}
