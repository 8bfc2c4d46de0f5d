using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;


using Lantevan.WinNcc.Communication.Server.NetworkImportManager.Cleaners;
using Lantevan.WinNcc.Communication.Server.Properties;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.Cleaners
{
    /// <summary>
    /// Reconciles pending import operations with what already exists: drops or replaces updates for
    /// existing objects and links and appends deletions for obsolete ones. The list passed in is
    /// changed in place.
    /// </summary>
    public class OperationsCleaner : IOperationsCleaner
    {
        private readonly IImportOperationCache cache;
        /// <summary>
        /// Номер доверенной сети из коллекции объектов.
        /// </summary>
        private readonly int trustedNetworkNumber;

        /// <summary>
        /// Связи, которые следует удалить.
        /// </summary>
        private readonly AssociationType[] associationTypes = new AssociationType[]
        {
            AssociationType.UserDivisionRegistration,
            AssociationType.Collective,
            AssociationType.AppliedTaskRegistration
        };

        /// <summary>
        /// Сетевые объекты, которые следует удалить.
        /// </summary>
        private readonly DomainModel[] types = new DomainModel[]
        {
            DomainModel.NetworkGroup,
            DomainModel.Coordinator,
            DomainModel.Workstation,
            DomainModel.Endpoint,
            DomainModel.User
        };

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="cache">Кэш.</param>
        public OperationsCleaner(IImportOperationCache cache, int trustedNetworkNumber)
        {
            this.cache = cache;
            // Passed on to the network object cleaner, which only updates a node address when the
            // stored address belongs to this network.
            this.trustedNetworkNumber = trustedNetworkNumber;
        }

        /// <summary>
        /// Возвращает список операций удаления объектов.
        /// </summary>
        /// <param name="operations">Операции обновления.</param>
        /// <returns>Список операций удаления.</returns>
        public List<IOperation> GetDeleteOperations(IList<IOperation> operations)
        {
            // Удалим все связи, имеющие удаляемый абонентский узел.
            var deleteOperations = operations
                .Where(x => x.OperationMode == OperationMode.Delete)
                .Where(x => DomainModel.NetworkObject.HasFlag(x.ObjectType))
                .ToList();
            // Deletions of network objects, collected so that link deletions touching those
            // objects are not added a second time.
            return deleteOperations;
        }

        /// <summary>
        /// Обработать список операций.
        /// </summary>
        /// <param name="operations">Операции обновления.</param>
        /// <returns>Отфильтрованный список операций обновления.</returns>
        public IEnumerable<IOperation> Process(IList<IOperation> operations)
        {
            // Both cleaners share the one cache. Each throws ArgumentException for a type outside
            // its own list, so the arrays here must stay within theirs.
            var networkObjectsOperationCleaner = new OperationsCleanerForNetworkObjects(this.cache, this.trustedNetworkNumber);
            var linksOperationCleaner = new OperationsCleanerForLinks(this.cache);

            foreach (var type in this.types)
            {
                // Изменим операции обновления для объектов, которые уже существуют.
                networkObjectsOperationCleaner.CleanOperationsForExistingObjects(operations, type);

                // Добавим операции на удаления объектов, которые следует удалить.
                networkObjectsOperationCleaner.AddOperationsForDeletion(operations, type);
            }

            // This must run after the object pass, because that pass appends the object deletions
            // that this list is meant to include.
            var deleteOperations = this.GetDeleteOperations(operations);

            foreach (var type in this.associationTypes)
            {
                // Изменим операции обновления для связей, которые уже существуют.
                linksOperationCleaner.CleanOperationsForExistingLinks(operations, type);

                // Добавим операции на удаления связей, которые следует удалить.
                linksOperationCleaner.AddOperationsForDeletion(operations, type, deleteOperations);
            }

            // The same list instance that was passed in, now with items removed and appended.
            return operations;
        }
    }
}
