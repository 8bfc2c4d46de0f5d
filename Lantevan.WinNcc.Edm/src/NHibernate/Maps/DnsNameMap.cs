using Lantevan.WinNcc.Contracts;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    /// Mapping DNS-имени.
    /// </summary>
    public class DnsNameMap : DomainObjectMap<DnsName>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DnsNameMap"/> class.
        /// Создание экземпляра класса <see cref="DnsNameMap"/>.
        /// </summary>
        public DnsNameMap()
        {
            // The table name and identifier mapper come from the base map, so this entity's Id
            // must be set before saving.
            Table(GetAssignedIdTableName());
            Id(x => x.Id, AssignedIdMapper);
            ManyToOne(x => x.NetworkNode, map =>
            {
                map.Column("NetworkNodeId");
                map.Access(Accessor.Field);
                // A DNS name may exist without a network node; the field accessor writes the
                // backing field directly.
                map.NotNullable(false);
            });

            Property(x => x.Value, map =>
            {
                map.Column("Value");
                map.NotNullable(true);
            });
        } 
    }
}
