/*
 * A named DNS segment entity that holds a set of DNS server addresses. A new instance starts with
 * an empty HashSet and a fresh EntityStateEntry. AddDnsServer and RemoveDnsServer keep the set and
 * each server's DnsSegment back-reference in step.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.NHibernate;
using Lantevan.WinNcc.Edm.NHibernate.Maps;

namespace Lantevan.WinNcc.Edm
{
    public class DnsSegment : DomainObject<DnsSegment>, INccEntity2
    {
        public DnsSegment()
        {
            EntityStateEntry = new EntityStateEntry();
            // Starting with an empty set lets AddDnsServer run on a new segment without a null
            // check, though the property setter can still replace the set with another ISet.
            DnsServers = new HashSet<DnsAddress>();
        }

        public virtual string Description { get; set; }

        public virtual ISet<DnsAddress> DnsServers { get; set; }

        /// <summary>
        /// Текущее состояние объекта Entity Framework.
        /// Используется для формирования событий для ВП Шлюз ЦУС КА.
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        public virtual string Name { get; set; }

        public virtual bool UseResolving { get; set; }

        public virtual void AddDnsServer(DnsAddress dnsServer)
        {
            DnsServers.Add(dnsServer);
            dnsServer.DnsSegment = this;
        }

        public virtual void RemoveDnsServer(DnsAddress dnsServer)
        {
            DnsServers.Remove(dnsServer);
            dnsServer.DnsSegment = null;
        }
    }
}
