/*
 * Marks a request-content property with the record key it is filled from and whether it takes all
 * values of that key or only the first.
 */
using System;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager.Attributes
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	internal class RplRequestFieldAttribute : Attribute
	{
		public RplRequestFieldAttribute(string fieldName, bool isMultiple = false)
		{
			FieldName = fieldName;
			IsMultiple = isMultiple;
		}

		public string FieldName { get; set; }
		public bool IsMultiple { get; set; }
	}
}
