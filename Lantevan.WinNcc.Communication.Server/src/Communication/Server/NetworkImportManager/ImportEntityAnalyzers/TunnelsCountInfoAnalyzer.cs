/*
 * Sets the TunnelsCount of trusted coordinator and endpoint nodes from the tunnel import file. For
 * each added tunnel line, it finds the node's retrieve operation in OperationCache, checks its
 * domain type, and emits an update with the parsed count. It then resets TunnelsCount to zero for
 * cached nodes that still have tunnels and are still in the current NetworkNode file but are no
 * longer in the tunnel file. Every emitted operation is also added to OperationCache.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Communication.Server.NetworkImportManager.DbStateChache;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;
using System;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    /// <summary>
    /// Анализатор файла  Reestr_S1203 для информации о количестве туннелей на СУ
    /// </summary>
    public class TunnelsCountInfoAnalyzer : ImportEntityAnalyzerBase
    {
        /// <summary>
        /// Количество туннелей на СУ
        /// </summary>
        private static readonly string countKey = "Count";

        /// <summary>
        /// Идентификатор СУ
        /// </summary>
        private static readonly string nodeIdentifierKey = "Id_NO";

        /// <summary>
        /// Тип СУ
        /// </summary>
        private static readonly string nodeTypeKey = "Type_NO";

        /// <summary>
        /// перечисление, определяющее тип узла, для которого устанавливается информация о туннелях
        /// </summary>
        private enum NodeTuneObjectType
        {
            /// <summary>
            /// The Type_NO column is parsed to these numeric values: 0 for a coordinator, 1 for an
            /// endpoint.
            /// </summary>
            Coordinator = 0,
            Endpoint = 1
        }

        public TunnelsCountInfoAnalyzer(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache, IEnumerable<ImportErrorDescription> currentErrorData, IEnumerable<ImportErrorDescription> previousErrorData) : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
        }

        public override IOperationContainer Analyze()
        {
            OperationContainerBase operationContainer = new OperationContainerBase();
            // Updates are created before resets. Nodes listed in the current tunnel file are
            // excluded from resets.
            operationContainer.AddRange(CreateTunnelUpdateOperations());
            operationContainer.AddRange(CreateTunnelResetOperations());
            return operationContainer;
        }

        /// <summary>
        /// Создает контейнер операции для установки количества туннелей на узлы
        /// </summary>
        /// <param name="innerNetworkIdentifier">Внутренний идентификатор связи, к которому принадлежит узел</param>
        /// <param name="nodeType">тип узла</param>
        private IOperation CreateCoordinatorsTunnelsUpdateOperation(string innerNetworkIdentifier, NodeTuneObjectType nodeType, int tunnelsCount)
        {
            // A null result has already been logged by the lookup.
            IOperation retrieveOperation = GetRetrieveNodeOperationByInnerNetworkIdentifier(innerNetworkIdentifier);
            if (retrieveOperation == null)
            {
                return null;
            }

            // Rejects only domain types other than Coordinator and Endpoint. A mismatch with the
            // file's type flag is logged as a warning, and the update still proceeds.
            if (!ValidateNodeType(nodeType, retrieveOperation))
            {
                return null;
            }

            // The update uses the cached domain type, not the type flag from the file.
            var operation = OperationFactory.CreateOperation(retrieveOperation.ObjectType, OperationMode.Update);
            operation.OperationData.Add("Id", retrieveOperation.Id);
            operation.OperationData.Add("TunnelsCount", tunnelsCount);
            return operation;
        }

        /// <summary>
        /// Создает сброс количества туннелей у СУ, находящихся в БД и не прднаденжащих текущему состоянию файла Reestr_S1203
        /// </summary>
        private List<IOperation> CreateTunnelResetOperations()
        {
            var result = new List<IOperation>();
            // The Ident_2 column of the current NetworkNode file is the set of nodes still
            // present. Only these nodes are reset.
            var trustedInnerNetworkIdentifiersCurrent = new HashSet<string>(GetAllLinesForCurrentFile(ImportFileType.NetworkNode).Select(str => str["Ident_2"]));
            // This is a List, so each Contains check below is a linear scan.
            var nodeIdentifiersInFile = GetAllLinesForCurrentFile(ImportFileType.Tunnel).Select(x => x[nodeIdentifierKey]).ToList();
            // Example: a cached node "X" has TunnelCount 3, appears in NetworkNode Ident_2, and is
            // absent from the tunnel file's Id_NO values, so it gets an update with TunnelsCount
            // 0.
            var coordinatorsWithTunnels = GetCurrentCoordinatorsAndEndpointsThatHaveTunnels()
                .Where(x => !nodeIdentifiersInFile.Contains(x.InnerNetworkIdentifierString))
                .Where(x => trustedInnerNetworkIdentifiersCurrent.Contains(x.InnerNetworkIdentifierString))
                .ToList();

            foreach (var coordinatorsWithTunnel in coordinatorsWithTunnels)
            {
                var id = OperationCache.GetRetrieveOperationForNetworkNode(coordinatorsWithTunnel);
                var retreiveOperation = OperationCache.GetOperationById(id);
                // A missing retrieve operation is skipped silently here, unlike the update path,
                // which logs it.
                if (retreiveOperation != null)
                {
                    var operation = OperationFactory.CreateOperation(retreiveOperation.ObjectType, OperationMode.Update);
                    operation.OperationData.Add("Id", retreiveOperation.Id);
                    operation.OperationData.Add("TunnelsCount", 0);
                    OperationCache.Add(operation);
                    result.Add(operation);
                }
            }

            return result;
        }

        /// <summary>
        /// Создает операцию для установки количества туннелей на каждый узел, который входит в состав СУ
        /// </summary>
        private List<IOperation> CreateTunnelUpdateOperations()
        {
            var operations = new List<IOperation>();

            // Only added lines are processed, so unchanged lines produce no update.
            foreach (var line in GetFilteredAddedLines(ImportFileType.Tunnel))
            {
                int tunnelsCount;
                // A non-numeric Count logs a generic error and skips the line.
                if (int.TryParse(line[countKey], out tunnelsCount))
                {
                    // int.Parse throws on a non-numeric Type_NO. Any integer casts to the enum,
                    // and values other than 0 and 1 match neither type, so they lead only to the
                    // mismatch warning.
                    NodeTuneObjectType nodeType = (NodeTuneObjectType)int.Parse(line[nodeTypeKey]);
                    var operation = CreateCoordinatorsTunnelsUpdateOperation(line[nodeIdentifierKey], nodeType, tunnelsCount);
                    // Null means the node was not found or its domain type was not a coordinator
                    // or endpoint; both cases are already logged.
                    if (operation != null)
                    {
                        OperationCache.Add(operation);
                        operations.Add(operation);
                    }
                }
                else
                {
                    WinNccLogger.WriteError(Resources.FailedToGetNumberOfTunnels, "Import");
                }
            }

            return operations;
        }

        private List<NodeDbCacheObject> GetCurrentCoordinatorsAndEndpointsThatHaveTunnels()
        {
            // Nodes whose TunnelCount is already zero are excluded, so a reset is never emitted
            // for them.
            return OperationCache.GetTrustedCoordinatorsAndEndpoints().Where(x => x.TunnelCount > 0).ToList();
        }

        /// <summary>
        /// Получает операцию по внутреннему сетевому идентификатору узла
        /// </summary>
        private IOperation GetRetrieveNodeOperationByInnerNetworkIdentifier(string innerNetworkIdentifier)
        {
            // Two-step lookup: first the entity Guid, then the cached retrieve operation for that
            // Guid. A failure at either step is logged with the same message.
            var operationId = OperationCache.GetEntityObjectByInnerNetworkIdentifier(innerNetworkIdentifier, Contracts.DomainModel.NetworkNode);
            if (operationId == Guid.Empty)
            {
                WriteEmptyOperationError(innerNetworkIdentifier);
                return null;
            }

            var operation = OperationCache.GetOperationById(operationId);
            // The null operation is still returned, and the caller treats it as not found.
            if (operation == null)
            {
                WriteEmptyOperationError(innerNetworkIdentifier);
            }

            return operation;
        }

        private bool IsCoordinator(IOperation operation, NodeTuneObjectType nodeType)
        {
            // True only when the cached domain type and the file flag agree; IsEndpoint applies
            // the same rule to endpoints.
            return operation.ObjectType == Contracts.DomainModel.Coordinator && nodeType == NodeTuneObjectType.Coordinator;
        }

        private bool IsEndpoint(IOperation operation, NodeTuneObjectType nodeType)
        {
            return operation.ObjectType == Contracts.DomainModel.Endpoint && nodeType == NodeTuneObjectType.Endpoint;
        }

        private bool ValidateNodeType(NodeTuneObjectType nodeType, IOperation operation)
        {
            // A domain type other than Coordinator or Endpoint is the only case that makes this
            // method return false.
            if (operation.ObjectType != Contracts.DomainModel.Coordinator && operation.ObjectType != Contracts.DomainModel.Endpoint)
            {
                WriteUnexpectedOperationObjectTypeError(operation);
                return false;
            }

            // If both checks are false, the file flag disagrees with the cached type. This is
            // reported only as a warning.
            if (!IsCoordinator(operation, nodeType) && !IsEndpoint(operation, nodeType))
            {
                WriteUnexpectedContentObjectTypeWarning(operation, nodeType);
            }

            return true;
        }

        private void WriteEmptyOperationError(string innerNetwokIdentifier)
        {
            string message = string.Format("Не удалось найти операцию для СУ с идентификатором {0}, для которого указаны туннели.", innerNetwokIdentifier);
            WinNccLogger.WriteError(message, "Import");
        }

        private void WriteUnexpectedContentObjectTypeWarning(IOperation operation, NodeTuneObjectType nodeType)
        {
            string message = string.Format("Неожидаемый тип объекта в содержимом файла. Доменный тип СУ: {0}, признак из файла: {1}", operation.ObjectType, nodeType);
            WinNccLogger.WriteWarning(message, "Import");
        }

        private void WriteUnexpectedOperationObjectTypeError(IOperation operation)
        {
            string message = string.Format("Неожидаемый тип объекта в операции {0}", operation.ObjectType);
            WinNccLogger.WriteError(message, "Import");
        }
    }
}
