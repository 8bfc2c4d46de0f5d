/*
 * Maps responses in the Kca schema as a required binary blob tied through RequestID to their
 * request, whose bag cascades saves and deletes to them.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    // ReSharper disable once UnusedMember.Global
    public class RcResponseMap : DomainObjectMap<RcResponse>
    {
        public RcResponseMap()
        {
            Table("[Kca].[RcResponse]");

            Property(x => x.Content, map =>
            {
                map.NotNullable(true);
                map.Type(NHibernateUtil.BinaryBlob);
            });

            ManyToOne(x => x.Request, map =>
            {
                map.Column("RequestID");
            });
        }
    }
}
