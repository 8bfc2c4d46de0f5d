/*
 * Turns added and removed NodeGrp lines into create or delete associations between network nodes
 * and network groups. Only lines whose TypElement is "A" are used. Both the group and element
 * identifiers are resolved to entity Guids through OperationCache, and one association operation
 * is yielded per element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    public class NetworkNodeNetworkGroupRegistrationAnalyzer : ImportEntityAnalyzerBase
    {
        public NetworkNodeNetworkGroupRegistrationAnalyzer(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache, IEnumerable<ImportErrorDescription> currentErrorData, IEnumerable<ImportErrorDescription> previousErrorData)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
        }

        /// <summary>
        /// Добавляет операции добавления элементов в группы
        /// </summary>
        public override IOperationContainer Analyze()
        {
            var result = new OperationContainerBase();
            var filteredAddedLines = GetFilteredAddedLines(ImportFileType.NodeGrp);
            var filteredDeletedLines = GetFilteredDeletedLines(ImportFileType.NodeGrp);
            // Creations are added before deletions. CreateOperationsForDelta is a lazy iterator,
            // so its cache lookups run only when AddRange enumerates it.
            result.AddRange(CreateOperationsForDelta(filteredAddedLines, OperationMode.CreateAssociation));
            result.AddRange(CreateOperationsForDelta(filteredDeletedLines, OperationMode.DeleteAssociation));

            return result;
        }

        private IEnumerable<IOperation> CreateOperationsForDelta(IEnumerable<IDictionary<string, string>> delta, OperationMode operationMode)
        {
            // Lines are grouped by IdGroup so each group Guid is looked up once. For example,
            // lines (G1, N1), (G1, N2) and (G2, N3) give two groups, two group lookups and three
            // operations.
            foreach (var groupItems in from i in delta where i["TypElement"] == "A" select new { GroupIdentifier = i["IdGroup"], ObjectIdentifier = i["IdElement"] } into item group item by item.GroupIdentifier)
            {
                Guid guidGroup = OperationCache.GetEntityObjectByInnerNetworkIdentifier(groupItems.Key, Contracts.DomainModel.NetworkGroup);
                // Lookup results, including Guid.Empty, are passed to GetOperation without a
                // check.
                foreach (var networkNode in (from i in groupItems select OperationCache.GetEntityObjectByInnerNetworkIdentifier(i.ObjectIdentifier, Contracts.DomainModel.NetworkNode)))
                {
                    yield return GetOperation(guidGroup, networkNode, operationMode);
                }
            }
        }

        /// <summary>
        /// Builds the same payload for creation and deletion; only operationMode differs.
        /// </summary>
        private IOperation GetOperation(Guid group, Guid node, OperationMode operationMode)
        {
            //note: доменая суть не важна
            var result = new OperationBase(0, operationMode);
            // FirstObject is the node and SecondObject is the group. This order must match
            // AssociationType.NetworkNodeWithNetworkGroup.
            result.OperationData.Add("AssociationType", (int)Contracts.AssociationType.NetworkNodeWithNetworkGroup);
            result.OperationData.Add("FirstObject", node);
            result.OperationData.Add("SecondObject", group);
            return result;
        }
    }
}
