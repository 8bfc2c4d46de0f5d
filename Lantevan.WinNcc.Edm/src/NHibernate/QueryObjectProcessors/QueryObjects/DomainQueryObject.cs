namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.QueryObjects
{
    using Edm;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.QueryObjects;

    /// <summary>
    /// Параметр фильтрации сущностей доменной модели.
    /// </summary>
    /// <typeparam name="TEntityKeyObject">Тип данных элемента фильтрации, представляет
    /// тип данных, наследующий <see cref="EntityKeyObject"/>.</typeparam>
    public sealed class DomainQueryObject<TEntityKeyObject> : QueryObject
        where TEntityKeyObject : EntityKeyObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryObject"/> class.
        /// </summary>
        public DomainQueryObject()
            : base(GetModel<TEntityKeyObject>(), false, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryObject"/> class.
        /// </summary>
        /// <param name="useNot">if set to <c>true</c> [use not].</param>
        /// <param name="useOrLink">if set to <c>true</c> [use or link].</param>
        public DomainQueryObject(bool useNot = false, bool useOrLink = false)
            : base(GetModel<TEntityKeyObject>(), useNot, useOrLink)
        {
        }

        /// <summary>
        /// Получить доменную модель сущности.
        /// </summary>
        /// <typeparam name="TEntity">Тип данных элемента фильтрации, представляет
        /// тип данных, наследующий <see cref="EntityKeyObject"/>.</typeparam>
        /// <returns>Доменная модель сущности.</returns>
        private static DomainModel GetModel<TEntity>()
            where TEntity : EntityKeyObject
        {
            // The query model is looked up by the entity type, so each TEntityKeyObject must be
            // known to DomainModelMapper2.
            return DomainModelMapper2.GetDomainModel<TEntity>();
        }
    }
}
