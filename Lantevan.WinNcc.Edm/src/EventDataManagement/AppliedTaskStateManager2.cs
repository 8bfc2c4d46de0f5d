using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Edm.Entities;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    /// <summary>
    /// Класс по обработке состояния применяемых задач
    /// </summary>
    public class AppliedTaskStateManager2 : StateManagerBase2
    {
        /// <summary>
        /// Признак наличия обработчиков обновления в БД
        /// </summary>
        public override bool HasPostSaveHandlers
        {
            // No work is ever queued after save here, so callers may skip ProcessPostSaveHandlers
            // for this manager.
            get { return false; }
        }

        /// <summary>
        /// Режим постановки
        /// </summary>
        public override StateManagerMode Mode
        {
            get { return StateManagerMode.AppliedTask; }
        }

        /// <summary>
        /// Обработать изменения регистраций применяемых задач
        /// </summary>
        /// <param name="unitOfWork">Объект информационного обмена</param>
        public override void ProcessChanges(UnitOfWork unitOfWork)
        {
            // The base change walk is not run here, so the added and modified overrides below are
            // never reached through this method.
            ProcessSummaryAppliedTaskRegistrationState(unitOfWork);
        }

        /// <summary>
        /// Выполнить обработчики обновления в БД
        /// </summary>
        /// <param name="unitOfWork">Объект информационного обмена</param>
        public override void ProcessPostSaveHandlers(UnitOfWork unitOfWork)
        {
        }

        /// <summary>
        /// Обработать добавленные записи
        /// </summary>
        /// <param name="stateEntry">Запись о состоянии</param>
        /// <param name="repository">Репозиторий записей</param>
        protected override void ProcessChangesForAddedEntity(INccEntity2 stateEntry, IEntityRepository repository)
        {
            // do nothing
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
            // do nothing
        }

        private void ProcessSummaryAppliedTaskRegistrationState(UnitOfWork unitOfWork)
        {
            // OfType filters by runtime type, so only registration objects among the changed set
            // are visited; an empty set does nothing.
            var list = unitOfWork.GetChangedObjects().OfType<AppliedTaskRegistration>();

            foreach (var registration in list)
            {
                AppliedTask appliedTask = registration.AppliedTask;
                // Overwrite is true, so the task becomes Modified even if it was already marked
                // Added or another event type.
                appliedTask.EntityStateEntry.MarkAsModified(true);
            }
        }
    }
}
