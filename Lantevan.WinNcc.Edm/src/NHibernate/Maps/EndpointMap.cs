/*
 * Maps Endpoint as a joined subclass: its own columns live in [Ncc].[Endpoint], joined to the base
 * row through ID. Deletion runs a stored procedure instead of generated SQL.
 */
using Lantevan.WinNcc.Contracts;
using NHibernate.Mapping;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    public class EndpointMap : JoinedSubclassMapping<Endpoint>
    {
        public EndpointMap()
        {
            Table("[Ncc].[Endpoint]");
            Key(x => x.Column("ID"));
            Property(x => x.TunnelsCount);
			
            Property(x => x.NumberOnCoordinator,
				map =>
				{
					map.NotNullable(true);
					// NHibernate reads and writes the backing field directly, bypassing the
					// property accessors.
					map.Access(Accessor.Field);
				});
			Property(x => x.CoordinatorNumber,
				map =>
				{
					map.NotNullable(true);
				});

            ManyToOne(x => x.Coordinator,
						   map =>
						   {
							   map.Column("CoordinatorID");
							   map.NotNullable(false);
						   });
			ManyToOne(x => x.IPAddressServer,
						   map =>
						   {
							   map.Column("ServerIPAddressID");
							   map.NotNullable(false);
						   });
			ManyToOne(x => x.FirewallSettings, 
				map =>
				{
					// Save, update and delete all carry through to the firewall settings, with
					// orphan deletion turned on.
					map.Cascade(Cascade.All | Cascade.DeleteOrphans);
					map.Column("FirewallSettingsID");
					map.NotNullable(false);
					map.Access(Accessor.Field);
				});


		    // The ? placeholder receives the entity's identifier.
		    SqlDelete("exec [Ncc].[usp_Endpoint_Delete] ?");
		}
    }
}
