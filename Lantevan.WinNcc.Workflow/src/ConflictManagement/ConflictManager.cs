using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.ServiceLocation;

using Unity;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
    /// <summary>
    /// Предоставляет реализацию службы проверки конфликтов.
    /// </summary>
    public class ConflictManager : IConflictManager, IDisposable
    {
        /// <summary>
        /// Типы объектов, проверяющие конфликты.
        /// </summary>
        private static readonly IDictionary<IConflictHandler, IEnumerable<ConflictTypeNumber>> ConflictHandlers = 
            new Dictionary<IConflictHandler, IEnumerable<ConflictTypeNumber>>();

        /// <summary>
        /// Инициализирует класс <see cref="ConflictManager"/>,
        /// заполняя справочник всеми найденными обработчиками конфликтов.
        /// </summary>
        static ConflictManager()
        {
            // Only types in the assembly that declares IConflictHandler are scanned; handlers
            // defined in other assemblies are never found.
            Assembly assembly = Assembly.GetAssembly(typeof(IConflictHandler));
            var conflictHandlersTypes = from type in assembly.GetTypes()
                                        where type.GetCustomAttributes(typeof(ConflictHandlerUsageAttribute), true).Any()
                                        select type;
            // Each marked type needs a public parameterless constructor. If the type does not
            // implement IConflictHandler, the cast gives null, and adding a null key then throws
            // ArgumentNullException inside the static constructor.
            IConflictHandler conflictHandler;
            IEnumerable<ConflictTypeNumber> conflictTypeNumbers;
            foreach (Type conflictHandlersType in conflictHandlersTypes)
            {
                conflictHandler = Activator.CreateInstance(conflictHandlersType) as IConflictHandler;
                // Only the first usage attribute is read, and its conflict types become the filter
                // key for the handler.
                conflictTypeNumbers = conflictHandlersType.GetCustomAttributes(
                                           typeof(ConflictHandlerUsageAttribute),
                                           true).OfType<ConflictHandlerUsageAttribute>().First().ConflictTypes;
                
                // The handler instances are created once and shared by every ConflictManager for
                // the life of the process.
                ConflictHandlers.Add(conflictHandler, conflictTypeNumbers);
            }
        }

        /// <summary>
        /// Инициализирует экземпляр класса
        /// <see cref="ConflictManager"/> заданными хранилищем сетевых объектов
        /// и контейнером лицензий.
        /// </summary>
        /// <param name="entityRepository">Репозиторий сетевых объектов.</param>
        /// <param name="licenseContainer">Контейнер лицензий.</param>
        public ConflictManager(IEntityRepository entityRepository, ILicenseContainer licenseContainer)
        {
            this.EntityRepository = entityRepository;
            this.LicenseContainer = licenseContainer;
        }

        /// <summary>
        /// Получить репозиторий сетевых объектов.
        /// </summary>
        private IEntityRepository EntityRepository { get; set; }

        private ILicenseContainer LicenseContainer { get; set; }

        /// <summary>
        /// Проверяет модель предметной области на конфликты и записывает данные в журнал.
        /// </summary>
        public void Check(IEnumerable<ConflictTypeNumber> conflictTypes, IEnumerable<INccEntity2> entities)
        {
            // Existing conflicts are cleared before any check runs, so only the handlers selected
            // below rebuild conflicts. Any other conflict types stay cleared.
            ClearAllConflicts();
            // A null or empty type list runs every registered handler.
            if (conflictTypes == null || !conflictTypes.Any())
            {
                foreach (var conflictHandler in ConflictHandlers)
                {
                    conflictHandler.Key.Check(entities);
                }    
            }
            else
            {
                // A handler runs when any of its declared types is among the requested ones; it is
                // run once, even if several of its types match.
                foreach (var conflictHandler in ConflictHandlers.Where(i => i.Value.Any(v => conflictTypes.Any(ct => ct == v))).Select(i => i.Key))
                {
                    conflictHandler.Check(entities);
                }     
            }
        }

        /// <summary>
        /// Выполняет приложение-определенные задачи, связанные с высвобождением,
        /// освобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        public void Dispose()
        {
            // The repository passed in is disposed here, so the caller hands over ownership of it.
            if (EntityRepository != null)
            {
                EntityRepository.Dispose();
            }
        }

        /// <summary>
        /// Очищает все конфликты
        /// </summary>
        private void ClearAllConflicts()
        {
            EntityRepository.ClearConflicts();
        }
    }
}
