/*
 * Marks a DTO class with a domain model; repeatable and not inherited by subclasses.
 */
using System;

namespace Lantevan.WinNcc.Contracts.Attributes
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public class DtoDomainTypeAttribute : Attribute
	{
		public DomainModel DomainType { get; set; }
	}
}
