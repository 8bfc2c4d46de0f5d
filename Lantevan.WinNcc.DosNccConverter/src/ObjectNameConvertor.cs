using System.Collections.Generic;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>
    /// Класс для конвертации наименований объектов сети.
    /// </summary>
    public static class ObjectNameConvertor
    {
	    /// <summary>
	    /// The name sets below are static, so reserved names persist across converters until
	    /// ClearCachedNames is called. They are stored upper-cased, which makes uniqueness
	    /// case-insensitive.
	    /// </summary>
	    private const string Replacement = "_";
        /// <summary>
        /// A run of any of the characters * ? : \ / " | &amp; collapses to one underscore, so
        /// "A**B/C" becomes "A_B_C".
        /// </summary>
        private static readonly Regex Regex = new Regex("[\\*\\?:\\\\/\"\\|\\&]+");

        /// <summary>
        /// Словарь занятых имён подразделений и пользователей по номерам сетей.
        /// </summary>
        private static readonly Dictionary<int, HashSet<string>> UserAndDivisionNames = new Dictionary<int, HashSet<string>>();
        /// <summary>
        /// Словарь занятых имён узлов и групп узлов по номерам сетей.
        /// </summary>
        private static readonly Dictionary<int, HashSet<string>> NetworkNodeNames = new Dictionary<int, HashSet<string>>();


        /// <summary>
        /// Преобразует имена объектов сети из DOS в формат WinNcc, заменяя недопустимые символы.
        /// </summary>
        /// <param name="nodeName">Исходное имя узла сети.</param>
        /// <param name="nodeNetworkNumber">Номер сети, к которой принадлежит узел.</param>
        /// <param name="ownNetworkNumber">Номер своей сети.</param>
        public static string ConvertObjectNameFromDosToWinNcc(this string nodeName, int nodeNetworkNumber, int ownNetworkNumber)
	    {
		    // A null or empty name is returned unchanged. Any other name is trimmed, loses a
		    // trailing network number if it belongs to another network, and has its invalid
		    // characters replaced.
		    if(!string.IsNullOrEmpty(nodeName))
		    {
				return ReplaceInvalidSymbolsInName(nodeName.Trim().GetNetworkObjectName(nodeNetworkNumber, ownNetworkNumber));
		    }
		    return nodeName;
	    }

        /// <summary>
        /// Создает в случае необходимости валидные имена для подразделений, проверяя данное имя на совпадение с уже имеющимися в базе.
        /// </summary>
        /// <param name="networkObjectName">Исходное имя подразделения.</param>
        /// <param name="networkNumber">Номер сети, к которой принадлежит подразделение.</param>
        public static string CreateValidNameForDivision(this string networkObjectName, int networkNumber)
        {
            if (!UserAndDivisionNames.ContainsKey(networkNumber))
            {
                UserAndDivisionNames.Add(networkNumber, new HashSet<string>());
            }

            // Divisions and users share one set per network, so a division cannot take a name a
            // user already holds. Divisions are cut to 50 characters.
            return CreateValidNameForNetworkObject(networkObjectName, UserAndDivisionNames[networkNumber], NetworkObject.DefaultMaxNameLength);
	    }

        /// <summary>
        /// Создает в случае необходимости валидные имена для узлов и групп, проверяя данное имя на совпадение с уже имеющимися в базе.
        /// </summary>
        /// <param name="networkObjectName">Исходное имя узла или группы.</param>
        /// <param name="networkNumber">Номер сети, к которой принадлежит узел или группа.</param>
        public static string CreateValidNameForNetworkNodeOrNetworkGroup(this string networkObjectName, int networkNumber)
        {
            if (!NetworkNodeNames.ContainsKey(networkNumber))
            {
                NetworkNodeNames.Add(networkNumber, new HashSet<string>());
            }

            // This only checks against pushed names. After a successful save,
            // PushNetworkNodeOrNetworkGroupName must be called to reserve the result.
            return CreateValidNameForNetworkObject(networkObjectName, NetworkNodeNames[networkNumber], NetworkObject.DefaultMaxNameLength);
        }

        /// <summary>
        /// Создает в случае необходимости валидные имена для пользователей, проверяя данное имя на совпадение с уже имеющимися в базе.
        /// </summary>
        /// <param name="networkObjectName">Исходное имя пользователя.</param>
        /// <param name="networkNumber">Номер сети, к которой принадлежит пользователь.</param>
        public static string CreateValidNameForUser(this string networkObjectName, int networkNumber)
        {
 	        if (!UserAndDivisionNames.ContainsKey(networkNumber))
            {
                UserAndDivisionNames.Add(networkNumber, new HashSet<string>());
            }

            // Users are cut to 56 characters but are checked against the same set as divisions.
            return CreateValidNameForNetworkObject(networkObjectName, UserAndDivisionNames[networkNumber], User.MaxUserNameLength);
        }


        /// <summary>
        /// Получает имя объекта сети.
        /// </summary>
        /// <param name="name">Cтрока с именем.</param>
        /// <param name="networkNumber">Номер сети, к которой принадлежит объект.</param>
        /// <param name="ownNetworkNumber">Номер своей сети.</param>
        public static string GetNetworkObjectName(this string name, int networkNumber, int ownNetworkNumber)
        {
            // Names in the own network keep any trailing number. Only names from other networks
            // lose their network number suffix.
            if (networkNumber == ownNetworkNumber)
            {
                return name.Trim();
            }

            return name.CutNetworkNumberFromEndOfString(networkNumber).Trim();
        }

        /// <summary>
        /// Помещает имя узла или группы в кэш, для контроля уникальности.
        /// </summary>
        /// <param name="name">Имя узла или группы.</param>
        /// <param name="networkNumber">Номер сети, к которой принадлежит объект.</param>
        public static void PushNetworkNodeOrNetworkGroupName(string name, int networkNumber)
        {
            if (!NetworkNodeNames.ContainsKey(networkNumber))
            {
                NetworkNodeNames.Add(networkNumber, new HashSet<string>());
            }

            // Upper-casing here matches the upper-cased lookups in
            // CreateValidNameForNetworkObject. Adding a name that is already present changes
            // nothing.
            NetworkNodeNames[networkNumber].Add(name.ToUpper());
        }

        /// <summary>
        /// Помещает имя пользователя или подразделения в кэш, для контроля уникальности.
        /// </summary>
        /// <param name="name">Имя пользователя или подразделения.</param>
        /// <param name="networkNumber">Номер сети, к которой принадлежит объект.</param>
        public static void PushUserOrDivisionName(string name, int networkNumber)
        {
            if (!UserAndDivisionNames.ContainsKey(networkNumber))
            {
                UserAndDivisionNames.Add(networkNumber, new HashSet<string>());
            }

            UserAndDivisionNames[networkNumber].Add(name.ToUpper());
        }

        /// <summary>
        /// Очищает внутренний список имён
        /// </summary>
        public static void ClearCachedNames()
        {
            // Without this call, names from a previous run stay taken in later runs within the
            // same process.
            UserAndDivisionNames.Clear();
            NetworkNodeNames.Clear();
        }

        public static string ReplaceInvalidSymbolsInName(this string originalName)
        {
            return Regex.Replace(originalName, Replacement);
        }

        /// <summary>
        /// В случае, если <paramref name="networkObject"/> был сконвертирован и в его имени остался 
        /// недопустимый символ, то его исходное имя записывается в свойство 
        /// <see cref="NetworkObject.Description"/> сконвертированного объекта.
        /// </summary>
        /// <param name="networkObject">Сконвертированный объект.</param>
        /// <param name="nameFromDictionaries">Имя до конвертации.</param>
        public static void SetDescriptionIfNameWasChangedDuringConvertion(this NetworkObject networkObject, string nameFromDictionaries)
        {
            if (networkObject == null)
            {
                return;
            }
            // The comparison is against the unconverted, case-sensitive name, so trimming,
            // character replacement, truncation or a generated suffix all trigger it. An existing
            // description is never overwritten.
            if (networkObject.Name != nameFromDictionaries &&
                string.IsNullOrEmpty(networkObject.Description))
            {
                networkObject.Description = nameFromDictionaries;
            }
        }


        /// <summary>
        /// networkObjectName must not be null, because its Length is read first. The result is
        /// added to uniqueNames only when addToUniqNames is true.
        /// </summary>
        public static string CreateValidNameForNetworkObject(string networkObjectName, HashSet<string> uniqueNames, int maxLength, bool addToUniqNames = false)
        {
            // The first maxLength characters are kept, so a 60-character name with maxLength 50
            // loses its last 10.
            if (networkObjectName.Length > maxLength)
            {
                int counttoRemove = networkObjectName.Length - maxLength;
                networkObjectName = networkObjectName.Remove(networkObjectName.Length - counttoRemove, counttoRemove);
            }

            //чтобы в имени объекта не было недопустимых символов
            networkObjectName = ReplaceInvalidSymbolsInName(networkObjectName);

            if (uniqueNames.Contains(networkObjectName.ToUpper()))
            {
                var nameGenerator = new SequenceNameGenerator();

                // Each generated name is fed back into the generator until one is found that is
                // not taken, compared upper-cased.
                while (uniqueNames.Contains(networkObjectName.ToUpper()))
                {
                    networkObjectName = nameGenerator.GetNewName(networkObjectName);
                }
            }

            if (addToUniqNames && !uniqueNames.Contains(networkObjectName.ToUpper()))
            {
                uniqueNames.Add(networkObjectName.ToUpper());
            }

            return networkObjectName;
        }

        private static string CutNetworkNumberFromEndOfString(this string name, int networkNumber)
        {
            // если номер сети записан в имени объекта, то удаляем его из имени
            if (name.EndsWith(" " + networkNumber))
            {
	            // Only the digits are removed and the separating space stays, which the Trim in
	            // GetNetworkObjectName then drops. "Office 12" in network 12 becomes "Office " and
	            // then "Office".
	            return name.Substring(0, name.Length - networkNumber.ToString().Length);
            }
            return name;
        }
    }
}
