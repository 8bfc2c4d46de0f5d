/*
 * Replaces a network node's DNS server list and sets its DNS resolving mode. Nested operations
 * under "DnsServer" are mapped to DnsAddress entities through the cache and repository, and
 * duplicates are removed before they are stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Entities;
using Lantevan.WinNcc.Edm.NHibernate;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    /// Исполнитель операции на обновление DNS серверов в сетевом узле.
    /// </summary>
    [OperationExecutor(
        ObjectType = DomainModel.DnsServer,
        OperationMode = OperationMode.Update,
        Tag = "DnsServers")]
    public class UpdateDnsServerOperationExecutor : OperationExecutorBase
    {
        /// <inheritdoc />
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache,
            IEntityRepository repository)
        {
            // This runs before the try, so a failure resolving the node propagates without an
            // error message. Inside the try, networkNode is available for the message.
            NetworkNode networkNode = this.GetValueFromCacheByParameterName<NetworkNode>("NetworkNode",
                operation, cache, repository);
            try
            {
                DnsResolving dnsResolving =
                    GetValueFromOperationData<DnsResolving>(OperationProperties.DnsResolving, operation);
                var items = GetValueFromOperationData<List<OperationBase>>("DnsServer", operation);

                // Select is lazy, so each nested operation is mapped only when SetDnsServers
                // enumerates the sequence.
                IEnumerable<DnsAddress> dnsServers = items.Select(x => this.GetOperationResult<DnsAddress>(x, cache, repository));
                // Distinct drops entries that are equal under DnsAddress's default equality, so
                // two nested operations that yield the same address store it once.
                networkNode.SetDnsServers(dnsServers.Distinct(), repository);
                networkNode.DnsResolving = dnsResolving;
                repository.Save();
                // The result carries the node's id. This is the id OperationContainerHandler
                // passes to its log action.
                return new OperationResult(networkNode.Id, networkNode.GetRealType());
            }
            catch (Exception)
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, networkNode, operation.OperationMode));
                throw;
            }
        }
    }
}
