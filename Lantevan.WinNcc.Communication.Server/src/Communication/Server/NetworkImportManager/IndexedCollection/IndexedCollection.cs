using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.IndexedCollection
{
	/// <summary>
	/// ХЕЛПЕР ДЛЯ <see cref="IndexedCollection{T}"/>
	/// </summary>
	public static class ExpressionHelper
	{
		/// <summary>
		/// Получение имени свойства из выражения <see cref="Expression"/>.
		/// </summary>
		/// <typeparam name="T">Тип объекта, содержащего свойство.</typeparam>
		/// <typeparam name="TProperty">Тип свойства.</typeparam>
		/// <param name="propertyExpression">Выражение, ссылающее на свойство объекта.</param>
		/// <returns>Имя свойства.</returns>
		public static string GetMemberName<T, TProperty>(this Expression<Func<T, TProperty>> propertyExpression)
		{
			// The body must be a plain member access such as x => x.Name. Any other expression
			// makes this cast throw InvalidCastException.
			return ((MemberExpression)propertyExpression.Body).Member.Name;
		}
	}

	/// <summary>
	/// Коллекция, поддерживающая кэширование объектов по определенному свойству.
	/// </summary>
	/// <typeparam name="T">Тип объектов коллекции.</typeparam>
	public class IndexedCollection<T> : IIndexedCollection<T>
	{
		#region Fields

		/// <summary>
		/// Индексы
		/// </summary>
		private readonly Dictionary<string, Dictionary<int, IList<ProxyObject>>> indexes =
			new Dictionary<string, Dictionary<int, IList<ProxyObject>>>();

		/// <summary>
		/// Свойства для индексирования
		/// </summary>
		private readonly Dictionary<string, PropertyInfo> propertyInfos = new Dictionary<string, PropertyInfo>();

		/// <summary>
		/// Массив данных
		/// </summary>
		private readonly HashSet<T> collection = new HashSet<T>();

		#endregion

		#region Ctr

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		public IndexedCollection() : this(new List<T>())
		{ }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="indexSpecification">Свойства для индексирования</param>
		public IndexedCollection(IEnumerable<string> indexSpecification)
			: this(new List<T>(), indexSpecification)
		{ }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="items"><see cref="List{T}"/>.</param>
		public IndexedCollection(IEnumerable<T> items)
			: this(items, Enumerable.Empty<string>())
		{ }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="items"><see cref="List{T}"/>.</param>
		/// <param name="indexSpecification">Свойства для индексирования.</param>
		public IndexedCollection(IEnumerable<T> items, IEnumerable<string> indexSpecification)
		{
			if (indexSpecification == null)
			{
				throw new ArgumentNullException("indexSpecification");
			}

			// An empty specification means every public property of T is indexed. If T has no
			// public properties, CreateIndexes receives an empty list and throws
			// ArgumentException.
			CreateIndexes(indexSpecification.Any()
				? indexSpecification
				: typeof(T).GetProperties().Select(prop => prop.Name));

			// Indexes are created before any item is added, so each Add fills every index.
			foreach (T item in items)
			{
				Add(item);
			}
		}

		#endregion Ctr

		#region Properties

		/// <summary>
		/// Интерфейс коллекции
		/// </summary>
		public ICollection<T> Collection
		{
			get
			{
				return this.collection;
			}
		}

		/// <summary>
		/// Количество элементов
		/// </summary>
		public int Count
		{
			get
			{
				return this.collection.Count;
			}
		}

		/// <summary>
		/// Доступна только для чтения
		/// </summary>
		public bool IsReadOnly { get; private set; }

		#endregion Properties

		#region IIndexCollection<T> Member

		/// <summary>
		/// Добавляет элемент в коллекцию
		/// </summary>
		/// <param name="item">Добавляемый элемент</param>
		public void Add(T item)
		{
			this.collection.Add(item);

			// Each index is keyed by a proxy hash. Items whose property value is null are left out
			// of that index.
			foreach (string index in this.indexes.Keys)
			{
				AddItemToIndex(index, item);
			}
		}

		/// <summary>
		/// Очищает массив
		/// </summary>
		public void Clear()
		{
			this.collection.Clear();

			foreach (var index in this.indexes.Values)
			{
				index.Clear();
			}
		}

		/// <summary>
		/// Проверяет, содержит ли массив конкретный элемент
		/// </summary>
		/// <param name="item">Проверяемый элемент</param>
		/// <returns>True - если массив содержит, false - нет</returns>
		public bool Contains(T item)
		{
			return this.collection.Contains(item);
		}

		/// <summary>
		/// Копирует сожержимое массива
		/// </summary>
		/// <param name="array">Конечный массив</param>
		/// <param name="arrayIndex">Индекс с которого горизонтально выполняется копирование</param>
		public void CopyTo(T[] array, int arrayIndex)
		{
			this.collection.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Удаляет элемент из коллекции
		/// </summary>
		/// <param name="item">Удаляемый элемент</param>
		/// <returns>True - если элемент удален, false - нет</returns>
		public bool Remove(T item)
		{
			// Index entries are removed before the item itself. Entries with a null property value
			// were never indexed, so they are skipped.
			foreach (string index in this.indexes.Keys)
			{
				var curItem = new ProxyObject(index, item);
				if (curItem.PropertyValue != null)
				{
					RemoveItemFromIndex(curItem);
				}
			}

			return this.collection.Remove(item);
		}

		#endregion IIndexCollection<T> Member

		#region methods

		/// <summary>
		/// Добавлает новый индекс.
		/// </summary>
		/// <typeparam name="TParameter">Тип свойства объекта</typeparam>
		/// <param name="propertyExpression">Выражение</param>
		public void CreateIndexFor<TParameter>(Expression<Func<T, TParameter>> propertyExpression)
		{
			string propertyName = propertyExpression.GetMemberName();

			CreateIndexFor(propertyName);
		}

		/// <summary>
		/// Проверяет наличие индекса по свойству.
		/// </summary>
		/// <typeparam name="TParameter">Тип свойства объекта</typeparam>
		/// <param name="propertyExpression">Выражение.</param>
		/// <returns>True - если найден, false - нет</returns>
		public bool ContainsIndex<TParameter>(Expression<Func<T, TParameter>> propertyExpression)
		{
			return this.ContainsIndex(propertyExpression.GetMemberName());
		}

		/// <summary>
		/// Проверяет наличие индекса по свойству.
		/// </summary>
		/// <param name="propertyName">Имя свойства.</param>
		/// <returns>True - если найден, false - нет.</returns>
		public bool ContainsIndex(string propertyName)
		{
			return this.indexes.ContainsKey(propertyName);
		}

		/// <summary>
		/// Возвращает словарь для свойства.
		/// </summary>
		/// <param name="propertyName">Имя свойства</param>
		/// <returns>Словарь - если найден, null - нет</returns>
		public Dictionary<int, IList<ProxyObject>> GetIndexByPropertyName(string propertyName)
		{
			Dictionary<int, IList<ProxyObject>> currentIndex;
			return this.indexes.TryGetValue(propertyName, out currentIndex) ? currentIndex : null;
		}

		/// <summary>
		/// Удалаяет индекс для свойства
		/// </summary>
		/// <typeparam name="TParameter">Тип свойства объекта</typeparam>
		/// <param name="propertyExpression">Выражение</param>
		/// <returns>True - если индекс удален, false - нет</returns>
		public bool RemoveIndexFor<TParameter>(Expression<Func<T, TParameter>> propertyExpression)
		{
			string propertyName = propertyExpression.GetMemberName();

			// The name comes from GetMemberName, so only a plain member access expression can
			// remove an index.
			return this.indexes.ContainsKey(propertyName) && this.indexes.Remove(propertyName);
		}

		/// <summary>
		/// Обновление значения в индексе
		/// </summary>
		/// <param name="propertyName">Имя индексируемого свойства.</param>
		/// <param name="oldValue">Старое значение.</param>
		public void UpdateIndexValue(string propertyName, object oldValue)
		{
			// A missing propertyName, or a missing bucket for oldValue's hash, throws
			// KeyNotFoundException.
			var curIndex = this.indexes[propertyName];

			var indexToClean = oldValue.GetHashCode();
			// Proxies under the old value's hash whose current value now hashes differently are
			// selected for moving. They are copied with ToArray so the bucket can be changed
			// inside the loop.
			var proxyObjects = curIndex[indexToClean].Where(val => val.PropertyValue.GetHashCode() != indexToClean).ToArray();

			foreach (var proxyObject in proxyObjects)
			{
				curIndex[indexToClean].Remove(proxyObject);

				// Empty buckets are dropped so the index never keeps a hash key without entries.
				if (curIndex[indexToClean].Count == 0)
				{
					curIndex.Remove(indexToClean);
				}

				// The proxy is re-added under the hash it produces now. For example, a value
				// changed from 5 to 7 moves out of the bucket it was added under.
				AddItemToIndex(proxyObject);
			}
		}

		#endregion methods

		#region private methods

		/// <summary>
		/// Метод добавления элемента в индекс
		/// </summary>
		/// <param name="propertyName">Индексированное свойство</param>
		/// <param name="newItem">Объект</param>
		private void AddItemToIndex(string propertyName, T newItem)
		{
			var proxy = new ProxyObject(propertyName, newItem);
			AddItemToIndex(proxy);
		}


		/// <summary>
		/// Метод добавления элемента в индекс
		/// </summary>
		/// <param name="proxy">Обертка над объектом и его индексируемым свойством</param>
		private void AddItemToIndex(ProxyObject proxy)
		{
			string propertyName = proxy.PropertyName; ;
			object propertyValue = proxy.PropertyValue;

			// Null property values are never indexed, so lookups cannot find items whose property
			// is null.
			if (propertyValue == null)
			{
				return;
			}

			// Buckets are keyed by hash only. One bucket can hold proxies of different values that
			// share a hash, so readers of GetIndexByPropertyName still have to compare values.
			int index = proxy.GetHashCode();

			// The index dictionary is created on the first non-null value if it does not exist
			// yet. CreateIndexFor depends on this.
			if (!this.indexes.ContainsKey(propertyName))
			{
				this.indexes[propertyName] = new Dictionary<int, IList<ProxyObject>>();
			}

			if (!this.indexes[propertyName].ContainsKey(index))
			{
				this.indexes[propertyName][index] = new List<ProxyObject>();
			}

			this.indexes[propertyName][index].Add(proxy);
		}

		/// <summary>
		/// Создание индекса по свойтву
		/// </summary>
		/// <param name="propertyName">Имя свойства</param>
		private void CreateIndexFor(string propertyName)
		{
			// Only existing items are indexed here. If every value is null, no index entry for the
			// property appears and ContainsIndex stays false.
			foreach (T item in this.collection)
			{
				AddItemToIndex(propertyName, item);
			}
		}

		/// <summary>
		/// Создание индекса по имени свойства
		/// </summary>
		/// <param name="indexSpecification">Перечисление имен</param>
		private void CreateIndexes(IEnumerable<string> indexSpecification)
		{
			string[] indexes = indexSpecification.ToArray();

			if (indexSpecification == null)
			{
				throw new ArgumentNullException("indexSpecification");
			}

			if (!indexes.Any())
			{
				throw new ArgumentException("indexSpecification");
			}

			foreach (var indexName in indexes)
			{
				// Every named index starts empty, so Add has a key to iterate even before any
				// values arrive.
				this.indexes[indexName] = new Dictionary<int, IList<ProxyObject>>();
			}
		}

		/// <summary>
		/// Метод удаления свойства из индекса
		/// </summary>
		/// <param name="proxy">Обертка над объектом и его индексируемым свойством</param>
		private void RemoveItemFromIndex(ProxyObject proxy)
		{
			int index = proxy.GetHashCode();
			var curIndex = this.indexes[proxy.PropertyName];

			// Removing a proxy that is not in the index does nothing.
			if (curIndex.ContainsKey(index) && curIndex[index].Contains(proxy))
			{
				curIndex[index].Remove(proxy);

				// An emptied bucket is removed to keep the same rule as UpdateIndexValue: no hash
				// key without entries.
				if (!curIndex[index].Any())
				{
					curIndex.Remove(index);
				}
			}
		}

		#endregion private methods

		#region IEnumerable<T> Member
		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// GetEnumerator
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			// Enumeration follows HashSet order, which is not insertion order.
			return this.collection.GetEnumerator();
		}
		#endregion
	}
}
