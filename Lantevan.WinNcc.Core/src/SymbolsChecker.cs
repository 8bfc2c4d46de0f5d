using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace Lantevan.WinNcc.Core
{
	public static class SymbolsChecker
	{
		/// <summary>
		/// Проверка вводимых символов.
		/// </summary>
		/// <param name="secureString">Пароль</param>
		/// <returns>true - success; false - fail</returns>
		public static bool CheckAllowedSymbols(SecureString secureString)
		{
			var bytes = HashProvider.GetBytesFromSecureString(secureString);
			var chars = Encoding.UTF8.GetChars(bytes);
			// A password passes only if every character is allowed. An empty password passes.
			var result = !chars.Any(IsDisallowed);
			// Both decoded copies of the password are scrubbed before returning.
			HashProvider.CleanByteArray(bytes);
			HashProvider.CleanCharArray(chars);

			return result;
		}

		/// <summary>
		/// Проверка на латиницу и цифры.
		/// </summary>
		/// <param name="inputString">String для проверки</param>
		/// <returns>true - success; false - fail</returns>
		public static bool CheckAlphabetAndDigitNumbers(string inputString)
		{
			// Accepts Latin letters, digits and Russian letters. Ё and ё are outside the а-я
			// range, and empty input fails.
			return Regex.IsMatch(inputString, @"^[0-9a-zA-Zа-яА-Я]+$");
		}

		private static bool IsDisallowed(char symbol)
		{
			// Allowed: printable ASCII 33..126, Cyrillic 1040..1103 (А..я) and №. Spaces and Ё are
			// rejected.
			return symbol < 33 || symbol > 126 && symbol < 1040 || symbol > 1103 && symbol != 8470 /*символ номера (№)*/;
		}
	}
}
