using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Licensing;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Licensing
{
	/// <summary>
	/// Создает лицензию в формате XML-пакета версии 2.0, который читает <see cref="LicenseXmlFileParser2"/>:
	/// itcs_license_package/itcs_license/license с объектами лицензирования и chksum - имитовставкой
	/// текста элемента license. Файл lantevan.re создается в строчном формате.
	/// </summary>
	public class Drametec2LicenseGenerator : RegLicenseGenerator
	{
		private const string ObjectVersion = "2";

		/// <summary>
		/// Корневой элемент пакета лицензии.
		/// </summary>
		public static XElement DrameTecensePackage()
		{
			return new XElement("itcs_license_package", new XAttribute("version", "2.0"));
		}

		public override void GenerateLantevanLicense(LicenseInfo licenseInfo, Stream stream)
		{
			var license = new XElement("license");
			var network = licenseInfo.NetworkInformation;
			license.LicensedObject(DrametecLicenseObjectsTags.NccLicenseObject, ObjectVersion)
				.Property("brand", network.Brand)
				.Property(DrametecLicenseObjectsTags.NetworkTypeProperty, network.NetworkType)
				.Property("license_owner_name", network.LicenseOwnerName)
				.Property("own_network_number", network.NetworkNumber)
				.Property("main_network_number", network.MainNetworkNumber)
				.Property(DrametecLicenseObjectsTags.MaxVersionProperty, licenseInfo.VersionInfo.VIPNET_Version)
				.Property("crypto_core_type", network.CryptoCoreType)
				.Property("duration_in_days", licenseInfo.LicenseProperties.DurationInDays)
				.Property(DrametecLicenseObjectsTags.ExpirationDateProperty, FormatDate(licenseInfo.LicenseProperties.ExpirationDate));

			if (licenseInfo.VersionInfo.AppControl_Version != 0)
				license.LicensedObject(DrametecLicenseObjectsTags.ApplicationControl, ObjectVersion);

			foreach (var role in licenseInfo.GetAllRoles().Where(x => x.Role.HasValue && DrametecLicenseObjectsTags.IsRoleLicensed(x.Role.Value)))
				license.LicensedObjectWithValueAndAttributes(DrametecLicenseObjectsTags.GetLicenseObjectTag(role.Role.Value), role);

			var attributes = licenseInfo.AppTaskRegistrationAttributes;
			license.LicensedObject("statewatcher-monitored-nodes", new LicenseProperty(attributes.NodesInStateWatcherCount))
				.LicensedObject("statewatcher-monitored-child-servers", new LicenseProperty(attributes.ChildServersInStateWatcherCount))
				.LicensedObject("clusters-number", new LicenseProperty(attributes.ClustersInVipNetClusterCount))
				.LicensedObject("webgate-address-number", new LicenseProperty(attributes.AddressesInWebGateCount))
				.LicensedObject("availability-ca", new LicenseProperty(attributes.AvailabilityCA))
				.LicensedObject("nodes-in-policy-manager", new LicenseProperty(attributes.NodesInPolicyManagerCount))
				.LicensedObject("outer-users-certificates", new LicenseProperty(licenseInfo.NetworkObjects.OuterUsersCertificatesCount))
				.LicensedObject("inner-users-certificates", new LicenseProperty(licenseInfo.NetworkObjects.InnerUsersCertificatesCount))
				.LicensedObject("tunnels", new LicenseProperty(licenseInfo.NetworkObjects.TunnelsCount));

			foreach (var number in network.DependentNetworksNumbers ?? new int[0])
				license.LicensedObject(DrametecLicenseObjectsTags.DependentNetworkProperty, ObjectVersion)
					.Property(DrametecLicenseObjectsTags.DependentNetworkNumberPropertyName, number);

			// The imito is taken over the license element exactly as it is written below.
			string licenseText = license.ToString(SaveOptions.DisableFormatting);
			var imito = BitConverter.ToInt32(HashProvider.CalculateImitoV3(licenseText), 0).ToString("X4");
			var package = DrameTecensePackage();
			package.Add(new XElement("itcs_license", license), new XElement("chksum", imito));

			var bytes = Encoding.UTF8.GetBytes(@"<?xml version=""1.0"" encoding=""utf-8""?>" + Environment.NewLine + package.ToString(SaveOptions.DisableFormatting));
			stream.Write(bytes, 0, bytes.Length);
		}

		public override string GetDefaultFileName(LicenseInfo licenseInfo)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}.drametec", licenseInfo.NetworkInformation.NetworkNumber);
		}

		private static string FormatDate(DateTime? date)
		{
			return date.HasValue ? date.Value.ToString("yyyyMMddTHHmmss", CultureInfo.InvariantCulture) : null;
		}
	}
}
