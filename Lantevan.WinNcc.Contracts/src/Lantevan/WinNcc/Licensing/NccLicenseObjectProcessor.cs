/*
 * Fills the general, version and network parts of a LicenseInfo from the NCC licensed object in a
 * LicenseContext. It first requires an NCC object that is unversioned or at
 * SupportedLicenseObjectVersion and whose network_type is Custom. It then requires that brand,
 * network_type, license_owner_name, own_network_number and max_version are present. Values are
 * read by property name through the object's indexer. Enum values are assigned only when they
 * parse, so unknown text leaves the earlier value.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.License.Enumerations;
using Lantevan.WinNcc.Contracts.Licensing;
using Lantevan.WinNcc.Contracts.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Licensing
{
	// ReSharper disable once InconsistentNaming
	public class NccLicenseObjectProcessor : LicenseProcessor
	{
		public override void Process(LicenseContext context, LicenseInfo licenseInfo)
		{
			if (!IsLicenseForNcc(context))
				throw new LicenseException(Resources.NoAdministratorSectionInFile);

			// IsLicenseForNcc only checked that a matching object exists; the object itself is
			// fetched here.
			LicensedObject nccLicensedObject = context.GetNccLicensedObject(SupportedLicenseObjectVersion);
			CheckNccLicenseObject(nccLicensedObject);

			// Заполняем свойства лицензии
			string durationInDaysStr = nccLicensedObject["duration_in_days"];
			licenseInfo.LicenseProperties.DurationInDays = ParseIntOrDefault(durationInDaysStr);

			string expirationDateStr = nccLicensedObject["expiration_date"];
			licenseInfo.LicenseProperties.ExpirationDate = ParseDate(expirationDateStr);

			// Заполняем информацию о версиях
			licenseInfo.VersionInfo.VIPNET_Version = nccLicensedObject[DrametecLicenseObjectsTags.MaxVersionProperty];

			// An ApplicationControl object without additional attributes is tried first, then one
			// at the supported version. Either match sets AppControl_Version to 1; if neither
			// exists, the field is left unchanged.
			LicensedObject appControlLicensedObject =
				context.GetSingleLicensedObjectWithoutAdditionalAttributes(DrametecLicenseObjectsTags.ApplicationControl) ??
				context.GetSingleLicensedObject(DrametecLicenseObjectsTags.ApplicationControl,
					SupportedLicenseObjectVersion);
			if (appControlLicensedObject != null)
				licenseInfo.VersionInfo.AppControl_Version = 1;

			// Заполняем информацию о сети
			string networkNumberStr = nccLicensedObject["own_network_number"];
			if (networkNumberStr == null)
				throw new LicenseException(Resources.LicenseFileWasDamaged);
			// If ParseIntOrDefault cannot produce a number, -1 is passed as the default.
			int networkNumber = ParseIntOrDefault(networkNumberStr, -1).Value;
			licenseInfo.NetworkInformation.NetworkNumber = networkNumber;

			string mainNetworkNumberStr = nccLicensedObject["main_network_number"];
			licenseInfo.NetworkInformation.MainNetworkNumber = ParseIntOrDefault(mainNetworkNumberStr, -1).Value;

			licenseInfo.NetworkInformation.LicenseOwnerName = nccLicensedObject["license_owner_name"];

			string cryptoCoreTypeStr = nccLicensedObject["crypto_core_type"];
			// CryptoCoreType is set only when the property is present and ParseIntOrDefault yields
			// a number; otherwise the previous value stays.
			if (cryptoCoreTypeStr != null && (ParseIntOrDefault(cryptoCoreTypeStr) != null))
				licenseInfo.NetworkInformation.CryptoCoreType = ParseIntOrDefault(cryptoCoreTypeStr).Value;
			
			string brand = nccLicensedObject["brand"];
			BrandType brandType;
			// The match is case-insensitive. Enum.TryParse also accepts numeric text, so "1" maps
			// to whichever member has value 1.
			if (Enum.TryParse(brand, true, out brandType))
				licenseInfo.NetworkInformation.Brand = brandType;


			string networkTypeStr = nccLicensedObject["network_type"];
			LicenseNetworkType networkType;
			if (Enum.TryParse(networkTypeStr, true, out networkType))
				licenseInfo.NetworkInformation.NetworkType = networkType;
		}

		private void CheckNccLicenseObject(LicensedObject nccLicensedObject)
		{
			// Only presence is checked, not format. An unrecognised brand or network_type passes
			// here and is then skipped by TryParse in Process.
			if (nccLicensedObject["brand"] == null)
				throw new LicenseException(Resources.LicenseFileWasDamaged);

			if (nccLicensedObject["network_type"] == null)
				throw new LicenseException(Resources.LicenseFileWasDamaged);

			if (nccLicensedObject["license_owner_name"] == null)
				throw new LicenseException(Resources.LicenseFileWasDamaged);

			if (nccLicensedObject["own_network_number"] == null)
				throw new LicenseException(Resources.LicenseFileWasDamaged);

			if (nccLicensedObject["max_version"] == null)
				throw new LicenseException(Resources.LicenseFileWasDamaged);
		}

		private bool IsLicenseForNcc(LicenseContext licenseContext)
		{
			var versionOneProperty =
				new LicensedObjectProperty(DrametecLicenseObjectsTags.VersionProperty, SupportedLicenseObjectVersion);

			// Picks the first NCC object that either has no version property or has one equal to
			// SupportedLicenseObjectVersion.
			var nccLicensedObject = licenseContext.NccLicensedObjects.FirstOrDefault(x =>
				!x.GetPropertiesByName(DrametecLicenseObjectsTags.VersionProperty).Any() || x.ExistsProperty(versionOneProperty));

			if (nccLicensedObject == null)
				return false;

			string networkTypeStr = nccLicensedObject.GetFirstPropertyValueByName(DrametecLicenseObjectsTags.NetworkTypeProperty);
			// Only Custom, compared case-insensitively, counts as an NCC license. Any other value,
			// or a null one, returns false, and Process then throws NoAdministratorSectionInFile.
			if (LicenseNetworkType.Custom.ToString().Equals(networkTypeStr, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			return false;
		}
	}
}
