/*
 * Maps RplRequest to an assigned-key table and ties it to its network node, its network-object
 * rows and an optional RplForKca record. Saving or deleting a request cascades to those children,
 * so they are persisted in the same session operation as the request.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    /// Сопоставление класса <see cref="RplRequest"/>
    /// </summary>
    public class RplRequestMap : DomainObjectMap<RplRequest>
    {
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public RplRequestMap()
        {
            Table(GetAssignedIdTableName());
            Id(x => x.Id, AssignedIdMapper);
            Property(x => x.EnvelopeName, map =>
            {
                map.NotNullable(true);
            });
            Property(x => x.FileName, map =>
            {
                map.NotNullable(true);
            });
            Property(x => x.LastStatusChangeDate, map =>
            {
                // Uses NHibernate's Timestamp type instead of the default date-time mapping. The
                // column may be null.
                map.Type(NHibernateUtil.Timestamp);
            });
            Property(x => x.ParsedData, map =>
            {
                map.NotNullable(true);
                // Stored as a large text value rather than an ordinary string column.
                map.Type(NHibernateUtil.StringClob);
            });
            Property(x => x.Status, map =>
            {
                map.Type(NHibernateUtil.Int32);
                map.Access(Accessor.Field);
                map.NotNullable(true);
            });
            Property(x => x.RequestType, map =>
            {
                map.Type(NHibernateUtil.Int32);
                map.Access(Accessor.Field);
                map.NotNullable(true);
            });
            ManyToOne(x => x.NetworkNode, map => map.Column("NetworkNodeId"));
            Bag(x => x.RplRequestNetworkObjects, map =>
            {
                map.Access(Accessor.NoSetter);
                map.Key(x => x.Column("RplRequestId"));
                // DeleteOrphans deletes a network-object row as soon as it is removed from this
                // collection, not only when the request itself is deleted.
                map.Cascade(Cascade.All | Cascade.DeleteOrphans);
            },
             map => map.OneToMany());
            OneToOne(x => x.RplForKca, m =>
            {
                m.Cascade(Cascade.All);
                m.PropertyReference<RplRequest>(x => x.RplRequest);
            });
        }
    }
}
