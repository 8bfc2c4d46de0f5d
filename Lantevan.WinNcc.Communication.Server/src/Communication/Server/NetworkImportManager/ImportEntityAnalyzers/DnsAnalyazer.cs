/*
 * Turns the DNS rows that were added and deleted in an import delta into DnsServer operations.
 * Rows are keyed by their network node id and applied task code. A key found among both added and
 * deleted rows becomes an Update built from the added row. Any other added row becomes a Create,
 * and any other deleted row becomes a Delete. All three paths resolve their ids through the shared
 * operation cache in CreateOperation, and rows whose ids do not resolve yield no operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    public class DnsAnalyazer : ImportEntityAnalyzerBase
    {
        /// <summary>
        /// Key pairing a row's node id with its raw task-code string; Intersect and Contains use
        /// the default struct equality, so two rows match only when both strings are equal.
        /// </summary>
        private struct Server
        {
            public Server(string networkNodeId, string appliedTaskCode)
                : this()
            {
                this.NetworkNodeId = networkNodeId;
                this.AppliedTaskCode = appliedTaskCode;
            }

            public string NetworkNodeId { get; set; }

            public string AppliedTaskCode { get; set; }
        }

        /// <summary>
        /// Column names read from each imported DNS row dictionary.
        /// </summary>
        private const string NetworkNodeIdKey = "Id_NO";
        private const string ParametersKey = "App_param";
        private const string AppliedTaskCodeKey = "Id_App";

        public DnsAnalyazer(
            IImportDeltaContainer deltaContainer,
            IImportOperationCache operationCache,
            IEnumerable<ImportErrorDescription> currentErrorData,
            IEnumerable<ImportErrorDescription> previousErrorData)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
        }

        /// <summary>
        /// Update operations are added first, then Create, then Delete; all three share the same
        /// computed set of modified keys.
        /// </summary>
        public override IOperationContainer Analyze()
        {
            OperationContainerBase container = new OperationContainerBase();

            IEnumerable<IDictionary<string, string>> addedLines = GetFilteredAddedLines(ImportFileType.DNS);
            IEnumerable<IDictionary<string, string>> deletedLines = GetFilteredDeletedLines(ImportFileType.DNS);

            // Materialized once so the Intersect is not re-run for every Contains check in the
            // three builders below.
            List<Server> modifiedNetworkNodeKeys = new List<Server>(this.FindModifiedNetworkNodes(addedLines, deletedLines));

            container.AddRange(this.GetModifiedOperations(addedLines, modifiedNetworkNodeKeys));
            container.AddRange(this.GetCreateOperations(addedLines, modifiedNetworkNodeKeys));
            container.AddRange(this.GetDeleteOperations(deletedLines, modifiedNetworkNodeKeys));

            return container;
        }

        private IEnumerable<Server> FindModifiedNetworkNodes(
            IEnumerable<IDictionary<string, string>> addedLines, IEnumerable<IDictionary<string, string>> deletedLines)
        {
            IEnumerable<Server> intersect = addedLines
                .Select(x => this.CreateServer(x)).Intersect(deletedLines.Select(x => this.CreateServer(x)));
            return intersect;
        }

        private Server CreateServer(IDictionary<string, string> line)
        {
            // Both columns must be present: the IDictionary indexer throws KeyNotFoundException
            // for a missing key.
            return new Server(line[NetworkNodeIdKey], line[AppliedTaskCodeKey]);
        }

        private OperationContainerBase GetModifiedOperations(
            IEnumerable<IDictionary<string, string>> addedLines, List<Server> modifiedNetworkNodes)
        {
            OperationContainerBase container = new OperationContainerBase();

            // Every added row whose key is modified is kept, so two added rows with the same key
            // produce two Update operations.
            IEnumerable<IDictionary<string, string>> filteredAddedLines =
                addedLines.Where(x => modifiedNetworkNodes.Contains(CreateServer(x)));

            foreach (IDictionary<string, string> line in filteredAddedLines)
            {
                int intAppliedTaskCode = DosNccFieldParser.ConvertToInteger(line[AppliedTaskCodeKey], true);
                IOperation operation = this.CreateOperation(intAppliedTaskCode, line[NetworkNodeIdKey], OperationMode.Update);
                if (operation != null)
                {
                    // The update carries the added row's parameters, which are the new values
                    // replacing the deleted row.
                    operation.OperationData.Add("IpAddresses", line[ParametersKey]);
                    container.Add(operation);
                }
            }

            return container;
        }

        /// <summary>
        /// Builds a DnsServer operation linked to the cached applied-task and network-node
        /// operation ids, or returns null when either id is unknown.
        /// </summary>
        private IOperation CreateOperation(int taskCode, string networkNodeIdentifier, OperationMode operationMode)
        {
            Guid appliedTaskOperationId = this.OperationCache.GetAppliedTaskOperationId(taskCode);
            Guid networkNodeOperationId = this.OperationCache.GetEntityObjectByInnerNetworkIdentifier(
                networkNodeIdentifier, DomainModel.NetworkNode);

            // Callers skip a null result, so a row referencing an unknown task or node is dropped
            // without an error.
            if (appliedTaskOperationId == Guid.Empty || networkNodeOperationId == Guid.Empty)
            {
                return null;
            }

            OperationBase operation = OperationFactory.CreateOperation(DomainModel.DnsServer, operationMode);

            operation.OperationData.Add("AppliedTask", appliedTaskOperationId);
            operation.OperationData.Add("NetworkNode", networkNodeOperationId);
            operation.IsMandatory = true;

            return operation;
        }

        private IEnumerable<IOperation> GetCreateOperations(
            IEnumerable<IDictionary<string, string>> addedLines, List<Server> modifiedNetworkNodes)
        {
            OperationContainerBase container = new OperationContainerBase();

            // Added rows whose key has no deleted counterpart are new servers.
            IEnumerable<IDictionary<string, string>> filteredAddedLines =
                addedLines.Where(x => !modifiedNetworkNodes.Contains(this.CreateServer(x)));

            foreach (IDictionary<string, string> line in filteredAddedLines)
            {
                int intAppliedTaskCode = DosNccFieldParser.ConvertToInteger(line[AppliedTaskCodeKey], true);
                IOperation operation = this.CreateOperation(intAppliedTaskCode, line[NetworkNodeIdKey], OperationMode.Create);
                if (operation != null)
                {
                    operation.OperationData.Add("IpAddresses", line[ParametersKey]);
                    container.Add(operation);
                }
            }

            return container;
        }

        private IEnumerable<IOperation> GetDeleteOperations(
            IEnumerable<IDictionary<string, string>> deletedLines, List<Server> modifiedNetworkNodes)
        {
            OperationContainerBase container = new OperationContainerBase();
            // Deleted rows whose key was re-added are already covered by an Update and must not
            // also be deleted.
            IEnumerable<IDictionary<string, string>> filteredAddedLines =
                deletedLines.Where(x => !modifiedNetworkNodes.Contains(this.CreateServer(x)));

            foreach (IDictionary<string, string> line in filteredAddedLines)
            {
                int intAppliedTaskCode = DosNccFieldParser.ConvertToInteger(line[AppliedTaskCodeKey], true);
                IOperation operation = this.CreateOperation(intAppliedTaskCode, line[NetworkNodeIdKey], OperationMode.Delete);
                if (operation != null)
                {
                    // Delete operations identify the server only by task and node, so no
                    // IpAddresses entry is added.
                    container.Add(operation);
                }
            }

            return container;
        }
    }
}
