/*
 * Turns the workstation lines of a network-node import delta into workstation create and update
 * operations. The constructor splits the lines into added, deleted and current sets, and collects
 * the identifiers listed in the user-list file. Analyze then runs four generators in a fixed
 * order: the node whose identifier equals NccInnerNetworkIdentifier first, then new workstations,
 * changed workstations, and workstations whose coordinator line was just added. Every create
 * operation also goes into OperationCache, so the order in which Analyze enumerates these lazy
 * sequences is the order in which the operations reach the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    /// <inheritdoc />
    public partial class WorkstationAnalyzer : ImportEntityAnalyzerBase
    {
        /// <summary>
        /// Type "A" lines from the added NetworkNode delta whose Ident_2 is not an endpoint
        /// identifier. The list is built once in the constructor and later compared by Ident_2 with
        /// the deleted lines.
        /// </summary>
        private readonly IEnumerable<IDictionary<string, string>> addedWorkstationsLines;

        /// <summary>
        /// All type "A" lines of the current NetworkNode file, minus endpoint identifiers. Only the
        /// coordinator-change pass reads it, so it also covers lines that did not change.
        /// </summary>
        private readonly List<IDictionary<string, string>> currentWorkstationsLines;

        /// <summary>
        /// Type "A" lines removed by the delta. They serve as the previous state of a node, so an
        /// update can carry only the fields whose values differ.
        /// </summary>
        private readonly IEnumerable<IDictionary<string, string>> deletedWorkstationsLines;

        /// <summary>
        /// Distinct Id_NO values from the current UserList file. A workstation line is only created
        /// or updated when its Ident_2 appears here.
        /// </summary>
        private readonly List<string> existingNetworkNodesFromUl;

        /// <inheritdoc />
        public WorkstationAnalyzer(
            IImportDeltaContainer deltaContainer,
            IImportOperationCache operationCache,
            IEnumerable<ImportErrorDescription> currentErrorData,
            IEnumerable<ImportErrorDescription> previousErrorData)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
            HashSet<string> enpointIdentifiers = GetCurrentEndpointIdentifiers();

            this.addedWorkstationsLines = this.GetFilteredAddedLines(ImportFileType.NetworkNode).Where(NodeByType("A")).Where(x => !enpointIdentifiers.Contains(x["Ident_2"])).ToList();

            // Unlike the other two sets, this filter keeps an endpoint identifier if it is also in
            // workstationToEndpointSet, so such deleted lines stay available as old values.
            this.deletedWorkstationsLines = this.GetFilteredDeletedLines(ImportFileType.NetworkNode).Where(NodeByType("A")).Where(x => !enpointIdentifiers.Except(this.workstationToEndpointSet).Contains(x["Ident_2"])).ToList();

            this.currentWorkstationsLines = this.GetAllLinesForCurrentFile(ImportFileType.NetworkNode).Where(NodeByType("A")).Where(x => !enpointIdentifiers.Contains(x["Ident_2"])).ToList();

            this.existingNetworkNodesFromUl = this.GetAllLinesForCurrentFile(ImportFileType.UserList).Select(str => str["Id_NO"]).Distinct().ToList();
        }

        /// <inheritdoc />
        public override IOperationContainer Analyze()
        {
            OperationContainerBase container = new OperationContainerBase();

            // The node with NccInnerNetworkIdentifier is handled first. The create and update
            // passes below filter that identifier out, so the NCC node cannot produce a second
            // operation.
            container.AddRange(this.AddCreatedOrUpdatedNccOperation());
            container.AddRange(this.AddCreatedWorkstationOperations());
            container.AddRange(this.AddUpdatedWorkstationOperations());
            container.AddRange(this.AddUpdateCoordinatorOnWorkstationOperations());

            return container;
        }

        /// <summary>
        /// A workstation counts as under an added coordinator when some added line has the same
        /// first 12 characters of N_Address_8. The characters from position 12 on, which are read
        /// elsewhere as NumberOnCoordinator, are ignored.
        /// </summary>
        private static bool CoordinatorOfWorkstationWasAdded(List<IDictionary<string, string>> addedCoordinatorsLines, IDictionary<string, string> workstation)
        {
            return addedCoordinatorsLines.FirstOrDefault(c => GetNetworkAddressWithoutNumberInsideNetwork(workstation) == GetNetworkAddressWithoutNumberInsideNetwork(c)) != null;
        }

        private static string GetNetworkAddressWithoutNumberInsideNetwork(IDictionary<string, string> node)
        {
            // Takes the first 12 characters of N_Address_8. An address shorter than 12 characters
            // makes Substring throw ArgumentOutOfRangeException.
            return node["N_Address_8"].Substring(0, 12);
        }

        private IEnumerable<IOperation> AddCreatedOrUpdatedNccOperation()
        {
            // For any one line the two predicates exclude each other: WorkstationWasAdded needs
            // the identifier to be absent from the deleted lines and the database, while
            // NeedToUpdateWorkstation needs it in at least one of them.
            IDictionary<string, string> addedNetworksLine = this.addedWorkstationsLines.FirstOrDefault(WorkstationWasAdded);
            if (addedNetworksLine != null)
            {
                yield return this.CreateWorkstation(addedNetworksLine);
            }

            IDictionary<string, string> newNetworkLine = this.addedWorkstationsLines.FirstOrDefault(NeedToUpdateWorkstation);
            if (newNetworkLine != null)
            {
                Guid workstationId = this.OperationCache.GetEntityObjectByInnerNetworkIdentifier(newNetworkLine["Ident_2"], DomainModel.Workstation);
                if (workstationId != Guid.Empty)
                {
                    // A deleted line with the NCC identifier holds the old values. Without one
                    // there is nothing to compare against, so both name and address are sent.
                    IDictionary<string, string> oldNodeLine =
                        this.deletedWorkstationsLines.FirstOrDefault(NncInThisBD);
                    if (oldNodeLine == null)
                    {
                        yield return
                            this.UpdateWorkstation(
                                 newNetworkLine["Name"],
                                 newNetworkLine["N_Address_8"],
                                 workstationId);
                    }
                    else
                    {
                        // Unchanged fields are passed as null, and UpdateWorkstation skips them.
                        // For example, a node that keeps its name but gets a new address produces
                        // an update with Id, the coordinator fields and NumberOnCoordinator, and
                        // no Name.
                        yield return
                            this.UpdateWorkstation(
                                 newNetworkLine["Name"] != oldNodeLine["Name"]
                                     ? newNetworkLine["Name"]
                                     : null,
                                 newNetworkLine["N_Address_8"] != oldNodeLine["N_Address_8"]
                                     ? newNetworkLine["N_Address_8"]
                                     : null,
                                 workstationId);
                    }
                }
                else
                {
                    // The line was in the delta or the database, but the cache has no workstation
                    // for this identifier, so the node is created instead.
                    yield return this.CreateWorkstation(newNetworkLine);
                }
            }
        }

        /// <summary>
        /// Skips the NCC identifier and the TrustedGateway identifier (Item3), which are handled
        /// elsewhere. A line with an identifier missing from the user list produces no operation
        /// here.
        /// </summary>
        private IEnumerable<IOperation> AddCreatedWorkstationOperations()
        {
            // Новые рабочие станции: строки нет среди удалённых, узла нет в БД, узел есть в файле пользователей.
            // Узел НЦУ и шлюз доверенной сети создаются в AddCreatedOrUpdatedNccOperation и CoordinatorAnalyzer.
            List<IDictionary<string, string>> createdWorkstationsLines = this.addedWorkstationsLines.Where(
                a => !this.deletedWorkstationsLines.Any(d => d["Ident_2"] == a["Ident_2"]) && !this.ExistsInDB(a)
                     && this.existingNetworkNodesFromUl.Contains(a["Ident_2"])
                     && !new[] { this.NccInnerNetworkIdentifier, this.TrustedGateway.Item3 }.Contains(a["Ident_2"])).ToList();

            foreach (IDictionary<string, string> workstation in createdWorkstationsLines)
            {
                yield return this.CreateWorkstation(workstation);
            }
        }

        private IEnumerable<IOperation> AddUpdateCoordinatorOnWorkstationOperations()
        {
            // If there is no previous import, every coordinator line is new and there is no
            // earlier coordinator to change, so no operations are produced.
            if (!this.HasPreviousImport())
            {
                yield break;
            }

            List<IDictionary<string, string>> addedCoordinatorsLines = this.GetFilteredAddedLines(ImportFileType.NetworkNode).Where(NodeByType("S")).ToList();

            IEnumerable<IDictionary<string, string>> workstations = this.currentWorkstationsLines.Where(
                workstation => CoordinatorOfWorkstationWasAdded(addedCoordinatorsLines, workstation) && this.existingNetworkNodesFromUl.Any(identifier => identifier == workstation["Ident_2"]));

            foreach (IDictionary<string, string> workstation in workstations)
            {
                // The id is looked up as DomainModel.Endpoint even though the operation updates
                // DomainModel.Workstation. Workstations without such an entry are skipped.
                Guid id = this.OperationCache.GetEntityObjectByInnerNetworkIdentifier(workstation["Ident_2"], DomainModel.Endpoint);
                if (id == Guid.Empty)
                {
                    continue;
                }

                OperationBase operation = new OperationBase(DomainModel.Workstation, OperationMode.Update);
                operation.OperationData.Add("Id", id);

                Guid newCoordinatorGuid = this.GetCoordinatorFromNetworkAddress(workstation["N_Address_8"]);
                // If no coordinator matches the address, the operation is still returned, carrying
                // only Id.
                if (newCoordinatorGuid != Guid.Empty)
                {
                    operation.OperationData.Add("Coordinator", newCoordinatorGuid);
                    operation.OperationData.Add("IpAdressesServer", newCoordinatorGuid);
                }

                yield return operation;
            }
        }

        /// <summary>
        /// The filter is the opposite of AddCreatedWorkstationOperations: a line qualifies if it
        /// also appears among the deleted lines or exists in the database, and it must still be in
        /// the user list.
        /// </summary>
        private IEnumerable<IOperation> AddUpdatedWorkstationOperations()
        {
            // изменяются записи, параметры которых, по-презнаку Ident_2, присутствуют в предыдущем дельта файле, или существуют в БД
            IEnumerable<IDictionary<string, string>> addedWorkstations =
                this.addedWorkstationsLines.Where(
                    a => (this.deletedWorkstationsLines.Any(d => d["Ident_2"] == a["Ident_2"]) || this.ExistsInDB(a)) && this.existingNetworkNodesFromUl.Any(identifier => identifier == a["Ident_2"]));

            IEnumerable<IDictionary<string, string>> workstationsLines =
                addedWorkstations.Where(item => !new[] { this.NccInnerNetworkIdentifier, this.TrustedGateway.Item3 }.Contains(item["Ident_2"]));

            foreach (IDictionary<string, string> workstation in workstationsLines)
            {
                Guid networkNodeId = this.OperationCache.GetEntityObjectByInnerNetworkIdentifier(workstation["Ident_2"], DomainModel.Workstation);
                IDictionary<string, string> oldWorkstationLine =
                    this.deletedWorkstationsLines.FirstOrDefault(line => line["Ident_2"] == workstation["Ident_2"]);
                // If the cache has no workstation for this identifier, the line is created
                // instead, even though it passed the update filter.
                if (networkNodeId != Guid.Empty)
                {
                    if (oldWorkstationLine == null)
                    {
                        yield return this.UpdateWorkstation(workstation["Name"], workstation["N_Address_8"], networkNodeId);
                    }
                    else
                    {
                        // As with the NCC node, only fields that differ from the deleted line are
                        // set. Identical name and address give an operation with just Id.
                        yield return
                            this.UpdateWorkstation(
                                 workstation["Name"] != oldWorkstationLine["Name"]
                                     ? workstation["Name"]
                                     : null,
                                 workstation["N_Address_8"] != oldWorkstationLine["N_Address_8"]
                                     ? workstation["N_Address_8"]
                                     : null,
                                 networkNodeId);
                    }
                }
                else
                {
                    yield return this.CreateWorkstation(workstation);
                }
            }
        }

        /// <summary>
        /// Builds a create operation from three columns. Ident_2 is read with arguments (0, 4) for
        /// the network number and (4, 4) for InnerNetworkIdentifier. N_Address_8 is read with (12,
        /// 4) for NumberOnCoordinator and (8, 4) for CoordinatorNumber.
        /// </summary>
        private IOperation CreateWorkstation(IDictionary<string, string> workstation)
        {
            OperationFactory factory = new OperationFactory();

            string name = workstation["Name"];
            string innerNetworkId = workstation["Ident_2"];
            string nAddress8 = workstation["N_Address_8"];

            int innerNetworkNumber = DosNccFieldParser.ConvertToInteger(innerNetworkId, 0, 4);
            // The network is resolved for every line, but it is only written into the operation
            // when no coordinator is found.
            Guid targetNetworkGuid = this.OperationCache.GetNetworkByNumber(innerNetworkNumber);

            OperationBase createEntityOperation = factory.CreateOperation(DomainModel.Workstation, OperationMode.Create);

            createEntityOperation.OperationData.Add("Name", name);
            createEntityOperation.OperationData.Add("InnerNetworkIdentifier", DosNccFieldParser.ConvertToInteger(innerNetworkId, 4, 4));
            createEntityOperation.OperationData.Add("NumberOnCoordinator", DosNccFieldParser.ConvertToInteger(nAddress8, 12, 4));

            // Если узел находится в той же сети, что и dos-ncc, то указывается непосредственно Coordinator.
            Guid coordinatorId = GetCoordinatorFromNetworkAddress(nAddress8);
            // A known coordinator is referenced directly. Otherwise the coordinator is given by
            // number together with its network, so it can be resolved later.
            if (coordinatorId != Guid.Empty)
            {
                createEntityOperation.OperationData.Add("Coordinator", coordinatorId);
            }
            else
            {
                createEntityOperation.OperationData.Add("CoordinatorNumber", DosNccFieldParser.ConvertToInteger(nAddress8, 8, 4));
                createEntityOperation.OperationData.Add("Network", targetNetworkGuid);
            }

            // Registering the operation in the cache lets later lookups by inner network
            // identifier see the workstation before it is stored.
            this.OperationCache.Add(createEntityOperation);

            return createEntityOperation;
        }

        /// <summary>
        /// A null or empty name or address means "no change" and adds nothing to the operation.
        /// Unlike CreateWorkstation, no Network entry is ever written here.
        /// </summary>
        private IOperation UpdateWorkstation(string name, string networkAddress, Guid getWorkstationOperationId)
        {
            OperationBase updateWorkstation = new OperationBase(DomainModel.Workstation, OperationMode.Update);
            updateWorkstation.OperationData.Add("Id", getWorkstationOperationId);

            if (!string.IsNullOrEmpty(name))
            {
                updateWorkstation.OperationData.Add("Name", name);
            }

            if (!string.IsNullOrEmpty(networkAddress))
            {
                // IpAdressesServer gets the same Guid as Coordinator. When no coordinator is
                // found, only CoordinatorNumber is sent.
                Guid coordinatorId = GetCoordinatorFromNetworkAddress(networkAddress);
                if (coordinatorId != Guid.Empty)
                {
                    updateWorkstation.OperationData.Add("Coordinator", coordinatorId);
                    updateWorkstation.OperationData.Add("IpAdressesServer", coordinatorId);
                }
                else
                {
                    updateWorkstation.OperationData.Add("CoordinatorNumber", DosNccFieldParser.ConvertToInteger(networkAddress, 8, 4));
                }

                // NumberOnCoordinator is written whenever an address is given, whether or not a
                // coordinator was found.
                updateWorkstation.OperationData.Add("NumberOnCoordinator", DosNccFieldParser.ConvertToInteger(networkAddress, 12, 4));
            }

            return updateWorkstation;
        }

        /// <summary>
        /// True only for the NCC node when its identifier is neither among the deleted lines nor in
        /// the database.
        /// </summary>
        private bool WorkstationWasAdded(IDictionary<string, string> a)
        {
            return !this.deletedWorkstationsLines.Any(d => d["Ident_2"] == a["Ident_2"])
                   && this.NccInnerNetworkIdentifier == a["Ident_2"]
                   && !this.ExistsInDB(a);
        }

        /// <summary>
        /// True only for the NCC node when its identifier is already known from the deleted lines
        /// or the database.
        /// </summary>
        private bool NeedToUpdateWorkstation(IDictionary<string, string> a)
        {
            return (this.deletedWorkstationsLines.Any(d => d["Ident_2"] == a["Ident_2"])
                    || this.ExistsInDB(a))
                   && this.NccInnerNetworkIdentifier == a["Ident_2"];
        }

        /// <summary>
        /// Matches only on Ident_2, so the first deleted line with the NCC identifier is used as
        /// the old values.
        /// </summary>
        private bool NncInThisBD(IDictionary<string, string> line)
        {
            return line["Ident_2"] == this.NccInnerNetworkIdentifier;
        }
    }
}
