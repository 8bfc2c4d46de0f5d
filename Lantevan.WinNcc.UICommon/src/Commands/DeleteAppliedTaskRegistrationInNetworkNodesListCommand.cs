/*
 * Turns the selected rows of a network-node list into the applied task registrations to delete. It
 * reads node ids from each view model's context and queries the service with them and the task id
 * given at construction.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.UICommon.ViewModels;

    /// <summary>
    /// Команда для удаления регистрации СЗД на узлах сети
    /// </summary>
    public class DeleteAppliedTaskRegistrationInNetworkNodesListCommand : DeleteAppliedTaskRegistrationCommand
    {
        private readonly int appliedTaskId;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="appliedTaskId">Идентификатор сзд</param>
        public DeleteAppliedTaskRegistrationInNetworkNodesListCommand(int appliedTaskId)
        {
            this.appliedTaskId = appliedTaskId;
        }

        /// <summary>
        /// Вернуть регистрации сзд по выбранным регистрируемыми объектам
        /// </summary>
        /// <param name="selectedViewModels">Выбранные модели</param>
        /// <returns>Регистрации сзд</returns>
        protected override List<AppliedTaskRegistrationDto> GetAppliedTaskRegistrationDtosFromViewModels(IEnumerable<IViewModel> selectedViewModels)
        {
            // Cast throws InvalidCastException if any selected context value is not a
            // NetworkNodeDto; an empty selection gives an empty id array.
            var selectedNetworkNodeIds = selectedViewModels.Select(vm => vm.GetContext<BaseDto>().Value).Cast<NetworkNodeDto>().Select(
                x => x.Id).ToArray();
            var query = new QueryObject(DomainModel.AppliedTaskRegistration, false);
            // Filters on the task id fixed at construction; the next filter matches the node
            // against all selected ids with In.
            query.Filters.AddProperty("AppliedTask", appliedTaskId);
            query.Filters.AddProperty("NetworkNode", selectedNetworkNodeIds, FilterOperator.In);
            // Cast also throws if the service returns any entity that is not an
            // AppliedTaskRegistrationDto.
            var registrations = Service.GetEntityObjectsByQuery(query).Cast<AppliedTaskRegistrationDto>().ToList();
            return registrations;
        }
    }
}
