/*
 * Translates a filter property that has no matching entity property. ApplyCore reads the filter
 * entry stored under VirtualPropertyName and converts its value if a converter was set. It then
 * runs translatorFunc to add joins, and builds the restriction on PropertyName against the
 * criteria that translatorFunc returns. IsSatisfiesCore reports whether the filter carries that
 * name.
 */
using System;

using Lantevan.WinNcc.Contracts.QueryObjects;

using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;

using ICriteria = NHibernate.ICriteria;

namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.PropertyTranslators
{
    /// <summary>
    ///     Транслятор константных свойств с произвольными условиями, не сопоставимыми с сущностями из Contracts.Domain
    /// </summary>
    public sealed class VirtualPropertyTranslator : PropertyTranslator
    {
        /// <summary>
        ///     Функция для выполнения запроса к БД: добавляет соединения и возвращает критерий,
        ///     относительно которого разрешается PropertyName
        /// </summary>
        private readonly Func<ICriteria, ICriteria> translatorFunc;

        /// <summary>
        /// Stays null until ConvertWith is called, and in that case the filter value is used as it
        /// is.
        /// </summary>
        private Func<object, object> valueConverter;

        public VirtualPropertyTranslator(string virtualPropertyName, string propertyName, Func<ICriteria, ICriteria> translatorFunc)
        {
            this.translatorFunc = translatorFunc;
            PropertyName = propertyName;
            VirtualPropertyName = virtualPropertyName;
        }

        public string VirtualPropertyName { get; private set; }

        public static VirtualPropertyTranslatorBuilder For(string virtualPropertyName)
        {
            return VirtualPropertyTranslatorBuilder.For(virtualPropertyName);
        }

        public VirtualPropertyTranslator ConvertWith<TValue, TResult>(Func<TValue, TResult> converter)
        {
            // The cast throws InvalidCastException when the stored value is not a TValue. A boxed
            // int given to ConvertWith<int, string>, for example, passes.
            valueConverter = x => converter((TValue) x);

            return this;
        }

        protected override ICriterion ApplyCore(ICriteria criteria, Filter filter)
        {
            var propertyInFilter = filter.GetProperty(VirtualPropertyName);

            if (valueConverter != null)
            {
                // The converted value replaces PropertyValue on the object that GetProperty
                // returned, before the restriction is built.
                propertyInFilter.PropertyValue = valueConverter(propertyInFilter.PropertyValue);
            }

            // translatorFunc runs first so that its joins and aliases exist when PropertyName is
            // resolved against the criteria it returns.
            return CreateRestriction(translatorFunc(criteria), PropertyName, propertyInFilter);
        }

        protected override bool IsSatisfiesCore(Filter filter)
        {
            return filter.GetProperty(VirtualPropertyName) != null;
        }
    }
}
