namespace Lantevan.WinNcc.Core
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Parses fixed-width fields of identifiers. ConvertToBoolean is true for any nonzero decimal,
    /// including a negative one. Text that is not numeric throws FormatException.
    /// </summary>
    public static class DosNccFieldParser
    {
        /// <summary>
        /// Преобразовывает строку символов, содержащую логическое значение, в ее логическое значение.
        /// </summary>
        /// <param name="stringForConvert">Строка, содержащая преобразуемые символы.</param>        
        /// <returns> Логическое значение, равносильное значению, содержащемуся в stringForConvert,
        ///     или false, если значение параметра stringForConvert равно 0 или номеру объекта</returns>
        public static bool ConvertToBoolean(string stringForConvert)
        {
            // Метод Convert.ToBoolean(string) преобразует представленное в виде строки
            // десятичное значение (в том числе и отрицательное значение) в его логическое представление
            // Метод Convert.ToInt32(string) конвертирует строку в ее числовое представление            
            return Convert.ToBoolean(Convert.ToInt32(stringForConvert));
        }

        /// <summary>
        /// Преобразует строку в целое число
        /// </summary>        
        /// <param name="stringForConvert"> Строка, которую нужно конвертировать </param>
        /// <param name="startIndexInString">Индекс символа, с которого нужно начинать обработку строки в строке на которую ссылается stringForConvert</param>
        /// <param name="subStringLength">Длина подстроки</param>
        /// <param name="isHex">Является ли строка шестнадцатеричным представлением</param>
        /// <returns>Полученное в результате конвертации целое число</returns>
        public static int ConvertToInteger(
            string stringForConvert,
            int startIndexInString,
            int subStringLength,
            bool isHex)
        {
            // Throws ArgumentOutOfRangeException when the start and length run past the end of the
            // string.
            stringForConvert = stringForConvert.Substring(startIndexInString, subStringLength);

            // В преобразуемой строке может быть указан знак,
            // если строка содержит преобразуемое шестнадцатеричное число, в строке не может быть указан знак
            // если строка содержит преобразуемое десятичное число, то в строке может быть указан знак
            // (в этом случае подстрока может иметь 9-ое знаков)
            // In hex mode no sign or "0x" prefix is allowed, though surrounding spaces are. "00FF"
            // gives 255. "FFFFFFFF" gives -1, because hex text fills the int's bit pattern. Both
            // modes parse with the current culture.
            return int.Parse(
                stringForConvert,
                isHex ? NumberStyles.AllowHexSpecifier | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite : 
                    NumberStyles.Integer);
        }

        /// <summary>
        /// Преобразует строку в целое число
        /// </summary>        
        /// <param name="stringForConvert"> Строка, которую нужно конвертировать </param>
        /// <param name="startIndexInString">Индекс символа, с которого нужно начинать обработку строки в строке на которую ссылается stringForConvert </param>        
        /// <param name="subStringLength">Длина подстроки</param>
        /// <returns>Полученное в результате конвертации целое число</returns>
        public static int ConvertToInteger(
            string stringForConvert,
            int startIndexInString,
            int subStringLength)
        {
            // This overload always parses as hex.
            return ConvertToInteger(stringForConvert, startIndexInString, subStringLength, true);
        }

        /// <summary>
        /// Преобразует строку в целое число
        /// </summary>
        /// <param name="stringForConvert">Строка, которую нужно конвертировать</param>
        /// <param name="isHex"> Является ли строка шестнадцатеричным представлением</param>        
        /// <returns>Полученное в результате конвертации целое число</returns>
        public static int ConvertToInteger(string stringForConvert, bool isHex)
        {            
            // Parses the whole string, so an empty string throws FormatException.
            return ConvertToInteger(stringForConvert, 0, stringForConvert.Length, isHex);
        }

        /// <summary>
        /// Получает номер сети по внутрисетевому идентификатору
        /// </summary>
        /// <param name="innerNetworkId">Внутрисетевой идентификатор</param>
        /// <returns>Номер сети</returns>
        public static int GetNetworkNumberByInnerNetworkId(string innerNetworkId)
        {                        
            // The network number is hex characters 0-3. For "1A2B0001" it is 0x1A2B = 6699. The
            // input needs at least 4 characters.
            return ConvertToInteger(innerNetworkId, 0, 4);
        }

        /// <summary>
        /// Получает номер сети по сетевому Enum
        /// </summary>
        /// <param name="networkAddress">Сетевой Enum</param>
        /// <returns>Номер сети</returns>
        public static int GetNetworkNumberByNetworkAddress(string networkAddress)
        {
            // This uses the same layout as the inner network id: the first four hex characters.
            return ConvertToInteger(networkAddress, 0, 4);
        }

        /// <summary>
        /// Получить ID объекта из сетевого идентификаторе
        /// </summary>
        /// <param name="innerNetworkId">Внутрисетевой идентификатор</param>
        /// <returns>ID объекта из сетевого идентификаторе</returns>
        public static int GetObjectIdentifierFromInnerNetworkIdentifier(string innerNetworkId)
        {            
            // The object id is hex characters 4-7. For "1A2B0001" it is 1. The input needs at
            // least 8 characters.
            return ConvertToInteger(innerNetworkId, 4, 4);
        }

        /// <summary>
        /// Получает номер машины внутри сети по сетевому Enum
        /// </summary>
        /// <param name="networkAddress">Сетевой Enum</param>
        /// <returns>Номер машины внутри сети</returns>
        public static int GetNumberInsideNetworkFromNetworkAddress(string networkAddress)
        {            
            return ConvertToInteger(networkAddress, 4, 4);
        }

        /// <summary>
        /// Получает номер машины на координаторе по сетевому Enum
        /// </summary>
        /// <param name="networkAddress">Сетевой Enum</param>
        /// <returns>Номер машины на координаторе по сетевому Enum</returns> 
        public static int GetNumberOnCoordinatorFromNetworkAddress(string networkAddress)
        {
            // Characters 8-11, so the address needs at least 12 characters.
            return ConvertToInteger(networkAddress, 8, 4);
        }

        /// <summary>
        /// Безопасная конвертация строки в int
        /// </summary>
        /// <param name="stringForConvert">Строка, которую нужно конвертировать</param>
        /// <param name="result">Результат конвертации строки в число, либо 0 в случае неудачи</param>
        /// <param name="isHex">Является ли строка шестнадцатеричным представлением</param>
        public static bool TryConvertToInteger(string stringForConvert, out int result, bool isHex = false)
        {
            // Unlike ConvertToInteger, this defaults to decimal, uses the invariant culture and
            // never throws on bad text. It sets the result to 0 on failure.
            return int.TryParse(stringForConvert,
                isHex ? NumberStyles.AllowHexSpecifier | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite : NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }
    }
}
