namespace Lantevan.WinNcc.Edm.NetworkStatistic
{
    /// <summary>
    /// Сведения о диапазоне туннелируемых IP-адресов для отчета о структуре сети.
    /// </summary>
    public class TunnelIpRangeInfo
    {
        /// <summary>
        /// Левая (нижняя) граница диапазона или единственный IP-адрес.
        /// </summary>
        public string LeftIP { get; set; }

        /// <summary>
        /// Правая (верхняя) граница диапазона или null для одного адреса.
        /// </summary>
        public string RightIP { get; set; }

        /// <summary>
        /// Возвращает строковое представление диапазона, как <see cref="TunnelIPRange.ToString"/>: "left-right" или "left".
        /// </summary>
        public override string ToString()
        {
            return RightIP == null ? LeftIP : LeftIP + "-" + RightIP;
        }
    }
}
