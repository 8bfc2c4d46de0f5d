/*
 * Turns a tunnel IP range template section into operations for each network node. For every node
 * it emits a retrieve operation, then one update operation whose Id entry is that retrieve
 * operation's Id, which ties the update to the node the retrieve fetched. The update carries the
 * section's ranges as strings under the Tunnels key. It also carries a flag marking it as template
 * data and one saying whether to merge with existing tunnels.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Extensions;

namespace Lantevan.WinNcc.Workflow.Templates
{
    public class TunnelIpRangeTemplateSectionConverter : TemplateSectionConverter
    {
        public TunnelIpRangeTemplateSectionConverter(TemplateSection section, 
            IEntityRepository repository) : base(section, repository)
        {
        }

        /// <summary>
        /// Lazily yields the retrieve operation for each node first and then its dependent update,
        /// so consumers see each retrieve before the update that refers to it.
        /// </summary>
        public override IEnumerable<IOperation> GetOperations(IEnumerable<NetworkNode> networkNodes)
        {
            foreach (var node in networkNodes)
            {
                var retrieveCoordinatorOperation = CreateRetrieveOperation(node.Id, node.GetDomainModel());
                var operations = CreateAddingTunnelIpRangesOperations(node.GetDomainModel(), retrieveCoordinatorOperation);

                yield return retrieveCoordinatorOperation;
                foreach (var op in operations)
                    yield return op;
            }
        }

        private IEnumerable<OperationBase> CreateAddingTunnelIpRangesOperations(DomainModel nodeType, OperationBase retrieveCoordinatorOperation)
        {
            var tunnelIpRangeData = GetTunnelIpRangesData();
            // Both branches yield exactly one update; with no ranges, the Tunnels entry holds an
            // empty sequence rather than being absent.
            if (!tunnelIpRangeData.Any())
            {
                yield return CreateOperationForUpdateTunnels(nodeType, retrieveCoordinatorOperation, Enumerable.Empty<string>());
                yield break;
            }
            yield return CreateOperationForUpdateTunnels(nodeType, retrieveCoordinatorOperation, tunnelIpRangeData.ToList());
        }

        private OperationBase CreateOperationForUpdateTunnels(DomainModel nodeType, OperationBase retrieveCoordinatorOperation,
            IEnumerable<string> tunnelIpRangeData)
        {
            var operation = new OperationBase(nodeType, OperationMode.Update, null);

            operation.OperationData.Add("Id", retrieveCoordinatorOperation.Id);

            // Merging is the inverse of RemoveOldData: when the section asks to drop old data,
            // MergingFlag is false.
            operation.OperationData.Add("MergingFlag", !this.Section.RemoveOldData);

            operation.OperationData.Add("IsTemplate", true);

            operation.OperationData.Add(OperationProperties.Tunnels, tunnelIpRangeData);

            return operation;

        }

        private IEnumerable<string> GetTunnelIpRangesData()
        {
            var section = (TunnelIPRangeSection)(object)Section;
            foreach (TunnelIpRangeElement element in section.TunnelIpRangeElements)
                if (string.IsNullOrEmpty(element.RightIp))
                    yield return string.Format("S:{0}", element.LeftIp);
                else                
                    yield return string.Format("S:{0}-{1}", element.LeftIp, element.RightIp);
        }
    }
}
