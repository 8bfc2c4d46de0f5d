using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    using System;
    using System.Linq;
    using Lantevan.WinNcc.Edm.Entities;

    /// <summary>
    /// Класс по обработке состояния состояния ключей НЦУ
    /// </summary>
    public class KeyInfoStateManager2 : StateManagerBase2
    {
        /// <summary>
        /// Словарь с обработчиками обновления в БД
        /// </summary>
        private readonly Dictionary<int, Action<IEntityRepository>> postSaveHandlers =
            new Dictionary<int, Action<IEntityRepository>>();

        /// <summary>
        /// Признак наличия обработчиков обновления в БД
        /// </summary>
        public override bool HasPostSaveHandlers
        {
            // True only when the last ProcessChanges queued at least one node whose KeyDiskStatus
            // was touched.
            get { return this.postSaveHandlers.Count > 0; }
        }

        /// <summary>
        /// Режим постановки
        /// </summary>
        public override StateManagerMode Mode
        {
            get { return StateManagerMode.KeyInfo; }
        }

        /// <summary>
        /// Обработать изменения состояния ключей
        /// </summary>
        /// <param name="unitOfWork">Объект информационного обмена</param>
        public override void ProcessChanges(UnitOfWork unitOfWork)
        {
            // Handlers from an earlier pass are dropped first, so only this pass's nodes run after
            // save.
            this.postSaveHandlers.Clear();
            base.ProcessChanges(unitOfWork);

            // Runs after the base walk so that per-entity key state updates are applied before
            // node summaries are computed.
            ProcessSummaryKeyInfoState(unitOfWork);
        }

        /// <summary>
        /// Выполнить обработчики обновления в БД
        /// </summary>
        /// <param name="unitOfWork">Объект информационного обмена</param>
        public override void ProcessPostSaveHandlers(UnitOfWork unitOfWork)
        {
            foreach (var handler in this.postSaveHandlers.Values)
            {
                // A fresh repository is built for each handler over the same unit of work.
                handler(new EntityRepository(unitOfWork));
            }
        }

        /// <summary>
        /// Обработать добавленные записи
        /// </summary>
        /// <param name="stateEntry">Запись о состоянии</param>
        /// <param name="repository">Репозиторий записей</param>
        protected override void ProcessChangesForAddedEntity(INccEntity2 stateEntry, IEntityRepository repository)
        {
            // A hard cast: an added entity routed to this manager that lacks the interface throws
            // InvalidCastException.
            var entity = (IEntityWithUpdateKeyInfoStateLogic2)stateEntry;
            entity.UpdateKeyInfoState(repository);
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
            // Entities that can use the changed property list take priority; others fall back to
            // the plain update, which also throws if the cast fails.
            var reasonEntity = stateEntry as IEntityWithUpdateKeyInfoStateReasonLogic;
            if (reasonEntity != null)
            {
                reasonEntity.UpdateKeyInfoStateWithReason(repository, changeReasonProperties);
            }
            else
            {
                var entity = (IEntityWithUpdateKeyInfoStateLogic2)stateEntry;
                entity.UpdateKeyInfoState(repository);
            }
        }

        /// <summary>
        /// Добавить обработчик обновления в БД
        /// </summary>
        /// <param name="id">Идентификатор сущности</param>
        /// <param name="handler">Обработчик</param>
        private void AddPostSaveHandler(int id, Action<IEntityRepository> handler)
        {
            // At most one handler per entity id is kept; a second request for the same node in one
            // pass is ignored, keeping the first delegate.
            if (!this.postSaveHandlers.ContainsKey(id))
            {
                this.postSaveHandlers.Add(id, handler);
            }
        }

        /// <summary>
        /// Обработать сводку статусов ключей
        /// </summary>
        /// <param name="unitOfWork">Объект информационного обмена</param>
        private void ProcessSummaryKeyInfoState(UnitOfWork unitOfWork)
        {
            var changedItems = unitOfWork.GetChangedObjects();
            // Only nodes whose event is Modified or Changed are summarised; added or deleted nodes
            // are skipped.
            var networkNodes =
                changedItems
                .Where(i =>
                    i.EntityStateEntry.EventType == DomainEventType.Modified
                    || i.EntityStateEntry.EventType == DomainEventType.Modified)
                .OfType<NetworkNode>()
                .ToList();

            foreach (var node in networkNodes)
            {
                UpdateSummaryKeyInfoStateForNetworkNode(node);
            }
        }

        /// <summary>
        /// Обработать сводку статуса ключа для сетевого узла
        /// </summary>
        /// <param name="node">Сетевой узел</param>
        private void UpdateSummaryKeyInfoStateForNetworkNode(NetworkNode node)
        {
            // Name matching is case-insensitive, so the lower-case first letter in
            // "caUpdateStatus" still matches a property recorded under another case.
            var statesWasModified = node.EntityStateEntry.IsTouched("KeySetStatus", "DictionaryStatus", "caUpdateStatus");
            if (statesWasModified)
            {
                node.SetSummaryKeyInfoState();
            }

            var keyDiskStatusWasModified = node.EntityStateEntry.IsTouched("KeyDiskStatus");
            if (keyDiskStatusWasModified)
            {
                // The disk status summary is deferred until after the database update rather than
                // set now.
                AddPostSaveHandler(node.Id, node.UpdateSummaryKeyInfoAndKeyDiskStatus);
            }
        }
    }
}
