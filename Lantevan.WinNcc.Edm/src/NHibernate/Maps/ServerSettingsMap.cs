/*
 * Maps server settings in the Aux schema as one required XML document, stored through its backing
 * field, under an assigned Id.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    // ReSharper disable once UnusedMember.Global
    public class ServerSettingsMap : DomainObjectMap<ServerSettings>
    {
        public ServerSettingsMap()
        {
            Table("[Aux].[ServerSettings]");

            Property(x => x.Settings, map =>
            {
                map.NotNullable(true);
                map.Type(NHibernateUtil.XDoc);
                map.Access(Accessor.Field);
            });

            Id(x => x.Id, map =>
            {
                // Assigned: the caller sets Id before saving, and NHibernate generates none.
                map.Generator(Generators.Assigned);
            });
        }
    }
}
