/*
 * Serves applied-task (role) queries for the communication server by delegating to an
 * AppliedTaskRegistrationAction. Returned AppliedTask entities are converted to AppliedTaskDto by
 * the translator resolved from the service locator, while node-id lists are passed on unchanged.
 * The pipeline owns the action and disposes it in Dispose.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
    public class AppliedTaskRegistrationPipeline : IDisposable
    {
        private readonly AppliedTaskRegistrationAction action;

        public AppliedTaskRegistrationPipeline(AppliedTaskRegistrationAction action)
        {
            this.action = action;
        }

        public IEnumerable<AppliedTaskDto> GetAppliedTasksByNetworkNode(int networkNodeId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("Node Id:{0}", networkNodeId), "RetrievingData");

            // The translator is looked up by the AppliedTask domain model name and cast; the cast
            // throws if that registration resolves to another translator type.
            var translator = (AppliedTaskTranslator)ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.AppliedTask.ToString());

            // Select is deferred, so each entity is converted only when the caller enumerates the
            // result, not inside this method.
            var result = GetAppliedTasksByNetworkNodeId(networkNodeId).Select(item => translator.ConvertToDto(item, true));

            return result;
        }

        public IEnumerable<AppliedTaskDto> GetAppliedTasksFor(TemplateNodeType templateNodeType,
            IEnumerable<int> existingAppliedTaskIds, bool saveData)
        {
            var translator =
                (AppliedTaskTranslator) ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.AppliedTask.ToString());

            var result = action.GetAppliedTasks(templateNodeType, existingAppliedTaskIds, saveData)
                .Select(item => translator.ConvertToDto(item, true));

            return result;
        }

        public IEnumerable<AppliedTaskDto> GetAvailableRolesToReplace(int appliedTaskId)
        {
            var translator =
                (AppliedTaskTranslator) ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.AppliedTask.ToString());

            // The translator is resolved before the action call, so a missing registration fails
            // before any data is fetched.
            var result = action.GetAvailableRolesToReplace(appliedTaskId);

            return result.Select(x => translator.ConvertToDto(x, true));
        }

        public IEnumerable<int> GetNetworkNodesByTask(int taskId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("Task Id:{0}", taskId), "RetrievingData");

            // The node-id collection comes straight from the action without copying or filtering.
            return GetNetworkNodeIdList(taskId);
        }

        public IEnumerable<int> GetNetworkNodesForPolicyManagerManagedNetworkNodesList()
        {
            var result = action.GetNetworkNodesForPolicyManagerManagedNetworkNodesList();

            return result;
        }

        public void Dispose()
        {
            try
            {
                // The null check lets a pipeline built without an action be disposed without
                // error.
                if (action != null)
                {
                    action.Dispose();
                }
            }
            catch (Exception ex)
            {
                // An exception from disposing the action is logged under the network management
                // category and not rethrown.
                WinNccLogger.WriteError(ex, "NetworkManagement");
            }
        }

        /// <summary>
        /// Returns the action's entities without conversion; GetAppliedTasksByNetworkNode turns
        /// them into DTOs.
        /// </summary>
        private IEnumerable<AppliedTask> GetAppliedTasksByNetworkNodeId(int networkNodeId)
        {
            var result = action.GetAppliedTasks(networkNodeId);

            return result;
        }

        private ICollection<int> GetNetworkNodeIdList(int taskId)
        {
            var resutl = action.GetNetworkNodeIds(taskId);

            return resutl;
        }
    }
}
