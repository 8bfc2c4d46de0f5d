using System.Collections.Generic;
using Lantevan.WinNcc.Edm.Entities.Interfaces;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    /// <summary>
    /// Класс по обработке статуса экспорта сетей связи
    /// </summary>
    public sealed class NetworkExportStatusManager2 : StateManagerBase2
    {
        /// <summary>
        /// Набор идентификаторов сетей связи с измененными объектами
        /// </summary>
        private readonly List<int> changedNetworkObjectIds = new List<int>();

        /// <summary>
        /// Признак наличия обработчиков обновления в БД
        /// </summary>
        public override bool HasPostSaveHandlers
        {
            // Export flags are set during ProcessChanges itself, so nothing waits for the save.
            get { return false; }
        }

        /// <summary>
        /// Режим постановки
        /// </summary>
        public override StateManagerMode Mode
        {
            get { return StateManagerMode.NetworkExport; }
        }

        /// <summary>
        /// Обработать изменения и отметить сети связи, требующие создания экспорта
        /// </summary>
        /// <param name="unitOfWork">Объект информационного обмена</param>        
        public override void ProcessChanges(UnitOfWork unitOfWork)
        {
            try
            {
                // The base walk fills changedNetworkObjectIds through the added and modified
                // overrides below.
                base.ProcessChanges(unitOfWork);

                // если не меняли искомые данные - то и не проверяем
                if (this.changedNetworkObjectIds.Count == 0)
                {
                    // The finally block still clears the list on this early return.
                    return;
                }

                this.NetworksWithChangedObjectsRequiresCreatingExport(unitOfWork);
            }
            finally
            {
                // Clearing in finally keeps ids from leaking into the next pass even when the walk
                // or the export update throws.
                this.changedNetworkObjectIds.Clear();
            }            
        }

        /// <summary>
        /// Выполнить обработчики обновления в БД
        /// </summary>
        /// <param name="unitOfWork">Объект информационного обмена</param>        
        public override void ProcessPostSaveHandlers(UnitOfWork unitOfWork)
        {
            // do nothing
        }

        /// <summary>
        /// Обработать добавленные записи
        /// </summary>
        /// <param name="stateEntry">Запись о состоянии</param>
        /// <param name="repository">Репозиторий записей</param>
        protected override void ProcessChangesForAddedEntity(INccEntity2 stateEntry, IEntityRepository repository)
        {
            // Entities without the export interface are silently ignored rather than cast.
            var entity = stateEntry as IEntityWithUpdateNetworkExportStatusLogic2;

            if (entity != null)
            {
                int? id = entity.GetNetworkObjectId();
                this.AddChangedNetworkObject(id);
            }
        }

        /// <summary>
        /// Обработать измененные записи
        /// </summary>
        /// <param name="stateEntry">Запись о состоянии</param>
        /// <param name="repository">Репозиторий записей</param>
        /// <param name="changeReasonProperties">Измененные свойства</param>
        protected override void ProcessChangesForModifiedForCurrentEntity(
            INccEntity2 stateEntry, IEntityRepository repository, IEnumerable<EntityStateEntry.PropertyState> changeReasonProperties)
        {
            var entity = stateEntry as IEntityWithUpdateNetworkExportStatusLogic2;

            if (entity != null)
            {
                int? id = entity.GetNetworkObjectId();
                this.AddChangedNetworkObject(id);
            }
        }

        /// <summary>
        /// Добавить объект в список отлеживаемых
        /// </summary>
        /// <param name="id">Уникальный идентификатор объекта</param>
        private void AddChangedNetworkObject(int? id)
        {
            // Null, zero and negative ids are dropped. Duplicates are kept, so the same id may be
            // passed more than once to the repository query.
            if (id.HasValue && id.Value > 0)
            {
                this.changedNetworkObjectIds.Add(id.Value);
            }
        }

        /// <summary>
        /// Найти сети связи с измененными объектами
        /// </summary>
        private void NetworksWithChangedObjectsRequiresCreatingExport(UnitOfWork unitOfWork)
        {
            var repository = new EntityRepository(unitOfWork);

            var networksToCheck = repository.GetNetworksForChangeStatus(this.changedNetworkObjectIds);
            foreach (Network network in networksToCheck)
            {
                // Every network the repository returns for the collected ids is flagged; the flag
                // is set in memory within this unit of work.
                network.ChangeExportStatusToRequireCreating();
            }
        }
    }
}
