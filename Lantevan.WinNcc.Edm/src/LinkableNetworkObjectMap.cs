/*
 * Maps LinkableNetworkObject as a joined subclass whose row in [Ncc].[LinkableNetworkObject]
 * shares its ID with the base table row, and whose Collectives are saved along with it.
 */
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm
{
    public class LinkableNetworkObjectMap : JoinedSubclassMapping<LinkableNetworkObject>
    {
        #region Constructors

        public LinkableNetworkObjectMap()
        {
            Table("[Ncc].[LinkableNetworkObject]");
            Key(x => { x.Column("ID"); });
            Property(x => x.CollectiveTypeIdentifier, map => map.NotNullable(true));
            Property(x => x.DisabledAt);
            Property(x => x.IsEmbedded);
            Bag(x => x.Collectives, colmap =>
            {
                colmap.Key(x => x.Column("LinkableNetworkObjectID"));
                colmap.Access(Accessor.Field);
                colmap.Cascade(Cascade.All);
            }, m => m.OneToMany());

            // Deletes run this stored procedure with the object's ID instead of a generated
            // DELETE.
            SqlDelete(@"exec [Ncc].[usp_LinkableNetworkObject_Delete2] ?");
        }

        #endregion Constructors
    }
}
