using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Lantevan.WinNcc.NativeInterop;

namespace Lantevan.WinNcc.Core
{
	public static class HashProvider
	{
		/// <summary>
		/// All native imito calls are serialized through this single lock.
		/// </summary>
		private static readonly object lockObject = new object();

		/// <summary>
		/// Вычисляет имито для пересылаемых данных.
		/// </summary>
		/// <param name="subject">Данные для вычисления имито.</param>
		/// <returns>Вычисленное имито.</returns>
		public static byte[] CalculateImito(string subject)
		{
			var subjectBytes = Encoding.UTF8.GetBytes(subject);
			var imito = CalculateImito(subjectBytes);
			// The UTF-8 copy is overwritten with random bytes once the imito is computed, so it
			// does not linger in memory.
			CleanByteArray(subjectBytes);

			return imito;
		}

		/// <summary>
		/// Вычисляет имито для пересылаемых данных.
		/// </summary>
		/// <param name="subject">Данные для вычисления имито.</param>
		/// <param name="length">Количество байт имито, используемых для формирования защитной подписи (null - вычислить автоматически исходя из длинны данных).</param>
		/// <returns>Вычисленное имито.</returns>
		public static byte[] CalculateImito(byte[] subject, uint? length = null)
		{
			byte[] imito;
			lock (lockObject)
			{
				imito = new byte[0];
				// When length is null, the whole array length is used. The native call fills imito
				// through the ref argument.
				VeldetoApiWrapper.CalculateMemoryImito(subject, (uint)(length ?? (uint)subject.Length), ref imito);
			}

			return imito;
		}

		/// <summary>
		/// Вычисляет имито для пересылаемых данных с использованием нового механизма защиты КИ (secret net).
		/// </summary>
		/// <param name="subject">Данные для вычисления имито.</param>
		/// <returns>Вычисленное имито.</returns>
		public static byte[] CalculateImitoV3(string subject)
		{
			var subjectBytes = Encoding.UTF8.GetBytes(subject);
			var imito = CalculateImitoV3(subjectBytes);
			CleanByteArray(subjectBytes);

			return imito;
		}

		/// <summary>
		/// Вычисляет имито для пересылаемых данных с использованием нового механизма защиты КИ (secret net).
		/// </summary>
		/// <param name="subject">Данные для вычисления имито.</param>		 
		/// <param name="length">Количество байт имито, используемых для формирования защитной подписи (null - вычислить автоматически исходя из длинны данных).</param>
		/// <returns>Вычисленное имито.</returns>
		public static byte[] CalculateImitoV3(byte[] subject, uint? length = null)
		{
			byte[] imito;
			lock (lockObject)
			{
				imito = new byte[0];
				// Same as CalculateImito but uses the V3 native routine, with the same locking and
				// length default.
				VeldetoApiWrapper.CalculateMemoryImitoV3(subject, (uint)(length ?? (uint)subject.Length), ref imito);
			}

			return imito;
		}

		/// <summary>
		/// Проверка целостности для директории и файлов.
		/// </summary>
		/// <param name="directoryPath">Путь к директории.</param>
		/// <param name="macFileName">Имя файла с именами файлов.</param>
		/// <returns>True - успешно, иначе - false.</returns>
		public static bool CheckIntegrity(string directoryPath, string macFileName)
		{
			// A missing directory fails without logging. Every other failure below is logged under
			// "Integrity".
			if (!Directory.Exists(directoryPath))
			{
				return false;
			}

			var pathToMacFile = Path.Combine(directoryPath, macFileName);
			if (!File.Exists(pathToMacFile))
			{
				WinNccLogger.WriteError(string.Format("Отсутствует файл {0}.", macFileName), "Integrity");
				return false;
			}

			var lines = File.ReadAllLines(pathToMacFile).ToList();
			if (!lines.Any())
			{
				WinNccLogger.WriteError(string.Format("Файл {0} не содержит данных.", macFileName), "Integrity");
				return false;
			}

			// The overall signature line is the first line that contains the mac file name. All
			// other lines are "name mac" entries.
			var lineWithMacFileInformation = lines.FirstOrDefault(line => line.Contains(macFileName));
			if (lineWithMacFileInformation == null)
			{
				WinNccLogger.WriteError(string.Format("Файл {0} не содержит общую подпись.", macFileName), "Integrity");
				return false;
			}

			lines.Remove(lineWithMacFileInformation);

			// The overall signature covers the remaining lines joined with no separators, so line
			// breaks do not count.
			var buffer = string.Join(string.Empty, lines);
			// The expected mac is the last space-separated token, parsed as hex.
			if (!MacEquals(buffer, lineWithMacFileInformation.Split(' ').LastOrDefault()))
			{
				WinNccLogger.WriteError(string.Format("В файле {0} некорректна общая подпись.", macFileName), "Integrity");
				return false;
			}

			string[] fileInformation;
			try
			{
				foreach (string line in lines)
				{
					fileInformation = line.Split(' ');
					// A line without a space, a missing file or a bad hex value throws and is
					// caught below, and the check returns false.
					if (!MacEquals(File.ReadAllBytes(Path.Combine(directoryPath, fileInformation[0])), fileInformation[1]))
					{
						WinNccLogger.WriteError(string.Format("Нарушена целостность файла: {0}.", fileInformation[0]), "Integrity");
						return false;
					}
				}
			}
			catch (Exception ex)
			{
				WinNccLogger.WriteError(ex, "Integrity");
				return false;
			}

			return true;
		}

		public static void CleanByteArray(byte[] arrayToClean)
		{
			// Overwrites contents with random values. Random.Next(255) yields 0..254.
			var random = new Random();
			for (var i = 0; i < arrayToClean.Length; i++)
			{
				arrayToClean[i] = (byte)random.Next(255);
			}
		}

