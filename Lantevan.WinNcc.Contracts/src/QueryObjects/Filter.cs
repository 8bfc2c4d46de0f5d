using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Properties;

namespace Lantevan.WinNcc.Contracts.QueryObjects
{
    /// <summary>
    /// Базовый класс параметра фильтра, хранящего значение свойства и оператор фильтрации.
    /// </summary>
    [DataContract(Namespace = Constants.ServiceNamespace)]
    [KnownType(typeof(QueryParameterBoolean))]
    [KnownType(typeof(QueryParameterIntArray))]
    [KnownType(typeof(QueryParameterString))]
    [KnownType(typeof(QueryParameterInt))]
    [KnownType(typeof(QueryParameterStringArray))]
    public abstract class BaseParameter
    {
        /// <summary>
        /// Возвращает или задает оператор фильтра для параметра.
        /// </summary>
        [DataMember]
        public virtual FilterOperator FilterOperator { get; set; }

        /// <summary>
        /// Возвращает значение параметра.
        /// </summary>
        /// <returns>Значение параметра.</returns>
        public abstract object GetValue();

        /// <summary>
        /// Задает значение параметра.
        /// </summary>
        /// <param name="value">Новое значение параметра.</param>
        public abstract void SetValue(object value);
    }

    /// <summary>
    /// Представляет набор свойств объекта для фильтрации.
    /// </summary>
    [DataContract(Namespace = Constants.ServiceNamespace)]
    public class Filter
    {
        /// <summary>
        /// Возвращает или задает значение, показывающее, состоит ли цепочка условных выражений из последовательно-зависимых выражений
        ///  false - выражения имеют «И» связь и зависимы последовательно друг от друга.
        ///  true - выражения имеют «ИЛИ» связь и не зависимы последовательно друг от друга.
        /// </summary>
        [DataMember]
        public bool UseOrLink { get; set; }

        /// <summary>
        /// Возвращает или задает значение, показывающее, состоит цепочка условных выражений в целом в виде отрицательных выражений.
        /// false - выражения положительные.
        /// true - выражения отрицательные. При этом каждый оператор отдельного условия меняется на противоположный.
        /// </summary>
        [DataMember]
        public bool UseNot { get; set; }

        /// <summary>
        /// Maps a property name to its typed parameter. It is private but marked as a data member,
        /// so it still travels over the wire. Keys are unique, so adding a name twice throws.
        /// </summary>
        [DataMember]
        private Dictionary<string, BaseParameter> props;

        /// <summary>
        /// Список подфильтров данного объекта
        /// </summary>
        [DataMember]
        private List<Filter> subFiltersList;

        /// <summary>
        /// Инициализируется новый экземпляр класса <see cref="Filter"/>.
        /// </summary>
        public Filter()
            : this(false, false)
        { }

        /// <summary>
        /// Инициализируется новый экземпляр класса <see cref="Filter"/>.
        /// </summary>
        /// <param name="useNot">Использовать отрицательную «НЕ» фильтрацию.</param>
        /// <param name="useOrLink">Использовать «ИЛИ» связь для всех значений.</param>
        public Filter(bool useNot, bool useOrLink)
        {
            // Both collections are always created here, so the other members never check them for
            // null.
            props = new Dictionary<string, BaseParameter>();
            subFiltersList = new List<Filter>();
            UseNot = useNot;
            UseOrLink = useOrLink;
        }

        /// <summary>
        /// Возвращает значения всех свойств данного объекта
        /// </summary>
        public ReadOnlyCollection<string> AllProps
        {
            get
            {
                var propKeys = props.Keys.ToList();
                return new ReadOnlyCollection<string>(propKeys);
            }
        }

        /// <summary>
        /// Возвращает значения всех свойств данного объекта в отсортированом порядке
        /// </summary>
        public ReadOnlyCollection<string> AllPropsSorted
        {
            get
            {
                // Ordinal sorting gives the same order on every machine and culture, and the hash
                // string and equality checks depend on that order.
                var propValues = props.Keys.OrderBy(item => item, StringComparer.Ordinal).ToList();
                return new ReadOnlyCollection<string>(propValues);
            }
        }

