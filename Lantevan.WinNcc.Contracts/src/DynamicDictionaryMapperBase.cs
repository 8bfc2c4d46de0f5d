namespace Lantevan.WinNcc.Contracts
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Dynamic;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;

    using Lantevan.WinNcc.Contracts.Interfaces;
    using Lantevan.WinNcc.Contracts.Metadata;
    using Lantevan.WinNcc.Contracts.Properties;
    using Lantevan.WinNcc.Contracts.Validation;

    /// <summary>
    /// Обертка для словаря с возможностью динамического отображения
    /// элементов словаря и добавлением валидации полей в ходе выполнения.
    /// </summary>
    /// <typeparam name="TKey">Тип ключа словаря.</typeparam>
    /// <typeparam name="TValue">Тип значения словаря.</typeparam>
    public abstract class DynamicDictionaryMapperBase<TKey, TValue> :
        DynamicObject,
        INotifyPropertyChanged,
        IDynamicPropertyProvider,
        IDataErrorInfo
    {
        /// <summary>
        /// Names passed to Notify since the last InvalidateProperties; cleared each time the
        /// property map is rebuilt.
        /// </summary>
        private readonly HashSet<string> changedProperties = new HashSet<string>();

        /// <summary>
        /// Cache of name to type built from the wrapped dictionary's keys; it goes stale whenever
        /// the dictionary is changed directly rather than through AddProperties or
        /// RemoveProperties, until InvalidateProperties is called.
        /// </summary>
        private Dictionary<string, Type> dynamicProperties;

        /// <summary>
        /// Инициализирует новый экземпляр класса DynamicDictionaryMapperBase.
        /// </summary>
        /// <param name="wrappedDictionary">Обертываемый словарь.</param>
        protected DynamicDictionaryMapperBase(Dictionary<TKey, TValue> wrappedDictionary)
        {
            if (wrappedDictionary == null)
            {
                throw new ArgumentNullException("wrappedDictionary");                         
            }

            this.WrappedDictionary = wrappedDictionary;
            // Must run after WrappedDictionary is set, and it calls the abstract MapKey and
            // GetPropertyType before any derived constructor body has run, so overrides must not
            // depend on derived-class state.
            this.InvalidateProperties();
        }

        /// <summary>
        /// Событие, отображающее инвалидацию динамических свойств словаря.
        /// </summary>
        public event EventHandler PropertiesInvalidated;

        /// <summary>
        /// Событие, сигнализирующее об изменении свойства.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets названия добавленных свойств.
        /// </summary>
        public ICollection<string> ChangedProperties
        {
            get
            {
                return this.changedProperties;
            }
        }

        /// <summary>
        /// Gets динамические свойства в виде Имя-Тип.
        /// </summary>
        public IDictionary<string, Type> DynamicProperties
        {
            get
            {
                return this.dynamicProperties;
            }
        }

        /// <summary>
        /// Gets сообщение об ошибке.
        /// </summary>
        public string Error
        {
            get
            {
                // A null column name asks for the errors of the whole object; the validators are
                // looked up by the runtime type, so derived classes supply their own rules.
                return ValidationHelper.Validate(ValidationHelper.GetValidators(this.GetType()), this, null);
            }
        }

        /// <summary>
        /// Gets or sets обернутый словарь.
        /// </summary>
        public Dictionary<TKey, TValue> WrappedDictionary { get; private set; }

        /// <summary>
        /// Gets сообщение об ошибке в колонке с названием columnName.
        /// </summary>
        /// <param name="columnName">Название колонки.</param>
        /// <returns>Текст ошибки.</returns>
        public string this[string columnName]
        {
            get
            {
                return ValidationHelper.Validate(ValidationHelper.GetValidators(this.GetType()), this, columnName);
            }
        }

        /// <summary>
        /// Добавляет в словарь ключи.
        /// </summary>
        /// <param name="propertyKeys">Ключи для добавления.</param>
        public void AddProperties(params TKey[] propertyKeys)
        {
            if (propertyKeys == null)
            {
                return;
            }

            foreach (var key in propertyKeys)
            {
                // The type comes from GetPropertyType, so the stored default matches the property
                // type: zero or false for value types, null for reference types.
                var type = this.GetPropertyType(key);

                var value = type.IsValueType ? Activator.CreateInstance(type) : null;

                // With throwException false a failed conversion stores default(TValue) instead of
                // throwing. An existing key is overwritten with the default, losing its value.
                this.WrappedDictionary[key] = (TValue)ConvertPropertyValue(typeof(TValue), value, false);
            }

            // Rebuilds the name map once after all keys are added, rather than once per key.
            this.InvalidateProperties();
        }

        /// <summary>
        /// Возвращает имена динамически определяемых членов.
        /// </summary>
        /// <returns>Перечисление динамических членов.</returns>
        public override IEnumerable<string> GetDynamicMemberNames()
        {
            // Exposes the keys of the cached map, so names added to the dictionary without
            // InvalidateProperties are not listed.
            return base.GetDynamicMemberNames().Concat(this.DynamicProperties.Keys);
        }

        /// <summary>
        /// Отображает ключ столбца в таблице на имя столбца.
        /// </summary>
        /// <param name="key">Ключ столбца.</param>
        /// <returns>Имя столбца.</returns>
        public abstract string MapKey(TKey key);

        /// <summary>
        /// Отображает имя столбца в таблице на ключ столбца.
        /// </summary>
        /// <param name="propertyName">Имя столбца.</param>
        /// <param name="key">Ключ столбца.</param>
        /// <returns>Признак, была ли найдена соответствующая пара.</returns>
        public abstract bool MapKey(string propertyName, out TKey key);

        /// <summary>
        /// Удаляет из словаря ключи.
        /// </summary>
        /// <param name="propertyKeys">Ключи для удаления.</param>
        public void RemoveProperties(params TKey[] propertyKeys)
        {
            if (propertyKeys == null)
            {
                return;
            }

            foreach (var key in propertyKeys)
            {
                this.WrappedDictionary.Remove(key);
            }

            this.InvalidateProperties();
        }

        /// <summary>
        /// Метод для получения значения статического либо динамического свойства.
        /// </summary>
        /// <param name="binder">Свойство.</param>
        /// <param name="result">Возвращаемое значение.</param>
        /// <returns>Результат операции.</returns>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (this.GetDynamicProperty(binder.Name, out result))
            {
                return true;
            }

            return base.TryGetMember(binder, out result);
        }

        /// <summary>
        /// Метод для установки значения статического либо динамического свойства.
        /// </summary>
        /// <param name="binder">Свойство.</param>
        /// <param name="value">Устанавливаемое значение.</param>
        /// <returns>Результат операции.</returns>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            if (this.SetDynamicProperty(binder.Name, value))
            {
                return true;
            }

            return base.TrySetMember(binder, value);
        }

        /// <summary>
        /// Добавляет в словарь ключи по имени столбца.
        /// </summary>
        /// <remarks>Словарь не может содержать коллекций и словарей в качестве ключей.</remarks>
        /// <param name="propertyNames">Имена столбцов (ключи) для добавления.</param>
        public void AddPropertiesByName(params string[] propertyNames)
        {
            if (propertyNames == null)
            {
                return;
            }

            this.AddProperties(this.ConvertNamesToKeys(propertyNames).ToArray());
        }

        /// <summary>
        /// Получает значение динамического свойства по имени.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        /// <param name="result">Результат поиска свойства.</param>
        /// <returns>Найдено ли свойство.</returns>
        public bool GetDynamicProperty(string propertyName, out object result)
        {
            TKey key;
            // A name must be in the cached map, map back to a key, and that key must still be
            // present in the dictionary; failing any check makes the lookup fall back to ordinary
            // members.
            if (this.DynamicProperties.ContainsKey(propertyName) && this.MapKey(propertyName, out key) && this.WrappedDictionary.ContainsKey(key))
            {
                var type = this.DynamicProperties[propertyName];
                // Stored values are converted to the declared property type on read and throw
                // InvalidCastException when they cannot be.
                result = ConvertPropertyValue(type, this.WrappedDictionary[key], true);
                return true;
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Получает метаданные свойства по имени.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        /// <returns>Набор атрибутов.</returns>
        public Attribute[] GetPropertyMetadata(string propertyName)
        {
            TKey key;
            if (!this.MapKey(propertyName, out key))
            {
                return null;
            }

            return this.GetPropertyMetadataByKey(key);
        }

        /// <summary>
        /// Перинициализирует словарь динамических типов.
        /// </summary>
        public void InvalidateProperties()
        {
            // ToDictionary throws ArgumentException if two keys map to the same name, so
            // MapKey(TKey) must be unique across the dictionary's keys.
            this.dynamicProperties =
                this.WrappedDictionary.Keys.Select(key => new KeyValuePair<string, Type>(this.MapKey(key), this.GetPropertyType(key)))
                    .ToDictionary(item => item.Key, item => item.Value);

            // Raises PropertyChanged for every property, which also adds each name to
            // ChangedProperties; the Clear below then empties it, so after invalidation the set is
            // always empty.
            foreach (var name in this.dynamicProperties.Keys)
            {
                this.Notify(name);
            }

            this.ChangedProperties.Clear();

            this.OnPropertiesInvalidated(EventArgs.Empty);
        }

        /// <summary>
        /// Удаляет из словаря ключи по имени столбца.
        /// </summary>
        /// <remarks>Словарь не может содержать коллекций и словарей в качестве ключей.</remarks>
        /// <param name="propertyNames">Имена столбцов (ключи) для удаления.</param>
        public void RemovePropertiesByName(params string[] propertyNames)
        {
            if (propertyNames == null)
            {
                return;
            }

            this.RemoveProperties(this.ConvertNamesToKeys(propertyNames).ToArray());
        }

        /// <summary>
        /// Изменяет свойство с именем propertyName значением value.
        /// </summary>
        /// <param name="propertyName">Имя столбца.</param>
        /// <param name="value">Устанавливаемое значение. </param>
        /// <returns>Признак, было ли изменено свойство.</returns>
        public bool SetDynamicProperty(string propertyName, object value)
        {
            TKey key;
            // Unlike the getter, this does not require the key to exist in the dictionary, so
            // setting a mapped name whose key was removed directly re-adds that key.
            if (this.DynamicProperties.ContainsKey(propertyName) && this.MapKey(propertyName, out key))
            {
                var type = this.DynamicProperties[propertyName];
                // Two-step conversion: first to the declared property type, which validates the
                // value, then to TValue for storage; either step throws InvalidCastException on
                // failure.
                this.WrappedDictionary[key] = (TValue)ConvertPropertyValue(
                    typeof(TValue), 
                    ConvertPropertyValue(type, value, true), 
                    true);

                this.Notify(propertyName);

                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public abstract Attribute[] GetPropertyMetadataByKey(TKey propertyKey);

        /// <summary>
        /// Приводит значение к типу, с которым был добавлен ключ.
        /// </summary>
        /// <param name="propertyType">Тип, который требуется привести.</param>
        /// <param name="propertyValue">Приводимое значение.</param>
        /// <param name="throwException">Выбрасывать ли исключение.</param>
        /// <returns>Результат преобразования.</returns>
        protected static object ConvertPropertyValue(Type propertyType, object propertyValue, bool throwException)
        {
            try
            {
                // A null value for a value type falls through to GetType below, throws
                // NullReferenceException and is handled by the catch like any failed conversion.
                if (propertyType.IsClass && propertyValue == null)
                {
                    return propertyValue;
                }

                if (propertyType.IsAssignableFrom(propertyValue.GetType()))
                {
                    return propertyValue;
                }

                if (propertyType == typeof(string))
                {
                    // IConvertible values are formatted with the invariant culture, so numbers and
                    // dates do not depend on the thread culture.
                    return propertyValue is IConvertible ? ((IConvertible)propertyValue).ToString(CultureInfo.InvariantCulture) : propertyValue.ToString();
                }

                // Only string-like sources are parsed; any other mismatched type is rejected by
                // the throw below.
                if (propertyValue is StringMetadata || propertyValue is string)
                {
                    IConvertible converted = propertyValue.ToString();
                    return converted.ToType(propertyType, CultureInfo.InvariantCulture);
                }

                throw new InvalidCastException();
            }
            catch
            {
                // The original exception is replaced by one with a fixed message, so its details
                // are lost.
                if (throwException)
                {
                    throw new InvalidCastException(Resources.WrongTypeOfDynamicProprtyValue);
                }

                return propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null;
            }
        }

        /// <summary>
        /// Получает тип свойства по ключу столбца.
        /// </summary>
        /// <param name="key">Ключ столбца.</param>
        /// <returns>Тип соответствующего свойства.</returns>
        protected abstract Type GetPropertyType(TKey key);

        /// <summary>
        /// Вызывает событие PropertyChanged.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        protected void Notify([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }

            // Names are recorded even when no handler is attached.
            this.ChangedProperties.Add(propertyName);
        }

        /// <summary>
        /// Вызывает событие PropertyChanged из Linq-запроса.
        /// </summary>
        /// <param name="propertyExpression">Linq-запрос.</param>
        /// <typeparam name="T">Тип свойства.</typeparam>
        protected void Notify<T>(Expression<Func<T>> propertyExpression)
        {
            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException(propertyExpression.Body.ToString());
            }

            this.Notify(memberExpression.Member.Name);
        }

        /// <summary>
        /// Конвертирует имена столбцов в ключи.
        /// </summary>
        /// <param name="propertyNames">Имена столбцов.</param>
        /// <returns>Перечисление, в котором содержатся ключи.</returns>
        private IEnumerable<TKey> ConvertNamesToKeys(IEnumerable<string> propertyNames)
        {           
            // Names that do not map to a key are dropped silently, so unknown names never cause an
            // exception in AddPropertiesByName or RemovePropertiesByName.
            return propertyNames.Select(name =>
                {
                    TKey key;
                    var isSucceed = this.MapKey(name, out key);
                    return new { key, isSucceed };
                })
                .Where(res => res.isSucceed)
                .Select(res => res.key);
        }

        /// <summary>
        /// Вызывает событие <see cref="PropertiesInvalidated"/>.
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        private void OnPropertiesInvalidated(EventArgs e)
        {
            var handler = this.PropertiesInvalidated;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
