namespace Lantevan.WinNcc.Edm.NetworkStatistic
{
    /// <summary>
    /// Сведения о IP-адресе узла для отчета о структуре сети.
    /// </summary>
    public class OwnIpAddressInfo
    {
        /// <summary>
        /// IP-адрес.
        /// </summary>
        public string Value { get; set; }
    }
}
