/*
 * Reads property values through compiled getter delegates, compiling one per PropertyInfo on first
 * use and reusing it from a locked dictionary afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Lantevan.WinNcc.Core
{
	public static class PropertyInfoCache
	{
		/// <summary>
		/// This is a plain Dictionary, so every read and insert is made under a lock on it.
		/// </summary>
		private static readonly Dictionary<PropertyInfo, Func<object, object>> cache = new Dictionary<PropertyInfo, Func<object, object>>();

		public static object GetValue(PropertyInfo property, object instance)
		{
			Func<object, object> action;
			bool found;
			lock (cache)
			{
				found = cache.TryGetValue(property, out action);
			}
			// The compile happens outside the lock, so two threads that miss at the same time may
			// both compile; the last one stored wins, and both delegates read the same property.
			if (!found)
			{
				action = Initialize(property);
			}

			return action(instance);
		}

		private static Func<object, object> Initialize(PropertyInfo propertyInfo)
		{
			if (!propertyInfo.CanRead)
			{
				return null;
			}

			var parameter = Expression.Parameter(typeof(object), "instance");
			// GetGetMethod(true) also finds non-public getters; a static getter needs no instance,
			// so the argument passed in is ignored.
			var instanceExpression = propertyInfo.GetGetMethod(true).IsStatic
				? null
				: Expression.Convert(parameter, propertyInfo.ReflectedType);

			var propertyExpression = Expression.Property(instanceExpression, propertyInfo);
			// Boxing to object lets value-type properties fit the Func<object, object> shape.
			var toObjectExpression = Expression.Convert(propertyExpression, typeof(object));
			var lambda = Expression.Lambda<Func<object, object>>(toObjectExpression, parameter);
			var func = lambda.Compile();
			lock (cache)
			{
				cache[propertyInfo] = func;
			}
			return func;
		}
	}
}
