/*
 * Parses a version 2.0 XML license into a LicenseInfo. The raw bytes are loaded as XML, and the
 * chksum under itcs_license_package is compared with a hash of the license text. Next, the single
 * license element under itcs_license without a version attribute is located. A LicenseContext
 * built from it has duplicate unversioned objects removed and is then passed through the
 * processors in list order. Any failure other than LicenseException is logged and reported as a
 * damaged file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Licensing;
using Lantevan.WinNcc.Contracts.Properties;
using Lantevan.WinNcc.Core;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Licensing
{
	// ReSharper disable once InconsistentNaming
	public class LicenseXmlFileParser2: LicenseParser
	{
		/// <summary>
		/// All processors share one context and one LicenseInfo, so each sees what earlier ones
		/// wrote. The first one throws when no suitable NCC object exists, which stops the rest.
		/// </summary>
		private readonly List<LicenseProcessor> processors =
			new List<LicenseProcessor>()
			{
				new NccLicenseObjectProcessor(),
				new AppliedTaskRegistrationObjectsProcessor(),
				new AppliedTaskRegistrationPropertiesLicensedObjectsProcessor(),
				new DependentNetworkLicenseObjectProcessor(),
				new CertificateAndTunnelsLicensedObjectProcessor()
			};

		public override LicenseInfo Parse(byte[] content)
		{
			try
			{
				var license = new LicenseInfo(LicenseVersion.Drametec1);
				DoParseLicense(content, license);
				return license;
			}
			catch (LicenseException)
			{
				throw;
			}
			catch (Exception e)
			{
				WinNccLogger.WriteError(e, "LicenseProcessing");
				throw new LicenseException(Resources.LicenseFileWasDamaged);
			}
		}

		internal override bool IsMemoryImitoCorrect(byte[] buffer, int imito)
		{
			string memoryStreamString = Encoding.UTF8.GetString(buffer);
			// Works on the whole file decoded as UTF-8. The match starts at the first "<license"
			// followed by whitespace, '|' or '>'. Because .* is greedy and Singleline lets it
			// cross newlines, it runs to the last "</license>".
			var m = Regex.Match(memoryStreamString, @"<license[\s|>].*</license>", RegexOptions.Singleline);

			if (!m.Success)
				throw new LicenseException(Resources.LicenseFileWasDamaged);

			// The first four bytes of the hash are read as an Int32. Both sides are formatted as
			// hex with at least four digits, so 0x1A2B compares as "1A2B".
			string realImito = BitConverter
				.ToInt32(HashProvider.CalculateImitoV3(m.Value), 0)
				.ToString("X4");

			return realImito == imito.ToString("X4");
		}

		private void CheckImito(byte[] content, XElement drameTecensePackageElement)
		{
			int imito;
			XElement crc = drameTecensePackageElement.Element("chksum");
			// A missing or non-hex chksum counts as damage, exactly like a checksum mismatch.
			if (crc == null || !int.TryParse(crc.Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out imito))
			{
				WinNccLogger.WriteError("Некорректный тего <chksum> в лицензии", "LicenseProcessing");
				throw new LicenseException(Resources.LicenseFileWasDamaged);
			}

			if (!IsMemoryImitoCorrect(content, imito))
			{
				WinNccLogger.WriteError("Некорректная имита в лицензии", "LicenseProcessing");
				throw new LicenseException(Resources.LicenseFileWasDamaged);
			}
		}

		private void DoParseLicense(byte[] content, LicenseInfo licenseInfo)
		{
			XElement licenseElement = GetLicenseElement(content);
			// Делаем контекст (контексты полученных объектов в файле лицензии) лицензии
			LicenseContext licenseContext = CreateLicenseContext(licenseElement);
			// This must run before the processors so that they see at most one unversioned object
			// per type.
			ExcludeDuplicatesWithoutVersion(licenseContext);

			foreach (LicenseProcessor processor in processors)
				processor.Process(licenseContext, licenseInfo);
		}

		private void ExcludeDuplicatesWithoutVersion(LicenseContext licenseContext)
		{
			// Objects without a version property are grouped by type, and all but the first of
			// each group are removed. For example, three unversioned objects of type A keep only
			// the first. Versioned objects are untouched. Except also yields each distinct object
			// only once.
			licenseContext.LicensedObjects = licenseContext.LicensedObjects
				.Except(licenseContext.LicensedObjects
					.Where(x => !x.GetPropertiesByName(DrametecLicenseObjectsTags.VersionProperty).Any())
					.GroupBy(x => x.GetFirstPropertyValueByName(DrametecLicenseObjectsTags.TypeProperty))
					.SelectMany(x => x.Skip(1))
				)
				.ToList();
		}

		private XElement GetDrameTecenseElement(XElement drameTecensePackageElement)
		{
			XElement drameTecenseElement = drameTecensePackageElement.Element("itcs_license");
			if (drameTecenseElement == null)
			{
				WinNccLogger.WriteError("Отсутствует тег <itcs_license>", "LicenseProcessing");
				throw new LicenseException(Resources.LicenseFileWasDamaged);
			}
			return drameTecenseElement;
		}

		private XElement GetLicenseElement(byte[] content)
		{
			XDocument document = ParseXml(content);
			XElement drameTecensePackageElement = document.Element("itcs_license_package");
			// The checksum is verified against the raw bytes before any license content is used.
			// If itcs_license_package is missing, the null element makes CheckImito throw, and
			// Parse reports that as a damaged file.
			CheckImito(content, drameTecensePackageElement);
			XElement licenseElement = GetLicenseElement(drameTecensePackageElement);
			return licenseElement;
		}

		private XElement GetLicenseElement(XElement drameTecensePackageElement)
		{
			XElement drameTecenseElement = GetDrameTecenseElement(drameTecensePackageElement);
			IEnumerable<XElement> licenseElements =
				drameTecenseElement.Elements("license").Where(element => element.Attribute(DrametecLicenseObjectsTags.VersionProperty) == null);
			if (licenseElements.Count() != 1)
			{
				WinNccLogger.WriteError("Количество тегов <license> в лицензии без атрибута @version не равно 1", "LicenseProcessing");
				throw new LicenseException(Resources.LicenseFileWasDamaged);
			}
			XElement licenseElement = licenseElements.Single();
			return licenseElement;
		}

		private XDocument ParseXml(byte[] content)
		{
			XDocument document;
			using (var stream = new MemoryStream(content))
			{
				// The XML is loaded from the same bytes that the checksum is computed over.
				document = XDocument.Load(stream);
			}
			return document;
		}
	}
}
