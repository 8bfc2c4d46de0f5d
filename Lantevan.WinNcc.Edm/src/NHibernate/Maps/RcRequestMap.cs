/*
 * Maps requests in the Ncc schema: names, a required binary content blob, the owning network node,
 * and a bag of responses saved and deleted with the request.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    // ReSharper disable once UnusedMember.Global
    public class RcRequestMap : DomainObjectMap<RcRequest>
    {
        public RcRequestMap()
        {
            Table("[Ncc].[RcRequest]");

            Property(x => x.EnvelopeName);
            Property(x => x.FileName);
            Property(x => x.Content, map =>
               {
                   map.NotNullable(true);
                   map.Type(NHibernateUtil.BinaryBlob);
               });

            ManyToOne(x => x.NetworkNode, map =>
               {
                   map.Column("NetworkNodeID");
               });

            Bag(x => x.Responses, colmap =>
            {
                colmap.Key(x => x.Column("RequestID"));
                // NHibernate fills the collection through the backing field because the property
                // has no setter.
                colmap.Access(Accessor.NoSetter);
                // The bag is not inverse, so NHibernate also writes RequestID on responses from
                // this side, next to their own many-to-one.
                colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
            }, map =>
            {
                map.OneToMany();
            });
        }
    }
}
