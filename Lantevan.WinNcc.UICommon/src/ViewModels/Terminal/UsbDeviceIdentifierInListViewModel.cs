using System;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Terminal
{
    /// <summary>
    /// Представляет модель представления для идентификатора устройства USB. 
    /// </summary>
    public class UsbDeviceIdentifierInListViewModel : ViewModel
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="UsbDeviceIdentifierInListViewModel"/>. 
        /// </summary>
        public UsbDeviceIdentifierInListViewModel(string value)
        {
            InitialValue = value;
            if (!string.IsNullOrWhiteSpace(InitialValue))
            {
                // The value is expected as two parts joined by a colon, for example "1a2b:3c4d"
                // giving left "1a2b" and right "3c4d".
                var values = InitialValue.Split(':');
                CurrentLeft = values[0];
                CurrentRight = values[1];
            }

            // Each part may be at most 4 characters.
            MaxLength = 4;
        }

        /// <summary>
        /// Получает текущее значение. 
        /// </summary>
        public string CurrentValue
        {
            get
            {
                // If either part is blank there is no value, so a half-filled identifier yields
                // null instead of a string like "1a2b:".
                if (string.IsNullOrWhiteSpace(CurrentLeft) || string.IsNullOrWhiteSpace(CurrentRight))
                {
                    return null;
                }

                return string.Format("{0}:{1}", CurrentLeft, CurrentRight);
            }
        }

        /// <summary>
        /// Получает или задает начальное значение.
        /// </summary>
        public string InitialValue { get; set; }

        /// <summary>
        /// Получает или задает правую часть значения. 
        /// </summary>
        public string CurrentRight { get; set; }

        /// <summary>
        /// Получает или задает левую часть значения. 
        /// </summary>
        public string CurrentLeft { get; set; }

        /// <summary>
        /// Получает или задает максимальную длину части значения.
        /// </summary>
        public int MaxLength { get; set; }

        /// <summary>
        /// Получает ошибку для свойства с указанным именем.  
        /// </summary>
        /// <param name="columnName">Имя свойства.</param>
        public override string this[string columnName]
        {
            get
            {
                if (columnName == "CurrentLeft")
                {
                    if (string.IsNullOrWhiteSpace(CurrentLeft))
                    {
                        return Resources.UsbIdCantBeEmpty;
                    }

                    if (CurrentLeft.Length > MaxLength)
                    {
                        return string.Format(Resources.usbIdLengthExceeds, MaxLength);
                    }

                    // The pattern needs at least four hexadecimal digits; together with the length
                    // check above, a part must be exactly four, e.g. "0aF9".
                    if (!Regex.IsMatch(CurrentLeft, "^[a-fA-F0-9][a-fA-F0-9][a-fA-F0-9][a-fA-F0-9]+$"))
                    {
                        return Resources.ForbiddenUsbIdName;
                    }
                }

                if (columnName == "CurrentRight")
                {
                    if (string.IsNullOrWhiteSpace(CurrentRight))
                    {
                        return Resources.UsbIdCantBeEmpty;
                    }

                    if (CurrentRight.Length > MaxLength)
                    {
                        return string.Format(Resources.usbIdLengthExceeds, MaxLength);
                    }

                    if (!Regex.IsMatch(CurrentRight, "^[a-fA-F0-9][a-fA-F0-9][a-fA-F0-9][a-fA-F0-9]+$"))
                    {
                        return Resources.ForbiddenUsbIdName;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Проверяет, изменялось ли значение. 
        /// </summary>
        public bool IsModified()
        {
            // Comparison is ordinal, so a change of letter case, such as "abcd" to "ABCD", counts
            // as modified.
            return CurrentValue != InitialValue;
        }
    }
}
