/*
 * Maps ImportFile to an assigned-key table holding the file name, a copied-from-previous-import
 * flag, the required blob content and the file type as an integer. Each file must reference its
 * parent ImportContent, whose bag cascades saves and deletes down to it.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using NHibernate.Mapping.ByCode.Impl;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// The ImportFile NHibernate mapping
    /// </summary>
    public class ImportFileMap : DomainObjectMap<ImportFile>
    {
        public ImportFileMap() : base()
        {
            Table(GetAssignedIdTableName());

            Id(x => x.Id, AssignedIdMapper);
            Property(x => x.Name, map => map.NotNullable(true));
            Property(x => x.IsCopiedFromPreviousImport, map => map.NotNullable(true));
            Property(x => x.Content, map =>
            {
                map.Type(NHibernateUtil.BinaryBlob);
                map.NotNullable(true);
            });
            Property(x => x.ImportFileType, map =>
            {
                map.Column("ImportFileTypeId");
                map.Access(Accessor.Field);
                map.Type(NHibernateUtil.Int32);
            });
            // Required, and this side writes ImportContentId because the parent's collection is
            // inverse, so ImportContent must be set before the file is saved.
            ManyToOne(x => x.ImportContent, map =>
            {
                map.Column("ImportContentId");
                map.NotNullable(true);
            });
        }
    }
}
