/*
 * Builds delete operations for network nodes that were in the previous BanClir import but are no
 * longer in the current one. It also deletes the previous trusted gateway entry when the gateway's
 * identifier has changed, and deletes every entry of workstationToEndpointSet. Each identifier is
 * resolved through OperationCache to a NetworkNode entity. Identifiers with no entity are dropped.
 * The resulting operations are registered back into OperationCache before they are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Directories;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    public class NetworkNodeAnalyzer : ImportEntityAnalyzerBase
    {
        public NetworkNodeAnalyzer(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache, IEnumerable<ImportErrorDescription> currentErrorData, IEnumerable<ImportErrorDescription> previousErrorData)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
        }

        /// <summary>
        /// Анализирует устаревшие объекты (те, записейо которых нет в текущем состоянии).
        /// </summary>
        public override IOperationContainer Analyze()
        {
            var result = new OperationContainerBase();
            // The container holds only deletions; this analyzer produces no create or update
            // operations.
            result.AddRange(AddDeletedNetworkNodeOperations());
            return result;
        }

        /// <summary>
        /// Добавляет операции на удаление устаревших объектов СУ.
        /// </summary>
        private IEnumerable<IOperation> AddDeletedNetworkNodeOperations()
        {
            // This is a List, not a set, so the gateway identifier can be appended to it below
            // after a Contains check.
            var trustedInnerNetworkIdentifiersPrevious = GetAllLinesForPreviousFile(ImportFileType.BanClir).Select(str => str["Id_NO"]).Distinct().ToList();

            var existingNetworkObjectIdentifiers = new HashSet<string>(GetAllLinesForCurrentFile(ImportFileType.BanClir).Select(str => str["Id_NO"]).Distinct());

            // PreviousTrustedGateway may be null and is checked, but TrustedGateway is
            // dereferenced unguarded here and in the filter below, so it must be set.
            if (PreviousTrustedGateway != null && PreviousTrustedGateway.Item3 != TrustedGateway.Item3)
            {
                //в случае, если кц изменил свое имя на СУ, то необходимо удалить данный объект, т.к. он более не является
                //описанием СУ, а является описанием локального компьютера, то есть сам КЦ
                if (!trustedInnerNetworkIdentifiersPrevious.Contains(PreviousTrustedGateway.Item3))
                {
                    trustedInnerNetworkIdentifiersPrevious.Add(PreviousTrustedGateway.Item3);
                }
            }

            // Candidates must be absent from the current file and must not be the NCC's own
            // identifier or the current gateway. Entries of workstationToEndpointSet are
            // concatenated after these filters, so they are never filtered out and can repeat an
            // identifier already in the list.
            var trustedInnerNetworkIdentifiersToDelete = trustedInnerNetworkIdentifiersPrevious
                .Where(previous => !existingNetworkObjectIdentifiers.Contains(previous))
                .Where(item => !(new string[] { NccInnerNetworkIdentifier, TrustedGateway.Item3 }).Contains(item))
                .Concat(workstationToEndpointSet).ToList();

            // ToList forces each DeleteNetworkNodeOperation call to run once, before the
            // operations are cached. Null results for unknown identifiers are removed.
            var result = trustedInnerNetworkIdentifiersToDelete.Select(DeleteNetworkNodeOperation)
                .Where(item => item != null).ToList();

            foreach (var operation in result)
            {
                OperationCache.Add(operation);
            }

            return result;
        }

        /// <summary>
        /// Создает операцию на удаление устаревшей связи
        /// </summary>
        /// <param name="innerNetworkIdentifier">Внутренний идентификатор связи, для которого нужно создать операцию на удаление</param>
        private IOperation DeleteNetworkNodeOperation(string innerNetworkIdentifier)
        {
            // Guid.Empty means the cache has no NetworkNode for this identifier, so no operation
            // is made.
            var resultId = OperationCache.GetEntityObjectByInnerNetworkIdentifier(innerNetworkIdentifier, Contracts.DomainModel.NetworkNode);
            if (resultId == Guid.Empty)
            {
                return null;
            }

            var operation = OperationFactory.CreateOperation(Contracts.DomainModel.NetworkNode, OperationMode.Delete);
            operation.OperationData.Add("Id", resultId);

            // Identifiers from workstationToEndpointSet return early and never get the firewall,
            // DNS or WINS flags below.
            if (workstationToEndpointSet.Contains(innerNetworkIdentifier))
                return operation;

            // The firewall, DNS and WINS checks are independent, so one operation can carry any
            // combination of these keys. Each key is added with an empty-string value.
            if (OperationCache.IsNetworkNodeUsedInFirewallSettings(innerNetworkIdentifier))
            {
                operation.OperationData.Add(OperationProperties.DeleteFirewallSettings, string.Empty);
            }

            if (OperationCache.IsNetworkNodeUsedAsDnsServer(innerNetworkIdentifier))
            {
                operation.OperationData.Add(OperationProperties.DnsServerDeleted, string.Empty);
            }

            if (OperationCache.IsNetworkNodeUsedAsWinsServer(innerNetworkIdentifier))
            {
                operation.OperationData.Add(OperationProperties.WinsServerDeleted, string.Empty);
            }

            return operation;
        }
    }
}
