namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.PropertyTranslators
{
    using System;
    using global::NHibernate;
    using global::NHibernate.Criterion;
    using Contracts.QueryObjects;

    /// <summary>
    /// Turns a filter on a property that the entity lacks into a restriction on a real property
    /// that is reached through joins.
    /// </summary>
    public sealed class VirtualPropertyTranslator : PropertyTranslator
    {
        /// <summary>
        /// Adds the joins to the criteria and returns the criteria that PropertyName is resolved
        /// against.
        /// </summary>
        private readonly Func<ICriteria, ICriteria> translator;
        private Func<object, object> valueConverter;

        public VirtualPropertyTranslator(string virtualPropertyName, string propertyName, Func<ICriteria, ICriteria> translator)
        {
            VirtualPropertyName = virtualPropertyName;
            PropertyName = propertyName;

            this.translator = translator;
        }

        public string VirtualPropertyName { get; private set; }

        public static VirtualPropertyTranslatorBuilder For(string virtualPropertyName)
        {
            return VirtualPropertyTranslatorBuilder.For(virtualPropertyName);
        }

        /// <summary>
        /// The stored converter casts the filter value to TValue, so a value of another type throws
        /// InvalidCastException when the query is built. A later call replaces the earlier
        /// converter, and the method returns this for chaining.
        /// </summary>
        public VirtualPropertyTranslator ConvertWith<TValue, TResult>(Func<TValue, TResult> converter)
        {
            valueConverter = x => (object) converter((TValue) x);

            return this;
        }

        /// <summary>
        /// The joins must run first so that PropertyName is resolved on the joined criteria and not
        /// on the root entity.
        /// </summary>
        protected override ICriterion ApplyCore(ICriteria criteria, Filter filter)
        {
            return CreateCriterion(translator(criteria), filter);
        }

        /// <summary>
        /// Matches on the virtual name only. PropertyName never appears in the incoming filter.
        /// </summary>
        protected override bool IsSatisfiesCore(Filter filter)
        {
            return filter.AllProps.Contains(VirtualPropertyName);
        }

        private ICriterion CreateCriterion(ICriteria criteria, Filter filter)
        {
            var propFilter = PreparePropertyInFilter(filter);

            return CreateRestriction(criteria, PropertyName, propFilter);
        }

        private PropertyInFilter PreparePropertyInFilter(Filter filter)
        {
            var propFilter = filter.GetProperty(VirtualPropertyName);

            // With no converter, the filter value is passed through unchanged.
            if (valueConverter != null)
            {
                // Writes the converted value back onto the object returned by GetProperty.
                propFilter.PropertyValue = valueConverter(propFilter.PropertyValue);
            }

            return propFilter;
        }
    }
}
