/*
 * Sets up interaction with a trusted network and builds its first export. The steps run in a fixed
 * order. CreateNetwork creates or validates the network inside a transaction, attaches the
 * requested objects and sets the own gate coordinator. Conflicts are then checked, the export is
 * created, and a Modified event for the network goes into the events cache. Builder step events
 * drive the progress display. An exception from any step skips the remaining steps and goes to the
 * notifier, and completion is reported in finally.
 */
using System;
using System.Linq;
using System.Transactions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow.ConflictManagement;
using Lantevan.WinNcc.Communication.Server.Properties;
using Unity;

namespace Lantevan.WinNcc.NetworkExport
{
    public class InitialExportProcessor : ExportProcessorBase<InitialNetworkExportRequest>
    {
        public InitialExportProcessor(IOperationProgressNotifier notifier, INetworkExportBuilder builder, int ownNetworkNumber, IEntityRepository repository, IJournalRepository journalRepository) 
            : base(notifier, builder, ownNetworkNumber, repository, journalRepository)
        {
        }

        public override void ProcessRequest(InitialNetworkExportRequest request, ExportOperationType operationType = ExportOperationType.Create)
        {
            ExportBuilder.CreationStepCompleted += (sender, args) =>
            {
                // Builder step indexes start at zero, so they are shifted by one for the progress
                // bar; step 0 shows as 1.
                Notifier.NotifyAboutOperationProgress(args.CompletedStepDescription, args.NextStepDescription, (uint)(args.CurrentIndex + 1));
            };

            ExportBuilder.ExportMessageGenerated += (sender, args) =>
            {
                if (args.MessageType == ConverterMessageType.Error)
                {
                    Notifier.NotifyAboutError(args.Message);
                }
            };

            try
            {
                var network = CreateNetwork(request);
                CheckConflicts(network);
                CreateExport(request.NetworkNumber);
                var cache = ServiceLocator.Current.Resolve<IEventsCache>();
                // The Modified event is queued only after the export was created successfully.
                cache.Add(new ObjectEventData(network.Id, DomainModel.Network, DomainEventType.Modified, null));
            }
            catch (Exception e)
            {
                Notifier.NotifyAboutError(e);
            }
            finally
            {
                // Because this is in finally, completion is reported as true even when an error
                // was reported above.
                Notifier.NotifyAboutOperationCompleted(true);
            }
        }

        private void CheckConflicts(Network network)
        {
            // These conflict types are excluded; every other value of the enum is checked, so new
            // enum members are checked automatically.
            // Типы UnusedGTPAddress, UnusedIPv4Subnet, UnusedIPv6Subnet и NodesForRepair в ConflictTypeNumber отсутствуют.
            var importantTypes = new ConflictTypeNumber[0];

            // Every value of ConflictTypeNumber except those in importantTypes is checked; with
            // the empty array, that is all values.
            var usersChoiceTypes = Enum.GetValues(typeof(ConflictTypeNumber))
                .OfType<ConflictTypeNumber>()
                .Except(importantTypes);


            using (var manager = ServiceLocator.Current.Resolve<IConflictManager>())
            {
                manager.Check(usersChoiceTypes, new[] { network });
            }
        }

        private Network CreateNetwork(InitialNetworkExportRequest request)
        {
            Network network;
            // The maximum timeout stops the long batch work below from being cut off by the
            // default transaction timeout.
            var options = new TransactionOptions
            {
                Timeout = TransactionManager.MaximumTimeout
            };

            using (var scope = new TransactionScopeDecorator(TransactionScopeOption.Required, options))
            {
                WinNccLogger.WriteDebug($"Началось создание первичного экспорта для сети {request.NetworkNumber}", "Export");
                var ncc = Repository.GetNetworkByNumber(request.NetworkNumber);

                var totalOperationsCount = ExportBuilder.GetCreatorsCount(ncc);
                // One unit is added to the creators' count; for example, 5 creators give a
                // progress maximum of 6.
                var progressMax = totalOperationsCount + 1;

                Notifier.NotifyAboutOperationStarted((uint)progressMax, new uint?());

                // A missing network is created as a new trusted network; an existing one must pass
                // the interaction checks first.
                network = Repository.GetNetworkByNumber(request.NetworkNumber);

                if (network == null)
                {
                    network = CreateTrustedNetwork(request);
                    WinNccLogger.WriteInformation($"Создана сеть {request.NetworkNumber}", "Export");
                }
                else
                {
                    TrySetLoadedNetwork(request, network);
                }

                CreateExportOjects(request, network);

                // Complete is reached only if the network setup and all the object batches
                // succeeded without an exception.
                scope.Complete();
            }

            Notifier.NotifyAboutNextOperationProgress(Resources.StoringDataOnTrustedNetworkAndExportedObjects, null);
            return network;
        }

