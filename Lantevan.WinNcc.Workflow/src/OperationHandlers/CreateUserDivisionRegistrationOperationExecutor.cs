/*
 * Handles a create operation that registers a user in a division. It reads an optional open flag,
 * resolves the user and the division from the operation, creates the registration through a
 * repository-bound factory and saves it. On failure it raises an error message naming the user and
 * the division, then rethrows.
 */
namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    #region Using Directives

    using System;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Workflow.Properties;

    #endregion

    /// <summary>
    /// Operation executor for creating user division registration.
    /// </summary>
    [OperationExecutor(ObjectType = DomainModel.UserDivisionRegistration, OperationMode = OperationMode.Create)]
    public class CreateUserDivisionRegistrationOperationExecutor : OperationExecutorBase
    {
        /// <summary>
        /// Performs operation.
        /// </summary>
        /// <param name="operation">Operation instance.</param>
        /// <param name="cache">Operations containers handler.</param>
        /// <param name="repository">Entities repository.</param>
        /// <returns>Operation result.</returns>
        /// <exception cref="ArgumentException">
        /// Thrown when unsupported operation mode.
        /// </exception>
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
        {
            // Both names start empty for the catch block. They are filled only after both lookups
            // have returned, so an earlier failure reports empty names.
            var userName = string.Empty;
            var divisionName = string.Empty;
            try
            {
                if (operation.OperationMode != OperationMode.Create)
                {
                    throw new ArgumentException(Resources.OperationTypeShouldBeCreation);
                }

                // IsOpen is optional and defaults to true, so a registration is open unless the
                // operation explicitly sets it to false.
                var isOpen = true;
                if (operation.OperationData.Contains("IsOpen"))
                    isOpen = this.GetValueFromOperationData<bool>("IsOpen", operation);

                var user = this.GetValueFromCacheByParameterName<User>("User", operation, cache, repository);
                var division = this.GetValueFromCacheByParameterName<Division>("Division", operation, cache, repository);
                // If either lookup yields null, the matching name becomes null. That null user or
                // division is still passed to the factory, and the null name goes to the message
                // builder on failure.
                userName = user != null ? user.Name : null;
                divisionName = division != null ? division.Name : null;

                UserDivisionRegistration registration;
                var factory = this.CreateRepositoryDependentObject<UserDivisionRegistrationFactory>(repository);
                registration = factory.Create(user, division, isOpen);

                repository.Save();
                return new OperationResult(registration.Id, registration.GetType());
            }
            catch (Exception)
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, userName, divisionName, operation.OperationMode));

                throw;
            }
        }
    }
}
