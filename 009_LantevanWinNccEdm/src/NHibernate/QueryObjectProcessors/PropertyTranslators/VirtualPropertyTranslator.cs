using System;

using Lantevan.WinNcc.Contracts.Criteria;
using Lantevan.WinNcc.Contracts.QueryObjects;

using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;

using NHibernateExtensions;

using ICriteria = NHibernate.ICriteria;

namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.PropertyTranslators
{
    /// <summary>
    ///     Транслятор константных свойств с произвольными условиями, не сопоставимыми с сущностями из Contracts.Domain
    /// </summary>
    public sealed class VirtualPropertyTranslator : PropertyTranslator
    {
        /// <summary>
        ///     Функция для выполнения запроса к БД
        /// </summary>
        private readonly Func<ICriteria, ICriteria> translatorFunc;

        public VirtualPropertyTranslator(string virtualPropertyName, string propertyName, Func<ICriteria, ICriteria> translatorFunc)
        {
            this.translatorFunc = translatorFunc;
            PropertyName = propertyName;
            PropertyAlias = virtualPropertyName;
        }

        protected override ICriterion ApplyCore(ICriteria criteria, Filter filter)
        {
            // Filter properties are looked up by the virtual name, but the restriction is built on
            // the real property path.
            var propertyInFilter = filter.GetProperty(PropertyAlias);
            // The joins must be added to the criteria before the restriction that refers to their
            // aliases.
            ApplyTranslator(criteria);

            return CreateRestriction(criteria, PropertyName, propertyInFilter);
        }

        protected override bool IsSatisfiesCore(Filter filter)
        {
            // A property not present in the filter, so GetProperty returned null, is skipped and
            // never applied.
            return filter.GetProperty(PropertyAlias) != null;
        }

        /// <summary>
        ///     Принудительно выполнить запрос
        /// </summary>
        private void ApplyTranslator(ICriteria query)
        {
            // The result is discarded; the join is kept only because CreateCriteria registers it
            // on the root criteria.
            translatorFunc(query);
        }
    }
}