        /// <summary>
        /// Возвращает список всех подфильтров
        /// </summary>
        public IList<Filter> SubFiltersList
        {
            get
            {
                return subFiltersList;
            }
        }

        /// <summary>
        /// Reading a missing name gives null. Writing replaces any existing entry and always resets
        /// its operator to Equals.
        /// </summary>
        public object this[string propName]
        {
            get
            {
                if (props.ContainsKey(propName))
                {
                    return props[propName].GetValue();
                }

                return null;
            }

            set
            {
                if (props.ContainsKey(propName))
                {
                    props.Remove(propName);
                }

                AddProperty(propName, value);
            }
        }

        /// <summary>
        /// Copies this filter but puts the given ids into its In property. The subfilter list is a
        /// new list that holds the same Filter instances. Throws InvalidOperationException when no
        /// property uses In. Non-In values are rebuilt through AddProperty, so an enum value comes
        /// back as an int.
        /// </summary>
        public Filter CreateBatch(IEnumerable<int> ids)
        {
            Filter filter = new Filter { UseNot = UseNot, UseOrLink = UseOrLink, subFiltersList = SubFiltersList.ToList() };
            props.Where(x => x.Value.FilterOperator != FilterOperator.In).ToList().ForEach(x => filter.AddProperty(x.Key, x.Value.GetValue(), x.Value.FilterOperator));
            // When several properties use In, only the first in dictionary order is replaced; any
            // others are dropped from the batch.
            var inProp = props.First(x => x.Value.FilterOperator == FilterOperator.In);
            filter.AddProperty(inProp.Key, ids, FilterOperator.In);
            return filter;
        }

        /// <summary>
        /// Возвращает первое свойство фильтра с оператором In <see cref="FilterOperator"/>
        /// </summary>
        /// <returns>Свойство фильтра с оператором In или null, если такого свойства нет</returns>
        public PropertyInFilter GetPropertyWithInOperator()
        {
            return props.Where(x => x.Value.FilterOperator == FilterOperator.In)
                .Select(x => GetProperty(x.Key))
                .FirstOrDefault();
        }

        /// <summary>
        /// Добавляет в фильтр дополнительное свойство объекта и его значения.
        /// </summary>
        /// <param name="propName">Добавляемое свойство объекта.</param>
        /// <param name="propValue">Значение свойство объекта.</param>
        public void AddProperty(string propName, object propValue)
        {
            AddProperty(propName, propValue, FilterOperator.Equals);
        }

        /// <summary>
        /// Добавляет в фильтр дополнительное свойство объекта и его значения.
        /// </summary>
        /// <param name="propName">Добавляемое свойство объекта</param>
        /// <param name="propValue">Значение свойство объекта</param>
        /// <param name="filterOperator">Оператор отношения между значением свойства и значением аргумента</param>
        public void AddProperty(string propName, object propValue, FilterOperator filterOperator)
        {
            // The value's runtime type picks the parameter class. A string is matched before the
            // IEnumerable checks, so it is never treated as a character sequence.
            if (propValue is string)
            {
                props.Add(propName, new QueryParameterString((string)propValue, filterOperator));
            }
            else if (propValue is int || propValue is Enum)
            {
                // An enum is cast through object to int, which only works when the enum's
                // underlying type is int.
                props.Add(propName, new QueryParameterInt((int)propValue, filterOperator));
            }
            else if (propValue is bool)
            {
                props.Add(propName, new QueryParameterBoolean((bool)propValue, filterOperator));
            }
            else if (propValue is IEnumerable<string>)
            {
                var value = propValue as IEnumerable<string>;
                // An empty string sequence is skipped without adding anything, while an empty int
                // sequence is still added.
                if (value.Count() != 0)
                {
                    props.Add(propName, new QueryParameterStringArray(value, filterOperator));
                }
            }
            else if (propValue is IEnumerable<int>)
            {
                var value = propValue as IEnumerable<int>;
                props.Add(propName, new QueryParameterIntArray(value, filterOperator));
            }
            else
            {
                // A null value also reaches here, since null matches none of the type checks.
                throw new Exception(string.Format(Resources.ParameterHasTypeUnsupportedForFiltering, propName));
            }
        }

