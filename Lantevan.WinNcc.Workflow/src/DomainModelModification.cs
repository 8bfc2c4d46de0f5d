using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Resources;
using System.Transactions;

using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow
{
    /// <summary>
    /// Обработчик режима редактирования и модификации, преобразующий
    /// пришедшие запросы в соответствующие действия с моделью предметной
    /// области.
    /// </summary>
    public abstract class DomainModelModification : IAction, IDisposable
    {
        /// <summary>
        /// Members in this list are disposed together in Dispose; the repository is added by the
        /// main constructor.
        /// </summary>
        protected readonly ICollection<IDisposable> DisposableMember = new Collection<IDisposable>();

        /// <summary>
        /// Инициализирует экземпляр класса
        /// <see cref="DomainModelModification"/> заданным хранилищем
        /// сетевых объектов и кэшем событий.
        /// </summary>
        /// <param name="repository">Хранилище сетевых объектов.</param>
        /// <param name="eventsCache">Кэш событий.</param>
        protected DomainModelModification(
            IEntityRepository repository,
            IEventsCache eventsCache)
        {
            Repository = repository;
            EventsCache = eventsCache;
            // The repository is owned here and is disposed along with this object.
            DisposableMember.Add(Repository);
        }

        /// <summary>
        /// When this constructor is used, Repository and EventsCache stay null, so calling Commit
        /// would throw.
        /// </summary>
        protected DomainModelModification()
        {
        }

        /// <summary>
        /// Кэш событий.
        /// </summary>
        protected IEventsCache EventsCache { get; private set; }

        /// <summary>
        /// Хранилище сетевых объектов.
        /// </summary>
        protected IEntityRepository Repository { get; private set; }

        /// <summary>
        /// Выполняет приложение-определенные задачи, связанные с высвобождением,
        /// освобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var disposableItem in DisposableMember)
            {
                // Each member is disposed on its own, so a failure in one is logged and does not
                // stop the rest from being disposed.
                try
                {
                    disposableItem.Dispose();
                }
                catch (Exception e)
                {
                    WinNccLogger.WriteError(e, "NetworkManagement");
                }
            }
        }

        /// <summary>
        /// Сохраняет изменения в репозиторий.
        /// </summary>
        protected void Commit()
        {
            Repository.Save();
        }

        /// <summary>
        /// Выполняет действие над сетевыми объектами.
        /// </summary>
        /// <param name="actionParameter">Параметр действия.</param>
        /// <param name="entities">Сетевые объекты.</param>
        public abstract void Run(
            ActionParameter actionParameter,
            params EntityKeyObject[] entities);
    }
}
