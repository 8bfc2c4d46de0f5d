using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
    /// <summary>
    /// Предоставляет реализацию службы проверки конфликтов "нерешенные задачи"
    /// и "нерешенные конфликты" для дальнейшего их применения.
    /// </summary>
    [ConflictHandlerUsageAttribute(ConflictTypeNumber.WorkstationNotRegInAppliedTask, ConflictTypeNumber.CoordinatorNotRegInAppliedTask)]
    public class AppliedTaskConflictHandler : ConflictHandlerBase
    {
        /// <summary>
        /// Проверяет модель предметной области на конфликты
        /// "нерешенные задачи" и "нерешенные конфликты" и записывает данные в журнал.
        /// </summary>
        /// <param name="repository">Хранилище сетевых объектов.</param>
        /// <param name="conflictFactory">Фабрика конфликтов.</param>
        /// <param name="entities">Проверяемые сетевые объекты</param>
        protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, IEnumerable<INccEntity2> entities = null)
        {
            var deletedNetworkNodes = new List<int>();
            // A null entity set gives an empty list, so the repository is always passed a list and
            // never null.
            if (entities != null)
            {
                // Only the IDs of NetworkNode entities are passed on; all other entity kinds are
                // ignored.
                deletedNetworkNodes.AddRange(entities.Where(entity => entity is NetworkNode).Select(x => x.Id));
            }
            repository.CreateAppliedTaskConflicts(deletedNetworkNodes);
        }
    }
}
