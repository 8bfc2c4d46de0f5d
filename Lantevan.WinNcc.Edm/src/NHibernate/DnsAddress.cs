namespace Lantevan.WinNcc.Edm.NHibernate
{
    /// <summary>
    /// Адрес DNS-сервера.
    /// </summary>
    public class DnsAddress : DnsWinsAddress
    {
        /// <summary>
        /// Создает экземпляр класса Lantevan.WinNcc.Edm.NHibernate.DnsAddress.
        /// </summary>
        public DnsAddress()
            : base()
        { }

        /// <summary>
        /// Создает экземпляр класса Lantevan.WinNcc.Edm.NHibernate.DnsAddress.
        /// </summary>
        /// <param name="networkNode">Узел СКН.</param>
        /// <param name="ipAddress">IP-адрес сервера.</param>
        public DnsAddress(NetworkNode networkNode, string ipAddress)
            : base(networkNode, ipAddress)
        { }

        /// <summary>
        /// DNS-сегмент.
        /// </summary>
        public virtual DnsSegment DnsSegment { get; set; }
    }
}
