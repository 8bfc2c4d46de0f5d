namespace Lantevan.WinNcc.Workflow.ImportChangesVisualization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Exceptions;

    /// <summary>
    /// Analyzer of the merge operations 
    /// </summary>
    public class ImportChangesProcessor : IDisposable
    {
        /// <summary>
        /// Repository for queries to database
        /// </summary>
        private readonly IEntityRepository repository;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportChangesProcessor" /> class.
        /// </summary>
        /// <param name="repository">Repository for this analyzer</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="repository" /> is <c>null</c>.</exception>        
        public ImportChangesProcessor(IEntityRepository repository)
        {
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            this.repository = repository;
        }

        /// <summary>
        /// Processes the operations that were created during importing the network object.
        /// Use this method if old and new data are already in database.
        /// </summary>
        /// <param name="operationContainer">All operations that were created during merge</param>
        /// <param name="networkNumber">Local network number</param>
        /// <returns>Message for objects with changes, deletions and creation</returns>
        public IEnumerable<ImportOperationDto> Process(IOperationContainer operationContainer, int networkNumber)
        {
            // Asks the repository whether data about a previous import exists for this network,
            // which decides whether ordinary updates are reported at all.
            var hasLastProcessImport = repository.HasLastProcessImport(networkNumber);
            return Process(operationContainer, networkNumber, hasLastProcessImport);
        }

        /// <summary>
        /// Processes the operations that were created during importing the network object.
        /// Use this method if old and new data are already in database.
        /// </summary>
        /// <param name="operationContainer">All operations that were created during merge</param>
        /// <param name="networkNumber">Local network number</param>
        /// <param name="hasLastProcessImport">Flag to know if there is data about last import in database</param>
        /// <returns>Message for objects with changes, deletions and creation</returns>
        public IEnumerable<ImportOperationDto> Process(IOperationContainer operationContainer, int networkNumber, bool hasLastProcessImport)
        {
            // Only the filtered operations produce messages, in the order Insert, DeleteBranch,
            // Delete, InsertOrUpdate, then Update, so messages follow that order before the final
            // Distinct.
            var operations = FilterOperations(operationContainer, hasLastProcessImport);

            // Every operation, filtered or not, is kept so processors can look up related
            // operations by id. Duplicate ids keep the first occurrence, because ToDictionary
            // would throw on a repeated key.
            var allOperations = operationContainer.GroupBy(op => op.Id)
                                                  .Select(op => op.First())
                                                  .ToDictionary(op => op.Id, op => op);

            // Processors are built anew on each call and share this instance's repository, which
            // Dispose releases.
            var processors = InitProcessors(allOperations, networkNumber);

            var result = new List<ImportOperationDto>();
            foreach (var operation in operations)
            {
                // An operation goes to every processor whose key equals its type or whose key
                // contains its type's flags, so one operation can yield messages from several
                // processors. With an object type of zero, HasFlag is true for every key and all
                // processors are asked.
                var changesProcs = processors.Where(item => item.Key == operation.ObjectType || item.Key.HasFlag(operation.ObjectType))
                                             .Select(item => item.Value);
                foreach (var proc in changesProcs)
                {
                    // A business rule failure in one processor is logged and skipped, so the other
                    // processors and operations still produce messages. Any other exception ends
                    // the whole call.
                    try
                    {
                        result.AddRange(proc.GetMessage(operation));
                    }
                    catch (BusinessRuleException ex)
                    {
                        WinNccLogger.WriteError(ex, "Import");
                    }
                }
            }

            // Distinct relies on ImportOperationDto equality to remove identical messages produced
            // by overlapping processors. The result is deferred, so it is evaluated again on each
            // enumeration.
            return result.Distinct();
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            if (repository != null)
            {
                repository.Dispose();
            }
        }

        /// <summary>
        /// Filters differents modes operations
        /// </summary>
        /// <param name="operationContainer">Operation container to filtering</param>
        /// <param name="hasLastProcessImport">Flag to know if there is data about last import in database</param>
        /// <returns>The sorted list operations</returns>
        private static List<IOperation> FilterOperations(IOperationContainer operationContainer, bool hasLastProcessImport)
        {
            var operations = new List<IOperation>();
            operations.AddRange(operationContainer.Where(x => x.OperationMode == OperationMode.Create));
            operations.AddRange(operationContainer.Where(x => x.OperationMode == OperationMode.Delete));
            operations.AddRange(operationContainer.Where(x => x.OperationMode == OperationMode.Delete));
            operations.AddRange(operationContainer.Where(x => x.OperationMode == OperationMode.Create));

            // Without data about the last import, plain updates cannot be compared with an earlier
            // state, so only licence updates are kept. Update operations for any other type are
            // dropped.
            if (hasLastProcessImport)
            {
                operations.AddRange(operationContainer.Where(x => x.OperationMode == OperationMode.Update));
            }
            else
            {
                operations.AddRange(operationContainer.Where(x => x.OperationMode == OperationMode.Update && x.ObjectType == DomainModel.License));
            }

            return operations;
        }

        /// <summary>
        /// Initializing correct import processors for each domain model
        /// </summary>
        /// <param name="allOperations">All operations</param>
        /// <param name="networkNumber">Local network number</param>
        /// <returns>The collection of import processors</returns>
        private IDictionary<DomainModel, BaseChangesProcessor> InitProcessors(IDictionary<Guid, IOperation> allOperations, int networkNumber)
        {
            // The three link types map to separate LinksProcessor instances. A duplicate key here
            // would throw when the dictionary is built.
            var processors = new Dictionary<DomainModel, BaseChangesProcessor>
            {
               { DomainModel.Network, new NetworkPropertiesProcessor(repository, allOperations) },
               { DomainModel.AppliedTaskRegistration, new AppliedTaskRegistrationPropertiesProcessor(repository, allOperations, networkNumber) },
               { DomainModel.UserDivisionLink, new LinksProcessor(repository, allOperations) },
               { DomainModel.NetworkNodesLink, new LinksProcessor(repository, allOperations) },
               { DomainModel.UsersLink, new LinksProcessor(repository, allOperations) },
               { DomainModel.NetworkObject, new NetworkNodePropertiesProcessor(repository, allOperations) },
               { DomainModel.Collective, new CollectiveProcessor(repository, allOperations) },
               { DomainModel.Coordinator, new CoordinatorPropertiesProcessor(repository, allOperations) },
               { DomainModel.Workstation, new WorkstationPropertiesProcessor(repository, allOperations) },
               { DomainModel.UserDivisionRegistration, new UserDivisionRegistrationProcessor(repository, allOperations) },
               { DomainModel.User, new UserPropertiesProcessor(repository, allOperations) },
               { DomainModel.Division, new DivisionPropertiesProcessor(repository, allOperations) },
               { DomainModel.NetworkNodeKeyInfo, new NetworkNodeKeyInfoProcessor(repository, allOperations) },
               { DomainModel.License, new LicenseProcessor(repository, allOperations) },
               { DomainModel.Endpoint, new EndpointPropertiesProcessor(repository, allOperations) }
            };

            return processors;
        }
    }
}
