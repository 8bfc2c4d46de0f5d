/*
 * Holds the licensed objects read from a license and answers queries that select them by type
 * value and by version. Every query starts from GetLicensedObjectsByType, which rescans
 * LicensedObjects for a type property with the requested value and returns a new read-only
 * snapshot. The predicate builders at the end of the class then narrow that snapshot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Lantevan.WinNcc.Contracts.Licensing
{
	public sealed class LicenseContext
	{
		public LicenseContext()
		{
			LicensedObjects = new List<LicensedObject>();
		}

		/// <summary>
		/// Queries read whatever list is assigned at call time; assigning null makes Add and every
		/// query throw.
		/// </summary>
		public List<LicensedObject> LicensedObjects { get; set; }

		public ReadOnlyCollection<LicensedObject> NccLicensedObjects
		{
			get
			{
				return GetLicensedObjectsByType(DrametecLicenseObjectsTags.NccLicenseObject);
			}
		}

		public ReadOnlyCollection<LicensedObject> DependentNetworkLicensedObjects
		{
			get
			{
				return GetLicensedObjectsByType(DrametecLicenseObjectsTags.DependentNetworkProperty);
			}
		}

		public void Add(LicensedObject licensedObject)
		{
			LicensedObjects.Add(licensedObject);
		}

		/// <summary>
		/// Objects with no version property are returned for any requested version, together with
		/// those whose version equals it.
		/// </summary>
		public IEnumerable<LicensedObject> GetDependentNetworkLicensedObject(string supportedLicenseObjectVersion)
		{
			var result = DependentNetworkLicensedObjects.Where(ByVersion(supportedLicenseObjectVersion));
			return result;
		}

		public ReadOnlyCollection<LicensedObject> GetLicensedObjectsByType(string typePropertyValue)
		{
			var property = new LicensedObjectProperty(DrametecLicenseObjectsTags.TypeProperty, typePropertyValue);
			var result = LicensedObjects.Where(x => x.ExistsProperty(property)).ToList();
			return new ReadOnlyCollection<LicensedObject>(result);
		}

		/// <summary>
		/// Returns the first match in list order, or null when nothing matches;
		/// GetSingleLicensedObject and GetStateWatcherLicensedObject follow the same rule for other
		/// types.
		/// </summary>
		public LicensedObject GetNccLicensedObject(string supportedLicenseObjectVersion)
		{
			var result = NccLicensedObjects.FirstOrDefault(ByVersion(supportedLicenseObjectVersion));
			return result;
		}

		public LicensedObject GetSingleLicensedObject(string typePropertyValue, string supportedLicenseObjectVersion)
		{
			var result = GetLicensedObjectsByType(typePropertyValue).FirstOrDefault(ByVersion(supportedLicenseObjectVersion));
			return result;
		}

		/// <summary>
		/// The matching type property itself counts toward the limit of one, so only objects whose
		/// sole property is type pass.
		/// </summary>
		public LicensedObject GetSingleLicensedObjectWithOnlyVersion(string typePropertyValue)
		{
			var result = GetLicensedObjectsByType(typePropertyValue).Where(WithPropertyMaxCount(1)).FirstOrDefault();
			return result;
		}

		/// <summary>
		/// Returns the first object of the type that has none of max_version, activation_date or
		/// expiration_date; other properties, such as max_installations, are allowed.
		/// </summary>
		public LicensedObject GetSingleLicensedObjectWithoutAdditionalAttributes(string typePropertyValue)
		{
			var result = GetLicensedObjectsByType(typePropertyValue)
				.Where(WithoutProperty(DrametecLicenseObjectsTags.MaxVersionProperty))
				.Where(WithoutProperty(DrametecLicenseObjectsTags.ActivationDateProperty))
				.Where(WithoutProperty(DrametecLicenseObjectsTags.ExpirationDateProperty))
				.FirstOrDefault();
			return result;
		}

		public LicensedObject GetStateWatcherLicensedObject(string supportedLicenseObjectVersion)
		{
			var result = GetLicensedObjectsByType(DrametecLicenseObjectsTags.StateWatcherLicenseObject).FirstOrDefault(ByVersion(supportedLicenseObjectVersion));
			return result;
		}

		/// <summary>
		/// Example: for version "3", an object with no version property passes, one with version
		/// "3" passes, and one with only version "2" fails; when an object has several version
		/// properties, any equal one is enough.
		/// </summary>
		private Func<LicensedObject, bool> ByVersion(string supportedLicenseObjectVersion)
		{
			var result = new LicensedObjectProperty(DrametecLicenseObjectsTags.VersionProperty, supportedLicenseObjectVersion);
			return x => !x.GetPropertiesByName(DrametecLicenseObjectsTags.VersionProperty).Any() || x.ExistsProperty(result);
		}

		private Func<LicensedObject, bool> WithNoVersion()
		{
			return x => !x.GetPropertiesByName(DrametecLicenseObjectsTags.VersionProperty).Any();
		}

		private Func<LicensedObject, bool> WithoutProperty(string propertyName)
		{
			return x => !x.GetPropertiesByName(propertyName).Any();
		}

		private Func<LicensedObject, bool> WithProperty(string propertyName)
		{
			return x => x.GetPropertiesByName(propertyName).Any();
		}

		private Func<LicensedObject, bool> WithPropertyCount(int count)
		{
			return x => x.GetPropertyCount() == count;
		}

		private Func<LicensedObject, bool> WithPropertyMaxCount(int count)
		{
			return x => x.GetPropertyCount() <= count;
		}
	}
}
