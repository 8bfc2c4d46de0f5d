/*
 * Creates a user in a network from operation data. If InnerNetworkIdentifier is given, a user
 * already stored with that identifier in the network is reused; otherwise one is created with it.
 * Without the identifier, the factory simply creates a new user. An optional
 * CollectiveTypeIdentifier is then applied and the repository is saved once. Statistics times
 * bracket the work, and a failure raises an error message with the user name before rethrowing.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    [OperationExecutor(
        ObjectType = DomainModel.User,
        OperationMode = OperationMode.Create)]
    public class CreateUserOperationExecutor : OperationExecutorBase
    {
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache,
            IEntityRepository repository)
        {
            string name = string.Empty;
            try
            {
                RplStatisticsContext.RplOperations.UserCreation.StartTime = DateTimeOffset.UtcNow;
                if (operation.OperationMode != OperationMode.Create)
                {
                    throw new ArgumentException(Resources.ImpossibleProcessOperationOfUserCreationOtherOperation);
                }

                // The name is read first so the catch block can include it; it stays empty if this
                // read fails.
                name = this.GetValueFromOperationData<string>("Name", operation);
                User user;
                var userFatory = this.CreateRepositoryDependentObject<UserFactory>(repository);
                var outerNetwork = this.GetValueFromCacheByParameterName<Network>(
                    "Network",
                    operation,
                    cache,
                    repository);
                if (operation.OperationData.Contains("InnerNetworkIdentifier"))
                {
                    var innerNetworkIdentifier = this.GetValueFromOperationData<int>(
                        "InnerNetworkIdentifier",
                        operation);
                    // For example, with identifier 5 in network 12, an existing user with those
                    // values is returned. Only when that lookup gives null does the factory create
                    // a user with identifier 5.
                    user = this.GetExistingObject<User>(DomainModel.User, innerNetworkIdentifier, outerNetwork.Id, repository) ??
                    userFatory.Create(name, outerNetwork, innerNetworkIdentifier, true);
                }
                else
                {
                    user = userFatory.Create(name, outerNetwork);
                }

                // This also runs for a reused user, replacing its identifier when the key is
                // present.
                this.SetCollectiveTypeIdentifier(user, operation);

                repository.Save();
                // Set only after a successful Save, so a failure records only the start time.
                RplStatisticsContext.RplOperations.UserCreation.EndTime = DateTimeOffset.UtcNow;
                return new OperationResult(user.Id, user.GetType());
            }
            catch (Exception)
            {
                this.RaiseMessageGenerated(
                    MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, name, operation.OperationMode));
                throw;
            }
        }

        /// <summary>
        /// Without the key, the user's current CollectiveTypeIdentifier is left unchanged.
        /// </summary>
        private void SetCollectiveTypeIdentifier(User user, IOperation operation)
        {
            if (operation.OperationData.Contains("CollectiveTypeIdentifier"))
            {
                var collectiveTypeIdentifier = this.GetValueFromOperationData<int>(
                    "CollectiveTypeIdentifier",
                    operation);

                user.CollectiveTypeIdentifier = collectiveTypeIdentifier;
            }
        }
    }
}
