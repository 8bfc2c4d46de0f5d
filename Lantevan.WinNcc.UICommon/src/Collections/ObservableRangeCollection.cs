using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Lantevan.WinNcc.UICommon.Helpers;

namespace Lantevan.WinNcc.UICommon.Collections
{
    /// <summary>
    ///   Представляет динамическую коллекцию данных с уведомлением об изменениях, позволяющии добавлять, удалять и заменять элементы коллекции сразу многими элементами.
    /// </summary>
    /// <typeparam name="T">Тип элементов в коллекции.</typeparam>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        ///   Инициализирует новый экземпляр класса <see cref="ObservableRangeCollection{T}" />.
        /// </summary>
        public ObservableRangeCollection()
        {
        }

        /// <summary>
        ///   Инициализирует новый экземпляр класса <see cref="ObservableRangeCollection{T}" />, содержащий элементы, скопированные из указанной коллекции.
        /// </summary>
        /// <param name="collection"> Коллекция, из которой копируются элементы. </param>
        /// <exception cref="T: System.ArgumentNullException"> <paramref name="collection" /> не может быть равным null. </exception>
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// Holds the subscribers of the overridden CollectionChanged event.
        /// OnCollectionChangedMultiItem reads it to raise bulk Add and Remove notifications.
        /// </summary>
        private NotifyCollectionChangedEventHandler multipleObjectCollectionChanged;

        /// <summary>
        ///   Возникает в том случае, когда в коллекции <see cref="T:System.Collections.ObjectModel.ObservableCollection`1" />
        ///   происходит какое-либо изменение
        ///   (возникает при изменении элементов коллекции), или коллекция обновляется.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            // Subscribes without a lock. The new combined delegate is published only if no other
            // thread replaced the list since it was read; otherwise the loop retries with the
            // fresh list.
            add
            {
                NotifyCollectionChangedEventHandler handler = multipleObjectCollectionChanged;
                NotifyCollectionChangedEventHandler curHandler;
                do
                {
                    curHandler = handler;
                    var newHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(curHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(
                      ref multipleObjectCollectionChanged, newHandler, curHandler);
                } while (handler != curHandler);
                base.CollectionChanged += value;
            }
            // Mirrors the add accessor with the same compare-and-retry loop, so a concurrent add
            // or remove is never lost.
            remove
            {
                NotifyCollectionChangedEventHandler handler = multipleObjectCollectionChanged;
                NotifyCollectionChangedEventHandler curHandler;
                do
                {
                    curHandler = handler;
                    var newHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(curHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(
                      ref multipleObjectCollectionChanged, newHandler, curHandler);
                } while (handler != curHandler);
                base.CollectionChanged -= value;
            }
        }

        /// <summary>
        /// Добавляет указанную коллекцию элементов в конец коллекции <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/>.
        /// </summary>
        /// <param name="collection">
        /// Коллекция из которой необходимо вставить указанные элементы в конец коллекции <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/>.
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="collection"/> не может быть равным <see langword="null"/>.</exception>
        public void AddRange(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException("collection");

            // Writes to the inner list directly, so no event is raised per item. One notification
            // follows for the whole batch, and no PropertyChanged is raised for Count or the
            // indexer here.
            this.Items.AddRange(collection);

            // Raises a single Add notification that lists every added item. The sequence is
            // enumerated again here, so it must yield the same items on the second pass.
            OnCollectionChangedMultiItem(new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add,
                collection.ToList()));
        }

        /// <summary>
        /// Удаляет из коллекции <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/> первые вхождения указанных элементов.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="collection"/> не может быть равным <see langword="null"/>.</exception>
        /// <param name="collection">Список удаляемых элементов.</param>
        public void RemoveRange(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException("collection");

            // Removes only the first match of each item. Items not found are skipped silently, and
            // duplicates in the input each remove one occurrence.
            foreach (var item in collection)
            {
                this.Items.Remove(item);
            }

            // The Remove notification lists every passed item, including any that were not found
            // in the collection.
            OnCollectionChangedMultiItem(new NotifyCollectionChangedEventArgs(
                 NotifyCollectionChangedAction.Remove,
                 collection.ToList()));

        }

        /// <summary>
        /// Заменяет всё содержимое коллекции указанным элементом.
        /// </summary>
        /// <param name="item">Новый элемент.</param>
        public void Replace(T item)
        {
            // Wraps the single item in an array and delegates to ReplaceRange, so the result is a
            // one-item collection and one Reset notification.
            ReplaceRange(new T[] { item });
        }

        /// <summary>
        /// Выполняет удаление всех элементов коллекции <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/> с последующим добавлением указанной коллекции из перечисленных элементов.
        /// </summary>
        /// <param name="collection">
        /// Коллекция из которой необходимо вставить указанные элементы в пустую коллекции <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/>.
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="collection"/> не может быть равным <see langword="null"/>.</exception>
        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            
            // Clears and refills the inner list without per-item events. Listeners see only the
            // single Reset notification that follows.
            Items.Clear();
            foreach (var item in collection)
                Items.Add(item);

            // Reset goes through the standard OnCollectionChanged, unlike AddRange and
            // RemoveRange. Bound views then re-read the whole collection.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }


        /// <summary>
        /// Вызывает событие <see cref="E:System.Collections.ObjectModel.ObservableCollection`1.CollectionChanged"/>, используя заданные аргументы.
        /// </summary>
        /// <param name="e">
        /// Аргументы события <see cref="E:System.Collections.ObjectModel.ObservableCollection`1.CollectionChanged"/>, которое будет вызвано.
        /// </param>
        protected virtual void OnCollectionChangedMultiItem(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler multipleObjectCC = multipleObjectCollectionChanged;
            if (multipleObjectCC != null)
            {
                // Each subscriber is handled separately. WPF collection views reject notifications
                // that carry several items, so a view is refreshed instead of receiving the event
                // arguments.
                foreach (NotifyCollectionChangedEventHandler handler in multipleObjectCC.GetInvocationList())
                {
                    if (handler.Target is System.Windows.Data.CollectionView)
                        ((System.Windows.Data.CollectionView)handler.Target).Refresh();
                    else
                        handler(this, e);
                }
            }
        }
    }
}
