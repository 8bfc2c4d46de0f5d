/*
 * Maps the import record in [Ncc].[Import], holding status, dates, protocol version and links to
 * the current and last processed import content. The record shares its primary key with its
 * network, and the current content is owned by the record through cascades.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using NHibernate.Mapping.ByCode.Impl;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// The import page log record NHibernate mapping
    /// </summary>
    public class ImportMap : DomainObjectMap<Import>
    {
        public ImportMap()
        {
            Table("[Ncc].[Import]");

            Id(x => x.Id, map =>
            {
                map.Column("ID");
                map.Generator(Generators.Assigned);
            });
            Property(x => x.ChangeStatusDate, ConfigurePropertyWithDefaultAccessor);
            Property(x => x.LastAcceptedImportCreationDate, ConfigurePropertyWithDefaultAccessor);
            Property(x => x.ProtocolVersion);
            Property(x => x.EnvelopeName);
            Property(x => x.ImportStatus, map =>
            {
                map.Column("ImportStatusId");
                map.Access(Accessor.Field);
                map.Type(NHibernateUtil.Int32);
            });
            // Loaded through the same ID column as the primary key, so the link is read-only and
            // effectively one-to-one; assigning a different Network never changes the stored row.
            ManyToOne(x => x.Network, map =>
            {
                map.Column("ID");
                map.NotNullable(false);
                map.Update(false);
                map.Insert(false);
                map.Unique(true);
            });
            ManyToOne(x => x.ImportContent, map =>
            {
                map.Column("ImportContentId");
                map.NotNullable(false);
                // Saving or deleting the import also saves or deletes its current content.
                map.Cascade(Cascade.All | Cascade.DeleteOrphans);
            });
            ManyToOne(x => x.LastProcessedImportContent, map =>
            {
                map.Column("LastProcessedImportContentId");
                // Without a cascade, the referenced content must already be persisted when the
                // import is flushed.
                map.NotNullable(false);
            });
        }
    }
}
