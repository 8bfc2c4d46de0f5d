/*
 * Maps KcaCertificateFile onto [Kca].[CertificateFile]. FileName uses the default settings,
 * FileType is a required integer column, and Content is stored as a binary blob.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Type;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    public class KcaCertificateFileMap : EntityKeyObjectMap<KcaCertificateFile>
    {
        public KcaCertificateFileMap()
        {
            Table("[Kca].[CertificateFile]");
            
            Property(x => x.FileName);

            Property(x => x.FileType, m =>
                                          {
                                              m.Column("CertificateFileTypeId");
                                              m.NotNullable(true);
                                              // FileType is read and written through its backing
                                              // field and stored as Int32 in
                                              // CertificateFileTypeId, the same pattern
                                              // KcaToNccMap uses for InformationType.
                                              m.Access(Accessor.Field);
                                              m.Type(NHibernateUtil.Int32);
                                          });

            Property(x => x.Content, m =>
            {
                m.Type(NHibernateUtil.BinaryBlob);
            });
        }
    }
}
