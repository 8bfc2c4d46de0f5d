using System.Text.RegularExpressions;

namespace Lantevan.WinNcc.Contracts.Validation
{
    /// <summary>Валидатор IP-адресов</summary>
    public class IpAddressValidator
    {
        /// <summary>Регулярное выражение, соответствующее формату IPv4-адреса, например, "123.12.34.56".</summary>
        private const string IPv4Regex = @"^((([2]([0-4][0-9]|[5][0-5])|[0-1]?[0-9]?[0-9])[.]){3}(([2]([0-4][0-9]|[5][0-5])|[0-1]?[0-9]?[0-9]))){1}$";

        /// <summary>Регулярное выражение, соответствующее формату IPv4-адреса с маской, например, "123.12.34.56/24".</summary>
        private const string IPv4WithMaskRegex = @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])(\/([0-9]|[1-2][0-9]|3[0-2]))$";
        
        /// <summary>Проверяет по регулярному выражению, является ли строка корректным IP-адресом.</summary>
        /// <param name="ipAddress">IP-адрес</param>
        /// <returns>True, если строка адрес является корректным IP-адресом.</returns>
        public static bool Validate(string ipAddress)
        {
            return Regex.IsMatch(ipAddress, IPv4Regex);
        }

        /// <summary>
        /// Проверяет возможность проведения валидации IP-адреса с подсетью (с маской).
        /// </summary>
        /// <param name="ipWithMask">IP-адрес с маской.</param>
        /// <returns>True, если валидация пройдена.</returns>
        public static bool ValidateWithMask(string ipWithMask)
        {
            // Unlike the plain pattern, this one rejects leading zeros in octets and requires a
            // prefix of 0–32 after the slash.
            return Regex.IsMatch(ipWithMask, IPv4WithMaskRegex);
        }

        /// <summary>
        /// Проверяет возможность проведения валидации IP-адреса без подсети (без маски) или с ней.
        /// </summary>
        /// <param name="ipAddress">IP-адрес без установленных параметров подсети (маски).</param>
        /// <returns>True, если валидация пройдена.</returns>
        public static bool ValidateWithOptionalMask(string ipAddress)
        {
            return Validate(ipAddress) || ValidateWithMask(ipAddress);
        }
    }
}
