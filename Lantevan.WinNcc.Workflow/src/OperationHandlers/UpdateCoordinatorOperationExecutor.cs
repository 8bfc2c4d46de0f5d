namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    #region Using Directives

    using System;
    using System.Linq;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Exceptions;
    using Lantevan.WinNcc.Contracts.FirewallSettings;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Workflow.Properties;
    using Unity;

    #endregion

    /// <summary>
    /// Provides methods for operation of updating of the coordinator.
    /// </summary>
    [OperationExecutor(ObjectType = DomainModel.Coordinator, OperationMode = OperationMode.Update)]
    public class UpdateCoordinatorOperationExecutor : NetworkNodeOperationExecutorBase
    {
        /// <summary>
        /// The execute operation.
        /// </summary>
        /// <param name="operation">
        /// The operation.
        /// </param>
        /// <param name="cache">
        /// The cache.
        /// </param>
        /// <param name="repository">
        /// The repository.
        /// </param>
        /// <returns>
        /// Operation result.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown when unsupported operation mode or omitted mandatory arguments.
        /// </exception>
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
        {
            // Declared outside the try so the catch block can still pass whatever was loaded,
            // possibly null, to the error message builder.
            Coordinator coordinator = null;
            try
            {
                // The executor attribute already routes only Update operations here; this guard
                // rejects a mis-routed operation before any data is touched.
                if (operation.OperationMode != OperationMode.Update)
                {
                    throw new ArgumentException(Resources.ImpossibleProcessOperationOfOtherTypesInCoordinatiorUpdation);
                }

                // Without an "Id" there is nothing to update, so the operation fails early with a
                // readable reason instead of a failed lookup.
                if (!operation.OperationData.Contains("Id"))
                {
                    throw new ArgumentException(Resources.ImpossibleInOperationOfCoordinatorUpdateProcessDataWithoutObjectId);
                }

                coordinator = this.GetValueFromCacheByParameterName<Coordinator>("Id", operation, cache, repository);

                // Templates get tunnel settings, while real coordinators get IP LIR settings
                // instead; the two are never both applied in one call.
                if (IsTemplate(operation))
                {
                    SetTunnels(coordinator, operation, repository);
                }
                else
                {
                    SetIpLirSettings(coordinator, operation, repository);
                }

                // These setters each change only what the operation data carries, and nothing is
                // persisted until the single Save below.
                SetMftpAddresses(coordinator, operation);
                SetSmtpAddress(coordinator, operation);
                SetName(coordinator, operation, repository);
                SetTunnelsCount(coordinator, operation, repository);
                SetFirewallSettings(coordinator, operation, repository);

                // One Save for all the setters, so a failure in any setter leaves none of the
                // changes saved.
                repository.Save();

                return new OperationResult(coordinator.Id, coordinator.GetType());
            }
            catch (TemplateException)
            {
                // Throwing exception in some cases is the only mechanism of communication between Operation.Execute
                // and services caller. If you handle this type of exception, operation won't be executed.
                throw;
            }
            catch (Exception)
            {
                // Reports a readable message, then rethrows so the caller still sees the failure;
                // coordinator is null if the lookup itself failed.
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, coordinator, operation.OperationMode));

                throw;
            }
        }

        /// <summary>
        /// Sets firewall settings.
        /// </summary>
        /// <param name="coordinator"> The coordinator. </param>
        /// <param name="operation"> The operation. </param>
        /// <param name="repository"> The repository. </param>
        private void SetFirewallSettings(Coordinator coordinator, IOperation operation, IEntityRepository repository)
        {
            // Firewall settings are optional; when the key is absent the coordinator's current
            // settings stay as they are.
            if (operation.OperationData.Contains("FirewallSettingsContent"))
            {
                string xmlSettings = GetValueFromOperationData<string>(
                    "FirewallSettingsContent",
                    operation);

                var settings = FirewallSettingsFactory.CreateFromXml(xmlSettings);
                // false is passed so the coordinator does not save on its own, leaving the one
                // repository.Save in ExecuteOperation to persist the change.
                coordinator.SetFirewallSettings(settings, repository, false);
            }
        }

        /// <summary>
        /// Sets tunnels count.
        /// </summary>
        /// <param name="coordinator"> The coordinator. </param>
        /// <param name="operation"> The operation. </param>
        /// <param name="repository"> The repository. </param>
        private void SetTunnelsCount(Coordinator coordinator, IOperation operation, IEntityRepository repository)
        {
            if (operation.OperationData.Contains("TunnelsCount"))
            {
                // The license container is resolved only when a tunnel count is supplied, and it
                // is handed to the coordinator along with the new value.
                var licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
                var value = GetValueFromOperationData<int>("TunnelsCount", operation);
                coordinator.SetTunnelsCount(value, licenseContainer, repository);
            }
        }
    }
}
