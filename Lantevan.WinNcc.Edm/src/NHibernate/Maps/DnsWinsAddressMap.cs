/*
 * Maps DnsWinsAddress as the base of a discriminated hierarchy: an optional IP address, a
 * NetworkNodeID reference, and a Type column whose value selects the subclass, such as DNS.
 */
using Lantevan.WinNcc.Contracts;
using NHibernate.Mapping;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
	public class DnsWinsAddressMap : DomainObjectMap<DnsWinsAddress>
	{
		public DnsWinsAddressMap()
		{
			Table(GetAssignedIdTableName());
			Id(x => x.Id, AssignedIdMapper);
			Property(x => x.IpAddress, map => map.NotNullable(false));
			ManyToOne(x => x.NetworkNode, map =>
				{
					map.Column("NetworkNodeID");
				});
			Discriminator(x => x.Column("Type"));
		}
	}
}
