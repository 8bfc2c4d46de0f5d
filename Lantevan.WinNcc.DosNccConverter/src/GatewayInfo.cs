using System;

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>
    /// Информация о шлюзе
    /// </summary>
    public class GatewayInfo
    {
        /// <summary>
        /// Идентификатор шлюза
        /// </summary>
        public int GatewayIdentifier { get; set; }

        /// <summary>
        /// Имя шлюза
        /// </summary>
        public string GatewayName { get; set; }

        /// <summary>
        /// Номер шлюза
        /// </summary>
        public int GatewayNumber { get; set; }

        /// <summary>
        /// Номер сети
        /// </summary>
        public int NetworkNumber { get; set; }

        /// <summary>
        /// Дата создания
        /// </summary>
        public DateTime CreationTime { get; set; }
    }
}
