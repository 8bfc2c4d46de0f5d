using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Lantevan.WinNcc.UICommon
{
    /// <summary>Класс колекции для связи с элементами ItemsSource в WPF</summary>
    /// <typeparam name="T">Тип хранимого объекта</typeparam>
    /// <remarks>
    /// Из за неподдержки в WPF ItemSource методов AddRange пришлось переопределить и реализовать их самостоятельно
    /// </remarks>
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Флаг подавления уведомления об изменении состава коллекции
        /// </summary>
        private bool suppressNotification;

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RangeObservableCollection() { }

        public RangeObservableCollection(IEnumerable<T> collection) : base(collection) { }


        /// <summary>
        /// Добавление коллекции в объект хранения с последующим уведомлением об этом
        /// </summary>
        /// <param name="collection">Т.е. то что нужно добавил</param>
        public void AddRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));
            // While the flag is set, each Add raises no per-item notification, so bindings are
            // refreshed once by the single Reset below. If the enumeration throws, the flag stays
            // set and later changes go silent.
            suppressNotification = true;
            foreach (var item in collection)
                Add(item);
            suppressNotification = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// This calls base directly, so it raises Reset even while notifications are suppressed.
        /// </summary>
        public void ForceCollectionUpdate() => base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

        /// <summary>
        /// Методы для удаления коллекции в хранилище
        /// </summary>
        /// <param name="collection">То что следует удалить</param>
        public void RemoveRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));
            suppressNotification = true;
            // This removes through Items, so RemoveItem and its per-item events are skipped. The
            // first equal item is removed each time. Items that are not present are ignored.
            foreach (var item in collection)
                Items.Remove(item);
            suppressNotification = false;
            // A single Reset is raised even when nothing was removed, for example with an empty
            // input.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }


        /// <summary>
        /// Only collection-change events are blocked here. Property-change notices such as Count
        /// and the indexer are still raised once for each item.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!suppressNotification)
                base.OnCollectionChanged(e);
        }
    }
}
