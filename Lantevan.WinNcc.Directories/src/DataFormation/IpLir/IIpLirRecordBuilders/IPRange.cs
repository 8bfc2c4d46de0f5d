namespace Lantevan.WinNcc.Directories.DataFormation.IpLir.IIpLirRecordBuilders {
    /// <summary>
    /// Содержит информацию о диапазоне IP-адресов
    /// </summary>
    public struct IPRange {
        /// <summary>
        /// Левая граница диапазона
        /// </summary>
        public readonly string IPLeft;
        /// <summary>
        /// Правая граница диапазона
        /// </summary>
        public readonly string IPRight;

        /// <summary>
        /// Конструктор для IPRange
        /// </summary>
        /// <param name="ipLeft"></param>
        /// <param name="ipRight"></param>
        public IPRange(string ipLeft, string ipRight) {
            // Both bounds are kept as given strings; nothing here checks that they are valid
            // addresses or that left does not exceed right.
            this.IPLeft = ipLeft;
            this.IPRight = ipRight;
        }
    }
}
