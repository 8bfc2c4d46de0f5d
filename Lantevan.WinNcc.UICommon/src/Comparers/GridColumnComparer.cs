namespace Lantevan.WinNcc.UICommon.Comparers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;

    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.UICommon.ViewModels;

    /// <summary>Компаратор для сортировки столбцов в гриде.</summary>
    public class GridColumnComparer : IComparer
    {
        /// <summary>Модель столбца которой необходимо сортировать.</summary>
        protected GridColumnModel model;

        /// <summary>Хранит направление сортировки.</summary>
        protected ListSortDirection? sortDirection;

        /// <summary>Флаг поднятия выделенных элементов наверх списка.</summary>
        private readonly bool allowSelectedItemsOnTop;

        /// <summary>Функция сравнения строкок с учетом алфавитных и числовых символов, как это происходит в проводнике.</summary>
        /// <param name="psz1">Первая строка.</param>
        /// <param name="psz2">Вторая строка.</param>
        /// <returns>
        /// 1 Если первая строка больше чем вторая, 0 - если равны, -1 - если первая меньше
        /// </returns>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(string psz1, string psz2);

        private static readonly Dictionary<Type, IList<PropertyInfo>> cachedProperties = new Dictionary<Type, IList<PropertyInfo>>();

        private readonly Dictionary<object, string> computedSortValues = new Dictionary<object, string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="GridColumnComparer"/> class.
        /// </summary>
        /// <param name="model">Модель столбца которой необходимо сортировать.</param>
        /// <param name="sortDirection">Направление в котором осуществляется сортировка.</param>
        /// <param name="allowSelectedItemsOnTop">Флаг поднятия выбранных элементов наверх списка.</param>
        public GridColumnComparer(GridColumnModel model, ListSortDirection? sortDirection, bool allowSelectedItemsOnTop)
        {
            this.model = model;
            this.sortDirection = sortDirection;
            this.allowSelectedItemsOnTop = allowSelectedItemsOnTop;
        }

        /// <inheritdoc />
        public int Compare(object x, object y)
        {
            // Null items are not handled here: InternalCompare casts both arguments to IViewModel
            // and reads their members.
            return this.InternalCompare(x, y);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((GridColumnComparer)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var hashCode = this.model != null ? this.model.GetHashCode() : 0;
            // Multiplying by 397 before XOR mixes the fields so that swapping their values changes
            // the hash. A null sortDirection hashes to 0.
            hashCode = (hashCode * 397) ^ this.sortDirection.GetHashCode();
            hashCode = (hashCode * 397) ^ this.allowSelectedItemsOnTop.GetHashCode();
            return hashCode;
        }

        /// <summary>Обертка для <see cref="StrCmpLogicalW"/></summary>
        /// <param name="firstStr">Первая строка.</param>
        /// <param name="secondStr">Вторая строка.</param>
        /// <returns>
        /// 1 Если первая строка больше чем вторая, 0 - если равны, -1 - если первая меньше
        /// </returns>
        protected int AlphaNumericCompare(string firstStr, string secondStr)
        {
            // Null is treated as an empty string, so null values sort together with empty ones.
            // StrCmpLogicalW orders digit runs by number: "item2" comes before "item10".
            return StrCmpLogicalW(firstStr ?? string.Empty, secondStr ?? string.Empty);
        }

        /// <summary>
        /// Реализация сравнения.
        /// </summary>
        /// <param name="x">Первый объект.</param>
        /// <param name="y">Второй объект.</param>
        /// <returns>Результат сравнения.</returns>
        protected virtual int InternalCompare(object x, object y)
        {
            var firstVm = x as IViewModel;
            var secondVm = y as IViewModel;

            // Выбираем выделенные объекты, если это предусмотрено.
            if (this.allowSelectedItemsOnTop)
            {
                // Selected items come first whatever the sort direction is, because this result is
                // not multiplied by the direction factor.
                if (firstVm.IsSelected && !secondVm.IsSelected)
                {
                    return -1;
                }

                if (secondVm.IsSelected && !firstVm.IsSelected)
                {
                    return 1;
                }
            }

            var firstValue = this.GetSortValue(firstVm);
            var secondValue = this.GetSortValue(secondVm);

            // 1 - прямой порядок, -1 - обратный
            var factor = this.sortDirection == ListSortDirection.Ascending ? 1 : -1;
            return this.AlphaNumericCompare(firstValue, secondValue) * factor;
        }

        private bool Equals(GridColumnComparer other)
        {
            // Comparing GetValueOrDefault alone would make null equal to the default Ascending
            // value. The has-value check keeps them apart.
            return Equals(this.model, other.model) && this.sortDirection.GetValueOrDefault() == other.sortDirection.GetValueOrDefault()
                   && (this.sortDirection != null) == (other.sortDirection != null)
                   && this.allowSelectedItemsOnTop == other.allowSelectedItemsOnTop;
        }

        private object GetPropertyValueFromCache(IViewModel obj)
        {
            // SortValuePropertyName overrides the column name. Because the cache is looked up by
            // name, both must name a public property of the row type.
            var propName = this.model.SortValuePropertyName ?? this.model.Name;

            var type = obj.GetType();
            // The cache is static and shared by every comparer instance, but it is a plain
            // Dictionary with no locking, so it should only be used from one thread.
            if (!cachedProperties.ContainsKey(type))
            {
                cachedProperties[type] = new List<PropertyInfo>();
            }

            var props = cachedProperties[type];
            if (!props.Any(prop => prop.Name == propName))
            {
                // If the property is missing, GetProperty returns null and nothing is added to
                // the list, so the value is treated as null.
                var prop = type.GetProperty(propName);
                if (prop != null)
                {
                    props.Add(prop);
                }
            }

            var pi = props.FirstOrDefault(prop => prop.Name == propName);

            return pi == null ? null : PropertyInfoCache.GetValue(pi, obj);
        }

        private string GetSortValue(IViewModel viewModel)
        {
            string sortValue;
            // Values are cached per comparer instance, keyed by the row object. A sort evaluates
            // each row once, but a row changed later keeps its old value in this instance.
            if (this.computedSortValues.ContainsKey(viewModel))
            {
                sortValue = this.computedSortValues[viewModel];
            }
            else
            {
                var value = this.GetPropertyValueFromCache(viewModel);
                sortValue = value == null ? null : value.ToString();
                this.computedSortValues.Add(viewModel, sortValue);
            }

            return sortValue;
        }
    }
}
