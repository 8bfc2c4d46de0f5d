using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Reflection;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Прокси класс для Dto-объекта контекста. Возвращает динамическое представление объекта,
    /// запоминает прочитанные значения и имена изменённых свойств.
    /// </summary>
    public class DtoProxy : DynamicObject, INotifyPropertyChanged
    {
        private readonly Func<object> getValue;
        private readonly Dictionary<string, object> valueCache = new Dictionary<string, object>();
        private readonly List<string> changedProperties = new List<string>();

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="getValue">Функция, возвращающая текущий объект.</param>
        public DtoProxy(Func<object> getValue)
        {
            this.getValue = getValue;
        }

        /// <summary>
        /// Событие изменения свойства.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Список свойств, изменённых через прокси.
        /// </summary>
        public IList<string> ChangedProperties
        {
            get { return changedProperties; }
        }

        /// <summary>
        /// Очищает кэш прочитанных значений.
        /// </summary>
        public void ClearValueCache()
        {
            valueCache.Clear();
        }

        /// <summary>
        /// Возвращает имена свойств объекта.
        /// </summary>
        public override IEnumerable<string> GetDynamicMemberNames()
        {
            var value = getValue();
            return value == null ? Enumerable.Empty<string>() : value.GetType().GetProperties().Select(p => p.Name);
        }

        /// <summary>
        /// Возвращает значение запрашиваемого свойства.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (valueCache.TryGetValue(binder.Name, out result))
            {
                return true;
            }

            var value = getValue();
            var property = GetProperty(value, binder.Name);
            if (property == null)
            {
                return false;
            }

            result = property.GetValue(value, null);
            valueCache[binder.Name] = result;
            return true;
        }

        /// <summary>
        /// Задаёт значение свойства объекта.
        /// </summary>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            var target = getValue();
            var property = GetProperty(target, binder.Name);
            if (property == null || !property.CanWrite)
            {
                return false;
            }

            if (Equals(property.GetValue(target, null), value))
            {
                return true;
            }

            property.SetValue(target, value, null);
            valueCache[binder.Name] = value;
            if (!changedProperties.Contains(binder.Name))
            {
                changedProperties.Add(binder.Name);
            }

            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(binder.Name));
            }

            return true;
        }

        /// <summary>
        /// Приводит прокси к типу объекта.
        /// </summary>
        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            result = getValue();
            return result == null ? !binder.Type.IsValueType : binder.Type.IsInstanceOfType(result);
        }

        private static PropertyInfo GetProperty(object value, string name)
        {
            // Берётся первое найденное свойство: у производного Dto оно может скрывать свойство базового.
            return value == null ? null : value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name);
        }
    }
}
