/*
 * Maps ImportContent to a table with an assigned key, storing the payload and the serialized
 * operations as blobs and the load type as an integer column. Its ImportFiles bag owns its files
 * for cascades, while each ImportFile row carries the ImportContentId link, so files are saved and
 * deleted through their parent.
 */
using System;
using System.Linq.Expressions;
using Lantevan.WinNcc.Contracts.Enumerations;
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using NHibernate.Mapping.ByCode.Impl;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// The ImportContent NHibernate mapping
    /// </summary>
    public class ImportContentMap : DomainObjectMap<ImportContent>
    {
        #region Constants

        /// <summary>
        /// Max value for the comment length.
        /// </summary>
        public const int ImportContentCommentLength = 1024;

        #endregion

        public ImportContentMap()
        {
            Table(GetAssignedIdTableName());

            Id(x => x.Id, AssignedIdMapper);
            Property(x => x.NetworkNumber, map => map.NotNullable(true));
            Property(x => x.EnvelopeName);
            Property(x => x.GatewayIdentifier);
            Property(x => x.GatewayNumber);
            Property(x => x.GatewayName);
            Property(x => x.CreationDate, ConfigurePropertyWithDefaultAccessor);
            Property(x => x.Content, map => map.Type(NHibernateUtil.BinaryBlob));
            Property(x => x.Version);
            Property(x => x.Comment, map => map.Length(ImportContentCommentLength));
            Property(x => x.Software);
            Property(x => x.LoadType, map =>
            {
                // Stored as the enum's integer value through the backing field, so renumbering the
                // enum changes how existing rows read back.
                map.Type(NHibernateUtil.Int32);
                map.Access(Accessor.Field);
                map.Column("LoadTypeId");
            });
            // Maps a non-public member by name, so renaming that field without changing this
            // string makes NHibernate fail to find it when the mapping is built.
            Property("operationsSerialized", map =>
            {
                map.Column("OperationsBinary");
                map.Access(Accessor.Field);
                map.Type(NHibernateUtil.BinaryBlob);
            });

            Bag(x => x.ImportFiles, colmap =>
            {
                colmap.Key(k => k.Column("ImportContentId"));
                // ImportFile's own ImportContent writes the column, so the collection leaves it alone.
                colmap.Inverse(true);
                // Saving or deleting the content does the same to every file in the bag, and a
                // file removed from the bag has its row deleted.
                colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
            }, map =>
            {
                map.OneToMany();
            });
        }
    }
}
