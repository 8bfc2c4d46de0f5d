/*
 * Base for link translators. The public GetKey and Apply pass straight to the abstract GetKeyCore
 * and ApplyCore, which each derived translator implements. For<TSource, TTarget> starts the fluent
 * setup and returns a selector that creates a concrete translator for that pair of types.
 */
using Lantevan.WinNcc.Contracts.QueryObjects;

using NHibernate;

namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.Links
{
    /// <summary>
    ///     Обобщенный транслятор ссылочных свойств в DetachedCriteria
    /// </summary>
    public abstract class LinkPropertyTranslator : ILinkPropertyTranslator
    {
        /// <summary>
        ///     Создает транслятор для указанных типов
        /// </summary>
        public static LinkPropertyTranslatorSelector<TSource, TTarget> For<TSource, TTarget>()
            where TSource : EntityKeyObject
            where TTarget : EntityKeyObject
        {
            // A new selector is created on each call and holds only the two type arguments.
            return new LinkPropertyTranslatorSelector<TSource, TTarget>();
        }

        /// <inheritdoc/>
        public LinkPropertyTranslatorKey GetKey()
        {
            return GetKeyCore();
        }

        /// <inheritdoc/>
        public ICriteria Apply(ICriteria criteria, QueryLinkObject query)
        {
            return ApplyCore(criteria, query);
        }

        protected abstract ICriteria ApplyCore(ICriteria criteria, QueryLinkObject query);

        protected abstract LinkPropertyTranslatorKey GetKeyCore();
    }
}
