/*
 * Maps OwnIPAddress with NHibernate mapping-by-code, taking its table name and id mapping from the
 * base map's assigned-id helpers.
 */
namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
	using global::NHibernate.Mapping.ByCode;
	using global::NHibernate.Mapping.ByCode.Conformist;

	public class OwnIPAddressMap : DomainObjectMap<OwnIPAddress>
	{
		public OwnIPAddressMap()
		{
			Table(GetAssignedIdTableName());

			Id(x => x.Id, AssignedIdMapper);
			// Mapped by the member name "value" and read and written through that field directly,
			// so the column needs no public property.
			Property("value", colmap =>
			{
				colmap.Column("Value");
				colmap.Access(Accessor.Field);
				colmap.NotNullable(true);
			});

			ManyToOne(x => x.NetworkNode, colMap =>
			{
				colMap.Column("NetworkNodeId");
				colMap.NotNullable(true);
			});
		}
	}
}
