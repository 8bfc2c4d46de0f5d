using System.Collections.Generic;
using System.Transactions;

using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.ServiceLocation;

using Unity;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
    /// <summary>
    /// Предоставляет базовый класс для проверки конфликтов.
    /// </summary>
    public abstract class ConflictHandlerBase : IConflictHandler
    {
        /// <summary>
        /// Проверяет модель предметной области на конфликты и записывает данные в журнал.
        /// </summary>
        /// <param name="repository">Хранилище сетевых объектов.</param>
        /// <param name="conflictFactory">Фабрика конфликтов.</param>
        protected abstract void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, IEnumerable<INccEntity2> entities = null);

        /// <summary>
        /// Проверяет переданные объекты на конфликты
        /// </summary>
        /// <param name="entities">Сетевые объекты, которые необходимо проверить</param>
        public void Check(IEnumerable<INccEntity2> entities = null)
        {
            // Each handler runs in its own transaction, so a failure in one check does not roll
            // back the others.
            using (var transaction = new TransactionScopeDecorator(TransactionScopeOption.Required))
            {
                // The repository is created without events, so writing conflicts raises no change
                // notifications.
                using (var repository = RepositoryFactory.CreateWithoutEvents())
                {
                    var licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
                    var conflictFactory = new ConflictFactory(repository, licenseContainer);
                    CheckConflicts(repository, conflictFactory, entities);
                    // Save runs inside the scope, but nothing is final until Complete. If an
                    // exception occurs first, the scope is left without Complete and the work is
                    // rolled back.
                    repository.Save();
                }

                transaction.Complete();
            }
        }
    }
}
