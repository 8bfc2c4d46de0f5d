/*
 * Maps NetworkObject with NHibernate mapping-by-code: an assigned id, plain columns, a many-to-one
 * network, and a many-to-many set of exported networks held in Ncc.ExportedObject. Deleting an
 * entity runs a stored procedure instead of SQL generated by NHibernate.
 */
namespace Lantevan.WinNcc.Edm
{
	using System;

	using global::NHibernate;
	using global::NHibernate.Mapping.ByCode;
	using global::NHibernate.Mapping.ByCode.Conformist;

	using NhibernateUtil = global::NHibernate.NHibernateUtil;

	public class NetworkObjectMap : DomainObjectMap<NetworkObject>
	{
		public NetworkObjectMap()
		{
			Table(this.GetAssignedIdTableName());

			Id(x => x.Id, this.AssignedIdMapper);

			Property(x => x.NetworkNumber, map =>
			{
				// Computed in SQL from NetworkID, so NetworkNumber is never written;
				// Generated(Insert) makes NHibernate reread it right after an insert.
				map.Formula("(SELECT Network.Number FROM Ncc.Network WHERE Network.ID = NetworkID)");
				map.Generated(PropertyGeneration.Insert);
			});

			Property(x => x.PasswordData, map => map.Type(NhibernateUtil.BinaryBlob));
			Property(x => x.PasswordDataVersion);

			Property(x => x.Description);
			Property(x => x.Guid);

			ManyToOne(x => x.Network, map => map.Column("NetworkID"));

			Set(x => x.ExportedNetworks, colmap =>
			{
				colmap.Table("Ncc.ExportedObject");
				colmap.Access(Accessor.NoSetter);
				colmap.Key(x => x.Column("NetworkObjectId"));
				colmap.Inverse(false);
			}, map =>
			{
				map.ManyToMany(manymap =>
				{
					manymap.Class(typeof(Network));
					manymap.Column("NetworkId");
				});
			});

			this.SqlDelete("exec [Ncc].[usp_NetworkObject_Delete2] ?");
		}
	}
}
