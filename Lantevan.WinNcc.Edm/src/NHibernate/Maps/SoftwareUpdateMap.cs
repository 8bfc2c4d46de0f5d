/*
 * Maps software update records with a required name and version, an optional update date, and a
 * required update type stored as an integer in SoftwareUpdateTypeID.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    // ReSharper disable once UnusedMember.Global
    public class SoftwareUpdateMap : DomainObjectMap<SoftwareUpdate>
    {
        public SoftwareUpdateMap()
        {
            Table(GetAssignedIdTableName());
            Id(x => x.Id, AssignedIdMapper);

            Property(x => x.Name, map =>
            {
                map.NotNullable(true);
            });

            Property(x => x.Version, map =>
            {
                map.NotNullable(true);
            });

            Property(x => x.DateUpdated);

            Property(x => x.SoftwareUpdateType, map =>
            {
                map.Column("SoftwareUpdateTypeID");
                map.NotNullable(true);
                map.Access(Accessor.Field);
                // Stored as Int32 and accessed through the backing field, not the property.
                map.Type(NHibernateUtil.Int32);
            });
        }
    }
}
