/*
 * Records a CLR Type on an enum field, with at most one attribute per field.
 */
using System;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Interfaces
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class PropertyTypeAttribute : Attribute
	{
		public PropertyTypeAttribute(Type propertyType)
		{
			PropertyType = propertyType;
		}

		public Type PropertyType { get; private set; }
	}
}
