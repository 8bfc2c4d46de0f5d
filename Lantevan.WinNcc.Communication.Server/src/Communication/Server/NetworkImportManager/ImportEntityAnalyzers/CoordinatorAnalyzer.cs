/*
 * Turns added and deleted NetworkNode import lines of type S into coordinator create and update
 * operations. The constructor filters and materializes the added and deleted lines once. Analyze
 * then gathers, in order, the trusted gateway's operations, creations for new coordinators and
 * updates for changed ones. A line that appears among both the added and the deleted lines with
 * the same Ident_2, or that ExistsInDB reports, is handled as an update rather than a creation.
 * Create operations are registered in the operation cache, and the update paths look up
 * coordinator ids there by Ident_2.
 */
namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Core;

    /// <summary>
    /// Анализатор координаторов.
    /// </summary>
    public class CoordinatorAnalyzer : ImportEntityAnalyzerBase
    {
        #region Fields Region

        /// <summary>
        /// Compared with deletedCoordinatorsLines by Ident_2 to tell apart lines that appear in
        /// both, which count as changed, from new ones.
        /// </summary>
        private readonly IEnumerable<IDictionary<string, string>> addedCoordinatorsLines;

        private readonly IEnumerable<IDictionary<string, string>> deletedCoordinatorsLines;

        #endregion

        #region Constructor Region

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CoordinatorAnalyzer"/>.
        /// </summary>
        /// <param name="deltaContainer">Дельта-контейнер от DBF файлов.</param>
        /// <param name="operationCache">Кэш с данными от дельта-операций.</param>
        /// <param name="currentErrorData">Обнаруженные ошибки.</param>
        /// <param name="previousErrorData">Предыдущее состояние ошибок.</param>
        public CoordinatorAnalyzer(
            IImportDeltaContainer deltaContainer,
            IImportOperationCache operationCache,
            IEnumerable<ImportErrorDescription> currentErrorData,
            IEnumerable<ImportErrorDescription> previousErrorData)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
            // ToList evaluates the base filters once, so the repeated Any, Where and
            // FirstOrDefault scans below do not re-run them.
            this.addedCoordinatorsLines = this
                .GetFilteredAddedLines(ImportFileType.NetworkNode)
                .Where(NodeByType("S"))
                .ToList();

            this.deletedCoordinatorsLines = this
                .GetFilteredDeletedLines(ImportFileType.NetworkNode)
                .Where(NodeByType("S"))
                .ToList();
        }

        #endregion

        #region Public Methods Region

        /// <summary>
        /// Проверить изменения в выделенном файле.
        /// </summary>
        /// <returns>Операции разнесения.</returns>
        public override IOperationContainer Analyze()
        {
            // Each Add method is an iterator, so its body runs only when its sequence is
            // enumerated. The gateway comes first, then creations, then updates.
            OperationContainerBase operations = new OperationContainerBase();
            operations.AddRange(this.AddCreatedOrUpdatedGatewayOperation());
            operations.AddRange(this.AddCreatedCoordinatorOperations());
            operations.AddRange(this.AddUpdatedCoordinatorOperations());
            return operations;
        }

        #endregion

        #region Private Methods Region

        private IEnumerable<IOperation> AddCreatedCoordinatorOperations()
        {
            // Collects the Id_NO values of current S nodes, skipping those whose Ident_2 is
            // NccInnerNetworkIdentifier or TrustedGateway.Item3, since the gateway is handled
            // separately.
            var currentNetworkObjectNnIdentifiers = this.newNetworkNodes
                .Where(NodeByType("S"))
                .Where(item => !new[] { NccInnerNetworkIdentifier, TrustedGateway.Item3 }.Contains(item["Ident_2"]))
                .Select(nn => nn["Id_NO"])
                .ToHashSet();
            var previousNetworkNodes = this.prevNetworkNodes.Where(NodeByType("S")).Select(nn => nn["Id_NO"]).ToHashSet();
            // Takes the set difference: with current {10, 11} and previous {10}, only 11 remains.
            var newNetworkNodeIdentifiers = currentNetworkObjectNnIdentifiers.Where(nn => !previousNetworkNodes.Contains(nn)).ToHashSet();

            // Only nodes with On equal to "1", of type S, whose Ident_2 is in that set get a
            // create operation.
            var newCoordinatorNodes = this.newNetworkNodes.Where(
                nn => nn["On"] == "1" && 
                      nn["Type"] == "S" &&
                      newNetworkNodeIdentifiers.Any(identifier => identifier == nn["Ident_2"]));

            foreach (var node in newCoordinatorNodes)
            {
                yield return this.CreateCoordinatorOpertion(node);
            }
        }

        /// <summary>
        /// Добавляет в контейнер создания комплексную операцию создания или обновления шлюза.
        /// </summary>
        private IEnumerable<IOperation> AddCreatedOrUpdatedGatewayOperation()
        {
            // Creates the gateway when its added line has no deleted counterpart and ExistsInDB is
            // false. Each case uses only the first matching line, so this method yields at most
            // two operations.
            var gateway = this.addedCoordinatorsLines.FirstOrDefault(
                            item => !this.deletedCoordinatorsLines.Any(d => d["Ident_2"] == item["Ident_2"]) &&
                                    TrustedGateway.Item3 == item["Ident_2"] && 
                                    !ExistsInDB(item));
            if (gateway != null)
            {
                yield return this.CreateCoordinatorOpertion(gateway);
            }

            // Handles the opposite case: a gateway line that was also deleted or already exists is
            // updated if the cache knows its coordinator id. Otherwise it is created, since
            // Guid.Empty means no id was found.
            var gatewayForUpdate = this.addedCoordinatorsLines.FirstOrDefault(
                item => 
                    (this.deletedCoordinatorsLines.Any(d => d["Ident_2"] == item["Ident_2"]) ||
                    this.ExistsInDB(item)) && TrustedGateway.Item3 == item["Ident_2"]);
            
            if (gatewayForUpdate != null)
            {
                var getCoordinatorOperationId = this.OperationCache.GetEntityObjectByInnerNetworkIdentifier(gatewayForUpdate["Ident_2"], DomainModel.Coordinator);
                var gatewayUpdateOperation = getCoordinatorOperationId != Guid.Empty
                                          ? this.UpdatedCoordinatorOpertion(getCoordinatorOperationId, gatewayForUpdate["Name"])
                                          : this.CreateCoordinatorOpertion(gatewayForUpdate);

                yield return gatewayUpdateOperation;
            }
        }
        
        /// <summary>
        /// Добавляет в контейнер создания комплексную операцию обновления шлюза.
        /// </summary>
        private IEnumerable<IOperation> AddUpdatedCoordinatorOperations()
        {
            var existingNetworkObjectIdentifiers = this.newNetworkNodes
                .Concat(this.prevNetworkNodes)
                .Where(NodeByType("S"))
                .Where(item => !new[] { NccInnerNetworkIdentifier, TrustedGateway.Item3 }.Contains(item["Ident_2"]))
                .Select(nn => nn["Id_NO"])
                .ToHashSet();

            // A line counts as updated when a deleted line with the same Ident_2 had a different
            // Name, or ExistsInDB is true, and its Ident_2 is in the set above. A delete-and-add
            // with an unchanged Name and no database match yields nothing.
            var updatedNetworkObjects = this.addedCoordinatorsLines.Where(
                a =>
                    (this.deletedCoordinatorsLines.Any(d => d["Ident_2"] == a["Ident_2"] && d["Name"] != a["Name"]) ||
                     this.ExistsInDB(a)) && 
                    existingNetworkObjectIdentifiers.Contains(a["Ident_2"]));

            foreach (var networkObjectLine in updatedNetworkObjects)
            {
                // Unlike the gateway path, there is no fallback to creation here, and the cache
                // result is passed on as the Id.
                var getCoordinatorOperationId = this.OperationCache.GetEntityObjectByInnerNetworkIdentifier(networkObjectLine["Ident_2"], DomainModel.Coordinator);
                yield return this.UpdatedCoordinatorOpertion(getCoordinatorOperationId, networkObjectLine["Name"]);
            }
        }

        /// <summary>
        /// Метод создания операции для координатора.
        /// </summary>
        /// <param name="coordinator">Строка с информацией о координаторе.</param>
        /// <returns>Созданная операция.</returns>
        private IOperation CreateCoordinatorOpertion(IDictionary<string, string> coordinator)
        {
            var operation = OperationFactory.CreateOperation(DomainModel.Coordinator, OperationMode.Create);
            operation.OperationData.Add("Name", coordinator["Name"]);

            // N_Address_8 is parsed twice with different arguments, once for the network number
            // and once for the number inside the network, and Ident_2 supplies the inner
            // identifier.
            int innerNetworkNumber = DosNccFieldParser.ConvertToInteger(coordinator["N_Address_8"], 4, 4, true);
            
            // The parsed network number is resolved to a network id through the operation cache.
            var networkId = this.OperationCache.GetNetworkByNumber(innerNetworkNumber);
            operation.OperationData.Add("Network", networkId);
            
            int identifier = DosNccFieldParser.ConvertToInteger(coordinator["Ident_2"], 4, 4, true);
            operation.OperationData.Add("InnerNetworkIdentifier", identifier);

            int numberInsideNetwork = DosNccFieldParser.ConvertToInteger(coordinator["N_Address_8"], 8, 4, true);
            operation.OperationData.Add("NumberInsideNetwork", numberInsideNetwork);

            // Only create operations are added to the cache; the update operations built below are
            // not.
            this.OperationCache.Add(operation);
            return operation;
        }

        private IOperation UpdatedCoordinatorOpertion(Guid getCoordinatorOperationId, string coordinatorName)
        {
            // Carries only the new Name and the coordinator Id, and leaves out the other fields.
            var operation = OperationFactory.CreateOperation(DomainModel.Coordinator, OperationMode.Update);
            operation.OperationData.Add("Name", coordinatorName);
            operation.OperationData.Add("Id", getCoordinatorOperationId);

            return operation;
        }
        #endregion
    }
}
