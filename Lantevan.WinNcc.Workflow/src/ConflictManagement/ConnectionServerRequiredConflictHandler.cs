using System.Linq;

using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
    /// <summary>
    /// Предоставляет реализацию службы проверки конфликтов исключающих
    /// необходимость сервера соединений для дальнейшего их применения.
    /// </summary>
    [ConflictHandlerUsageAttribute(ConflictTypeNumber.ConnectionServerRequired)]
    public sealed class ConnectionServerRequiredConflictHandler : ConflictHandlerBase
    {
        /// <summary>
        /// Проверяет модель предметной области на конфликты и записывает данные в журнал.
        /// </summary>
        /// <param name="repository">Хранилище сетевых объектов.</param>
        /// <param name="conflictFactory">Фабрика конфликтов.</param>
        protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
        {
            // Duplicate IDs are removed so that each coordinator is loaded only once and appears
            // only once in the conflict.
            var networkNodesIdsWithoutConflict = repository.GetConflictDynCoordinatorsWithoutConnectionServer().Distinct().ToList();
            // When no coordinator matches, no conflict is created.
            if (networkNodesIdsWithoutConflict.Count > 0)
            {
               var networkNodesWithoutConnectionServerConflict = repository.GetNetworkNodesByIdList(networkNodesIdsWithoutConflict);
               conflictFactory.Create(ConflictTypeNumber.ConnectionServerRequired, networkNodesWithoutConnectionServerConflict, null);
            }
        }
    }
}
