/*
 * Maps the envelope entity for NHibernate: a required send date, a required unique name, a content
 * type stored as an integer, and a set of links to network nodes. The links are saved and deleted
 * together with their envelope.
 */
using System;
using Lantevan.WinNcc.Contracts.Enumerations;
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    // ReSharper disable once UnusedMember.Global
    public class EnvelopeMap : DomainObjectMap<Envelope>
    {
        public EnvelopeMap()
        {
            Table(GetAssignedIdTableName());
            Id(x => x.Id, AssignedIdMapper);

            Property(x => x.SentDate, map =>
               {
                   map.NotNullable(true);
               });

            Property(x => x.Name, map =>
               {
                   map.NotNullable(true);
                   map.Unique(true);
               });
            

            Property(
                x => x.ContentType, map =>
                    {
                        map.Type(NHibernateUtil.Int32);
                        // NHibernate reads and writes the backing field rather than the property.
                        map.Access(Accessor.Field);
                        map.Column("ContentTypeId");
                    });

            Set(
                x => x.NetworkNodeEnvelopes,
                colmap =>
                    {
                        colmap.Key(x => x.Column("EnvelopeId"));
                        colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
                        // The link's own many-to-one writes EnvelopeId, so this side does not
                        // update that column, and removing a link from the set deletes its row.
                        colmap.Inverse(true);
                    },
                map => { map.OneToMany(); });
        }
    }
}
