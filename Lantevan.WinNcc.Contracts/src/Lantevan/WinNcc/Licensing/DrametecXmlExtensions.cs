/*
 * Builds licensing XML by appending licensed_object elements, each with a type attribute, to a
 * caller's parent element and filling them with property children that carry name and value
 * attributes. The public builders choose which properties to write from their inputs. They share
 * private helpers for the version attribute and for the date, max_version and license_object_id
 * properties. Most builders return the parent, so chained calls add sibling objects. The
 * version-only LicensedObject overload returns the new child instead, so later Property calls land
 * inside it.
 */
using System;
using System.Xml.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.Licensing;

namespace Lantevan.WinNcc.Licensing
{
	public static class DrametecXmlExtensions
	{
		/// <summary>
		/// Always writes max_installations with the given count and never a version attribute, then
		/// returns the parent so another object can be chained.
		/// </summary>
		public static XElement LicensedObject(this XElement element, string type, int value)
		{
			var licensedObjectElement = new XElement("licensed_object", new XAttribute("type", type));
			licensedObjectElement.Property(DrametecLicenseObjectsTags.MaxInstallationProperty, value);
			element.Add(licensedObjectElement);

			return element;
		}

		/// <summary>
		/// Returns the new licensed_object rather than the parent, so the caller can add properties
		/// to it; a null or blank version leaves out the version attribute.
		/// </summary>
		public static XElement LicensedObject(this XElement element, string type, string version = null)
		{
			var licensedObjectElement = new XElement("licensed_object", new XAttribute("type", type));
			licensedObjectElement.LicenseObjectVersion(version);
			element.Add(licensedObjectElement);

			return licensedObjectElement;
		}

		public static XElement LicensedObjectWithValueAndAttributes(this XElement element, string type, LicenseProperty licenseProperty)
		{
			// A forbidden property produces no element at all, and the parent comes back
			// unchanged.
			if (licenseProperty.IsForbidden)
			{
				return element;
			}

			var licensedObjectElement = new XElement("licensed_object", new XAttribute("type", type));
			licensedObjectElement.LicenseObjectVersion(licenseProperty.Version);
			// An unlimited value is expressed by leaving out max_installations rather than by
			// writing a number.
			if (!licenseProperty.Value.IsUnlimited)
			{
				licensedObjectElement.Property(DrametecLicenseObjectsTags.MaxInstallationProperty, licenseProperty.InnerValue);
			}

			var attributes = licenseProperty.LicenseObjectAttributes;
			licensedObjectElement.AddRoleAttributesToProperty(attributes);

			element.Add(licensedObjectElement);
			return element;
		}

		public static XElement LicensedObjectWithValueAndAttributes(this XElement element, string type,
			RoleLicenseInfo licenseInfo)
		{
			var licensedObjectElement = new XElement("licensed_object", new XAttribute("type", type));
			// A MaxInstallations of -1 is handled like an unlimited value, so no max_installations
			// property is written.
			if (licenseInfo.MaxInstallations != -1)
			{
				licensedObjectElement.Property(DrametecLicenseObjectsTags.MaxInstallationProperty, licenseInfo.MaxInstallations);
			}

			var attributes = licenseInfo.LicenseObjectAttributes;
			licensedObjectElement.AddRoleAttributesToProperty(attributes);

			element.Add(licensedObjectElement);
			return element;
		}

		/// <summary>
		/// Writes only the date, max_version and id properties from the role info, with neither a
		/// version attribute nor max_installations.
		/// </summary>
		public static XElement LicensedObjectWithAttributes(this XElement element, string type,
															RoleLicenseInfo licenseInfo)
		{
			var licensedObjectElement = new XElement("licensed_object", new XAttribute("type", type));
			var attributes = licenseInfo.LicenseObjectAttributes;
			licensedObjectElement.AddRoleAttributesToProperty(attributes);

			element.Add(licensedObjectElement);
			return element;
		}

		/// <summary>
		/// Appends one property child and returns the element it was called on, so repeated calls
		/// stack properties in order. A null value falls back to defaultValue and then to an empty
		/// string, because XAttribute rejects a null value.
		/// </summary>
		internal static XElement Property(this XElement element, string name, object value, object defaultValue = null)
		{
			var property = new XElement("property",
												 new XAttribute("name", name),
												 new XAttribute("value", value ?? defaultValue ?? string.Empty));
			element.Add(property);
			return element;
		}

		/// <summary>
		/// Works like the LicenseProperty overload above, but writes no version attribute and no
		/// role attributes; the only date written is the optional expirationDate argument.
		/// </summary>
		internal static XElement LicensedObject(this XElement element, string type, LicenseProperty licenseProperty, DateTime? expirationDate = null)
		{
			if (licenseProperty.IsForbidden)
			{
				return element;
			}

			var licensedObjectElement = new XElement("licensed_object", new XAttribute("type", type));
			if (!licenseProperty.Value.IsUnlimited)
			{
				licensedObjectElement.Property(DrametecLicenseObjectsTags.MaxInstallationProperty, licenseProperty.InnerValue);
			}
			if (expirationDate.HasValue)
			{
				// The custom format gives year, month, day, a literal T, then 24-hour hours,
				// minutes and seconds, with no time zone.
				licensedObjectElement.Property(
					DrametecLicenseObjectsTags.ExpirationDateProperty,
					expirationDate.Value.ToString("yyyyMMddTHHmmss"));
			}
			element.Add(licensedObjectElement);

			return element;
		}

		/// <summary>
		/// Adds each optional property only when it is set, in this fixed order: activation_date,
		/// expiration_date, max_version, license_object_id; a null or whitespace string counts as
		/// unset.
		/// </summary>
		private static void AddRoleAttributesToProperty(this XElement element, LicenseObjectAttributes attributes)
		{
			if (attributes.ActivationDate != null)
			{
				element.Property(DrametecLicenseObjectsTags.ActivationDateProperty,
								attributes.ActivationDate.Value.ToString("yyyyMMddTHHmmss"));
			}

			if (attributes.ExpirationDate != null)
			{
				element.Property(DrametecLicenseObjectsTags.ExpirationDateProperty,
								attributes.ExpirationDate.Value.ToString("yyyyMMddTHHmmss"));
			}

			if (!string.IsNullOrWhiteSpace(attributes.MaxVersion))
			{
				element.Property(DrametecLicenseObjectsTags.MaxVersionProperty,
								attributes.MaxVersion);
			}

			if (!string.IsNullOrWhiteSpace(attributes.LicenseObjectId))
			{
				element.Property(DrametecLicenseObjectsTags.LicenseObjectIdProperty,
								attributes.LicenseObjectId);
			}
		}

		/// <summary>
		/// The version is placed on licensed_object as an XML attribute, not as a property child,
		/// and is skipped when null or whitespace.
		/// </summary>
		private static XElement LicenseObjectVersion(this XElement licensedObjectElement, string version)
		{
			if (!String.IsNullOrWhiteSpace(version))
			{
				licensedObjectElement.Add(new XAttribute("version", version));
			}

			return licensedObjectElement;
		}
	}
}
