/*
 * Creates or updates the registration of an applied task on a network node from operation data.
 * ExecuteOperation resolves the node and the task, works out the permission level and special
 * symbol, then either builds a new registration through a factory or changes the existing one. It
 * then applies terminal settings from the operation and saves the repository once. Extra
 * registration properties are read both under the named keys held in a static table and under the
 * numeric value of each property name. Statistics times bracket the work, and any failure raises
 * an error message naming the node and task before rethrowing.
 */
using System.Collections.Generic;
using System;
using System.Data;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    [OperationExecutor(
        ObjectType = DomainModel.AppliedTaskRegistration,
        OperationMode = OperationMode.Update)]
    [OperationExecutor(
        ObjectType = DomainModel.AppliedTaskRegistration,
        OperationMode = OperationMode.Create)]
    public class CreateOrUpdateAppliedTaskRegistrationOperationExecutor : OperationExecutorBase
    {
        /// <summary>
        /// Character used as the permission level when the operation sends none and the task has
        /// role permission info; see GetPermissionLevel.
        /// </summary>
        private const char MaximumPermissions = '2';

        #region Литералы в операциях

        /// <summary>
        /// Maps operation data keys to registration property names, so that, for example, the key
        /// "IpAddresses" fills the IpAddress property. It is filled once by the static constructor
        /// and only read afterwards, by GetAdditionalParameters.
        /// </summary>
        private static readonly Dictionary<string, AppliedTaskRegistrationPropertyName> additionalParameters =
            new Dictionary<string, AppliedTaskRegistrationPropertyName>();

        /// <summary>
        /// Runs once, before the first use of the type, so the table is complete before any
        /// operation executes.
        /// </summary>
        static CreateOrUpdateAppliedTaskRegistrationOperationExecutor()
        {
            additionalParameters.Add("OpenInternetServerSign",
                AppliedTaskRegistrationPropertyName.OpenInternetServerSign);
            additionalParameters.Add("IpAddresses",
                AppliedTaskRegistrationPropertyName.IpAddress);
        }

        #endregion

        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache,
            IEntityRepository repository)
        {
            // Both names are declared outside the try so the catch block can use them; they stay
            // empty if the failure happens before the lookups succeed.
            string networkNodeName = string.Empty;
            string appliedTaskName = string.Empty;
            try
            {
                // EndTime is set only after Save succeeds, so a failed operation leaves only the
                // start time recorded by this call.
                RplStatisticsContext.RplOperations.RegistrationInRoles.StartTime = DateTimeOffset.UtcNow;
                if (operation.OperationMode != OperationMode.Create
                    && operation.OperationMode != OperationMode.Update)
                {
                    throw new ArgumentException(Resources.OperationTypeShouldBeCreationOrUpdate);
                }
                var networkNode = GetValueFromCacheByParameterName<NetworkNode>(
                    "NetworkNode",
                    operation,
                    cache,
                    repository);
                var appliedTask = GetValueFromCacheByParameterName<AppliedTask>(
                    "AppliedTask",
                    operation,
                    cache,
                    repository);
                networkNodeName = networkNode.Name;
                appliedTaskName = appliedTask.Name;
                // Both values are worked out before the branch because the create and the update
                // paths use them.
                var permissionLevel = GetPermissionLevel(operation, appliedTask);
                var specialSymbol = GetSpecialSymbol(operation);

                var registration = repository.GetAppliedTaskRegistration(networkNode.Id, appliedTask.Id);
                // A Create whose registration already exists takes the update path. An Update with
                // no registration reaches ThrowOnEmptyRegistration and fails.
                if (operation.OperationMode == OperationMode.Create && registration == null)
                {
                    // On this path all extra parameters go to the factory at once; the update path
                    // applies them one by one through SetAdditionalParameters.
                    var additionalParams = GetAdditionalParameters(operation);

                    // The existence check is not repeated here because the lookup above already
                    // returned null.
                    var registrationFactory = this.CreateRepositoryDependentObject<AppliedTaskRegistrationFactory>(repository);

                    registration = registrationFactory.CreateWithoutExistanceCheck(
                        networkNode, appliedTask,
                        permissionLevel, specialSymbol,
                        additionalParams);
                }
                else
                {
                    ThrowOnEmptyRegistration(registration, appliedTask, networkNode);
                    // A null level or symbol (not sent, and no role default applied) is passed on
                    // unchanged and replaces the stored value.
                    registration.SetPermissionLevel(permissionLevel);
                    registration.SpecialSymbol = specialSymbol;
                    SetAdditionalParameters(registration, operation, repository);
                }

                // Terminal settings are applied on both paths and before Save, so one Save stores
                // the registration and the node changes together.
                SetTerminalSettings(networkNode, operation);
                repository.Save();
                RplStatisticsContext.RplOperations.RegistrationInRoles.EndTime = DateTimeOffset.UtcNow;
                return new OperationResult(registration.Id, registration.GetType());
            }
            catch (Exception)
            {
                // If the lookups failed, the node and task names are still empty here.
                RaiseMessageGenerated(
                    MessageBuilder.GetErrorMessageByOperation(
                        operation.ObjectType,
                        networkNodeName,
                        appliedTaskName,
                        operation.OperationMode));
                throw;
            }
        }

        /// <summary>
        /// Проверяет, что задача есть в списке задач для которых будет назначен объединенный уровень доступа.
        /// </summary>
        /// <param name="task"> Объект сущности задачи. </param>
        /// <returns>
        /// true - задача входит в список задач для которых будет переназначен уровень доступа.
        /// false - задачи, для которой переназначается уровень доступа в списке нет.
        /// </returns>
        private bool RoleHavePermissionLevel(AppliedTask task)
        {
            return AppliedTaskHelper.GetRolePermissionInfo(task.Code) != null;
        }

        /// <summary>
        /// Reads extra parameters from two sources and wraps each value as StringMetadata. The
        /// first source is the named keys in the static table. The second is the decimal value of
        /// every property name member; for example, a member whose value is 3 is read from key "3".
        /// The result is empty when neither kind of key is present.
        /// </summary>
        private Dictionary<AppliedTaskRegistrationPropertyName, BaseMetadata> GetAdditionalParameters(IOperation operation)
        {
            var additionalParams = new Dictionary<AppliedTaskRegistrationPropertyName, BaseMetadata>();

            string param;
            foreach (var item in additionalParameters)
            {
                if (this.TryGetValueFromOperationData(item.Key, operation, out param))
                {
                    additionalParams.Add(item.Value, new StringMetadata(param));
                }
            }

            string additionalParameter;
            // Enum.GetValues returns every member of the enumeration, which is then cast to a
            // typed array so the loop needs no casts.
            var propertyNameValues = (AppliedTaskRegistrationPropertyName[])Enum.GetValues(
                typeof(AppliedTaskRegistrationPropertyName));
            foreach (var propertyNameValue in propertyNameValues)
            {
                if (this.TryGetValueFromOperationData(
                    ((int)propertyNameValue).ToString(),
                    operation,
                    out additionalParameter))
                {
                    additionalParams.Add(propertyNameValue, new StringMetadata(additionalParameter));
                }
            }

            return additionalParams;
        }

        /// <summary>
        /// Возвращает уровень доступа.
        /// </summary>
        private char? GetPermissionLevel(IOperation operation, AppliedTask task)
        {
            char? permissionLevel = null;
            if (operation.OperationData.Contains("PermissionLevel"))
            {
                string permissionLevelValue;
                if (this.TryGetValueFromOperationData(
                    "PermissionLevel",
                    operation,
                    out permissionLevelValue))
                {
                    // Only the first character is kept, so a value of "2x" gives '2'; a null value
                    // leaves the level null.
                    permissionLevel = permissionLevelValue == null
                        ? null
                        : permissionLevelValue[0];
                }
            }

            // Если уровень доступа не передан, задачам с ролевыми правами назначается максимальный.
            if (!permissionLevel.HasValue
                && task.Code != AppliedTaskNumber.ThroughTaskDescriptionWriter
                && this.RoleHavePermissionLevel(task))
            {
                // An explicitly sent level is never replaced. Tasks with code
                // ThroughTaskDescriptionWriter keep null even when role permission info exists for
                // them.
                permissionLevel = MaximumPermissions;
            }

            return permissionLevel;
        }

        /// <summary>
        /// Like GetPermissionLevel, but it has no default. It returns null when the key is absent
        /// or its value is null, and otherwise the first character of the value.
        /// </summary>
        private char? GetSpecialSymbol(IOperation operation)
        {
            if (!operation.OperationData.Contains("SpecialSymbol"))
            {
                return null;
            }

            // The key is known to be present, so the non-try getter is used here.
            var specialSymbolValue = this.GetValueFromOperationData<string>(
                "SpecialSymbol",
                operation);
            return specialSymbolValue == null ?
                null : specialSymbolValue[0];
        }

        /// <summary>
        /// Applies one property to an existing registration. An ArgumentException becomes a warning
        /// with the task name and the exception text, and the caller goes on with the remaining
        /// parameters. Other exceptions reach the catch in ExecuteOperation.
        /// </summary>
        private void SetAdditionalParameter(
                AppliedTaskRegistration registration,
                AppliedTaskRegistrationPropertyName appliedTaskRegistrationPropertyName,
                BaseMetadata additionalParameterValue,
                IEntityRepository repository)
        {
            try
            {
                registration.SetProperty(appliedTaskRegistrationPropertyName, additionalParameterValue, repository);
            }
            catch (ArgumentException ex)
            {
                var warningMessage = string.Format(
                    Resources.ApplliedTaskRegistredWithDefaultParameters,
                    registration.AppliedTask.Name,
                    ex.Message);

                RaiseMessageGenerated(warningMessage);
            }
        }

        /// <summary>
        /// Update-path counterpart of the factory call. Each parameter is set separately, so one
        /// rejected value does not stop the others.
        /// </summary>
        private void SetAdditionalParameters(AppliedTaskRegistration registration, IOperation operation,
            IEntityRepository repository)
        {
            var additionalParams = this.GetAdditionalParameters(operation);

            foreach (var item in additionalParams)
            {
                this.SetAdditionalParameter(registration, item.Key, item.Value, repository);
            }
        }

        /// <summary>
        /// Устанавлиает настройки ОУ, полученные из операции.
        /// </summary>
        /// <param name="networkNode">ОУ.</param>
        /// <param name="operation">Операция.</param>
        private void SetTerminalSettings(NetworkNode networkNode, IOperation operation)
        {
            string terminalSettings;
            if (!this.TryGetValueFromOperationData(
                "VipNetTerminalSettings",
                operation,
                out terminalSettings))
            {
                // Without the key, the node's settings are left untouched.
                return;
            }

            // The XML text from the operation is turned into terminal settings by
            // TerminalWrapper.CreateFromXml before it is handed to the node.
            networkNode.SetConfigSettings(TerminalWrapper.CreateFromXml(terminalSettings), null);
        }

        /// <summary>
        /// This is reached with a null registration only in Update mode, which is why the message
        /// is built with OperationMode.Update. The caller's catch then raises its own error message
        /// as well.
        /// </summary>
        private void ThrowOnEmptyRegistration(
            AppliedTaskRegistration registration,
            AppliedTask task,
            NetworkNode node)
        {
            if (registration == null)
            {
                var message = MessageBuilder.GetNotExistingErrorMessage(
                    DomainModel.AppliedTaskRegistration,
                    node.Name,
                    task.Name,
                    OperationMode.Update);
                RaiseMessageGenerated(message);
                throw new ObjectNotFoundException(message);
            }
        }
    }
}
