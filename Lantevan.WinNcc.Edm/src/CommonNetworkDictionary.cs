using System;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Сконфигурированный словарь.
    /// </summary>
    public class CommonNetworkDictionary : DomainObject<CommonNetworkDictionary>
    {
        /// <summary>
        /// The type is stored as an int and exposed as the DictionaryType enum.
        /// </summary>
        private int dictionaryType;

        /// <summary>
        /// Конструктор для создания прокси.
        /// </summary>
        public CommonNetworkDictionary()
        {
        }

        internal CommonNetworkDictionary(DateTime time, DictionaryType dictionaryType, byte[] content, int imito)
        {
            this.Time = time;
            this.DictionaryType = dictionaryType;
            // The content array is stored as passed, without being copied.
            this.Content = content;
            this.Imito = imito;
        }

        /// <summary>
        /// Содержимое словаря.
        /// </summary>
        public virtual byte[] Content { get; set; }

        /// <summary>
        /// Тип словаря.
        /// </summary>
        public virtual DictionaryType DictionaryType
        {
            get { return (DictionaryType)this.dictionaryType; }
            set { this.dictionaryType = (int)value; }
        }

        /// <summary>
        /// Дата и время получения информации о словаре.
        /// </summary>
        public virtual DateTime Time { get; set; }

        /// <summary>
        /// Код имитовставки.
        /// </summary>
        public virtual int? Imito { get; set; }

    }
}
