namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.PropertyTranslators
{
    using System;

    using global::NHibernate;
    using global::NHibernate.Criterion;
    using Edm.NHibernate.Utils.Expressions;

    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.QueryObjects;

    /// <summary>
    /// Представляет транслятор свойства запроса данных фильтрации в правило фильтрации NHibernate.
    /// </summary>
    public abstract class PropertyTranslator
    {
        /// <summary>
        /// Возвращает транслированое свойство фильтрации нэйм-спейса запроса данных <see cref="QueryObject"/>
        /// в правило фильтрации NHibernate.
        /// </summary>
        /// <param name="criteria"><see cref="ICriteria"/> выполняется запрос фильтрации данных.</param>
        /// <param name="filter">Свойство фильтрации нэйм-спэйса запроса данных <see cref="QueryObject"/>.</param>
        /// <returns>Возвращает правило фильтрации в формате NHibernate .</returns>
        protected abstract ICriterion ApplyCore(ICriteria criteria, Filter filter);

        /// <summary>
        /// Возвращает логическое значение, указывающее удовлетворяет ли это свойство транслятора
        /// свойству фильтрации нэйм-спэйса запроса данных <see cref="QueryObject"/>.
        /// </summary>
        /// <param name="filter">Критерий отбора данных для свойства.</param>
        /// <returns>Если значение истина, то свойства транслятора удовлетворяет свойству фильтрации нэйм-спэйса.
        /// Если значение ложь, то нет.</returns>
        protected abstract bool IsSatisfiesCore(Filter filter);

        /// <summary>
        /// Возвращает или задает имя свойства транслятора.
        /// </summary>
        /// <returns>Имя свойства транслятора.</returns>
        public string PropertyName { get; protected set; }

        /// <summary>
        /// Возвращает транслированое свойство фильтрации нэйм-спейса запроса данных <see cref="QueryObject"/>
        /// в правило фильтрации NHibernate.
        /// </summary>
        /// <param name="criteria"><see cref="ICriteria"/> выполняется запрос фильтрации данных.</param>
        /// <param name="filter">Свойство фильтрации нэйм-спэйса запроса данных <see cref="QueryObject"/>.</param>
        /// <returns>Возвращает правило фильтрации в формате NHibernate .</returns>
        public ICriterion Apply(ICriteria criteria, Filter filter)
        {
            // Callers should check IsSatisfies first; a filter this translator does not handle
            // throws NotSupportedException instead of producing a wrong criterion.
            if (!IsSatisfies(filter))
            {
                throw new NotSupportedException("filter");
            }

            return ApplyCore(criteria, filter);
        }

        /// <summary>
        /// Возвращает логическое значение, указывающее удовлетворяет ли это свойство транслятора
        /// свойству фильтрации нэйм-спейса запроса данных <see cref="QueryObject"/>.
        /// </summary>
        /// <param name="filter">Свойство фильтрации нэйм-спэйса, удовлетворяющие свойству транслятора.</param>
        /// <returns>Если значение истина, то свойства транслятора удовлетворяет свойству фильтрации нэйм-спейса.
        /// Если значение ложь, то нет.</returns>
        public bool IsSatisfies(Filter filter)
        {
            return IsSatisfiesCore(filter);
        }

        /// <summary>
        /// Возвращает правило фильтрации NHibernate <see cref="ICriterion"/> для свойства из фильтра запроса
        /// и <see cref="ICriteria"/> поискового запроса NHibernate.
        /// </summary>
        /// <param name="criteria"><see cref="ICriteria"/>Критерий, который выполняет запрос к источнику данных.</param>
        /// <param name="propertyName">Имя свойства, по которому транслируется правило фильтрации.</param>
        /// <param name="propertyInFilter">Данные свойства запроса фильтрации.</param>
        /// <returns>Правило фильтрации в формате NHibernate.</returns>
        protected ICriterion CreateRestriction(ICriteria criteria, string propertyName, PropertyInFilter propertyInFilter)
        {
            // When the criteria has an alias, the property is qualified, e.g. alias "u" and
            // property "Name" give "u.Name", so it resolves inside joins and subqueries.
            if (!string.IsNullOrEmpty(criteria.Alias))
            {
                propertyName = string.Format("{0}.{1}", criteria.Alias, propertyName);
            }

            return this.CreateRestriction(global::NHibernate.Criterion.Projections.Property(propertyName), propertyInFilter);
        }

        /// <summary>
        /// Возвращает правило фильтрации NHibernate <see cref="ICriterion"/> для проекции свойства
        /// из фильтра запроса.
        /// </summary>
        /// <param name="projection">Проекция свойства, по которой транслируется правило фильтрации.</param>
        /// <param name="propertyInFilter">Данные свойства запроса фильтрации.</param>
        /// <returns>Правило фильтрации в формате NHibernate.</returns>
        protected ICriterion CreateRestriction(PropertyProjection projection, PropertyInFilter propertyInFilter)
        {
            ICriterion restriction;
            switch (propertyInFilter.PropertyOperator)
            {
                case FilterOperator.Equals:
                    restriction = Restrictions.Eq(projection, propertyInFilter.PropertyValue);
                    break;
                // Equals is a membership test: PropertyValue must implement ICollection, or the
                // cast throws InvalidCastException.
                case FilterOperator.In:
                    restriction = new JoinedInExpression(projection, (System.Collections.ICollection)propertyInFilter.PropertyValue);
                    break;
                case FilterOperator.NotEquals:
                    // As SQL NOT (x = v), rows where the column is NULL are excluded as well.
                    restriction = Restrictions.Not(Restrictions.Eq(projection, propertyInFilter.PropertyValue));
                    break;
                case FilterOperator.More:
                    restriction = Restrictions.Gt(projection, propertyInFilter.PropertyValue);
                    break;
                case FilterOperator.MoreOrEqual:
                    restriction = Restrictions.Ge(projection, propertyInFilter.PropertyValue);
                    break;
                case FilterOperator.Less:
                    restriction = Restrictions.Lt(projection, propertyInFilter.PropertyValue);
                    break;
                case FilterOperator.LessOrEqual:
                    restriction = Restrictions.Le(projection, propertyInFilter.PropertyValue);
                    break;
                case FilterOperator.Like:
                    // Underscore is escaped as [_] so it matches literally rather than as the LIKE
                    // single-character wildcard; the bracket syntax depends on the SQL dialect.
                    // PropertyValue must be a string, and a null value throws.
                    string propertyValue = ((string)propertyInFilter.PropertyValue).Replace("_", "[_]");
                    // MatchMode.Anywhere wraps the value in %, e.g. "a_b" becomes %a[_]b%.
                    restriction = Restrictions.Like(projection, propertyValue, MatchMode.Anywhere);
                    break;
                case FilterOperator.NotIn:
                    // NotLike is an exclusion from a collection, not a pattern match;
                    // PropertyValue must implement ICollection.
                    restriction = new JoinedInExpression(projection, (System.Collections.ICollection)propertyInFilter.PropertyValue).Not();
                    break;
                default:
                    // Any operator not handled above fails loudly instead of silently dropping the
                    // condition.
                    throw new NotImplementedException(string.Format("Unknown PropertyOperator={0}", propertyInFilter.PropertyOperator));
            }

            return restriction;
        }
    }
}
