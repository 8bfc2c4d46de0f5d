/*
 * Maps Conflict to Ncc.Conflict, with a CLOB field, a link to its ConflictType and a many-to-many
 * set of participating network objects.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    ///     Маппинг для класса <see cref="Conflict" />.
    /// </summary>
    public class ConflictMap : EntityKeyObjectMap<Conflict>
    {
        /// <summary>
        ///     Инициализирует экземпляр класса <see cref="ConflictMap" />.
        /// </summary>
        public ConflictMap()
        {
            Table("Ncc.Conflict");
            // This is mapped by the string name of a private field with field access, because it
            // has no property that an expression could refer to.
            Property("properties", map =>
            {
                map.Type(NHibernateUtil.StringClob);
                map.Access(Accessor.Field);
            });
            ManyToOne(x => x.ConflictType, map => map.Column("ConflictTypeId"));
            // Participants live in Ncc.ConflictParticipant, which pairs ConflictID with
            // NetworkObjectID. Set semantics keep each network object at most once per conflict.
            Set(x => x.Participants,
                colmap =>
                {
                    colmap.Key(key => key.Column("ConflictID"));
                    colmap.Table("Ncc.ConflictParticipant");
                },
                map => map.ManyToMany(manymap =>
                {
                    manymap.Columns(colmap => colmap.Name("NetworkObjectID"));
                    manymap.Class(typeof(NetworkObject));
                }));
        }
    }
}
