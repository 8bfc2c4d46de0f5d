namespace Lantevan.WinNcc.Edm.NetworkStatistic
{
    /// <summary>
    /// Сведения о доменном имени узла для отчета о структуре сети.
    /// </summary>
    public class DnsNameInfo
    {
        /// <summary>
        /// Доменное имя.
        /// </summary>
        public string Value { get; set; }
    }
}