        /// <summary>
        /// Возвращает признак наличия свойства с заданныим именем в объекте фильтра
        /// </summary>
        /// <param name="propertyName"> Название свойства</param>
        /// <returns>Признак наличия свойства с заданныим именем в объекте фильтра</returns>
        public bool Contains(string propertyName)
        {
            return props.ContainsKey(propertyName);
        }

        /// <summary>
        /// Определяет, равен ли заданный объект <see cref="System.Object"/> текущему объекту <see cref="System.Object"/>.
        /// </summary>
        /// <param name="obj">Объект <see cref="System.Object"/>, который требуется сравнить с текущим объектом <see cref="System.Object"/>.</param>
        /// <returns><code>true</code> - The object параметр не является null ссылкой и он одного типа с текущим System.Object; В противном случае <code>false</code>.</returns>
        public override bool Equals(object obj)
        {
            Filter filter;
            ReadOnlyCollection<string> sortedProps;

            if (!PartiallyEquals(obj, out filter, out sortedProps))
            {
                return false;
            }

            foreach (var prop in sortedProps)
            {
                // This relies on each parameter type's own Equals to compare values.
                if (!props[prop].Equals(filter.props[prop]))
                {
                    return false;
                }
            }

            // Subfilters are compared as sets of hash strings, so their order and repeats are
            // ignored.
            var firstHashSet = new HashSet<string>(SubFiltersList.Select(item => item.GetStringForHash()));
            var secondHashSet = new HashSet<string>(filter.SubFiltersList.Select(item => item.GetStringForHash()));
            if (firstHashSet.Except(secondHashSet).Count() != 0 ||
                secondHashSet.Except(firstHashSet).Count() != 0)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Устанавливает код хэш для текущего объекта.
        /// </summary>
        /// <returns>Код хэш текущего объекта.</returns>
        public override int GetHashCode()
        {
            // Only the first 4 bytes of the SHA-256 digest become the hash code, in the byte order
            // of the machine. Subfilters are not part of the hash string, so filters that differ
            // only in subfilters get the same hash code.
            string stringForHash = GetStringForHash();
            byte[] hashBytes;
            using (var sha256 = new SHA256CryptoServiceProvider())
            {
                hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(stringForHash));
            }
            return BitConverter.ToInt32(hashBytes, 0);
        }

        /// <summary>
        /// Возвращает свойство объекта и его значение и оператор
        /// </summary>
        /// <param name="propName">Имя свойства объекта</param>
        /// <returns>Свойство объекта и его значение и оператор</returns>
        public PropertyInFilter GetProperty(string propName)
        {
            if (!props.ContainsKey(propName))
            {
                return null;
            }

            var returnProperty = new PropertyInFilter();
            returnProperty.PropertyOperator = props[propName].FilterOperator;
            returnProperty.PropertyValue = props[propName].GetValue();
            return returnProperty;
        }

        /// <summary>
        /// Формирует строку для подсчета суммы хэшей
        /// </summary>
        /// <returns>Строка для подсчета суммы хэшей</returns>
        public string GetStringForHash()
        {
            StringBuilder str = new StringBuilder();

            // The bool values are written as "True" or "False" with no separator, and each
            // property is written as name|parameter text.
            str.Append(UseNot);
            str.Append(UseOrLink);

            foreach (var propName in AllPropsSorted)
            {
                str.Append(propName);
                str.Append("|");
                str.Append(props[propName]);
            }

            return str.ToString();
        }

        /// <summary>
        /// Формирует строку для подсчета суммы хэшей
        /// </summary>
        /// <returns>Строка для подсчета суммы хэшей</returns>
        public string GetStringForStructureHash()
        {
            // Unlike GetStringForHash, this uses only flags, property names and the subfilters'
            // structure, never the values. For example, UseNot=false, UseOrLink=true and props "A"
            // and "B" give "FalseTrueAB".
            var seed = UseNot + UseOrLink.ToString();

            seed = AllPropsSorted.Aggregate(
                seed,
                (current, key) => current + key);

            return SubFiltersList.Aggregate(
                seed,
                (current, subFilter) => current + subFilter.GetStringForStructureHash());
        }

