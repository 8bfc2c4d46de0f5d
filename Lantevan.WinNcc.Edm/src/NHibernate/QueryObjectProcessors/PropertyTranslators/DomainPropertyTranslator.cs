using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.QueryObjects;

using NHibernate;
using NHibernate.Criterion;


namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.PropertyTranslators
{
    /// <summary>
    ///     Транслятор константных свойств для сущностей из Contracts.Domain
    /// </summary>
    public sealed class DomainPropertyTranslator : PropertyTranslator
    {
        /// <summary>
        ///     Варианты имен свойства
        /// </summary>
        private readonly List<string> propertyNameAliases = new List<string>();

        /// <summary>
        ///     Инициализирует новый объект <see cref="DomainPropertyTranslator" />, динамически определяя варианты имен свойства
        /// </summary>
        public DomainPropertyTranslator(PropertyInfo propertyInfo)
        {
            PreparePropertyNames(propertyInfo);
        }

        protected override ICriterion ApplyCore(ICriteria criteria, Filter filter)
        {
            var propertyInFilter = PreparePropertyInFilter(filter);

            return CreateRestriction(criteria, PropertyName, propertyInFilter);
        }

        protected override bool IsSatisfiesCore(Filter filter)
        {
            // Matching is case-insensitive, so a filter property "name" satisfies a translator for
            // Name.
            return GetValuablePropertyNames(filter).Any();
        }

        private static bool IsNavigationProperty(PropertyInfo propertyInfo)
        {
            return typeof(EntityKeyObject).IsAssignableFrom(propertyInfo.PropertyType);
        }

        /// <summary>
        ///     Получить варианты имени
        /// </summary>
        private IEnumerable<string> GetValuablePropertyNames(Filter filter)
        {
            return filter.AllProps
                         .Intersect(propertyNameAliases, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        ///     Получить свойство с подходящим именем
        /// </summary>
        private PropertyInFilter PreparePropertyInFilter(Filter filter)
        {
            var valuablePropertyNames = GetValuablePropertyNames(filter).ToList();
            // If a filter holds both "User" and "User.Id" for the same property, it is ambiguous
            // and rejected here.
            if (valuablePropertyNames.Count > 1)
            {
                throw new ArgumentOutOfRangeException(nameof(filter));
            }

            // Only reached after IsSatisfiesCore found a match; with no match, First throws
            // InvalidOperationException.
            return filter.GetProperty(valuablePropertyNames.First());
        }

        /// <summary>
        ///     Получить варианты имени
        /// </summary>
        private void PreparePropertyNames(PropertyInfo propertyInfo)
        {
            // The plain name is always kept as an alias, so filters using it still match
            // navigation properties.
            propertyNameAliases.Add(propertyInfo.Name);
            PropertyName = propertyInfo.Name;

            // Ниже идет некоторая эвристика. Для @property свойств сущностей,
            // в большинстве случаев подходит вариант 'property.Id' для ассоциативных связей.
            if (IsNavigationProperty(propertyInfo))
            {
                var newPropertyName = $"{propertyInfo.Name}.Id";
                propertyNameAliases.Add(newPropertyName);
                // For navigation properties the criterion targets the key, for example a property
                // User is filtered as "User.Id".
                PropertyName = newPropertyName;
            }
        }
    }
}
