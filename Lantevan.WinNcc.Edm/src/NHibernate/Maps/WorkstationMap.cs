/*
 * Maps Workstation as a joined subclass stored in [Ncc].[Workstation], keyed by ID. It links the
 * workstation to an optional coordinator and server address. Its firewall settings are kept
 * through a join table that the workstation owns, and deletes go through a stored procedure.
 */
using Lantevan.WinNcc.Edm.NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    /// Класс-мапа для сущности <see cref="Workstation"/>
    /// </summary>
    public class WorkstationMap : JoinedSubclassMapping<Workstation>
    {
        /// <summary>
        /// Создает экземпляр класса <see cref="WorkstationMap"/>
        /// </summary>
        public WorkstationMap()
        {
            Table("[Ncc].[Workstation]");
            Key(x => x.Column("ID"));

            Property(
                x => x.NumberOnCoordinator, 
                map =>
                    {
                        map.NotNullable(true);
                        // Field access makes NHibernate use the backing field, not the property.
                        map.Access(Accessor.Field);                    
                    });
            Property(x => x.CoordinatorNumber, map => map.NotNullable(true));

            ManyToOne(x => x.Coordinator, map =>
            {
                map.Column("CoordinatorID");
                // The coordinator may be null, and with no cascade set, workstation saves and
                // deletes leave it untouched.
                map.NotNullable(false);
            });

            ManyToOne(x => x.IPAddressServer, map =>
            {
                map.Column("ServerIPAddressID");
                map.NotNullable(false);
            });

            Set(x => x.Settings, colmap =>
            {
                colmap.Key(k => k.Column("WorkstationID"));
                colmap.Table("Ncc.Workstation_FirewallSettings");
                colmap.Inverse(false);
                // Being non-inverse with full cascade, the workstation writes its join-table rows
                // and saves or deletes the linked FirewallSettings along with itself.
                colmap.Cascade(Cascade.All);
                colmap.Access(Accessor.Field);
            }, map =>
            {
                map.ManyToMany(manymap =>
                {
                    manymap.Columns(colmap => { colmap.Name("FirewallSettingsID"); });
                    manymap.Class(typeof(FirewallSettings));
                });
            });

            // Workstation deletes run this procedure with one positional parameter.
            SqlDelete("exec [Ncc].[usp_Workstation_Delete2] ?");
        }
    }
}
