using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Helpers;

namespace Lantevan.WinNcc.Workflow.ImportChangesVisualization
{
    /// <summary>
    /// Содержит правила обработки изменения параметров регистрации прикладных задач.
    /// </summary>
    internal class AppliedTaskRegistrationPropertiesProcessor : BaseChangesProcessor
    {
        /// <summary>
        /// Object type code for applied-task registration operations; compared against ObjectType
        /// cast to long because it has no named DomainModel member here.
        /// </summary>
        private const long AppliedTaskRegistrationsDomain = 512;

        private readonly int networkNumber;

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// <see cref="AppliedTaskRegistrationPropertiesProcessor" />.
        /// </summary>
        /// <param name="repository">
        /// Репозиторий прикладных объектов ИКБ.
        /// </param>
        /// <param name="operations">
        /// Коллекция загружаемых операций.
        /// </param>
        /// <param name="networkNumber">
        /// Номер сети, в которой будут производиться изменения.
        /// </param>
        public AppliedTaskRegistrationPropertiesProcessor(
            IEntityRepository repository,
            IDictionary<Guid, IOperation> operations,
            int networkNumber)
            : base(repository, operations)
        {
            this.networkNumber = networkNumber;
        }

        /// <inheritdoc/>
        public override IEnumerable<ImportOperationDto> GetMessage(IOperation operation)
        {
            var messages = new List<ImportOperationDto>();
            // Operations of any other object type produce an empty list, so every processor can be
            // offered every operation.
            if ((long)operation.ObjectType != AppliedTaskRegistrationsDomain)
            {
                return messages;
            }

            if (operation.OperationMode == OperationMode.Create)
            {
                // A task that cannot be resolved (null) is not the NCC task, so no NCC notice is
                // added for it.
                var appliedTask = GetExistingEntityObject<AppliedTask>(operation, "AppliedTask");
                // Adding the NCC task to a node moves the NCC role, so the node currently holding
                // it in this network is named in the notice. Null from the repository means no
                // node holds it yet and no notice is added.
                if (appliedTask != null && appliedTask.Code == AppliedTaskNumber.Ncc)
                {
                    var networkNodeName = GetNetworkObjectName(operation, "NetworkNode");
                    var existingNodeWithNccTask = Repository.GetNodeWithNccTask(networkNumber);
                    if (existingNodeWithNccTask != null)
                    {
                        messages.Add(new ImportOperationDto(ImportAnalyzerCategories.CoordinatorPropertiesChangesCategory, DomainModel.NetworkNode,
                            string.Format(ImportAnalyzerMessages.NccNodeChangedMessage, networkNodeName, existingNodeWithNccTask.Name)));
                    }
                }
            }

            // Add is checked again here, so an Add that assigns the NCC task yields two notices:
            // the NCC move and the general roles change.
            if (operation.OperationMode == OperationMode.Create || operation.OperationMode == OperationMode.Delete)
            {
                var networkNode = GetExistingEntityObject<NetworkNode>(operation, "NetworkNode");
                if (networkNode != null)
                {
                    // Workstations report role changes under their own category; all other nodes
                    // fall under node parameters.
                    var category = networkNode is Workstation ? ImportAnalyzerCategories.WorkstationPropertiesChangesCategory : ImportAnalyzerCategories.CoordinatorPropertiesChangesCategory;
                    var domain = GetDomainModelForNetworkObject(networkNode);
                    messages.Add(new ImportOperationDto(category, domain, string.Format(ImportAnalyzerMessages.RolesOnNodeChangedMessage, networkNode.Name)));
                }
            }

            if (operation.OperationMode == OperationMode.Update)
            {
                var networkNode = GetExistingEntityObject<NetworkNode>(operation, "NetworkNode");
                if (networkNode != null)
                {
                    // The task is only looked up after the node is found; a task that cannot be
                    // resolved gives no notice rather than one with a missing name.
                    var appliedTask = GetExistingEntityObject<AppliedTask>(operation, "AppliedTask");
                    var domain = GetDomainModelForNetworkObject(networkNode);
                    var category = networkNode is Workstation ? ImportAnalyzerCategories.WorkstationPropertiesChangesCategory : ImportAnalyzerCategories.CoordinatorPropertiesChangesCategory;
                    if (appliedTask != null)
                    {
                        messages.Add(new ImportOperationDto(category, domain, string.Format(ImportAnalyzerMessages.RoleParametersOnNodeChangedMessage, networkNode.Name, appliedTask.Name)));
                    }
                }
            }

            return messages;
        }
    }
}
