using System;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Данные с ключевой информацией.
    /// </summary>
    public class KeyInfoPack
    {
        /// <summary>
        /// Контент.
        /// </summary>
        public byte[] Content { get; set; }

        /// <summary>
        /// Дата создания.
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Имя.
        /// </summary>
        public string Name { get; set; }
    }
}
