namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Фабрика по созданию экземпляров доменных имен (<see cref="DnsName" />).
    /// </summary>
    public class DnsNameFactory
    {
        /// <summary>
        /// Идентификатор верной ссылки при сохранении в репозиторий.
        /// </summary>
        private const int DefaultPrimaryKeyValue = 0;

        /// <summary>
        /// Создает экземпляр доменного имени (<see cref="DnsName" />) по переданному значению.
        /// </summary>
        /// <param name="dnsNameValue">Значение доменного имени.</param>
        /// <returns>Экземпляр доменного имени (<see cref="DnsName" />).</returns>
        public DnsName Create(string dnsNameValue)
        {
            // Id stays 0 here, while UserDivisionRegistrationFactory uses -1 for the same purpose;
            // the repository may read the two values differently.
            var dnsName = new DnsName { Id = DefaultPrimaryKeyValue };

            dnsName.SetDnsName(dnsNameValue);

            return dnsName;
        }

        /// <summary>
        /// Создает экземпляр доменного имени (<see cref="DnsName" />) для сетевого узла по переданным параметрам.
        /// </summary>
        /// <param name="networkNode">Сетевой узел.</param>
        /// <param name="dnsNameValue">Значение доменного имени.</param>
        /// <returns>Экземпляр доменного имени (<see cref="DnsName" />).</returns>
        public DnsName Create(NetworkNode networkNode, string dnsNameValue)
        {
            // Same construction as the overload above, except the name is bound to the given node
            // through the DnsName constructor.
            var dnsName = new DnsName(networkNode) { Id = DefaultPrimaryKeyValue };

            // The value is applied after construction, so any checks inside SetDnsName run against
            // an entity that already has its Id and node.
            dnsName.SetDnsName(dnsNameValue);

            return dnsName;
        }
    }
}
