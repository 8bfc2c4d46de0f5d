/*
 * Maps CommonNetworkDictionary rows: an assigned identifier, a time, an Imito value, an integer
 * type code and a binary content payload.
 */
namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    using global::NHibernate;
    using global::NHibernate.Mapping.ByCode;

    /// <summary>
    /// Maps the persistent object CommonNetworkDictionary
    /// </summary>
    public class CommonNetworkDictionaryMap : DomainObjectMap<CommonNetworkDictionary>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommonNetworkDictionaryMap"/> class
        /// </summary>
        public CommonNetworkDictionaryMap()
        {
            this.Table(GetAssignedIdTableName());

            // Identifier - id
            this.Id(x => x.Id, AssignedIdMapper);

            #region Time - time
            // With no options given, the column takes the property's name, and its type is
            // inferred from the property.
            this.Property(x => x.Time);
            #endregion

            #region Imito - imito
            // Imito - imito
            this.Property(x => x.Imito);
            #endregion

            #region DictionaryType - type
            // DictionaryType - typeId
            this.Property(x => x.DictionaryType, map =>
            {
                map.Column("TypeId");
                map.Access(Accessor.Field);
                // The type is stored as an integer in TypeId and read back through the backing
                // field, bypassing the property.
                map.Type(NHibernateUtil.Int32);
            });
            #endregion

            this.Property(x => x.Content, map =>
            {
                map.Column("Content");
                // BinaryBlob maps the content as a large binary object rather than a
                // length-limited binary column.
                map.Type(NHibernateUtil.BinaryBlob);
            });
        }
    }
}
