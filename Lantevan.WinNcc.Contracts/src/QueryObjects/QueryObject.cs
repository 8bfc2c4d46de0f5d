using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Properties;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Contracts.QueryObjects
{
    /// <summary>
    /// Представляет объект для описания цепочки условных выражений для запросов получения объектов разных типов из базы данных.
    /// </summary>
    [DataContract(Namespace = Constants.ServiceNamespace)]
    [KnownType(typeof(QueryLinkObject))]
    public class QueryObject
    {
        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="QueryObject"/> без инициализации фильтра и целевого объекта запроса.
        /// </summary>
        public QueryObject() : this(null)
        {
            // Also sets OrderBy to "Id" and sorts ascending by chaining to the main constructor;
            // Filters is set with both flags false.
            IsDeepLoad = true;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="QueryObject"/> с заданным целевым объектом запроса <see cref="DomainModel"/>.
        /// </summary>
        /// <param name="targetType">Целевой объект запроса базы данных.</param>
        /// <param name="useNot">Признак использования на всех условий непосреденственно в запросе базы данных оператора ' NOT '.</param>
        /// <param name="useOrLink">Признак использования для всех условий логической операции ' OR ' (вместо операции ' AND ').</param>
        public QueryObject(DomainModel? targetType, bool useNot = false, bool useOrLink = false)
        {
            TargetType = targetType;
            Filters = new Filter(useNot, useOrLink);
            IsAcsSort = true;
            OrderBy = "Id";
            IsDeepLoad = true;
        }

        #endregion Конструкторы

        /// <summary>
        /// Возвращает набор свойств целевого объекта запроса.
        /// </summary>
        [DataMember]
        public Filter Filters { get; private set; }

        /// <summary>
        /// Возвращает строку для подсчета суммы хэшей.
        /// </summary>
        public string HashCode
        {
            get { return GetStringForHash(); }
        }

        /// <summary>
        /// Возвращает или задает признак использования сортировки по возрастанию ключа, указанного в OrderBy.
        /// </summary>
        [DataMember]
        public bool IsAcsSort { get; set; }

        /// <summary>
        /// Возвращает или задает признак глубокой загрузки.
        /// </summary>
        [DataMember]
        public bool IsDeepLoad { get; set; }

        /// <summary>
        /// Возвращает признак, показывающий, есть ли в фильтре свойства.
        /// </summary>
        public bool IsEmpty
        {
            get { return HasEmptyInFilter(); }
        }

        /// <summary>
        /// Возвращает или задает имя поля для сортировки.
        /// </summary>
        [DataMember]
        public string OrderBy { get; set; }

        /// <summary>
        /// Возвращает или задает номер страницы журнала для выполнения запроса.     
        /// </summary>
        [DataMember]
        public int PageNumber { get; set; }

        /// <summary>
        /// Возвращает или задает размер страницы журнала.
        /// </summary>
        [DataMember]
        public int PageSize { get; set; }

        /// <summary>
        /// Возвращает или задает целевой объект запроса.     
        /// </summary>
        [DataMember]
        public DomainModel? TargetType { get; set; }

        /// <summary>
        /// Определяет, равен ли заданный объект <see cref="System.Object"/> текущему объекту <see cref="System.Object"/>.
        /// </summary>
        /// <param name="obj">Объект <see cref="System.Object"/>, который требуется сравнить с текущим объектом <see cref="System.Object"/>.</param>
        /// <returns><code>true</code> - The object параметр не является null ссылкой и он одного типа с текущим System.Object; В противном случае <code>false</code>.</returns>
        public override bool Equals(object obj)
        {
            return IsEqualsTo(obj);
        }

        /// <summary>
        /// Возвращает список корректных по размеру объектов запросов.
        /// </summary>
        /// <returns>Список запросов</returns>
        public List<QueryObject> GetBatches()
        {
            IList<int> ids = GetIds();
            var queryObjects = new List<QueryObject>();
            // Splits the In ids into chunks of 500. For example, 1234 ids give 3 batches of 500,
            // 500 and 234. No ids means an empty list.
            for (int i = 0; i < ids.Count; i += 500)
            {
                // Each batch keeps the target type, sort field and sort direction, but not the
                // paging values or IsDeepLoad beyond constructor defaults.
                queryObjects.Add(CreateBatch(ids.Skip(i).Take(500)));
            }

            return queryObjects;
        }

        /// <summary>
        /// Устанавливает код хэш для текущего объекта.
        /// </summary>
        /// <returns>Код хэш текущего объекта.</returns>
        public override int GetHashCode()
        {
            // Uses string.GetHashCode, which differs from how Filter.GetHashCode hashes its own
            // string.
            return GetStringForHash().GetHashCode();
        }

        /// <summary>
        /// Отображает объект в виде строки.
        /// </summary>
        /// <returns>Строка, представляющая объект.</returns>
        public override string ToString()
        {
            return string.Format("{0} {1} {2}", GetSelectClause(), GetFilterClause(), GetOrderClause());
        }

        /// <summary>
        /// Формирует строку для подсчета суммы хэшей
        /// </summary>
        /// <returns>Строка для подсчета суммы хэшей</returns>
        public virtual string GetStringForHash()
        {
            var sb = new StringBuilder(GetPartialStringForHash());
            if (Filters != null)
            {
                sb.Append(Filters.GetStringForHash());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Возвращает значение, указывающее, требуется ли пакетная выборка для текущего запроса
        /// </summary>
        /// <returns>Признак требования пакетной выборки</returns>
        public bool IsBatchingRequired()
        {
            // A paged query is never batched. Otherwise batching is needed only above 50 In ids,
            // even though batches hold up to 500.
            if (PageSize > 0)
            {
                return false;
            }

            IList<int> ids = GetIds();
            return ids.Count > 50;
        }

        /// <summary>
        /// Определяет, имеют ли данный объект и другой объект одинаковую структуру
        /// </summary>
        /// <param name="obj">Сравниваемый объект <see cref="QueryObject"/></param>
        /// <returns>Признак одинаковой структуры у обоих объектов</returns>
        public virtual bool StructureEquals(object obj)
        {
            QueryObject query;
            if (!PartiallyEquals(obj, out query))
            {
                return false;
            }

            if (!query.Filters.StructureEquals(Filters))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Запрашивает только первый объект целевого типа
        /// </summary>
        public void TakeFirst()
        {
            PageNumber = 0;
            PageSize = 1;
        }

        /// <summary>
        /// Возвращает элементы формирования запроса.
        /// </summary>
        /// <returns>Возвращает элементы формирования запроса.</returns>
        protected virtual string GetSelectedObjectsClause()
        {
            return TargetType == null
                ? FastEnumStrings<DomainModel>.GetString(DomainModel.None)
                : FastEnumStrings<DomainModel>.GetString((DomainModel)TargetType);
        }

        /// <summary>
        /// Переопределяемый метод отвечающий определяет, равен ли заданный объект <see cref="System.Object"/> текущему объекту <see cref="System.Object"/>.
        /// </summary>
        /// <param name="obj">Объект <see cref="System.Object"/>, который требуется сравнить с текущим объектом <see cref="System.Object"/>.</param>
        /// <returns><code>true</code> - The object параметр не является null ссылкой и он одного типа с текущим System.Object; В противном случае <code>false</code>.</returns>
        protected virtual bool IsEqualsTo(object obj)
        {
            QueryObject query;
            if (!PartiallyEquals(obj, out query))
            {
                return false;
            }

            if (PageNumber != query.PageNumber || PageSize != query.PageSize || IsAcsSort != query.IsAcsSort || OrderBy != query.OrderBy)
            {
                return false;
            }

            if (!query.Filters.Equals(Filters))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Создает QueryObject с целевыми объектами, переданными в параметре ids
        /// </summary>
        /// <param name="ids">список идентификаторов целевых объектов</param>
        /// <returns>объект QueryObject с целевыми объектами из списка ids</returns>
        private QueryObject CreateBatch(IEnumerable<int> ids)
        {
            // Uses the private Filters setter so that the batch filter replaces the one the
            // constructor made.
            return new QueryObject(TargetType) { OrderBy = OrderBy, IsAcsSort = IsAcsSort, Filters = Filters.CreateBatch(ids) };
        }

        /// <summary>
        /// Возвращает фильтр формирования запроса.
        /// </summary>
        /// <returns>Фильтр формирования запроса.</returns>
        private string GetFilterClause()
        {
            if (Filters.AllProps.Count == 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder("WHERE" + (Filters.UseNot ? " NOT" : string.Empty));
            var connectType = Filters.UseOrLink ? "OR" : "AND";
            foreach (var filter in Filters.AllProps)
            {
                sb.AppendFormat(CultureInfo.CurrentCulture, " {0} = {1} {2}", filter, GetFiltersParameters(Filters[filter]), connectType);
            }

            // Cuts off the trailing " AND" or " OR" left by the last term. For example, " OR" is 3
            // characters, so length minus 3 is taken.
            return sb.ToString(0, sb.Length - (connectType.Length + 1));
        }

        /// <summary>
        /// Возвращает строковое значение параметра фильтрации в запросе.
        /// </summary>
        /// <param name="obj">Значение свойства.</param>
        /// <returns>Строковое значение параметра фильтрации в запросе.</returns>
        private string GetFiltersParameters(object obj)
        {
            var objectsInString = obj as System.Collections.IEnumerable;
            if (objectsInString == null || obj is string)
            {
                return string.Format(CultureInfo.CurrentCulture, "'{0}'", obj);
            }

            var sb = new StringBuilder();
            // An empty sequence gives an empty string, so the term prints with nothing after "=".
            if (objectsInString.OfType<object>().Count() == 0)
            {
                return string.Empty;
            }

            foreach (var objectInString in objectsInString)
            {
                sb.AppendFormat(CultureInfo.CurrentCulture, "'{0}', ", objectInString);
            }

            // Removes the final ", " and wraps the list in braces, so 1 and 2 become {'1', '2'}.
            return string.Format(CultureInfo.CurrentCulture, "{{{0}}}", sb.ToString(0, sb.Length - 2));
        }

        /// <summary>
        /// Возвращает идентификаторы объектов, переданные в свойстве для оператора In <see cref="FilterOperator"/>
        /// </summary>
        /// <returns>Идентификаторы объектов, переданные в свойстве для оператора In <see cref="FilterOperator"/></returns>
        private IList<int> GetIds()
        {
            var inProperty = Filters.GetPropertyWithInOperator();

            if (inProperty == null)
            {
                return new List<int>();
            }

            // Only an IList<int> counts. A value stored as another sequence type gives no ids.
            var ids = inProperty.PropertyValue as IList<int>;

            if (ids == null)
            {
                return new List<int>();
            }

            return ids;
        }

        /// <summary>
        /// Возвращает последовательность сортировки формирования запроса.
        /// </summary>
        /// <returns>Последовательность сортировки формирования запроса.</returns>
        private string GetOrderClause()
        {
            // Не задано поле для сортировки
            if (string.IsNullOrEmpty(OrderBy))
            {
                return string.Empty;
            }

            return string.Format(CultureInfo.CurrentCulture, "ORDER BY {0} {1}", OrderBy, IsAcsSort ? "ASC" : "DESC");
        }

        /// <summary>
        /// Возвращает размер страницы формирования запроса.
        /// </summary>
        /// <returns>Размер страницы формирования запроса.</returns>
        private string GetPagingClause()
        {
            if (PageSize > 0)
            {
                return string.Format(CultureInfo.CurrentCulture, "PAGE {0} PAGESIZE {1}", PageNumber, PageSize);
            }

            // Возвращает весь запрос списком
            // Переход на другую страницу невозможен
            return "ALL";
        }

        /// <summary>
        /// Формирует первую часть строки для подсчета суммы хэшей
        /// </summary>
        /// <returns>Первая часть суммы хэшей</returns>
        private string GetPartialStringForHash()
        {
            string seed = TargetType.HasValue ? FastEnumStrings<DomainModel>.GetString((DomainModel)TargetType) : string.Empty;

            if (OrderBy != null)
            {
                // Paging and sort values enter the hash only when OrderBy is non-null; they are
                // joined with no separators, so different values can produce the same string.
                seed = seed + PageSize + PageNumber + IsAcsSort + OrderBy;
            }

            return seed;
        }

        /// <summary>
        /// Возвращает необходимые для запроса выражения выборки.
        /// </summary>
        /// <returns>Необходимые для запроса выражения выборки.</returns>
        private string GetSelectClause()
        {
            return string.Format(CultureInfo.CurrentCulture, "SELECT {0} {1}", GetPagingClause(), GetSelectedObjectsClause());
        }

        /// <summary>
        /// Определяет наличие в свойстве для оператора «In» пустого списка
        /// </summary>
        /// <returns>Результат наличия или отсутствия в свойстве для оператора «In» пустого списка</returns>
        private bool HasEmptyInFilter()
        {
            var inProperty = Filters.GetPropertyWithInOperator();

            if (inProperty == null)
            {
                return false;
            }

            var ids = inProperty.PropertyValue as IList<int>;

            if (ids == null)
            {
                return false;
            }

            return ids.Count == 0;
        }

        private bool PartiallyEquals(object obj, out QueryObject query)
        {
            query = null;
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }

            query = (QueryObject)obj;
            if (TargetType != query.TargetType)
            {
                return false;
            }

            // A missing filter matches one with no properties, without looking at the other
            // filter's flags or subfilters.
            if (Filters == null)
            {
                if (query.Filters != null && query.Filters.AllProps.Count != 0)
                {
                    return false;
                }

                return true;
            }

            if (query.Filters == null)
            {
                if (Filters.AllProps.Count != 0)
                {
                    return false;
                }

                return true;
            }

            return true;
        }
    }
}
