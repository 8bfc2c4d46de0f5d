/*
 * Maps the NetworkNode entity for NHibernate as a joined subclass: its own columns live in
 * [Ncc].[NetworkNode] and are joined to the base class table through a shared ID. The constructor
 * declares scalar columns, with many enum-like values stored as Int32 through field access. It
 * also declares child collections that cascade with the node, ordered many-to-many lists held in
 * link tables, and a set of network groups. Deleting a row in this table runs a stored procedure
 * instead of a generated DELETE.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using Lantevan.WinNcc.Edm.Entities;
using Lantevan.WinNcc.Edm.NHibernate;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Маппинг для таблицы NetworkNode
	/// </summary>
	public class NetworkNodeMap : JoinedSubclassMapping<NetworkNode>
	{
	    /// <summary>
	    /// Множество маппингов для таблицы NetworkNode
	    /// </summary>
	    public NetworkNodeMap()
		{
			Table("[Ncc].[NetworkNode]");
            #region Первичный ключ

            // ID is both this table's primary key and the foreign key to the base class row, so
            // each NetworkNode row pairs with exactly one base row.
            this.Key(x => x.Column("ID"));

            #endregion
            #region Свойства

            this.Property(x => x.Name, map => map.NotNullable(true));
            // Accessor.Field makes NHibernate read and write the backing field directly, so any
            // logic in the property setter is not run while loading.
            this.Property(x => x.UseDns, 
                map =>
            {
                map.Column("UseDns");
                map.Access(Accessor.Field);
                map.NotNullable(true);
            });
            this.Property(x => x.SoftwareUpdateVersion);
            this.Property(x => x.SoftwareStatusDateUpdated);
            // All plus DeleteOrphans saves and deletes ranges together with the node, and also
            // deletes a range row once it is removed from the collection.
            this.Bag(x => x.TunnelIPRanges, colmap =>
            {
                colmap.Key(x => x.Column("NetworkNodeId"));
                colmap.Access(Accessor.Field);
                colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
            }, map => map.OneToMany());
            // Stored as a plain Int32; with no NotNullable call the column may hold null.
            this.Property(x => x.SoftwareUpdateStatus, map =>
            {
                map.Column("SoftwareUpdateStatusID");
                map.Access(Accessor.Field);
                map.Type(NHibernateUtil.Int32);
            });

            this.Property(x => x.DnsResolving, map =>
            {
                map.Column("DnsResolvingID");
                map.Access(Accessor.Field);
                map.NotNullable(true);
                map.Type(NHibernateUtil.Int32);
            });

            this.Property(x => x.SoftwareUpdateType, map =>
            {
                map.Column("SoftwareUpdateTypeID");
                map.Access(Accessor.Field);
                map.Type(NHibernateUtil.Int32);
            });

            // No Column call here, so the column name defaults to the property name.
            this.Property(x => x.DictionaryStatus, map => {
                map.Access(Accessor.Field);
                map.Type(NHibernateUtil.Int32);
                map.NotNullable(true);
            });

            this.Property(x => x.KeyDiskStatus, map => {
                map.Column("KeyDiskStatusID");
                map.Access(Accessor.Field);
                map.Type(NHibernateUtil.Int32);
            });

            this.Property(x => x.KeySetStatus, map => {
                map.Type(NHibernateUtil.Int32);
                map.Access(Accessor.Field);
                map.NotNullable(true);
            });

            this.Property(x => x.PreviousDictionaryStatus, map =>
            {
                map.Type(NHibernateUtil.Int32);
                map.Access(Accessor.Field);
                map.NotNullable(true);
            });

            this.Property(x => x.InnerNetworkIdentifier, map =>
            {
                map.NotNullable(true);
                map.Access(Accessor.Field);
            });

            this.Property(x => x.SummaryKeyInfoState, map =>
            {
                map.NotNullable(true);
                map.Column("SummaryKeyInfoStateID");
                map.Type(NHibernateUtil.Int32);
                map.Access(Accessor.Field);
            });

            this.Property(x => x.DistributiveStatus, map => {
                map.NotNullable(true);
                map.Type(NHibernateUtil.Int32);
                map.Access(Accessor.Field);
            });

            this.Property(x => x.IsOn, map => map.NotNullable(true));

	        this.Property(x => x.LastStateChange, map => map.NotNullable(true));
            
            this.Property(x => x.Imito);
			this.Property(x => x.SmtpAddress);
			this.Property(x => x.UseSmtp, map => map.NotNullable(true));
			this.Property(x => x.MftpAddress);
			this.Property(x => x.UseMftp, map => map.NotNullable(true));

			// Mapped by member name rather than by expression, so the member need not be a public
			// property; the column name is set because it differs in case.
			this.Property("caUpdateStatus", map => {
			    map.Access(Accessor.Field);
                map.Column("CAUpdateStatus");
			    map.NotNullable(true);
			});
            this.Property(x => x.AllowSavePassword);



			// Both address bags use the same NetworkNodeID key, and the Where filter on Type
			// decides which rows load into each bag.
			this.Bag(x => x.DnsAddresses, colmap =>
			{
				colmap.Key(key => key.Column("NetworkNodeID"));
				colmap.Cascade( Cascade.All | Cascade.DeleteOrphans );
				colmap.Where("Type='DNS'");
			}, map => map.OneToMany());

			this.Bag(x => x.WinsAddresses, colmap =>
			{
				colmap.Key(key => key.Column("NetworkNodeID"));
				colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
				colmap.Where("Type='WINS'");
				
			}, map => map.OneToMany());

			// The Index column stores each server's position, so list order survives a round trip.
			// Cascade.Persist only saves new addresses: removing one from the list deletes the
			// link row, but not the address.
			this.List(x => x.DnsServers, colmap =>
			{
				colmap.Table("[Ncc].[NetworkNodeDnsServer]");
				colmap.Key(key => key.Column("NetworkNodeID"));
				colmap.Index(map => map.Column("OrderNumber"));
				colmap.Cascade(Cascade.Persist);
				colmap.Access(Accessor.Field);
			}, map =>
			{
				map.ManyToMany( manymap =>
				{
					manymap.Class(typeof(DnsAddress));
					manymap.Column("AddressId");
					manymap.Where("Type='DNS'");
				});
			});

			this.List(x => x.WinsServers, colmap =>
			{
				colmap.Table("[Ncc].[NetworkNodeWinsServer]");
				colmap.Key(key => key.Column("NetworkNodeID"));
				colmap.Index(map => map.Column("OrderNumber"));
				colmap.Cascade(Cascade.Persist);
				colmap.Access(Accessor.Field);
			}, map =>
			{
				// The Where here filters the target address rows, so only Type='WINS' addresses
				// appear even if a link points elsewhere.
				map.ManyToMany( manymap =>
				{
					manymap.Class(typeof(WinsAddress));
					manymap.Column("AddressId");
					manymap.Where("Type='WINS'");
				});
			});

			this.Bag(x => x.Dictionaries, colmap =>
			{
				colmap.Key(key => key.Column("NetworkNodeID"));
				colmap.Cascade( Cascade.All | Cascade.DeleteOrphans );
			}, map => map.OneToMany() );

			// The element type is given explicitly because the collection is named by string and
			// has no expression to infer it from.
			this.Bag<OwnIPAddress>("ipAddresses", colmap =>
			{
				colmap.Key(key => key.Column("NetworkNodeId"));
				colmap.Access(Accessor.Field);
				colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
			}, map => map.OneToMany());

			this.Bag( x => x.AppliedTaskRegistrations, colmap =>
			{
				colmap.Key( x => x.Column("NetworkNodeID"));
				colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
				colmap.Access(Accessor.Field);
			}, map => map.OneToMany());
            
			this.Bag(x => x.DnsNames, colmap =>
			{
				colmap.Key(x => x.Column("NetworkNodeId"));
				colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
				colmap.Access(Accessor.Field);
			}, map => map.OneToMany());

			this.Bag( x => x.ConfigSettings, colmap =>
			{
				colmap.Key( x => x.Column("NetworkNodeID"));
				colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
			}, map => map.OneToMany() );

			// Without DeleteOrphans, removing a collective from this bag does not delete its row.
			this.Bag(x => x.RegisteredCollectives, colmap =>
			{
				colmap.Key(x => x.Column("NetworkNodeID"));
				colmap.Cascade(Cascade.All);
				colmap.Access(Accessor.Field);
			}, map => map.OneToMany());

			// A link refers to a node through either NetworkNode1ID or NetworkNode2ID, so two bags
			// are needed to reach every link of a node; both cascade deletes.
			this.Bag(x => x.LinksByFirstNetworkNodeId, colmap =>
			{
				colmap.Key(x=>x.Column("NetworkNode1ID"));
				colmap.Cascade( Cascade.All | Cascade.DeleteOrphans);
			},map=>map.OneToMany());

			this.Bag(x => x.LinksBySecondNetworkNodeId, colmap =>
			{
				colmap.Key(x => x.Column("NetworkNode2ID"));
				colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
			}, map => map.OneToMany());

			// A Set rejects duplicate groups. Inverse(false) makes this side own the rows in the
			// link table, so adding or removing groups here writes to it.
			this.Set(
				x => x.NetworkGroups,
				map =>
				{
					map.Table("[Ncc].[NetworkGroup_NetworkNode]");
					map.Key(x => x.Column("NetworkNodeID"));
					map.Cascade(Cascade.Persist);
					map.Access(Accessor.Field);
					map.Inverse(false);
				},
				manymap => manymap.ManyToMany( map =>
				{
					map.Class(typeof(Edm.NetworkGroup));
					map.Column("NetworkGroupID");
				}));

			this.Bag(x => x.NetworkGroupNetworkNodeLinks, colmap =>
			{
			    colmap.Key(k => k.Column("NetworkNodeID"));
			    colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
                // NoSetter reads through the property getter but writes the field, because the
                // property has no setter.
                colmap.Access(Accessor.NoSetter);
			}, map => map.OneToMany());
            #endregion
            // Replaces the generated DELETE for this table; NHibernate binds the node's ID to the
            // ? parameter.
            SqlDelete("exec [Ncc].[usp_NetworkNode_Delete2] ?");
        }
	}
}
