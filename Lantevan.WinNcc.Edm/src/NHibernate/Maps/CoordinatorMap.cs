/*
 * Maps Coordinator as a joined subclass whose own columns live in [Ncc].[Coordinator], keyed by
 * ID. The coordinator owns two firewall-settings references. Channels between coordinators are
 * stored as pairs in one link table that is mapped from both ends, and stored procedures handle
 * writes there and coordinator deletes.
 */
using Lantevan.WinNcc.Edm.NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    /// Класс-мапа для сущности <see cref="Coordinator"/>
    /// </summary>
    public class CoordinatorMap : JoinedSubclassMapping<Coordinator>
    {
        /// <summary>
        /// Создает экземпляр класса <see cref="CoordinatorMap"/>
        /// </summary>
        public CoordinatorMap()
        {
            Table("[Ncc].[Coordinator]");
            Key(x => x.Column("ID"));

            Property(x => x.TunnelsCount);
            // Update(false) keeps this column out of UPDATE statements, so the gateway flag is
            // written only on insert.
            Property(x => x.IsGateway, map => map.Update(false));
            Property(x => x.NumberInsideNetwork);

            ManyToOne(x => x.CoordinatorFirewallSettings, map =>
            {
                // Saves and deletes cascade to the settings, and settings dropped from this
                // reference are deleted as orphans.
                map.Cascade(Cascade.All | Cascade.DeleteOrphans);
                map.Column("FirewallSettingsId");
                map.NotNullable(false);
                // NHibernate reads and writes the backing field instead of the property.
                map.Access(Accessor.Field);
            });

            ManyToOne(x => x.WorkstationFirewallSettings, map =>
            {
                map.Cascade(Cascade.All | Cascade.DeleteOrphans);
                map.Column("WorkstationFirewallSettingsId");
                map.NotNullable(false);
            });

            Set(x => x.InterserverChannels1, colmap =>
            {
                colmap.Key(key => key.Column("Coordinator2ID"));
                colmap.Table("[Ncc].[InterserverChannel]");
                colmap.Access(Accessor.Field);
                // This side owns the link rows: set changes insert and delete them through the
                // two-parameter procedures below.
                colmap.Inverse(false);
                colmap.SqlInsert("exec [Ncc].[usp_InterserverChannel_Create] ?, ?");
                colmap.SqlDelete("exec [Ncc].[usp_InterserverChannel_Delete] ?, ?");
            }, map =>
            {
                map.ManyToMany(manymap =>
                {
                    manymap.Columns(colmap => { colmap.Name("Coordinator1ID"); });
                    manymap.Class(typeof(Coordinator));
                });
            });

            Set(
                x => x.InterserverChannels2,
                colmap =>
                    {
                        colmap.Key(key => key.Column("Coordinator1ID"));
                        colmap.Table("[Ncc].[InterserverChannel]");
                        colmap.Access(Accessor.Field);
                        colmap.Cascade(Cascade.None);
                        // Inverse because it maps the same link rows with the columns swapped, so
                        // only InterserverChannels1 writes each channel.
                        colmap.Inverse(true);
                        colmap.SqlInsert("exec [Ncc].[usp_InterserverChannel_Create] ?, ?");
                        colmap.SqlDelete("exec [Ncc].[usp_InterserverChannel_Delete] ?, ?");
                    },
                map =>
                    {
                        map.ManyToMany(
                            manymap =>
                                {
                                    manymap.Columns(colmap => { colmap.Name("Coordinator2ID"); });
                                    manymap.Class(typeof(Coordinator));
                                });
                    });

            // Deleting a coordinator calls this one-parameter procedure instead of a generated
            // DELETE.
            SqlDelete("exec [Ncc].[usp_Coordinator_Delete2] ?");
        }
    }
}
