/*
 * Maps a network to its table, adding a self-referencing parent/children hierarchy, one-to-one
 * export, import and gateway records, and owned collections of licenses and certificate files.
 * Cascade settings decide which related rows follow the network when it is saved or deleted.
 */
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>Маппинг класса Network.</summary>
	public class NetworkMap : DomainObjectMap<Network>
	{
		public NetworkMap()
		{
			Table(GetAssignedIdTableName());

			Id(x => x.Id, AssignedIdMapper);

			Property(x => x.Name, map => map.NotNullable(true));
			Property(x => x.IsOwnNetwork, map => map.NotNullable(true));
			Property(x => x.Number, map =>
			{
				map.NotNullable(true);
				map.Unique(true);
			});
			Property(x => x.CollectiveTypeIdentifier);
			Property(x => x.NetworkObjectIdentifier);
			Property(x => x.NetworkGroupIdentifier);
			Property(x => x.UserIdentifier);
			Property(x => x.Description);
			// The property name and the column name differ, so queries on the column must use
			// ExportVersion.
			Property(x => x.MaxVer, map =>
			{
				map.Column("ExportVersion");
				map.NotNullable(true);
			});
			Property(x => x.SoftwareType, map => map.NotNullable(true));

			ManyToOne(x => x.Parent, map =>
			{
				map.Column("ParentId");
				map.Access(Accessor.Field);
				map.NotNullable(false);
			});

			// Parent and Children share the ParentId column. Saving a network saves new children,
			// but deleting it does not delete them.
			Bag(x => x.Children, colmap =>
			{
				colmap.Key(x => x.Column("ParentId"));
				colmap.Cascade(Cascade.Persist);
				colmap.Access(Accessor.Field);
			}, map => map.OneToMany());

			Bag(x => x.NetworkObjects, colmap =>
			{
				colmap.Key(x => x.Column("NetworkID"));
				colmap.Access(Accessor.Field);
				// Network objects are never saved or deleted through the network; they must be
				// persisted on their own.
				colmap.Cascade(Cascade.None);
			},
			map => map.OneToMany());

			// The link is found through the Network property on Export, not a shared key. Dropping
			// the export removes its row.
			OneToOne(x => x.Export, map =>
			{
				map.Cascade(Cascade.All | Cascade.DeleteOrphans);
				map.PropertyReference((Export x) => x.Network);
			});

			// Unlike export and gateway, an import is not deleted with the network.
			OneToOne(x => x.Import, map =>
			{
				map.Access(Accessor.Field);
				map.Cascade(Cascade.Persist);
				map.PropertyReference((Import x) => x.Network);
			});

			OneToOne(x => x.Gateway, map =>
			{
				map.Cascade(Cascade.All | Cascade.DeleteOrphans);
				map.PropertyReference((Gateway x) => x.Network);
			});

			// There is no property to point at, so the collection is bound to its field by name.
			Bag<License>("licenses", colmap =>
			{
				colmap.Access(Accessor.Field);
				colmap.Key(x => x.Column("NetworkId"));
				colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
			},
			map => map.OneToMany());

			Bag(x => x.CertificateFiles, colmap =>
			{
				colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
				colmap.Key(key => key.Column("NetworkId"));
			}, map => map.OneToMany());
		}
	}
}
