/*
 * Maps a link between two network nodes to a table with an assigned key. Rows are written only
 * through stored procedures, never through generated SQL. Both status values are persisted as
 * integers through their backing fields.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    /// Отображение класса <see cref="NetworkNodesLink"/>.
    /// </summary>
    public class NetworkNodesLinkMap : DomainObjectMap<NetworkNodesLink>
    {
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public NetworkNodesLinkMap()
        {
            Table(GetAssignedIdTableName());
            Id(x => x.Id, AssignedIdMapper);
            Property(x => x.UpdateDateTime, map =>
            {
                map.NotNullable(true);
                // Excluded from both INSERT and UPDATE, so NHibernate only loads this value and
                // never writes it.
                map.Update(false);
                map.Insert(false);
            });
            Property(x => x.LinkStatus, map =>
            {
                map.Column("LinkStatusId");
                map.Access(Accessor.Field);
                map.Type(NHibernateUtil.Int32);
            });
            Property(x => x.TechnicalLinkReasons, map =>
            {
                map.Column("Linkflags");
                map.NotNullable(true);
                map.Access(Accessor.Field);
                map.Type(NHibernateUtil.Int32);
            });
            ManyToOne(x => x.FirstNetworkNode, map => map.Column("NetworkNode1ID"));
            ManyToOne(x => x.SecondNetworkNode, map => map.Column("NetworkNode2ID"));

            // The placeholders are reordered to fit each procedure's argument order, so adding,
            // removing or reordering mapped properties changes which value each placeholder
            // carries.
            SqlInsert("exec [Ncc].[usp_NetworkNode_NetworkNode_Create] @p0, @p2, @p1, @p3, @p4");
            SqlUpdate("exec [Ncc].[usp_NetworkNode_NetworkNode_Update] @p4, @p1, @p3, @p5, @p0, @p2");
            SqlDelete("exec [Ncc].[usp_NetworkNode_NetworkNode_Delete] ?");
        }
    }
}
