namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.PropertyTranslators
{
    using System.Linq;

    using global::NHibernate;
    using global::NHibernate.Criterion;
    using global::NHibernate.Mapping.ByCode;

    using Lantevan.WinNcc.Contracts.QueryObjects;

    /// <summary>
    /// Виртуальный транслятор свойства запроса данных для фильтрации
    /// пользователей, у которых есть/нет связанные пользователи.
    /// </summary>
    public sealed class UserHasLinkedUserVirtualPropertyTranslator : PropertyTranslator
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="UserHasLinkedUserVirtualPropertyTranslator"/>.
        /// </summary>
        /// <param name="virtualPropertyName">Имя (внутреннее имя для className в отображении) класса отображения.</param>
        public UserHasLinkedUserVirtualPropertyTranslator(string virtualPropertyName)
        {
            this.VirtualPropertyName = virtualPropertyName;
        }

        /// <summary>
        /// Возвращает имя (внутреннее имя для className в отображении) класса отображения.
        /// </summary>
        /// <returns>Имя (внутреннее имя для className в отображении) класса отображения.</returns>
        public string VirtualPropertyName { get; private set; }

        /// <summary>
        /// Возвращает правило фильтрации NHibernate <see cref="ICriterion"/>, которое применяется для выполнения
        /// запроса на данные к <paramref name="criteria"/> данных, используя заданные квери параметры фильтрации.
        /// </summary>
        /// <param name="criteria">Criteria, который выполняется запрос данных.</param>
        /// <param name="filter">Квери параметры фильтрации.</param>
        /// <returns>Правило фильтрации в формате NHibernate.</returns>
        protected override ICriterion ApplyCore(ICriteria criteria, Filter filter)
        {
            // The outer entity's Id is referenced through the criteria alias, so the outer
            // criteria must have an alias, or the correlation in the subqueries is broken.
            string propertyName = string.Format("{0}.Id", criteria.Alias);
            // This matches a user who appears as the first side of a link whose two sides are
            // different users; links from a user to itself are ignored.
            var restrictByFirstLinkedUser = Subqueries.Exists(
                DetachedCriteria
                    .For(typeof(User))
                    .CreateAlias("LinksByFirstUserId", "firstUserLink")
                    .SetProjection(Projections.Id())
                    .Add(Restrictions.EqProperty("firstUserLink.FirstLinkedUser.Id", propertyName))
                    .Add(Restrictions.NotEqProperty("firstUserLink.FirstLinkedUser.Id", "firstUserLink.SecondLinkedUser.Id")));

            // The same check for the second side of a link; both directions are needed because a
            // link is stored only once.
            var restrictBySecondLinkedUser = Subqueries.Exists(
                DetachedCriteria
                    .For(typeof(User))
                    .CreateAlias("LinksBySecondUserId", "secondUserLink")
                    .SetProjection(Projections.Id())
                    .Add(Restrictions.EqProperty("secondUserLink.SecondLinkedUser.Id", propertyName))
                    .Add(Restrictions.NotEqProperty("secondUserLink.FirstLinkedUser.Id", "secondUserLink.SecondLinkedUser.Id")));

            // The user counts as linked if either subquery finds a row.
            var restrictByLinkedUser = Restrictions.Disjunction().Add(restrictByFirstLinkedUser).Add(restrictBySecondLinkedUser);

            return this.ApplyValueFilter(restrictByLinkedUser, filter);
        }

        /// <summary>
        /// Возвращает логическое значение, указывающее, удовлетворяет ли трансформатор
        /// свойству объекта модели предметной области.
        /// </summary>
        /// <param name="filter">Квери параметры фильтрации.</param>
        /// <returns>Если значение истина, то, трансформатор удовлетворяет свойству объекта модели предметной области.
        /// Если значение ложь, то нет.</returns>
        protected override bool IsSatisfiesCore(Filter filter)
        {
            // This applies only when the filter names this virtual property.
            return filter.AllProps.Contains(this.VirtualPropertyName);
        }

        /// <summary>
        /// Трансформирует правило фильтрации NHibernate <see cref="ICriterion"/>,
        /// применяя значение свойства фильтрации из <paramref name="filter"/>.
        /// </summary>
        /// <param name="criterion">Трансформируемый критерий.</param>
        /// <param name="filter">Квери параметры фильтрации.</param>
        /// <returns>Трансформированое правило фильтрации NHibernate.</returns>
        private ICriterion ApplyValueFilter(ICriterion criterion, Filter filter)
        {
            // The value goes through Convert.ToBoolean: true keeps the condition and false negates
            // it. A value that cannot be converted throws.
            bool propertyValue = System.Convert.ToBoolean(filter.GetProperty(this.VirtualPropertyName).PropertyValue);
            if (propertyValue)
            {
                return criterion;
            }

            return Restrictions.Not(criterion);
        }
    }
}
