/*
 * Opens the same properties dialog starting from a node in a node list. It finds the registration
 * of the applied task given at construction on the selected node and passes it to the inherited
 * ExecuteCore.
 */
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда для окна редактирования дополнительных свойств АЗ,
    /// вызываемого из узла сети.
    /// </summary>
    public class SetAppliedTasRegistrationAdditionalPropertiesInNetworkNodesListCommand : SetAppliedTasRegistrationAdditionalPropertiesCommand
    {
        /// <summary>
        /// Fixed at construction and used as the AppliedTask filter for every node this command is
        /// run on.
        /// </summary>
        private readonly int appliedTaskId;

        public SetAppliedTasRegistrationAdditionalPropertiesInNetworkNodesListCommand(int appliedTaskId)
        {
            this.appliedTaskId = appliedTaskId;
        }

        protected override void ExecuteCommand(object parameter)
        {
            var networkNode = parameter as NetworkNodeDto;
            if (networkNode == null)
            {
                return;
            }

            // The two filters together select this task's registration on this node, and only the
            // first result is used.
            var queryObject = new QueryObject(DomainModel.AppliedTaskRegistration);
            queryObject.Filters.AddProperty("AppliedTask", appliedTaskId);
            queryObject.Filters.AddProperty("NetworkNode", networkNode.Id);

            var appliedTaskRegistration= Service.GetEntityObjectsByQuery(queryObject).Cast<AppliedTaskRegistrationDto>().FirstOrDefault();
            // If the node has no registration for this task, nothing happens.
            if (appliedTaskRegistration == null)
            {
                return;
            }

            ExecuteCore(appliedTaskRegistration);
        }
    }
}
