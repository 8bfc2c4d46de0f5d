/*
 * Turns the network-node and user-list rows of an import into create and update operations for
 * endpoints. The constructor keeps the added, deleted and current rows of type "A" whose "Ident_2"
 * is a current endpoint identifier, plus the distinct "Id_NO" values from the user list. Analyze
 * then runs three passes: new endpoints, changed endpoints, and endpoints whose coordinator row
 * was newly added. Each pass asks OperationCache for existing endpoints and coordinators.
 * CreateEndpoint registers each new operation in that cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    public partial class EndpointAnalyzer : ImportEntityAnalyzerBase
    {
        /// <summary>
        /// Added rows of type "A" for current endpoint identifiers. The create and update passes
        /// both read this set.
        /// </summary>
        readonly IEnumerable<IDictionary<string, string>> addedEndpointsLines;
        /// <summary>
        /// Rows of type "A" in the current network-node file, matched to endpoint identifiers. Only
        /// the coordinator pass reads this list.
        /// </summary>
        readonly List<IDictionary<string, string>> currentEndpointsLines;
        /// <summary>
        /// Deleted rows of type "A". An added row with the same "Ident_2" is treated as a change to
        /// that row, not as a new endpoint.
        /// </summary>
        readonly IEnumerable<IDictionary<string, string>> deletedEndpointsLines;
        /// <summary>
        /// Distinct "Id_NO" values from the user list. Every pass skips endpoint rows whose
        /// "Ident_2" is not in this list.
        /// </summary>
        readonly List<string> existingNetworkNodesFromUl;

        public EndpointAnalyzer(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache,
                                IEnumerable<ImportErrorDescription> currentErrorData,
                                IEnumerable<ImportErrorDescription> previousErrorData)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
            // Each of the three row sets below is filtered by this identifier set. Each set is
            // materialised with ToList, so the filtering runs once, here in the constructor.
            var enpointIdentifiers = GetCurrentEndpointIdentifiers();

            addedEndpointsLines = GetFilteredAddedLines(ImportFileType.NetworkNode).Where(NodeByType("A")).Where(x => enpointIdentifiers.Contains(x["Ident_2"])).ToList();
            deletedEndpointsLines = GetFilteredDeletedLines(ImportFileType.NetworkNode).Where(NodeByType("A")).Where(x => enpointIdentifiers.Contains(x["Ident_2"])).ToList();
            currentEndpointsLines = GetAllLinesForCurrentFile(ImportFileType.NetworkNode).Where(NodeByType("A")).Where(x => enpointIdentifiers.Contains(x["Ident_2"])).ToList();
            existingNetworkNodesFromUl = GetAllLinesForCurrentFile(ImportFileType.UserList).Select(str => str["Id_NO"]).Distinct().ToList();
        }

        /// <summary>
        /// Runs the passes in a fixed order: creates, then field updates, then coordinator updates.
        /// The pass methods are iterators, so their cache lookups and their OperationCache.Add
        /// calls happen only when the sequences are enumerated.
        /// </summary>
        public override IOperationContainer Analyze()
        {
            var analyzeResult = new OperationContainerBase();
            analyzeResult.AddRange(AddCreatedEndpointOperations());
            analyzeResult.AddRange(AddUpdatedEndpointOperations());
            analyzeResult.AddRange(AddUpdateCoordinatorOnEndpointOperations());
            return analyzeResult;
        }

        /// <summary>
        /// Keeps characters 0–11 of "N_Address_8". Two nodes whose addresses share this prefix
        /// count as matching. An address shorter than 12 characters makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        static string GetNetworkAddressWithoutNumberInsideNetwork(IDictionary<string, string> node)
        {
            return node["N_Address_8"].Substring(0, 12);
        }

        /// <summary>
        /// The created set and the updated set are complements. Created rows have no deleted twin
        /// and are not in the DB; updated rows have one or the other. Both need a user-list entry,
        /// so no added row is both created and updated.
        /// </summary>
        IEnumerable<IOperation> AddCreatedEndpointOperations()
        {
            // Новые оконечные узлы: строки нет среди удалённых, узла нет в БД, узел есть в файле пользователей.
            var createdEndpointsLines = addedEndpointsLines.Where(a => !deletedEndpointsLines.Any(d => d["Ident_2"] == a["Ident_2"]) &&
                !ExistsInDB(a) && existingNetworkNodesFromUl.Contains(a["Ident_2"])).ToList();

            foreach (var endpoint in createdEndpointsLines)
            {
                yield return CreateEndpoint(endpoint);
            }
        }

        /// <summary>
        /// Without a previous import the coordinator list is null. CoordinatorOfEndpointWasAdded
        /// then returns false for every row, so this pass yields nothing.
        /// </summary>
        IEnumerable<IOperation> AddUpdateCoordinatorOnEndpointOperations()
        {
            var addedCoordinatorsLines = HasPreviousImport() ? GetFilteredAddedLines(ImportFileType.NetworkNode).Where(NodeByType("S")).ToList() : null;

            var updatedLines =
                currentEndpointsLines.Where(
                    endpoint => CoordinatorOfEndpointWasAdded(addedCoordinatorsLines, endpoint) &&
                        existingNetworkNodesFromUl.Any(identifier => identifier == endpoint["Ident_2"]));

            foreach (var endpoint in updatedLines)
            {
                var endpointId = OperationCache.GetEntityObjectByInnerNetworkIdentifier(endpoint["Ident_2"],
                                                                                        DomainModel.Endpoint);
                // Endpoints that OperationCache cannot resolve are skipped here, rather than
                // created as in the update pass.
                if (endpointId != Guid.Empty)
                {
                    var updateOperation = new OperationBase(DomainModel.Endpoint, OperationMode.Update);
                    updateOperation.OperationData.Add("Id", endpointId);
                    Guid coordinatorId = GetCoordinatorFromNetworkAddress(endpoint["N_Address_8"]);
                    // If the coordinator does not resolve, the operation still goes out, but it
                    // carries only "Id".
                    if (coordinatorId != Guid.Empty)
                    {
                        updateOperation.OperationData.Add("Coordinator", coordinatorId);
                        // "IpAdressesServer" gets the same coordinator Guid as "Coordinator", as
                        // it does in UpdateEndpoint.
                        updateOperation.OperationData.Add("IpAdressesServer", coordinatorId);
                    }
                    yield return updateOperation;
                }
            }
        }

        /// <summary>
        /// True when an added coordinator row has the same 12-character address prefix as the
        /// endpoint. The null-conditional on a null list gives null, and null != null gives false.
        /// </summary>
        bool CoordinatorOfEndpointWasAdded(List<IDictionary<string, string>> addedCoordinatorsLines,
                                            IDictionary<string, string> endpoint)
        {
            return
                addedCoordinatorsLines?.FirstOrDefault(c => GetNetworkAddressWithoutNumberInsideNetwork(endpoint) == GetNetworkAddressWithoutNumberInsideNetwork(c)) !=
                null;
        }

        IEnumerable<IOperation> AddUpdatedEndpointOperations()
        {
            var updatedEndpointsLines = addedEndpointsLines.Where(IsUpdatedEndpoint).ToList();

            foreach (var endpoint in updatedEndpointsLines)
            {
                var getEndpointOperationId = OperationCache.GetEntityObjectByInnerNetworkIdentifier(
                        endpoint["Ident_2"], DomainModel.Endpoint);
                // The deleted row with the same "Ident_2" holds the previous values. Fields that
                // are equal to it are passed as null, so UpdateEndpoint leaves them out.
                IDictionary<string, string> korrektEndpointWithoutConflictNetworksAddress = deletedEndpointsLines.FirstOrDefault(line => line["Ident_2"] == endpoint["Ident_2"]);

                if (getEndpointOperationId != Guid.Empty)
                {
                    if (korrektEndpointWithoutConflictNetworksAddress != null)
                    {
                        // For example, a row with the same "Name" but a new "N_Address_8" produces
                        // an update with "Id" plus only the coordinator fields. If both fields are
                        // equal, the update carries only "Id".
                        yield return
                            UpdateEndpoint(
                                endpoint["Name"] == korrektEndpointWithoutConflictNetworksAddress["Name"] ? null : endpoint["Name"],
                                endpoint["N_Address_8"] == korrektEndpointWithoutConflictNetworksAddress["N_Address_8"] ? null : endpoint["N_Address_8"],
                                getEndpointOperationId);
                    }
                    else
                    {
                        // With no deleted twin, the row matched through ExistsInDB. Both fields
                        // are sent because there are no old values to compare against.
                        yield return
                            UpdateEndpoint(endpoint["Name"], endpoint["N_Address_8"],
                                getEndpointOperationId);
                    }
                }
                else
                {
                    // The row qualifies as an update but has no cached endpoint id, so it falls
                    // back to a create operation.
                    yield return CreateEndpoint(endpoint);
                }
            }
        }

        bool IsUpdatedEndpoint(IDictionary<string, string> a)
        {
            return
                (
                    deletedEndpointsLines.Any(d => d["Ident_2"] == a["Ident_2"]) ||
                    ExistsInDB(a)
                )
                && existingNetworkNodesFromUl.Any(identifier => identifier == a["Ident_2"]);
        }

        IOperation CreateEndpoint(IDictionary<string, string> endpoint)
        {
            var factory = new OperationFactory();

            var name = endpoint["Name"];
            var networkNumber = endpoint["Ident_2"];
            var networkAddress = endpoint["N_Address_8"];

            // Characters 0–3 of "Ident_2" give the network number used to look up the network.
            // Characters 4–7 become "InnerNetworkIdentifier".
            var networkNumberAsInteger = DosNccFieldParser.ConvertToInteger(networkNumber, 0, 4);
            Guid network = OperationCache.GetNetworkByNumber(networkNumberAsInteger);

            var operation = factory.CreateOperation(DomainModel.Endpoint, OperationMode.Create);
            operation.OperationData.Add("Name", name);
            operation.OperationData.Add<int>("InnerNetworkIdentifier",
                DosNccFieldParser.ConvertToInteger(networkNumber, 4, 4));
            operation.OperationData.Add<int>("NumberOnCoordinator",
                DosNccFieldParser.ConvertToInteger(networkAddress, 12, 4));

            // When the coordinator resolves, "Network" is not added. It is set only in the
            // fallback branch below, alongside "CoordinatorNumber".
            Guid coordinatorfromNetworkAddress = GetCoordinatorFromNetworkAddress(networkAddress);

            if (coordinatorfromNetworkAddress != Guid.Empty)
            {
                operation.OperationData.Add("Coordinator", coordinatorfromNetworkAddress);
            }
            else
            {
                //// coordinator does not exist. this means that coordinator number should be mapped to a coordinator operation identifier
                operation.OperationData.Add<int>("CoordinatorNumber",
                    DosNccFieldParser.ConvertToInteger(networkAddress, 8, 4));
                operation.OperationData.Add("Network", network);
            }

            // Registering the create in OperationCache lets later lookups in this import resolve
            // the new endpoint.
            OperationCache.Add(operation);
            return operation;
        }

        /// <summary>
        /// Null or empty arguments are left out of the operation. This is how the caller signals
        /// that a field is unchanged.
        /// </summary>
        IOperation UpdateEndpoint(string name, string networkAddress, Guid getEndpointOperationId)
        {
            var operation = new OperationBase(DomainModel.Endpoint, OperationMode.Update);
            operation.OperationData.Add("Id", getEndpointOperationId);

            if (!string.IsNullOrEmpty(name))
            {
                operation.OperationData.Add("Name", name);
            }

            if (!string.IsNullOrEmpty(networkAddress))
            {
                // Unlike CreateEndpoint, the fallback here adds only "CoordinatorNumber" and never
                // "Network".
                Guid coordinatorfromNetworkAddress = GetCoordinatorFromNetworkAddress(networkAddress);

                if (coordinatorfromNetworkAddress != Guid.Empty)
                {
                    operation.OperationData.Add("Coordinator", coordinatorfromNetworkAddress);
                    operation.OperationData.Add("IpAdressesServer", coordinatorfromNetworkAddress);
                }
                else
                {
                    // coordinator does not exist. this means that coordinator number should be mapped to a coordinator operation identifier
                    operation.OperationData.Add<int>("CoordinatorNumber",
                        DosNccFieldParser.ConvertToInteger(networkAddress, 8, 4));
                }
                // "NumberOnCoordinator" is added in both branches, but only when an address was
                // passed.
                operation.OperationData.Add<int>("NumberOnCoordinator",
                    DosNccFieldParser.ConvertToInteger(networkAddress, 12, 4));
            }
            return operation;
        }
    }
}
