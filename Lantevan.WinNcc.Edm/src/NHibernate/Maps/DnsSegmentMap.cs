/*
 * Maps DnsSegment with an assigned Id, a name, a description, a UseResolving flag and its
 * DnsServers set.
 */
using Lantevan.WinNcc.Contracts;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    public class DnsSegmentMap : DomainObjectMap<DnsSegment>
    {
        public DnsSegmentMap()
        {
			Table(GetAssignedIdTableName());
			Id(x => x.Id, AssignedIdMapper);
			Property(x => x.Name);
			Property(x => x.Description);
		    Property(x => x.UseResolving);

            Set(x => x.DnsServers,
				colmap =>
				{
					colmap.Key(x => x.Column("DnsSegmentID"));
					// Because the set is inverse, the DnsSegmentID column is written from the
					// servers' own mapping, not when this set changes.
					colmap.Inverse(true);
				},
				map => map.OneToMany());
        }
    }
}
