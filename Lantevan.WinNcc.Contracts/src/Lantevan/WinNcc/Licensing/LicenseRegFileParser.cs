using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.License.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Licensing
{
	// ReSharper disable once InconsistentNaming
	public class LicenseRegFileParser : LicenseParser
	{
		public override LicenseInfo Parse(byte[] fileContent)
		{
			if (fileContent == null)
				throw new LicenseException(Resources.LicenseContentNotExists);

			var license = new LicenseInfo(LicenseVersion.Reg);
			Dictionary<int, string> content = ReadLicense(new MemoryStream(fileContent));

			DateTime? stateWatcherExpirationDate = null;
		
			foreach (var rowPair in content)
			{
				LicenseProperty currentProperty = license.GetPropertyByLine(rowPair.Key);
				// Lines without a matching property are skipped silently.
				if (currentProperty == null)
					continue;

				object value = ParseValue(rowPair.Value, currentProperty.ValueType);
				bool isUnlimited = CheckUnlimited(currentProperty, value);
				bool isForbidden = CheckForbidden(currentProperty, value);

				if (IsStateWatcherExpirationDateProperty(rowPair))
				{
					stateWatcherExpirationDate = (DateTime?)value;
				}
				else if (IsStateWatcherRoleProperty(rowPair))
				{
					// An unlimited role value is stored as 65535, whereas other unlimited
					// properties below are stored as 10000000.
					LicenseValue licenseValue = LicenseValue.Create(currentProperty.ValueType, isUnlimited ? 65535 : value, isUnlimited, isForbidden);
					CreateSateWatcherLicenseObject(stateWatcherExpirationDate, license, licenseValue);
				}
				else
				{
					license.SetPropertyByLine(
						rowPair.Key,
						LicenseValue.Create(currentProperty.ValueType, isUnlimited ? 10000000 : value, isUnlimited, isForbidden));
				}
			}

			FixDurationInDaysValue(license);

			// Collects DependentNetworksCount values starting at the first content line numbered
			// at or after the section's start line.
			List<int> networks = ParseDependantNetworks(content, NetworkInformationSection.DependentNetworksNumbersStartLine, license.NetworkInformation.DependentNetworksCount);
			license.NetworkInformation.DependentNetworksNumbers = networks;

			return license;
		}

		private static bool IsStateWatcherRoleProperty(KeyValuePair<int, string> pair)
		{
			const int stateWatcherLine = 96;
			return pair.Key == stateWatcherLine;
		}

		private static bool IsStateWatcherExpirationDateProperty(KeyValuePair<int, string> pair)
		{
			const int stateWatcherExpirationDateLine = 14;
			return pair.Key == stateWatcherExpirationDateLine;
		}

		private static void CreateSateWatcherLicenseObject(DateTime? stateWatcherExpirationDate, LicenseInfo license, 
			LicenseValue licenseValue)
		{
			var additionalAttributes = new LicenseObjectAttributes
			{
				ExpirationDate = stateWatcherExpirationDate,
			};

			license.SetRoleValue(AppliedTaskNumber.StateWatcher, licenseValue, additionalAttributes);
		}

		private bool CheckForbidden(LicenseProperty property, object value)
		{
			if (property.LineNumber == 63 || property.LineNumber == 64 || property.Role != null)
				return (int)value == -1;

			return false;
		}

		private bool CheckUnlimited(LicenseProperty property, object value)
		{
			if (property.LineNumber == 63 || property.LineNumber == 64)
				return (int)value == 0;

			return false;
		}

		private void FixDurationInDaysValue(LicenseInfo license)
		{
			// A duration of 0 is cleared to null, so no duration limit is recorded.
			if (license.LicenseProperties.DurationInDays != null &&
				license.LicenseProperties.DurationInDays == 0)
			{
				license.LicenseProperties.DurationInDays = null;
			}
		}

		private List<int> ParseDependantNetworks(Dictionary<int, string> content, int startLine, int count)
		{
			// Takes the first count entries with a key of at least startLine. If ParseInt yields
			// null for a value, .Value throws.
			List<int> result = content
				.Where(x => x.Key >= startLine)
				.Take(count)
				.Select(x => ParseInt(x.Value).Value)
				.ToList();

			return result;
		}

		private Dictionary<int, string> ReadLicense(Stream stream)
		{
			var result = new Dictionary<int, string>();

			MemoryStream memoryStream = new MemoryStream();
			// Stays 0 if no marker line is found, and that 0 is what gets checked.
			int imito = 0;

			using (var licenseContentStream = new StreamReader(stream, Encoding.GetEncoding(866)))
			using (var memoryStreamStreamWriter = new StreamWriter(memoryStream, Encoding.GetEncoding(866)))
			{
				int rowCounter = 1;
				string line = licenseContentStream.ReadLine();
				while (line != null)
				{
					// The marker line ends reading. It is not stored, and any lines after it are
					// ignored.
					if (line.ToLower().Contains("lantevan.reg"))
					{
						// The text after the first '=' is parsed as hex; for example, "...=1A2B"
						// gives 0x1A2B.
						string imitoStr = Regex.Split(line, @"=")[1];
						if (int.TryParse(imitoStr, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out imito))
							break;

						throw new LicenseException(Resources.LicenseFileWasDamaged);
					}
					else
					{
						// The checked bytes are the kept lines re-encoded by this writer with its
						// own newline sequence, not the original file bytes.
						memoryStreamStreamWriter.WriteLine(line);
						result.Add(rowCounter, line);
					}

					line = licenseContentStream.ReadLine();
					rowCounter++;
				}
			}

			// Disposing the writer flushed every line into memoryStream, and ToArray still works
			// on a closed MemoryStream.
			if (!IsMemoryImitoCorrect(memoryStream.ToArray(), imito))
				throw new LicenseException(Resources.LicenseFileWasDamaged);

			return result;
		}
	}
}
