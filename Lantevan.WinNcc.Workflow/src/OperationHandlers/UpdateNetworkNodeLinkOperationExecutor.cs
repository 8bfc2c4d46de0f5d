/*
 * Updates the status of the link between two network nodes. Both nodes are resolved from the cache
 * by their parameter names. If either node, or the link between them, cannot be found, the method
 * returns null instead of throwing. The status changes only when the data holds "LinkStatus" and
 * "AutoAcceptLink" is read successfully as true. Otherwise the link is returned unchanged and
 * nothing is saved. Failures raise an error message built from the node names and rethrow the
 * exception.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
	/// <summary>
	/// Операция обновления
	/// </summary>
	[OperationExecutor(ObjectType = DomainModel.NetworkNodesLink, OperationMode = OperationMode.Update)]
	public class UpdateNetworkNodeLinkOperationExecutor : BaseLinkOperationExecutor
	{
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
        {
            // These are declared outside the try block so the catch can report the names of
            // whichever nodes were resolved.
            NetworkNode firstKey = null;
            NetworkNode secondKey = null;
            try
            {
                firstKey = GetValueFromCacheByParameterName<NetworkNode>("FirstNetworkNode", operation, cache, repository);
                secondKey = GetValueFromCacheByParameterName<NetworkNode>("SecondNetworkNode", operation, cache, repository);
                if (firstKey == null || secondKey == null)
                    return null;
                NetworkNodesLink link = repository.GetNetworkNodeLink(firstKey, secondKey);
                if (link == null)
                    return null;
                bool autoAcceptLinkStatus;

                // If AutoAcceptLink is missing, cannot be read or is false, the link is returned
                // untouched.
                if (link != null && operation.OperationData.Contains("LinkStatus") && TryGetValueFromOperationData("AutoAcceptLink", operation, out autoAcceptLinkStatus))
                {
                    if (autoAcceptLinkStatus)
                    {
                        LinkStatus newStatus;
                        // If "LinkStatus" is present but cannot be read as a LinkStatus, the save
                        // below still runs without any change to the status.
                        if (TryGetValueFromOperationData("LinkStatus", operation, out newStatus))
                        {
                            link.SetLinkStatus(newStatus, repository);
                        }
                        repository.Save();
                    }
                }
                // The caller gets a null result for a missing node or link, so it must check for
                // null before using the result.
                return new OperationResult(link.Id, link.GetType());
            }
            catch (Exception)
            {
                // The message uses the node names of whichever nodes were resolved before the failure.
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, firstKey != null ? firstKey.Name : null, secondKey != null ? secondKey.Name : null, operation.OperationMode));
                throw;
            }
        }
    }
}
