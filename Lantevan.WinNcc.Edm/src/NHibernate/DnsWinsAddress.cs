using Lantevan.WinNcc.Edm.EventDataManagement;

namespace Lantevan.WinNcc.Edm.NHibernate
{
    /// <summary>
    /// Адрес DNS- или WINS-сервера узла сети.
    /// </summary>
    public abstract class DnsWinsAddress : DomainObject<DnsWinsAddress>, INccEntity2
    {
        /// <summary>
        /// Создает экземпляр класса для NHibernate.
        /// </summary>
        protected DnsWinsAddress()
        {
            EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Создает экземпляр класса.
        /// </summary>
        /// <param name="networkNode">Узел сети.</param>
        /// <param name="ipAddress">IP-адрес сервера.</param>
        protected DnsWinsAddress(NetworkNode networkNode, string ipAddress)
            : this()
        {
            NetworkNode = networkNode;
            IpAddress = ipAddress;
        }

        /// <summary>
        /// Текущее состояние объекта для системы регистрации событий.
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Получает или задает IP-адрес сервера.
        /// </summary>
        public virtual string IpAddress { get; set; }

        /// <summary>
        /// Получает или задает узел сети.
        /// </summary>
        public virtual NetworkNode NetworkNode { get; set; }
    }
}
