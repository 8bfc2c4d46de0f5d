namespace Lantevan.WinNcc.Edm
{
    using Lantevan.WinNcc.Contracts.Enumerations;
    using System;

    /// <summary>
    /// Таблица-справочник.
    /// </summary>
    public class NetworkDictionary : DomainObject<NetworkDictionary>
    {
        /// <summary>
        /// The type is stored as a plain int and cast in the property, so values outside the
        /// enumeration pass through unchanged.
        /// </summary>
        private int dictionaryType;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="NetworkDictionary"/>.
        /// </summary>
        public NetworkDictionary()
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="NetworkDictionary"/>.
        /// </summary>
        /// <param name="time">Время.</param>
        /// <param name="dictionaryType">Тип таблицы-справочника.</param>
        /// <param name="networkNode">Узел сети.</param>
        internal NetworkDictionary(DateTime time, DictionaryType dictionaryType, NetworkNode networkNode)
        {
            // The internal constructor ties the dictionary to a node and a time, while the public
            // one, left empty, is there for object creation by the mapping layer.
            this.Time = time;
            this.DictionaryType = dictionaryType;
            this.NetworkNode = networkNode;
        }

        /// <summary>
        /// Получает или задает содержимое в двоичном виде.
        /// </summary>
        public virtual byte[] Content { get; set; }

        /// <summary>
        /// Получает или задает тип таблицы-справочника.
        /// </summary>
        public virtual DictionaryType DictionaryType
        {
            get
            {
                return (DictionaryType)this.dictionaryType;
            }

            set
            {
                this.dictionaryType = (int)value;
            }
        }

        /// <summary>
        /// Получает или задает параметры узла сети.
        /// </summary>
        public virtual NetworkNode NetworkNode { get; set; }

        /// <summary>
        /// Получает или задает время.
        /// </summary>
        public virtual DateTime Time { get; set; }
    }
}