		public static void CleanCharArray(char[] arrayToClean)
		{
			var random = new Random();
			for (var i = 0; i < arrayToClean.Length; i++)
			{
				arrayToClean[i] = (char)random.Next(65535);
			}
		}

		/// <summary>
		/// Вычислить имитовставку для блока данных.
		/// </summary>
		/// <param name="subject">Данные для вычисления имито.</param>
		/// <param name="imitoBuffer">Буффер для результата.</param>
		/// <returns>Результат вычисления (массив имитовставки).</returns>
		public static byte[] ComputeImitoForDataBlock(byte[] subject, ref byte[] imitoBuffer)
		{
			if (subject == null)
			{
				throw new ArgumentNullException("subject");
			}

			if (imitoBuffer == null)
			{
				throw new ArgumentNullException("imitoBuffer");
			}

			VeldetoApiWrapper.CSPComputeImitoForDataBlock(subject, (uint)subject.Length, ref imitoBuffer);
			return imitoBuffer;
		}

		/// <summary>
		/// Вычислить имитовставку для блока данных.
		/// </summary>
		/// <param name="subject">Данные для вычисления имито.</param>
		/// <param name="imitoBuffer">Буффер для имитовки данных.</param>
		/// <param name="subjectLength">Количество байт для вычисления имито.</param>
		/// <returns>Результат вычисления (массив имитовставки).</returns>
		public static byte[] ComputeImitoForDataBlock(byte[] subject, ref byte[] imitoBuffer, uint subjectLength)
		{
			if (subject == null)
			{
				throw new ArgumentNullException("subject");
			}

			if (imitoBuffer == null)
			{
				throw new ArgumentNullException("imitoBuffer");
			}

			VeldetoApiWrapper.CSPComputeImitoForDataBlock(subject, subjectLength, ref imitoBuffer);
			return imitoBuffer;
		}

		/// <summary>
		/// Конвертирвание SecureSring в bytes[].
		/// </summary>
		/// <param name="secureString">Пароль</param>
		/// <returns>Пароль в виде кодированного массива байт</returns>
		/// <remarks>
		/// Создано в целях безопасности. При создании такого типа объекта, как string проблема появляется в том, что
		/// сотрудникам службы поддержки можно посмотреть Dump памяти и там будет фигурировать пароль в открытом
		/// виде до тех пор, пока не сработает сборщик мусора.
		/// </remarks>
		public static byte[] GetBytesFromSecureString(SecureString secureString)
		{
			// The BSTR holds the plaintext. The finally block zeroes and frees it even if
			// conversion throws.
			var insertedDataPointer = Marshal.SecureStringToBSTR(secureString);
			var random = new Random();
			try
			{
				var charArray = new char[secureString.Length];
				Marshal.Copy(insertedDataPointer, charArray, 0, secureString.Length);

				// The returned UTF-8 bytes hold the password, and the caller must clean them.
				byte[] enterPasswordByteArray = Encoding.UTF8.GetBytes(charArray);

				for (int i = 0; i < charArray.Length; i++)
				{
					// The temporary char copy is scrubbed before returning.
					charArray[i] = (char)random.Next(255);
				}

				return enterPasswordByteArray;
			}
			finally
			{
				Marshal.ZeroFreeBSTR(insertedDataPointer);
			}
		}

		/// <summary>
		/// Получить хэш содержимого.
		/// </summary>
		/// <param name="content">Хэшируемое содержимое.</param>
		/// <param name="salt">Гуид с солью.</param>
		/// <returns>Хэш.</returns>
		public static byte[] GetHash(byte[] content, Guid salt)
		{
			// The salt bytes are interleaved with the content, e.g. content ABC and salt xy give
			// AxByC. Both the salt copy and the merged buffer are scrubbed.
			var saltBytes = salt.ToByteArray();
			var subject = ZipperMerge(content, saltBytes);
			CleanByteArray(saltBytes);

			var hash = CalculateImito(subject);
			CleanByteArray(subject);

			return hash;
		}

		private static void CleanArray(char[] arrayToClean)
		{
			for (int i = 0; i < arrayToClean.Length; i++)
			{
				arrayToClean[i] = '\0';
			}
		}

		private static bool MacEquals(string buffer, string mac)
		{
			if (string.IsNullOrEmpty(buffer) || string.IsNullOrEmpty(mac))
			{
				return false;
			}

			// Only the first four bytes of the computed imito, read in the machine's byte order,
			// are compared with the hex value.
			int intMac = int.Parse(mac, System.Globalization.NumberStyles.HexNumber);
			byte[] calculatedMac = CalculateImito(buffer);

			return BitConverter.ToInt32(calculatedMac, 0) == intMac;
		}

		private static bool MacEquals(byte[] buffer, string mac)
		{
			// Unlike the string overload, an empty buffer is still hashed.
			if (string.IsNullOrEmpty(mac))
			{
				return false;
			}

			int intMac = int.Parse(mac, System.Globalization.NumberStyles.HexNumber);
			byte[] calculatedMac = CalculateImito(buffer);

			return BitConverter.ToInt32(calculatedMac, 0) == intMac;
		}

		private static byte[] ZipperMerge(byte[] first, byte[] second)
		{
			int i = 0;
			int j = 0;
			var merged = new byte[first.Length + second.Length];

			// The loop alternates bytes while both arrays have data, then appends the tail of the
			// longer one.
			for (; i < first.Length || i < second.Length; i++)
			{
				if (i < first.Length)
				{
					merged[j++] = first[i];
				}

				if (i < second.Length)
				{
					merged[j++] = second[i];
				}
			}

			return merged;
		}
	}
}
