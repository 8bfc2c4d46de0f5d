using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
    /// <summary>
    /// Предоставляет реализацию службы проверки конфликтов исключающих
    /// дополнительные роли для дальнейшего их применения.
    /// </summary>
    [ConflictHandlerUsageAttribute(ConflictTypeNumber.AdditionalRoleExpired)]
    public class AdditionalRolesExpireConflictHandler : ConflictHandlerBase
    {
        /// <summary>
        /// Проверяет модель предметной области на конфликты и записывает данные в журнал.
        /// </summary>
        /// <param name="repository">Хранилище сетевых объектов.</param>
        /// <param name="conflictFactory">Фабрика конфликтов.</param>
        protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
        {
            // This check ignores the entities argument and always runs over the whole repository.
            repository.CreateRoleLicenseExpiredConflict(ConflictTypeNumber.AdditionalRoleExpired);
        }
    }
}
