/*
 * Updates an endpoint from one operation: it loads the entity by "Id", applies each field that is
 * present in the operation data, and saves once at the end. Template operations update tunnels,
 * while other operations update IP settings instead. All setters run before the single Save, so a
 * failure in any of them leaves nothing saved by this method. TemplateException passes through
 * unchanged; any other failure raises an error message and is rethrown.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Exceptions;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Entities;
using Lantevan.WinNcc.Edm.NHibernate;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow.Properties;
using Unity;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    /// Исполнитель операции на обновление координатора.
    /// </summary>
    [OperationExecutor(ObjectType = DomainModel.Endpoint, OperationMode = OperationMode.Update)]
    public class UpdateEndpointOperationExecutor : NetworkNodeOperationExecutorBase
    {
        /// <inheritdoc />
        protected override OperationResult ExecuteOperation(IOperation operation,
            IOperationContainerHandlerCache cache,
            IEntityRepository repository)
        {
            // This is declared outside the try so the error message can refer to the endpoint; it
            // stays null if loading fails.
            Endpoint endpoint = null;

            try
            {
                if (operation.OperationMode != OperationMode.Update)
                {
                    throw new ArgumentException(
                        Resources.ImpossibleProcessOperationOfOtherTypesInCoordinatiorUpdation);
                }

                // An update without "Id" is rejected here, before any lookup, with a specific
                // error.
                if (!operation.OperationData.Contains("Id"))
                {
                    throw new ArgumentException(
                        Resources.ImpossibleInOperationOfCoordinatorUpdateProcessDataWithoutObjectId);
                }
                
                endpoint = this.GetValueFromCacheByParameterName<Endpoint>("Id", operation,
                    cache, repository);

                // Exactly one of the two branches runs: tunnels for templates, IP settings for
                // everything else.
                if (IsTemplate(operation))
                {
                    SetTunnels(endpoint, operation, repository);
                }
                else
                {
                    SetIpLirSettings(endpoint, operation, repository);
                }
                SetMftpAddresses(endpoint, operation);
                SetSmtpAddress(endpoint, operation);
                SetName(endpoint, operation, repository);
                SetTunnelsCount(endpoint, operation, repository);
                SetCoordinator(endpoint, operation, cache, repository);
                SetNumberOnCoordinator(endpoint, operation);
                SetIpAddressesServer(endpoint, operation, cache, repository);
                SetFirewallSettings(endpoint, operation, repository);
                repository.Save();

                // GetType is used here, while the DNS executor uses GetRealType for its result
                // type.
                return new OperationResult(endpoint.Id, endpoint.GetType());
            }
            catch (TemplateException)
            {
                // This rethrows TemplateException without the generic error message that the next
                // catch adds.
                throw;
            }
            catch (Exception)
            {
                // endpoint may still be null here if the failure happened before or during
                // loading.
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, endpoint,
                    operation.OperationMode));

                throw;
            }
        }

        /// <summary>
        /// Обновляет (удаляет) координатор.
        /// </summary>
        /// <param name="endpoint">Нагрузочная станция.</param>
        /// <param name="operation">Операция обновления координатора.</param>
        /// <param name="cache">Кэш операций.</param>
        /// <param name="repository">Репозиторий.</param>
        private void SetCoordinator(Endpoint endpoint, IOperation operation, IOperationContainerHandlerCache cache,
            IEntityRepository repository)
        {
            // "Coordinator" takes precedence. If both keys are present, only the coordinator
            // object is applied and "CoordinatorNumber" is ignored.
            if (operation.OperationData.Contains("Coordinator"))
            {
                var coordinator = this.GetValueFromCacheByParameterName<Coordinator>("Coordinator", operation,
                    cache, repository);

                endpoint.SetCoordinator(coordinator, repository);
            }
            else if (operation.OperationData.Contains("CoordinatorNumber"))
            {
                // Example: data containing only CoordinatorNumber = 5 sets CoordinatorNumber to 5
                // and then clears the coordinator link.
                var coordinatorNumber = this.GetValueFromOperationData<int>("CoordinatorNumber", operation);
                endpoint.CoordinatorNumber = coordinatorNumber;
                if (!operation.OperationData.Contains("Coordinator"))
                {
                    endpoint.SetCoordinator(null, repository);
                }
            }
        }

        /// <summary>
        /// Обновляет настройки сетевого экрана нагрузочной станции.
        /// </summary>
        /// <param name="endpoint">Нагрузочная станция.</param>
        /// <param name="operation">Операция обновления настроек сетевого экрана.</param>
        /// <param name="repository">Репозиторий.</param>
        private void SetFirewallSettings(Endpoint endpoint, IOperation operation, IEntityRepository repository)
        {
            // Firewall settings arrive as XML text and are parsed by FirewallSettingsFactory
            // before being set on the endpoint.
            if (operation.OperationData.Contains("FirewallSettingsContent"))
            {
                var content = this.GetValueFromOperationData<string>("FirewallSettingsContent", operation);
                var firewallSettings = FirewallSettingsFactory.CreateFromXml(content);
                endpoint.SetFirewallSettings(firewallSettings, repository, false);
            }
        }

        /// <summary>
        /// Обновляет серверы IP-адресов нагрузочной станции.
        /// </summary>
        /// <param name="endpoint">Нагрузочная станция.</param>
        /// <param name="operation">Операция обновления сервера IP-адресов нагрузочной станции</param>
        /// <param name="cache">Кэш операций.</param>
        /// <param name="repository">Репозиторий.</param>
        private void SetIpAddressesServer(Endpoint endpoint, IOperation operation,
            IOperationContainerHandlerCache cache, IEntityRepository repository)
        {
            // The key is spelled "IpAdressesServer", and senders must use the same spelling. The
            // value is resolved as a Coordinator.
            if (operation.OperationData.Contains("IpAdressesServer"))
            {
                var ipAdressesServer = this.GetValueFromCacheByParameterName<Coordinator>("IpAdressesServer",
                    operation, cache, repository);

                endpoint.SetIpAddressServer(ipAdressesServer, repository);
            }
        }

        /// <summary>
        /// Обновляет номер нагрузочной станции.
        /// </summary>
        /// <param name="endpoint">Нагрузочная станция.</param>
        /// <param name="operation">Операция обновления номера нагрузочной станции.</param>
        private void SetNumberOnCoordinator(Endpoint endpoint, IOperation operation)
        {
            // Each of these setters does nothing when its key is absent, so the operation only
            // needs to carry the fields that change.
            if (operation.OperationData.Contains("NumberOnCoordinator"))
            {
                endpoint.NumberOnCoordinator = GetValueFromOperationData<int>("NumberOnCoordinator", operation);
            }
        }

        /// <summary>
        /// Обновляет число туннелей нагрузочной станции.
        /// </summary>
        /// <param name="endpoint">Нагрузочная станция.</param>
        /// <param name="operation">Операция обновления числа туннелей нагрузочной станции.</param>
        /// <param name="repository">Репозиторий.</param>
        private void SetTunnelsCount(Endpoint endpoint, IOperation operation,
            IEntityRepository repository)
        {
            if (operation.OperationData.Contains("TunnelsCount"))
            {
                // The license container is resolved only when a tunnel count is present, and it is
                // passed along with the count.
                var licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
                endpoint.SetTunnelsCount(this.GetValueFromOperationData<int>("TunnelsCount", operation), licenseContainer, repository);
            }
        }
    }
}
