using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Edm.Attributes;

namespace Lantevan.WinNcc.Edm.Helpers
{
    /// <summary>
    /// Класс для хранения свойств мультиклиента, которые сохраняются в базу только при наличии соответствующего признака
    /// </summary>
    internal sealed class DetachedEntitiesPropertiesManager
    {
        /// <summary>
        /// Keyed by entity reference and property name. Entries are never removed, so cached
        /// entities stay referenced as long as this manager lives.
        /// </summary>
        private readonly Dictionary<Tuple<EntityObject, string>, object> cache = new Dictionary<Tuple<EntityObject, string>, object>();

		/// <summary>
		/// Возвращает значение свойства сущности, сохранённое в памяти
		/// </summary>
		public object GetProperty(EntityObject entity, string propertyName)
        {
            // Throws KeyNotFoundException unless Process ran for this entity and the property
            // carries StoreInDetachedStateAttribute.
            return cache[Tuple.Create(entity, propertyName)];
        }

		/// <summary>
		/// Сохраняет свойства сущности в памяти
		/// </summary>
		public void Process(EntityObject entity)
        {
            var properties = entity.GetType().GetProperties(BindingFlags.Instance|BindingFlags.Public)
                        .Where(i => i.GetCustomAttributes(typeof(StoreInDetachedStateAttribute), false).Any());

            foreach (var propertyInfo in properties)
            {
            	// Calling Process again overwrites the earlier snapshot with the current values.
            	object value = propertyInfo.GetValue(entity, null);
            	AddProperty(entity, propertyInfo.Name, value);
            }
        }

        private void AddProperty(EntityObject entity, string propertyName, object value)
        {
            var key = Tuple.Create(entity, propertyName);
            cache[key] = value;
        }
    }
}
