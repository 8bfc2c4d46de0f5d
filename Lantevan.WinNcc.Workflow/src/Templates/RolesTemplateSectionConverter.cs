/*
 * Turns a roles template section into a flat list of operations that rewrite which applied tasks
 * are registered on the given network nodes. GetOperations combines two streams. The first is an
 * optional delete stream, built from each node's current registrations as read through
 * GetNetworkNodes. The second is a create stream, built from the section's roles ordered by their
 * applied task priority. Operations refer to each other by operation Id rather than by entity.
 * Both streams are lazy iterators, so they run only when the result is enumerated.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Edm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Workflow.Templates
{
    internal class RolesTemplateSectionConverter : TemplateSectionConverter
    {
        /// <summary>
        /// Snapshot of every applied task, taken once and reused to look up task priorities for
        /// each node in CreateRegisterOperations.
        /// </summary>
        private readonly IEnumerable<AppliedTask> appliedTasks;        

        public RolesTemplateSectionConverter(TemplateSection section, IEntityRepository repository) : base(section, repository)
        {
            // ToList materializes the query here, so the later joins do not go back to the
            // repository.
            this.appliedTasks = repository.GetAll<AppliedTask>().ToList();
        }        

        /// <summary>
        /// Получить список команд: обновить роли
        /// </summary>
        public override IEnumerable<IOperation> GetOperations(IEnumerable<NetworkNode> networkNodes)
        {
            // The section must be a RolesSection; any other section type throws
            // InvalidCastException on this cast.
            var roles = (RolesSection)this.Section;

            // Materialized because both operation builders and the query in GetNetworkNodes
            // enumerate these ids.
            var ids = networkNodes.Select(x => x.Id).ToList();

            // Операции по удалению старых записей
            var deleteOperations = this.CreateDeleteOperations(roles.RemoveOldData, ids);

            // Операции по добавлению новых записей
            var registerOperations = this.CreateRegisterOperations(roles, ids);

            // В списке должны быть обе операции - в любом порядке 
            return deleteOperations.Union(registerOperations);       
        }

        /// <summary>
        /// Создать операцию «удалить задания со всех указанных устройств»
        /// </summary>
        private IOperation CreateDeleteOperation(Guid retrieveNetworkNodeOperation, Guid retrieveAppliedTaskOperation)
        {
            var deleteAppointedTaskOperation = new OperationBase(DomainModel.AppliedTaskRegistration, OperationMode.Delete);
            deleteAppointedTaskOperation.OperationData.Add("NetworkNode", retrieveNetworkNodeOperation);
            deleteAppointedTaskOperation.OperationData.Add("AppliedTask", retrieveAppliedTaskOperation);
            return deleteAppointedTaskOperation;
        }

        /// <summary>
        /// Создать операции по удалению всех заданий
        /// </summary>
        private IEnumerable<IOperation> CreateDeleteOperations(bool removeOldData, IEnumerable<int> networkNodeIds)
        {
            // When old data is kept, no operations are produced, so GetOperations returns only
            // registrations.
            if (!removeOldData) yield break;

            // One query fetches all nodes with their registrations. A requested id missing from
            // the result makes the indexer below throw KeyNotFoundException.
            var networkNodes = this.GetNetworkNodes(networkNodeIds);
            foreach (int networkNodeId in networkNodeIds)
            {
                var retrieveNetworkNodeOperation = this.CreateRetrieveOperation(networkNodeId, DomainModel.NetworkNode);

                yield return retrieveNetworkNodeOperation;

                foreach (var appliedTaskRegistration in networkNodes[networkNodeId].AppliedTaskRegistrations)
                {
                    var retrieveAppliedTaskOperation = this.CreateRetrieveOperation(appliedTaskRegistration.AppliedTask.Id, DomainModel.AppliedTask);

                    // The delete is yielded before the retrieve it points to. This works because
                    // the link is the retrieve operation's Id, which exists as soon as that
                    // operation is created.
                    yield return this.CreateDeleteOperation(retrieveNetworkNodeOperation.Id, retrieveAppliedTaskOperation.Id);

                    yield return retrieveAppliedTaskOperation;
                }
            }
        }

        /// <summary>
        /// Создать операции по назначению ролей
        /// </summary>
        private IEnumerable<IOperation> CreateRegisterOperations(RolesSection section, IEnumerable<int> networkNodeIds)
        {
            foreach (int networkNodeId in networkNodeIds)
            {
                var retrieveNetworkNodeOperation = this.CreateRetrieveOperation(networkNodeId, DomainModel.NetworkNode);

                yield return retrieveNetworkNodeOperation;

                // The inner join drops any role whose AppliedTaskId matches no applied task.
                // OrderBy then sorts ascending by priority, so roles for tasks with priorities 3
                // and 1 come out with the priority-1 role first. The join is rebuilt for every
                // node.
                foreach (RoleElement item in section.Roles.Cast<RoleElement>()
                    .Join(this.appliedTasks, roleElement => roleElement.AppliedTaskId, appliedTask => appliedTask.Id, (element, task) => new { element, task.Priority })
                    .OrderBy(i => i.Priority)
                    .Select(i => i.element))
                {
                    var retrieveAppliedTaskOperation = this.CreateRetrieveOperation(item.AppliedTaskId, DomainModel.AppliedTask);

                    yield return this.CreateUpdateOperation(
                        retrieveNetworkNodeOperation.Id,
                        retrieveAppliedTaskOperation.Id,
                        item);  

                    yield return retrieveAppliedTaskOperation;
                }
            }
        }

        /// <summary>
        /// Создать операцию «назначить задание устройству»
        /// </summary>
        private OperationBase CreateUpdateOperation(Guid retrieveNetworkNodeOperation, Guid retrieveAppliedTaskOperation, RoleElement role)
        {
            // NetworkNode and AppliedTask hold the Guids of retrieve operations, not entity ids.
            var appointedOperation = new OperationBase(DomainModel.AppliedTaskRegistration, OperationMode.Create);
            appointedOperation.OperationData.Add("NetworkNode", retrieveNetworkNodeOperation);
            appointedOperation.OperationData.Add("AppliedTask", retrieveAppliedTaskOperation);

            // Optional values are written as strings and only when set, so an unset symbol or
            // level leaves its key absent.
            if (role.SpecialSymbol.HasValue)
            {
                appointedOperation.OperationData.Add("SpecialSymbol", role.SpecialSymbol.ToString());
            }

            if (role.PermissionLevel.HasValue)
            {
                appointedOperation.OperationData.Add("PermissionLevel", role.PermissionLevel.ToString());
            }

            // Добавление настройки VipNet Terminal
            TerminalWrapper vipNetTerminalSettings = role.GetTerminalSettings();

            if (vipNetTerminalSettings != null)
            {
                appointedOperation.OperationData.Add(
                    "VipNetTerminalSettings",
                    vipNetTerminalSettings.SaveToXml());
            }

            // Добавление дополнительных настроек заданий
            foreach (var property in role.GetAllAdditionalProperties())
            {
                // Additional properties are stored under the numeric value of their key, so a key
                // with value 5 is stored under "5".
                appointedOperation.OperationData.Add(((int)property.Key).ToString(), property.Value.ToString());
            }

            return appointedOperation;
        }

        /// <summary>
        /// Получить словарь КУ для заданных идентификаторов
        /// </summary>
        private Dictionary<int, NetworkNode> GetNetworkNodes(IEnumerable<int> networkNodeIds)
        {
            var queryObject = new QueryObject(
                DomainModel.NetworkNode, false, false);

            // The In filter brings all requested nodes back in a single query.
            queryObject.Filters.AddProperty("Id", networkNodeIds, FilterOperator.In);

            // Keyed by Id so that CreateDeleteOperations can look up each node's registrations
            // directly.
            return this.Repository
                .GetEntityObjectsByQuery<NetworkNode>(queryObject)
                .ToDictionary(x => x.Id, x => x);
        }
    }
}
