/*
 * Maps Gateway to [Ncc].[Gateway], keyed by its network's NetworkID, with optional references to
 * its own and a trusted gate coordinator. Inserts, updates and deletes all run through stored
 * procedures.
 */
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Маппинг <see cref="Gateway"/>.
    /// </summary>
    public class GatewayMap : DomainObjectMap<Gateway>
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public GatewayMap()
        {
            Table("[Ncc].[Gateway]");

            Id(x => x.Id, map =>
            {
                map.Column("NetworkID");
                map.Generator(Generators.Assigned);
            });

            ManyToOne(x => x.Network, map =>
            {
                map.Column("NetworkID");
                map.NotNullable(false);
                map.Unique(true);
                map.Insert(false);
                map.Update(false);
            });

            ManyToOne(x => x.OwnGateCoordinator, e =>
            {
                e.Column("OwnGateCoordinatorID");
                e.NotNullable(false);
                // Neither coordinator cascades, so a referenced coordinator must already be saved
                // before the gateway is saved.
                e.Cascade(Cascade.None);
                e.Access(Accessor.Field);
            });

            ManyToOne(x => x.TrustedGateCoordinator, e =>
            {
                e.NotNullable(false);
                e.Column("TrustedGateCoordinatorID");
                e.Cascade(Cascade.None);
            });

            // The @pN placeholders follow NHibernate's numbering of this map's parameters, so
            // adding or reordering mapped columns changes which value each one carries.
            SqlInsert("exec [Ncc].[usp_Gateway_Create]  @p2, @p0, @p1");
            SqlUpdate("exec [Ncc].[usp_Gateway_Update] @p2, @p0, @p1, @p3");
            SqlDelete("exec [Ncc].[usp_Gateway_Delete] ?");
        }
    }
}
