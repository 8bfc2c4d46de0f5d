/*
 * Maps the network group entity as a joined subclass row in its own table, with its links to other
 * groups, its links to nodes and its node set, and deletes it through a stored procedure instead
 * of a generated DELETE.
 */
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm
{
	public class NetworkGroupMap : JoinedSubclassMapping<NetworkGroup>
	{
		public NetworkGroupMap()
		{
			Table("[Ncc].[NetworkGroup]");
			Key(x => x.Column("ID"));

			Property(x => x.Name, map => map.NotNullable(true));
			// Field access lets loading skip the setter, which throws once a positive identifier
			// would change.
			Property(x => x.InnerNetworkIdentifier, map =>
			{
				map.Access(Accessor.Field);
				map.NotNullable(true);
			});

			// GroupLinks1 and GroupLinks2 are keyed by opposite link columns, so together they
			// hold every group-to-group link this group is part of.
			Bag(x => x.GroupLinks1, colmap =>
				{
					colmap.Key(k => k.Column("NetworkGroup1ID"));
					colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
				}, 
			map => map.OneToMany());

			Bag(x => x.GroupLinks2, colmap =>
				{
					colmap.Key(k => k.Column("NetworkGroup2ID"));
					colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
				}, 
			map => map.OneToMany());

			Bag(x => x.NetworkGroupNetworkNodeLinks,
				colmap =>
				{
					colmap.Key(k => k.Column("NetworkGroupID"));
					colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
					colmap.Access(Accessor.NoSetter);
				},
				map => map.OneToMany());

			Set(x => x.NetworkNodes,
				map =>
				{
					map.Table("[Ncc].[NetworkGroup_NetworkNode]");
					map.Key(x => x.Column("NetworkGroupID"));
					map.Cascade(Cascade.None);
					map.Access(Accessor.Field);
					// Inverse with no cascade means saving this group never writes the join table
					// rows for NetworkNodes.
					map.Inverse(true);
				},
				manymap => manymap.ManyToMany(map =>
				{
					map.Class(typeof(NetworkNode));
					map.Column("NetworkNodeID");
				}));

			SqlDelete("exec [Ncc].[usp_NetworkGroup_Delete2] ?");
		}
	}
}
