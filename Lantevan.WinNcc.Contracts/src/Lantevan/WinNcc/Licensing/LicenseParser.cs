using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Licensing;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Licensing
{
	/// <summary>
	/// Format-specific parsers implement Parse(byte[]). The shared helpers here turn
	/// licensed_object XML into a LicenseContext and convert string values.
	/// </summary>
	public abstract class LicenseParser
	{
		/// <summary>Загрузка лицензии из файла</summary>
		/// <param name="fileName">Имя файла лицензии</param>
		/// <returns>Информация из файла лицензии</returns>
		/// <exception cref="LicenseException">Ошибка загрузки файла лицензии</exception>
		public LicenseInfo Parse(string fileName)
		{
			// A missing file is reported as a LicenseException, with the file name carried in the
			// inner FileNotFoundException.
			if (!File.Exists(fileName))
			{
				throw new LicenseException(
					Contracts.Properties.Resources.LicenseFileNotFound,
					new FileNotFoundException(null, fileName));
			}

			var content = File.ReadAllBytes(fileName);

			return Parse(content);
		}

		/// <summary>Парсинг файла лицензии</summary>
		/// <param name="content">Содержимое файла лицензии</param>
		/// <returns>Информация из файла лицензии</returns>
		/// <exception cref="LicenseException">Ошибка парсинга файла лицензии</exception>
		public abstract LicenseInfo Parse(byte[] content);

		/// <summary>
		/// Метод для сравнения имитовставки файла лицензии и имитовставки модуля лицензирования
		/// </summary>
		/// <param name="buffer">Содержимое файла лицензии</param>
		/// <param name="imito">Имитовставка файла лицензии</param>
		/// <returns>Равны ли имитовставки</returns>
		internal virtual bool IsMemoryImitoCorrect(byte[] buffer, int imito)
		{
			// Compares the first four bytes of the computed imito, read as an Int32 in machine
			// byte order, with the integer stored in the file.
			var newHash = HashProvider.CalculateImito(buffer);
			var currentImito = BitConverter.ToInt32(newHash, 0);
			return currentImito == imito;
		}

		internal LicenseContext CreateLicenseContext(XElement licenseElement)
		{
			var licenseContext = new LicenseContext();

			// Attributes of each licensed_object, such as type and version, become properties
			// alongside the child <property> elements. Lookups cannot tell the two apart.
			foreach (var licensedObjectElement in licenseElement.Elements("licensed_object"))
			{
				var properties = new List<LicensedObjectProperty>();

				//add main properties
				foreach (var property in licensedObjectElement.Attributes().Select(x => new LicensedObjectProperty(x.Name.LocalName, x.Value)))
				{
					properties.Add(property);
				}

				//add child properties
				foreach (var child in licensedObjectElement.Elements("property"))
				{
					// A child property missing its name or value attribute throws
					// NullReferenceException here.
					var name = child.Attribute("name").Value;
					var value = child.Attribute("value").Value;
					properties.Add(new LicensedObjectProperty(name, value));
				}

				licenseContext.Add(new LicensedObject(properties));
			}

			return licenseContext;
		}

		protected int? ParseInt(string value, int? defaultValue = null)
		{
			int number;
			if (Int32.TryParse(value, out number))
			{
				return number;
			}
			return defaultValue;
		}
		protected object ParseValue(string value, StringValueType? type)
		{
			// Null and array-item types produce no value.
			if (type == null || type == StringValueType.ArrayIntegerItem)
			{
				return null;
			}

			if (type == StringValueType.String)
			{
				return value.Trim();
			}

			if (type == StringValueType.Integer)
			{
				// Text that is not a number becomes -1, the same value used elsewhere for an
				// unlimited count.
				var valueInt = ParseInt(value, -1);
				return valueInt.Value;                    
			}
			if (type == StringValueType.NullableInteger)
			{
				var valueInt = ParseInt(value, null);
				return valueInt;
			}

			if (type == StringValueType.DateTime)
			{
				return ParseDate(value);
			}

			// Any StringValueType not handled above throws.
			throw new ArgumentException();
		}

		private DateTime? ParseDate(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}

			// Accepts a plain date such as "05.03.2024" or the written form "20240305T140709".
			// Anything else gives null rather than an error.
			var parsed = DateTime.TryParseExact(value, new string[] { "dd.MM.yyyy", "yyyyMMddTHHmmss" },CultureInfo.InvariantCulture , DateTimeStyles.None, out var dateTime);
			if (!parsed)
			{
				return null;
			}

			return dateTime;
		}
	}
}
