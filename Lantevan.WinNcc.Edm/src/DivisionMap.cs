/*
 * Maps Division as a joined subclass in [Ncc].[Division], whose ID column points to the base row.
 * It has a required Name and two one-to-many collections keyed by DivisionID, and deletes run
 * through a stored procedure.
 */
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Отображение <see cref="Division"/>.
    /// </summary>
    public class DivisionMap : JoinedSubclassMapping<Division>
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public DivisionMap()
        {
            Table("[Ncc].[Division]");

            Key(x => x.Column("ID"));

            Property(x => x.Name, map => { map.NotNullable(true); });

            Bag(x => x.UserRegistrations,
                colmap =>
                {
                    colmap.Key(k => k.Column("DivisionID"));
                    // DeleteOrphans deletes a registration that is removed from the collection,
                    // instead of only detaching it.
                    colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
                    colmap.Access(Accessor.Field);
                },
                map => map.OneToMany());

            Bag(x => x.DivisionUserLinks,
                colmap =>
                {
                    colmap.Key(k => k.Column("DivisionID"));
                    // Without DeleteOrphans, removing a link from this collection does not delete
                    // its row.
                    colmap.Cascade(Cascade.All);
                    colmap.Access(Accessor.Field);
                },
                map => map.OneToMany());

            SqlDelete("exec [Ncc].[usp_Division_Delete2] ?");
        }
    }
}
