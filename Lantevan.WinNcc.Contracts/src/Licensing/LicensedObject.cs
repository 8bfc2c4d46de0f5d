/*
 * Wraps one licensed object's properties and indexes them by name with a lookup built once in the
 * constructor, so a repeated name keeps all its values in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Contracts.Licensing
{
	public sealed class LicensedObject
	{
		private readonly ILookup<string, LicensedObjectProperty> properties;
		private readonly List<LicensedObjectProperty> listProperties;

		public LicensedObject(List<LicensedObjectProperty> properties)
		{
			listProperties = properties;
			this.properties = properties.ToLookup(x => x.Name);
		}
		/// <summary>
		/// Returns null for a missing name, while GetFirstPropertyValueByName returns an empty
		/// string; a lookup gives an empty sequence for an unknown key rather than throwing.
		/// </summary>
		public string this[string index] 
		{
			get
			{
				var property = properties[index].FirstOrDefault();
				if (property == null)
				{
					return null;
				}

				return property.Value;
			}
		}

		public IEnumerable<LicensedObjectProperty> GetPropertiesByName(string propertyName)
		{
			return properties[propertyName];
		}

		public bool ExistsProperty(LicensedObjectProperty licensedObjectProperty)
		{
			if (!properties.Contains(licensedObjectProperty.Name))
			{
				return false;
			}

			return properties[licensedObjectProperty.Name].Any(x => x.Value == licensedObjectProperty.Value);
		}

		public string GetFirstPropertyValueByName(string propertyName)
		{
			var property = properties[propertyName].FirstOrDefault();
			if (property == null)
			{
				return string.Empty;
			}

			return property.Value;
		}

		/// <summary>
		/// Counts the list passed to the constructor, so each repeat of a name counts; the list is
		/// kept by reference, not copied.
		/// </summary>
		public int GetPropertyCount()
		{
			return listProperties.Count;
		}

		public override string ToString()
		{
			return String.Format("{0} = {1}", DrametecLicenseObjectsTags.TypeProperty, GetFirstPropertyValueByName(DrametecLicenseObjectsTags.TypeProperty));
		}
	}
}
