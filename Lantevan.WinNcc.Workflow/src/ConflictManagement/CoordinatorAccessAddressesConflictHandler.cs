using System.Linq;

using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
    /// <summary>
    /// Предоставляет реализацию службы проверки конфликтов исключающих
    /// адреса доступа для динамических координаторов для дальнейшего их применения.
    /// </summary>
    [ConflictHandlerUsageAttribute(ConflictTypeNumber.CoordinatorAccessAddresses)]
    public class CoordinatorAccessAddressesConflictHandler : ConflictHandlerBase
    {
        /// <summary>
        /// Проверяет модель предметной области на конфликты и записывает данные в журнал.
        /// </summary>
        /// <param name="repository">Хранилище сетевых объектов.</param>
        /// <param name="conflictFactory">Фабрика конфликтов.</param>
        protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
        {
            // IDs are de-duplicated before the nodes are loaded, so each dynamic coordinator is
            // listed only once.
            var dynamicCoordinatorsIds = repository.GetDynamicCoordinatorsWithoutAddressesConflicts().Distinct().ToList();
            if (dynamicCoordinatorsIds.Count > 0)
            {
                var dynamicCoordinators = repository.GetNetworkNodesByIdList(dynamicCoordinatorsIds);
                // A single conflict is created that covers all the matching coordinators, with no
                // extra data.
                conflictFactory.Create(ConflictTypeNumber.CoordinatorAccessAddresses, dynamicCoordinators, null);
            }
        }
    }
}