        /// <summary>
        /// An existing network is accepted only in one of two cases. Either it is a child of our
        /// own top-level network, or it is the parent of our own network. Example: our own network
        /// has no parent and network.Parent is our own network, so it passes. In every case the
        /// network must not yet have an own gate coordinator.
        /// </summary>
        private void CheckLoadedNetwork(Network network)
        {
            var query = new QueryObject(DomainModel.Network, false, false);
            query.Filters["IsOwnNetwork"] = true;
            var ownNetwork = Repository.GetEntityObjectsByQuery(query).OfRealType<Network>().FirstOrDefault();

            if (network.Parent != null)
            {
                if (ownNetwork.Parent != null)
                {
                    throw new BusinessRuleException(Resources.CannotSetInteractionSlaveNetworks);
                }

                if (network.Parent.Id != ownNetwork.Id)
                {
                    throw new BusinessRuleException(Resources.OwnNetworkIsNotMainForThisNetwork);
                }
            }
            else
            {
                if (ownNetwork.Parent == null)
                {
                    throw new BusinessRuleException(Resources.CannotSetInteractionMainNetworks);
                }

                if (ownNetwork.Parent.Id != network.Id)
                {
                    throw new BusinessRuleException(Resources.OwnNetworkIsNotSlaveForThisNetwork);
                }
            }

            if (network.OwnGateCoordinator != null)
            {
                throw new BusinessRuleException(Resources.NetworksInteractionAlreadyExist);
            }
        }

        private void CreateExportOjects(InitialNetworkExportRequest request, Network network)
        {
            var objectsForExport = request.ExportedObjects.ToArray();
            // The object ids are split into batches of 1000 by position; for example, 2500 ids
            // give batches of 1000, 1000 and 500.
            var groups = objectsForExport.Select((v, i) => new { Index = i, Value = v }).GroupBy(x => x.Index / 1000).Select(g => g.Select(x => x.Value)).ToList();
            
            foreach (var group in groups)
            {
                var query = new QueryObject(DomainModel.NetworkObject | DomainModel.None, false, false);
                query.Filters.AddProperty("Id", group);

                var networkObjects = Repository.GetEntityObjectsByQuery(query).OfType<NetworkObject>().ToArray();

                foreach (var n in networkObjects)
                {

                    network.AddToExport(Repository, n, false);
                }
                Repository.Save();

                // Each batch is saved and then evicted, so the loaded objects do not pile up in
                // the repository across batches.
                Repository.Evict(networkObjects);
            }

            // The gate coordinator is set after all objects were added, and it is saved
            // separately.
            network.SetOwnGateCoordinator(Repository.GetById<Coordinator>(request.OwnGateCoordinatorId), Repository);
            Repository.Save();
        }

        private Network CreateTrustedNetwork(InitialNetworkExportRequest request)
        {
            try
            {
                var factory = new NetworkFactory();
                var network = factory.CreateTrustedNetwork(request.NetworkName, request.NetworkNumber, Repository,
                    true);
                network.Description = request.NetworkDescription;

                Repository.Add(network);

                LogExportAuditAction(request.SessionId, request.NetworkName, request.NetworkNumber, AuditEventType.TrustedNetworkAddition,
                    AuditEventState.Success);

                return network;
            }
            catch
            {
                // A failure is audited and then rethrown, so CreateNetwork never reaches Complete
                // for this network.
                LogExportAuditAction(request.SessionId, request.NetworkName, request.NetworkNumber, AuditEventType.TrustedNetworkAddition, AuditEventState.Fault);
                throw;
            }
        }

        private void TrySetLoadedNetwork(InitialNetworkExportRequest request, Network network)
        {
            CheckLoadedNetwork(network);

            if (network.Name != request.NetworkName)
            {
                // The name is changed only when it differs, but the description is always
                // overwritten with the request's value.
                network.SetName(request.NetworkName, Repository);
            }

            network.Description = request.NetworkDescription;
        }        
    }
}
