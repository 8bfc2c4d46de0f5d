using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Licensing
{
	/// <summary>
	/// Создает лицензию в строчном формате (lantevan.reg, lantevan.re): строка файла с номером N хранит
	/// значение свойства с номером строки N; за ними идет строка "имя файла=имитовставка" в шестнадцатеричном
	/// виде, вычисленная по предыдущим строкам в кодировке 866 (так ее проверяет <see cref="LicenseRegFileParser"/>).
	/// </summary>
	public class RegLicenseGenerator : ILicenseGenerator
	{
		private const string RegFileName = "LANTEVAN.REG";
		private const string ReFileName = "LANTEVAN.RE";

		public virtual void GenerateLantevanLicense(LicenseInfo licenseInfo, Stream stream)
		{
			WriteLines(licenseInfo, stream, RegFileName);
		}

		public void GenerateLantevanRe(LicenseInfo licenseInfo, Stream stream)
		{
			WriteLines(licenseInfo, stream, ReFileName);
		}

		public virtual string GetDefaultFileName(LicenseInfo licenseInfo)
		{
			return RegFileName;
		}

		private static void WriteLines(LicenseInfo licenseInfo, Stream stream, string fileName)
		{
			var lines = new SortedDictionary<int, string>();
			foreach (var property in licenseInfo.GetAllSections().SelectMany(x => x.GetAllProperties()).Where(x => x.LineNumber.HasValue))
			{
				if (property.ValueType == StringValueType.ArrayIntegerItem)
				{
					var line = property.LineNumber.Value;
					foreach (var number in (IEnumerable<int>)property.InnerValue ?? new int[0])
						lines[line++] = number.ToString(CultureInfo.InvariantCulture);
				}
				else
				{
					lines[property.LineNumber.Value] = FormatValue(property);
				}
			}

			var body = new MemoryStream();
			var encoding = Encoding.GetEncoding(866);
			using (var writer = new StreamWriter(body, encoding))
			{
				var last = lines.Count == 0 ? 0 : lines.Keys.Max();
				for (int line = 1; line <= last; line++)
				{
					string value;
					writer.WriteLine(lines.TryGetValue(line, out value) ? value : string.Empty);
				}
			}

			var content = body.ToArray();
			var imito = BitConverter.ToInt32(HashProvider.CalculateImito(content), 0);
			stream.Write(content, 0, content.Length);
			var checksumLine = encoding.GetBytes(string.Format("{0}={1:X}", fileName, imito) + Environment.NewLine);
			stream.Write(checksumLine, 0, checksumLine.Length);
		}

		/// <summary>
		/// Обратное к разбору значение: для строк сертификатов 0 - без ограничений, для них и для ролей
		/// -1 - запрещено; даты - в виде дд.ММ.гггг.
		/// </summary>
		private static string FormatValue(LicenseProperty property)
		{
			bool isCertificates = property.LineNumber == LicenseProperty.InnerUsersCertificatesLineNumber
				|| property.LineNumber == LicenseProperty.OuterUsersCertificatesLineNumber;
			if ((isCertificates || property.Role != null) && property.IsForbidden)
				return "-1";
			if (isCertificates && property.Value.IsUnlimited)
				return "0";

			var value = property.InnerValue;
			if (value is DateTime)
				return ((DateTime)value).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);

			return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
		}
	}
}
