/*
 * Sets the WINS server addresses of a network node. The node is resolved from the cache before the
 * try block. When RemoveOldData is false, the node's current addresses are kept and the new ones
 * are appended. Each nested operation in WinsServers is resolved to a WinsAddress. Duplicates are
 * removed before the whole set is handed to the node and saved.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
	/// <summary>
	/// Выполнитель операции обновления WINS-сервера
	/// </summary>
	[OperationExecutor(ObjectType = DomainModel.WinsServer, OperationMode = OperationMode.Update, Tag = "WinsServers")]
	public class UpdateWinsServerOperationExecutor : OperationExecutorBase
	{
        /// <inheritdoc />
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
		{
			// Because this lookup is outside the try block, a failure here propagates without
			// raising the error message.
			var networkNode = GetValueFromCacheByParameterName<NetworkNode>("NetworkNode", operation, cache, repository);
			try
			{
                var winsAddresses = new List<WinsAddress>();
                var removeOldData = GetValueFromOperationData<bool>("RemoveOldData", operation);
                if (!removeOldData)
                {
                    winsAddresses.AddRange(networkNode.WinsServers.ToList());
                }
                var operationWinsServers = GetValueFromOperationData<List<OperationBase>>(OperationProperties.WinsServers, operation);
				// Select is lazy, so each nested result is fetched only when AddRange enumerates
				// it.
				var newWinsAddress = operationWinsServers.Select(x => GetOperationResult<WinsAddress>(x, cache, repository));
                winsAddresses.AddRange(newWinsAddress);
                // Example: with existing A and B and new B and C, RemoveOldData false gives A, B,
                // C, while true gives B, C. Distinct uses WinsAddress equality.
                networkNode.SetWinsServers(winsAddresses.Distinct(), repository);
                repository.Save();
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
