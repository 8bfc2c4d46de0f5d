/*
 * Maps the rows that join an Rpl request to a network object, keyed by the network object's id.
 */
using NHibernate.Mapping.ByCode;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    /// Сопоставление класса <see cref="RplRequestNetworkObject"/>
    /// </summary>
    public class RplRequestNetworkObjectMap : EntityKeyObjectMap<RplRequestNetworkObject>
    {
        /// <summary>
        /// Сопоставление по умолчанию.
        /// </summary>
        public RplRequestNetworkObjectMap()
        {
            Table("[Ncc].[RplRequest_NetworkObject]");
            Id(x => x.Id, map =>
            {
                // Because the primary key is the network object's id, a network object can appear
                // in at most one row, and so in only one request.
                map.Column("NetworkObjectId");
                map.Generator(Generators.Assigned);
            });
            ManyToOne(x => x.NetworkObject, map =>
            {
                map.Column("NetworkObjectId");
                map.Access(Accessor.NoSetter);
                // Shares the key column, so this reference is read-only and is written only
                // through Id.
                map.Update(false);
                map.Insert(false);
                map.Unique(true);
            });
            ManyToOne(x => x.RplRequest, map =>
            {
                map.Column("RplRequestId");
                map.Access(Accessor.NoSetter);
            });
        }
    }
}
