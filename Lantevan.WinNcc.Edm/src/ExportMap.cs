/*
 * Maps Export to [Ncc].[NetworkExport] as a one-to-one extension of a network, with the NetworkID
 * column serving as both the primary key and the Network reference. The status is stored as an
 * integer and the content as a binary blob.
 */
using Lantevan.WinNcc.Contracts;
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using NHibernate.Type;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Отображение экспорта сети.
    /// </summary>
    public class ExportMap : DomainObjectMap<Export>
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public ExportMap()
        {
            Table("[Ncc].[NetworkExport]");

            Id(x => x.Id, map =>
                {
                    map.Column("NetworkID");
                    // The Assigned generator means NHibernate creates no key, so the caller must
                    // set Id to the owning network's id before saving.
                    map.Generator(Generators.Assigned);
                });
            ManyToOne(x => x.Network, map =>
            {
                map.Column("NetworkID");
                map.NotNullable(false);
                // Insert and Update are off because the Id already writes NetworkID, and mapping
                // it twice would put the column twice in the SQL.
                map.Update(false);
                map.Insert(false);
                map.Unique(true);
            });
            Property(x => x.ExportStatus, map =>
            {
                map.Column("ExportStatusId");
                map.Access(Accessor.Field);
                map.Type(NHibernateUtil.Int32);
            });
            Property(x => x.ChangeStatusDate, map =>
            {
                map.Column("ChangeStatusDate");
                map.NotNullable(true);
            });
            Property(x => x.FileName, map => { map.Column("FileName"); });
            Property(x => x.Content, map =>
            {
                map.Column("Content");
                map.Type(NHibernateUtil.BinaryBlob);
            });
            Property(x => x.EnvelopeName, map => { map.Column("EnvelopeName"); });
        }
    }
}
