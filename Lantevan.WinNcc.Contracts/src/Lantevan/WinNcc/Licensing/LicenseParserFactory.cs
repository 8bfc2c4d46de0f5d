/*
 * Chooses the LicenseParser for a license given as raw content, as a stream, or by searching a
 * folder. Content whose first line lacks an XML declaration goes to the reg-format parser. XML
 * content is loaded, and the version attribute on its itcs_license_package root is looked up in a
 * table that currently holds only "2.0". A folder search prefers the first *.drametec file, falls
 * back to lantevan.reg, and reports the chosen path through an out parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Properties;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Licensing
{
	public class LicenseParserFactory
	{
		private const string DrametecFileExtension = "*.drametec";

		private const string RegFileName = "lantevan.reg";

		/// <summary>
		/// Keyed by the version attribute text. Each version has one parser instance, and every
		/// call returns that same instance.
		/// </summary>
		private readonly Dictionary<string, LicenseParser> xmlParsers;

		public LicenseParserFactory()
		{
			xmlParsers = new Dictionary<string, LicenseParser>
			{
				{
					"2.0",
					new LicenseXmlFileParser2()
				}
			};
		}

		public LicenseParser GetLicenseParser(LicenseContent licenseContent)
		{
			return GetLicenseParser(new MemoryStream(licenseContent.Content));
		}

		public LicenseParser GetLicenseParser(Stream stream)
		{
			using (var streamReader = new StreamReader(stream))
			{
				// Only the first line decides the format: any first line containing "<?xml" is
				// treated as XML, and everything else as the reg format.
				string firstLine = streamReader.ReadLine();
				if (!firstLine.Contains("<?xml"))
					return new LicenseRegFileParser();

				// GetXmlParser seeks the underlying stream back to position 0, so the line already
				// read is included in the XML load. It then closes the stream.
				return GetXmlParser(stream);
			}
		}

		/// <summary>
		/// Ищет в папке файл с текущей лицензией
		/// </summary>
		public LicenseParser GetLicenseParser(string currentExePath, out string licenseFilePath)
		{
			string licenseFileName = Directory.EnumerateFiles(currentExePath, DrametecFileExtension)
				// Выбирается первая найденная лицензия
				.FirstOrDefault();

			// Если была найдена новая лицензия
			if (licenseFileName != null)
			{
				// This stream is closed in GetXmlParser's finally block, whether parser selection
				// succeeds or throws.
				var stream = File.OpenRead(licenseFileName);
				LicenseParser licenseParser = GetXmlParser(stream);
				licenseFilePath = licenseFileName;
				return licenseParser;

			}

			// Выполняется поиск лицензии старого формата
			string oldLicenseFullFileName = Path.Combine(currentExePath, RegFileName);
			// The reg file is only checked for existence here. Its content is not read, so a
			// damaged file is reported later, when it is parsed.
			if (File.Exists(oldLicenseFullFileName))
			{
				LicenseParser licenseParser = new LicenseRegFileParser();
				licenseFilePath = Path.Combine(currentExePath, RegFileName);
				return licenseParser;
			}

			// Reached only when neither a *.drametec file nor lantevan.reg exists in the folder.
			throw new LicenseException(Resources.LicenseFileNotFound);
		}

		/// <summary>
		/// Исходя из версии лицензионного файла, возвращает соответствующий парсер
		/// </summary>
		/// <param name="stream"></param>
		private LicenseParser GetXmlParser(Stream stream)
		{
			try
			{
				stream.Seek(0, SeekOrigin.Begin);
				XDocument doc = XDocument.Load(stream);

				XAttribute versionAttribute = doc.Element("itcs_license_package")
					.Attribute("version");
				// A missing attribute and an unregistered value such as "1.0" both end in
				// UnSupportedLicenseFile.
				if (versionAttribute != null && xmlParsers.ContainsKey(versionAttribute.Value))
					return xmlParsers[versionAttribute.Value];

				throw new LicenseException(Resources.UnSupportedLicenseFile);
			}
			catch (LicenseException)
			{
				// This rethrow keeps the unsupported-version message from being replaced by the
				// generic damaged-file message below.
				throw;
			}
			catch (Exception e)
			{
				// Any other failure is logged and reported as a damaged file. Examples are
				// malformed XML, or a missing root element, where Element returns null and the
				// Attribute call then throws.
				WinNccLogger.WriteError(e, "LicenseProcessing");
				throw new LicenseException(Resources.LicenseFileWasDamaged);
			}
			finally
			{
				stream.Close();
			}
		}
	}
}
