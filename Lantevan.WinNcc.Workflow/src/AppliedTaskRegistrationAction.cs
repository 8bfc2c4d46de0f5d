/*
 * Looks up applied tasks and network nodes through a repository and hands them to a task
 * registration factory, which does the selection and license filtering. Each query method loads
 * the entities its ids name. Where a required entity is missing, the method throws
 * ArgumentException with the id formatted into a resource message. GetNetworkNodeIds also reads
 * the current network number from the license container. Disposing the action disposes both the
 * repository and the factory, so neither can be used through this object afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow
{
    /// <summary>
    /// Действие назначения задач узлам сети.
    /// </summary>    
    public class AppliedTaskRegistrationAction : IDisposable
    {
        private readonly ILicenseContainer licenseContainer;
        private readonly IEntityRepository repository;

        private readonly AppliedTaskRegistrationFactory taskRegistrationFactory;

        public AppliedTaskRegistrationAction(IEntityRepository repository, AppliedTaskRegistrationFactory taskRegistrationFactory, ILicenseContainer licenseContainer)
        {
            this.repository = repository;
            this.taskRegistrationFactory = taskRegistrationFactory;
            this.licenseContainer = licenseContainer;
        }


        /// <summary>
        ///     Получить назначаемые задачи для типового узла
        /// </summary>
        /// <param name="networkNodeId">Идентификатор узла сети</param>
        /// <returns>Список назначенных задач</returns>
        public ICollection<AppliedTask> GetAppliedTasks(int networkNodeId)
        {
            // The node is loaded before the parameters are logged. A missing id still gets logged
            // and then surfaces as ArgumentException rather than a null result.
            var networkNode = repository.GetById<NetworkNode>(networkNodeId);
            WinNccLogger.WriteMethodParameters(string.Format("Node Id:{0}", networkNodeId), "DomainLogic"); 
            if (networkNode == null)
                throw new ArgumentException(string.Format(Resources.NetworkNodeWithIdNotExist, networkNodeId));
            return taskRegistrationFactory.GetAppliedTaskList(networkNode);
        }

        /// <summary>
        /// Получить доступные для назначения задачи
        /// </summary>
        /// <param name="templateNodeType">Тип узла.</param>
        /// <returns>Доступные для назначения задачи.</returns>
        public IEnumerable<AppliedTask> GetAppliedTasks(TemplateNodeType templateNodeType, IEnumerable<int> existingAppliedTaskIds,
            bool saveData)
        {
            // Existing task ids are turned into entities only so their Code values can be
            // collected; the factory receives codes, not ids.
            List<AppliedTask> roles = repository.GetByIdList<AppliedTask>(existingAppliedTaskIds.ToList());
            IEnumerable<AppliedTaskNumber> existingTaskCodes = roles.Select(x => x.Code).ToArray();
            // saveData is passed to the factory unchanged and is not used by this method itself.
            return taskRegistrationFactory.GetAdmissibleAppliedTasksFor(templateNodeType, existingTaskCodes, 
                saveData);
        }

        /// <summary>
        /// Получить доступные для назначения задачи
        /// </summary>
        /// <param name="appliedTaskId">Код основной задачи для поиска роли-кандидата на замену.</param>
        /// <returns>Доступные для назначения задачи.</returns>
        public IEnumerable<AppliedTask> GetAvailableRolesToReplace(int appliedTaskId)
        {
            AppliedTask appliedTask = repository.GetById<AppliedTask>(appliedTaskId);
            // Candidates share the original task's Code, exclude the task itself and must pass the
            // factory's license check. Example: task 5 has code X and tasks 7 and 9 also have code
            // X; if 9 fails the license check, the result is [7].
            var fromDataBase = repository.Query<AppliedTask>().Where(x => x.Code == appliedTask.Code).ToList();
            var filterToReplace = fromDataBase.Where(x => x.Id != appliedTask.Id).ToList();
            var filterByLicense = filterToReplace.Where(x => taskRegistrationFactory.CheckLicenseConstraints(x)).ToList();
            return filterByLicense;
        }


        /// <summary>
        /// Получить идентификаторы узлов, у которых закреплена информация
        /// </summary>
        /// <param name="taskId">Идентификатор роли, по которой узлы отбираются</param>
        /// <returns>Коллекция идентификаторов</returns>
        public ICollection<int> GetNetworkNodeIds(int taskId)
        {
            var role = repository.GetById<AppliedTask>(taskId);
            WinNccLogger.WriteMethodParameters(string.Format("Task Id:{0}", taskId), "DomainLogic");
            if (role == null)
                throw new ArgumentException(string.Format(Resources.RoleWithIdNotExists, taskId));
            // The network is chosen by the number stored in the license, not by the role. If no
            // network has that number, the method throws ArgumentException.
            Network currentNetwork =
                repository.GetNetworkByNumber(licenseContainer.LicenseInfo.NetworkInformation.NetworkNumber);
            if (currentNetwork == null)
                throw new ArgumentException(
                    string.Format(Resources.NetworkWithNumberNotExists, licenseContainer.LicenseInfo.NetworkInformation.NetworkNumber));

            // The repository returns the current network's nodes that lack the role's code, and
            // the factory decides which of their ids to return for this role.
            IEnumerable<NetworkNode> networkNodes = repository.GetNetworkNodesWithoutAppliedTask(currentNetwork.Id, role.Code);
            return taskRegistrationFactory.GetNetworkNodesByTask(role, networkNodes);
        }

        /// <summary>
        /// Вернуть идентификаторы сетевых узлов для списка управляемых узлов в редакторе политик.
        /// </summary>
        /// <returns> Коллекция идентификаторов сетевых узлов. </returns>
        public IEnumerable<int> GetNetworkNodesForPolicyManagerManagedNetworkNodesList()
        {
            return repository.GetNetworkNodesForPolicyManagerManagedNetworkNodesList();
        }

        public void Dispose()
        {
            // Exceptions are logged under "Infrastructure" and not rethrown. Because both calls
            // share one try, an exception from the repository's Dispose means the factory's
            // Dispose is not reached.
            try
            {
                repository.Dispose();
                taskRegistrationFactory.Dispose();
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Infrastructure");
            }
        }
    }
}