        /// <summary>
        /// Проверяет, отсутствует ли в текущем объекте хотя бы одно заносимое в фильтр свойство
        /// </summary>
        /// <returns>Признак отсутсвия в фильтре хотя бы одного заносимого в него свойства</returns>
        public bool IsEmpty()
        {
            // A filter counts as empty only when it has no properties and no subfilters.
            return !AllProps.Any() && !SubFiltersList.Any();
        }

        /// <summary>
        /// Удаляет все заносимые в фильт значения всех его свойств
        /// </summary>
        public void RemoveAll()
        {
            props.Clear();
            subFiltersList.Clear();
        }

        /// <summary>
        /// Удаляет свойство объекта
        /// </summary>
        /// <param name="propName">Имя свойства объекта</param>
        /// <returns>Признак успешного удаления свойства объекта. True - свойство найдено и успешно удалено, false - свойство не содержится в фильтре</returns>
        public bool RemoveProperty(string propName)
        {
            return props.Remove(propName);
        }

        /// <summary>
        /// Задает оператор фильтра для указанного свойства фильтра
        /// </summary>
        /// <param name="propName">Имя свойства фильтра</param>
        /// <param name="filterOperator">Оператор фильтра</param>
        public void SetOperator(string propName, FilterOperator filterOperator)
        {
            if (!props.ContainsKey(propName))
            {
                return;
            }

            props[propName].FilterOperator = filterOperator;
        }

        /// <summary>
        /// Изменяет свойства объекта и оператор фильтра для указанного свойства фильтра. В случае неудачи метод добавляет свойство объекта со значением в фильтр.
        /// Значения задаются при начальной инициализации фильтра и могут быть изменены только с помощью данного метода или индексатора.
        /// </summary>
        /// <param name="propName">Задаваемое свойство объекта</param>
        /// <param name="propValue">Значение свойство объекта</param>
        /// <param name="filterOperator">Оператор фильтра</param>
        public void SetProperty(string propName, object propValue, FilterOperator filterOperator)
        {
            if (!props.ContainsKey(propName))
            {
                AddProperty(propName, propValue, filterOperator);
                return;
            }

            // The value is handed to the existing parameter's SetValue, so it must suit that
            // parameter's type; unlike AddProperty, its type is not checked again here.
            props[propName].SetValue(propValue);
            props[propName].FilterOperator = filterOperator;
        }

        /// <summary>
        /// Определяет, имеют ли данный объект и другой объект одинаковую структуру
        /// </summary>
        /// <param name="obj">Сравниваемый объект Filter</param>
        /// <returns>Признак одинаковой структуры у обоих объектов</returns>
        public bool StructureEquals(object obj)
        {
            Filter filter;
            ReadOnlyCollection<string> sortedProps;

            if (!PartiallyEquals(obj, out filter, out sortedProps))
            {
                return false;
            }

            foreach (var prop in sortedProps)
            {
                if (!props[prop].FilterOperator.Equals(filter.props[prop].FilterOperator))
                {
                    return false;
                }
            }

            var firstHashSet = new HashSet<string>(SubFiltersList.Select(item => item.GetStringForStructureHash()));
            var secondHashSet = new HashSet<string>(filter.SubFiltersList.Select(item => item.GetStringForStructureHash()));
            if (firstHashSet.Except(secondHashSet).Count() != 0 ||
                secondHashSet.Except(firstHashSet).Count() != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks exact runtime type, both flags, and the same sorted property names. The two
        /// output values are usable only when it returns true.
        /// </summary>
        private bool PartiallyEquals(object obj, out Filter filter, out ReadOnlyCollection<string> sortedProps)
        {
            filter = null;
            sortedProps = null;
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }

            filter = (Filter)obj;

            if (!UseNot.Equals(filter.UseNot))
            {
                return false;
            }

            if (!UseOrLink.Equals(filter.UseOrLink))
            {
                return false;
            }

            // The counts are compared first, so the index loop below cannot run past the end of
            // the other filter's list.
            if (props.Count != filter.props.Count)
            {
                return false;
            }

            sortedProps = AllPropsSorted;
            var filterSortedProps = filter.AllPropsSorted;

            for (int i = 0; i < sortedProps.Count; i++)
            {
                if (!filterSortedProps[i].Equals(sortedProps[i], StringComparison.Ordinal))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
