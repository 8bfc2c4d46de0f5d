using System.Text.RegularExpressions;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Terminal
{
    /// <summary>
    /// Модель представления класса устройства USB.
    /// </summary>
    public class UsbDeviceClassInListViewModel : ViewModel
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="UsbDeviceClassInListViewModel"/>.
        /// </summary>
        /// <param name="value">Класс устройства.</param>
        public UsbDeviceClassInListViewModel(string value)
        {
            // The original value is kept so IsModified can compare against it.
            InitialValue = value;

            CurrentValue = InitialValue;

            // USB class codes are limited to two characters.
            MaxLength = 2;
        }

        /// <summary>
        /// Получает или задает текущее значение кода класса устройства USB.
        /// </summary>
        public string CurrentValue { get; set; }

        /// <summary>
        /// Получает или задает исходное значение класса устройства.
        /// </summary>
        public string InitialValue { get; set; }

        /// <summary>
        /// Получает или задает значение максимальной длины.
        /// </summary>
        public int MaxLength { get; set; }

        /// <summary>
        /// Метод проверки входных параметров.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                // CurrentValue
                if (columnName == "CurrentValue")
                {
                    // Checks run in order, so empty, then too long, then bad characters each give
                    // their own message.
                    if (string.IsNullOrWhiteSpace(CurrentValue))
                    {
                        return Resources.UsbClassCantBeEmpty;
                    }

                    if (CurrentValue.Length > MaxLength)
                    {
                        return string.Format(Resources.usbClassLengthExceeds, MaxLength);
                    }

                    // The pattern needs at least two hex digits, so together with the length limit
                    // only exactly two pass, for example "0A".
                    if (!Regex.IsMatch(CurrentValue, @"^[a-fA-F0-9][a-fA-F0-9]+$"))
                    {
                        return Resources.ForbiddenUsbClassName;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Метод, проверяющий были ли внесены пользователем изменения.
        /// </summary>
        public bool IsModified()
        {
            return CurrentValue != InitialValue;
        }
    }
}
