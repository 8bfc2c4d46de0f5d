/*
 * Maps DnsZone to its assigned-id table. Every zone needs a name and a DnsSegmentID, unlike the
 * optional segment link on DnsAddress.
 */
using Lantevan.WinNcc.Contracts;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
	public class DnsZoneMap : DomainObjectMap<DnsZone>
	{
		public DnsZoneMap()
		{
			Table(GetAssignedIdTableName());
			Id(x => x.Id, AssignedIdMapper);

		    Property(x => x.Name, map => map.NotNullable(true));

			ManyToOne(x => x.DnsSegment,
						   map =>
						   {
							   map.Column("DnsSegmentID");
							   map.NotNullable(true);
						   });
		}
	}
}
