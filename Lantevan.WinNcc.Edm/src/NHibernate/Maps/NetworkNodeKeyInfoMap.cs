/*
 * Maps key information for a network node in the Kca schema. It holds two statuses stored as
 * integers, a variant, and three form dates that are written only at insert.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    // ReSharper disable once UnusedMember.Global
    public class NetworkNodeKeyInfoMap : DomainObjectMap<NetworkNodeKeyInfo>
    {
        public NetworkNodeKeyInfoMap()
        {
            Table("[Kca].[NetworkNodeKeyInfo]");
            // The Id is the node's ID and is assigned, so it must be set before saving.
            Id(x => x.Id, map =>
            {
                map.Column("NetworkNodeID");
                map.Generator(Generators.Assigned);
            });
            Property(x => x.KeysStatus, map =>
            {
                map.Column("KeysStatusID");
                map.Access(Accessor.Field);
                map.NotNullable(true);
                map.Type(NHibernateUtil.Int32);
            });
            // Mapped by member name, so NHibernate uses the field of that name directly, and
            // renaming the field breaks this string.
            Property("updateCADataStatus", map =>
            {
                map.Column("UpdateCAStatusID");
                map.NotNullable(true);
                map.Access(Accessor.Field);
                map.Type(NHibernateUtil.Int32);
            });
            Property(x => x.Variant, map =>
            {
                // Read through the getter and written straight to the backing field.
                map.Access(Accessor.NoSetter);
            });
            Property(x => x.DateFormKeyInfo, map =>
            {
                map.Column("DateFormKeyInfo");
                // Left out of UPDATE statements, so later changes to this date in memory are never
                // stored.
                map.Update(false);
            });
            Property(x => x.DateFormUpdateCaInfo, map =>
            {
                map.Column("DateFormUpdateCAInfo");
                map.Update(false);
            });
            Property(x => x.DateFormDistrib, map =>
            {
                map.Column("DateFormDistrib");
                map.Update(false);
            });
        }
    }
}
