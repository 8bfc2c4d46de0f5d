/*
 * Maps ConfigSettings to the table from GetAssignedIdTableName, with an identifier that is
 * assigned rather than generated. Settings is required and, like AdditionalSettings, is stored as
 * a CLOB. The enum type is persisted as a required Int32 in ConfigSettingsTypeID, and the owning
 * network node goes through NetworkNodeID.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    ///     Маппинг для класса <see cref="ConfigSettings" />.
    /// </summary>
    public class ConfigSettingsMap : DomainObjectMap<ConfigSettings>
    {
        /// <summary>
        ///     Инициализирует экземпляр класса <see cref="ConfigSettingsMap" />.
        /// </summary>
        public ConfigSettingsMap()
        {
            Table(GetAssignedIdTableName());

            Id(x => x.Id, AssignedIdMapper);
            Property(x => x.Settings, map =>
            {
                map.NotNullable(true);
                map.Type(NHibernateUtil.StringClob);
            });
            Property(x => x.AdditionalSettings, map => map.Type(NHibernateUtil.StringClob));
            Property(x => x.ConfigSettingsType, map =>
            {
                map.Column("ConfigSettingsTypeID");
                // With field access NHibernate reads and writes the backing field directly instead
                // of going through the ConfigSettingsType property.
                map.Access(Accessor.Field);
                map.Type(NHibernateUtil.Int32);
                map.NotNullable(true);
            });
            ManyToOne(x => x.NetworkNode, map => map.Column("NetworkNodeID"));
        }
    }
}
