namespace Lantevan.WinNcc.Edm
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Edm.NHibernate.Repositories;

    /// <summary>
    /// Класс репозитория для сущностей.
    /// </summary>
    /// <typeparam name="T">Тип сущности.</typeparam>
    public abstract class Repository<T> : ICustomEntityRepository2<T> where T : EntityKeyObject
    {
        /// <summary>
        /// The unit of work object.
        /// </summary>
        protected readonly UnitOfWork UnitOfWork;

        /// <summary>
        /// Initializes a new instance of the <see cref="Repository{T}" /> class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work object.</param>
        protected Repository(UnitOfWork unitOfWork)
            : this()
        {
            // Every operation goes through this unit of work; with the parameterless constructor
            // it stays null and any call throws NullReferenceException.
            UnitOfWork = unitOfWork;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Repository{T}" /> class.
        /// </summary>
        protected Repository()
        {
        }

        /// <summary>
        /// Удаляет сущность.
        /// </summary>
        /// <param name="entity">Сущность.</param>
        public void Delete(T entity)
        {
            UnitOfWork.Delete(entity);
        }

        /// <summary>
        /// Возвращает экземпляр сущности по его идентификатору в базе данных.
        /// </summary>
        /// <param name="id">Идентификатор сущности.</param>
        /// <returns>Возвращает сущность.</returns>
        public T GetById(int id)
        {
            return UnitOfWork.Get<T>(id);
        }

        /// <summary>
        /// Возвращает список экземпляров сущностей по спику идентификаторов.
        /// </summary>
        /// <param name="idList">Спик идентификаторов.</param>
        /// <returns>Список возвращемых сущностей.</returns>
        public IList<T> GetEntitiesByIdList(IEnumerable<int> idList)
        {
            // The Contains call becomes an SQL IN list, so a very large idList can exceed the
            // database's parameter limit. Missing ids are simply absent from the result.
            return UnitOfWork.Query<T>().Where(x => idList.Contains(x.Id)).ToList();
        }

        /// <summary>
        /// Возвращает экземпляр сущности по его идентификатору частично, без полной загрузки его свойств.
        /// </summary>
        /// <param name="id">Идентификатор сущности.</param>
        /// <returns>Возвращает сущность.</returns>
        public T LoadById(int id)
        {
            // Load may return a proxy without hitting the database; a missing row shows up only
            // when the proxy is first used.
            return UnitOfWork.Load<T>(id);
        }

        /// <summary>
        /// Возвращает экземпляр сущности по его идентификатору частично, без полной загрузки его свойств.
        /// </summary>
        /// <typeparam name="TResult">Тип.</typeparam>
        /// <param name="id">Идентификатор сущности.</param>
        /// <returns>Возвращает сущность.</returns>
        public TResult LoadById<TResult>(int id)
        {
            return UnitOfWork.Load<TResult>(id);
        }

        /// <summary>
        /// Metod for builds query.
        /// </summary>
        /// <returns>Returns queryable object.</returns>
        public IQueryable<T> Query()
        {
            return UnitOfWork.Query<T>();
        }

        /// <summary>
        /// Обновляет экземпляры сущностей в текущем сеансе со сущностями соответствующих строк базы данных.
        /// </summary>
        /// <param name="entityList">Список сущностей.</param>
        public void Refresh(IEnumerable<T> entityList)
        {
            // Reloading overwrites unsaved in-memory changes with the database state.
            this.UnitOfWork.Refresh(entityList);
        }

        /// <summary>
        /// Сохраняет сущность.
        /// </summary>
        /// <param name="entity">Сущность.</param>
        public void Save(T entity)
        {
            // SaveOrUpdate decides between insert and update from the entity's state; the write
            // happens at flush.
            UnitOfWork.SaveOrUpdate(entity);
        }

        /// <summary>
        /// Сохраняет несколько сущностей.
        /// </summary>
        /// <param name="entity">Сохраняемые сущности.</param>
        public void SaveEntities(params DomainObject[] entity)
        {
            // Each object is saved in array order, and an empty array does nothing.
            foreach (DomainObject domainObject in entity)
            {
                UnitOfWork.SaveOrUpdate(domainObject);
            }
        }

        /// <summary>
        /// Возвращает экземпляр сущности по его идентификатору в базе данных.
        /// </summary>
        /// <param name="id">Идентификатор сущности.</param>
        /// <typeparam name="TResult">Тип.</typeparam>
        /// <returns>Возвращает сущность.</returns>
        public TResult GetById<TResult>(int id)
        {
            return UnitOfWork.Get<TResult>(id);
        }

        /// <summary>
        /// Сохранить сущность.
        /// </summary>
        /// <param name="entity">Сохраняемая сущность.</param>
        public void Save(EntityKeyObject entity)
        {
            UnitOfWork.SaveOrUpdate(entity);
        }
    }
}
