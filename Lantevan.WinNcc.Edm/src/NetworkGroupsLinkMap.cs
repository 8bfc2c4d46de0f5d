/*
 * Maps the link entity that joins two network groups to its table, with an assigned id and one
 * many-to-one reference for each side of the link.
 */
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>Маппинг связи между группами сетей.</summary>
	public class NetworkGroupsLinkMap : DomainObjectMap<NetworkGroupsLink>
	{
		public NetworkGroupsLinkMap()
		{
			Table(GetAssignedIdTableName());

			Id(x => x.Id, AssignedIdMapper);

			ManyToOne(x => x.NetworkGroup1, map => map.Column("NetworkGroup1ID"));
			ManyToOne(x => x.NetworkGroup2, map => map.Column("NetworkGroup2ID"));
		}
	}
}
