namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.PropertyTranslators
{
    using System;
    using System.Linq;

    using Lantevan.WinNcc.Contracts.QueryObjects;

    using global::NHibernate;
    using global::NHibernate.Criterion;

    /// <summary>
    /// Виртуальный транслятор свойства запроса данных для фильтрации
    /// коллекции в которой есть/нет элементов.
    /// </summary>
    public sealed class VirtualCollectionNotEmptyPropertyTranslator : PropertyTranslator
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// <see cref="VirtualCollectionNotEmptyPropertyTranslator"/>.
        /// </summary>
        /// <param name="virtualPropertyName">Наименование виртуального свойства в запросе данных.</param>
        /// <param name="propertyName">Наименование свойства, коллекцию элементов которой проверяем.</param>
        public VirtualCollectionNotEmptyPropertyTranslator(string virtualPropertyName, string propertyName)
        {
            this.VirtualPropertyName = virtualPropertyName;
            this.PropertyName = propertyName;
        }

        /// <summary>
        /// Возвращает имя (внутреннее имя для class-name в отображении) класса отображения.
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
            // The property must be a mapped collection for IsNotEmpty to apply.
            ICriterion restriction = Restrictions.IsNotEmpty(this.PropertyName);

            return this.ApplyValueFilter(restriction, filter);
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
            // The translator is chosen by the virtual property name, which need not be a real
            // mapped property.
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
            // A true value requires a non-empty collection and false requires an empty one; a null
            // value converts to false.
            bool propertyValue = Convert.ToBoolean(filter.GetProperty(VirtualPropertyName).PropertyValue);
            if (propertyValue)
            {
                return criterion;
            }

            return Restrictions.Not(criterion);
        }
    }
}
