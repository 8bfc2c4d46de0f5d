/*
 * Creates or updates a network node's key info from the Variant value in the operation. The node
 * is looked up, changed and saved through a separate repository from the service locator, which is
 * disposed when the using block ends. The result is null on success. On failure, the node name
 * (null if it was not yet read) goes into the error message, and the exception is rethrown.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow.Properties;
using Unity;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    /// Create and Update share one path; CreateOrUpdateKeyInfo decides whether the key info is
    /// added or changed.
    /// </summary>
    [OperationExecutor(ObjectType = DomainModel.NetworkNodeKeyInfo,
        OperationMode = OperationMode.Create)]
    [OperationExecutor(ObjectType = DomainModel.NetworkNodeKeyInfo,
        OperationMode = OperationMode.Update)]
    public class CreateOrUpdateVariantOperationExecutor : OperationExecutorBase
    {
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache,
            IEntityRepository repository)
        {
            string networkNodeName = null;
            try
            {
                if (operation.OperationMode != OperationMode.Create
                    && operation.OperationMode != OperationMode.Update)
                {
                    throw new ArgumentException(Resources.TypeOfOperationShouldBeCreationOrUpdateOfKeyInfo);
                }

                // The node must be loaded from the same repository whose Save stores the key info
                // change, so the lookup uses this one rather than the repository passed in.
                using (var keyInfoRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    // The node is found through the operation parameter named "Id".
                    var networkNode = this.GetValueFromCacheByParameterName<NetworkNode>(
                        "Id",
                        operation,
                        cache,
                        keyInfoRepository);
                    networkNodeName = networkNode.Name;
                    var variant = this.GetValueFromOperationData<int>("Variant", operation);
                    networkNode.CreateOrUpdateKeyInfo(variant, keyInfoRepository);
                    keyInfoRepository.Save();
                }

                // No OperationResult is produced for key info changes.
                return null;
            }
            catch (Exception)
            {
                RaiseMessageGenerated(
                    MessageBuilder.GetErrorMessageByOperation(
                        operation.ObjectType,
                        networkNodeName,
                        operation.OperationMode));
                throw;
            }
        }
    }
}
