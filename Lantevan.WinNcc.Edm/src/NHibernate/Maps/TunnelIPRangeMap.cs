/*
 * Maps TunnelIPRange to its table with NHibernate code mapping: two IP bound columns and a
 * required link to a NetworkNode, with the table name and id mapping taken from helpers on the
 * base class.
 */
using Lantevan.WinNcc.Edm;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using System.Linq.Expressions;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    public class TunnelIPRangeMap : DomainObjectMap<TunnelIPRange>
    {
        public TunnelIPRangeMap() : base()
        {
            this.Table(GetAssignedIdTableName());
            this.Id(x => x.Id, AssignedIdMapper);
            this.Property(x => x.LeftIP, col =>
            {
                col.Column("IPLeft");
                // NHibernate reads through the getter but writes the backing field, so no setter
                // is needed.
                col.Access(Accessor.NoSetter);
                col.NotNullable(true);
            });
            this.Property(x => x.RightIP, col =>
            {
                col.Column("IPRight");
                col.Access(Accessor.NoSetter);
            });
            this.ManyToOne<NetworkNode>("networkNode", map =>
            {
                map.Column("NetworkNodeId");
                map.Access(Accessor.Field);
                map.NotNullable(true);
            });
        }
    }
}
