/*
 * Maps ConflictType to Ncc.ConflictType. Name and IsForAllNetwork are required, and severity is
 * stored as an int in ConflictSeverityId through the backing field.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    ///     Маппинг для класса <see cref="ConflictType" />.
    /// </summary>
    public class ConflictTypeMap : EntityKeyObjectMap<ConflictType>
    {
        /// <summary>
        ///     Инициализирует экземпляр класса <see cref="ConflictTypeMap" />.
        /// </summary>
        public ConflictTypeMap()
        {
            Table("Ncc.ConflictType");
            Property(x => x.Name, map => map.NotNullable(true));
            Property(x => x.IsForAllNetwork, map => map.NotNullable(true));
            Property(x => x.ConflictSeverity, map =>
            {
                map.Column("ConflictSeverityId");
                map.Access(Accessor.Field);
                map.Type(NHibernateUtil.Int32);
            });
            // The Conflicts bag is keyed by ConflictTypeId, the same column that ConflictMap maps
            // from the Conflict side. With Inverse(false) this collection also writes that key
            // when conflicts are added or removed.
            Bag(x => x.Conflicts,
                colmap =>
                {
                    colmap.Key(x => x.Column("ConflictTypeId"));
                    colmap.Inverse(false);
                },
                map => map.OneToMany());
        }
    }
}
