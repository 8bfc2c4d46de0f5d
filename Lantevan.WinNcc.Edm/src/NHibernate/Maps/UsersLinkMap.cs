/*
 * Maps UsersLink to a table named by GetAssignedIdTableName with an assigned id, two many-to-one
 * user references and a status column backed by a field. Inserts, updates and deletes go through
 * stored procedures rather than SQL that NHibernate generates.
 */
using System.Linq.Expressions;

using NHibernate.Mapping.ByCode;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    public class UsersLinkMap : DomainObjectMap<UsersLink>
    {
        public UsersLinkMap()
        {
            Table(GetAssignedIdTableName());
            Id(x => x.Id, AssignedIdMapper);
            // With Insert and Update both off, NHibernate never writes this column and only reads
            // it back.
            Property(x => x.UpdateDateTime, map => { map.NotNullable(true); map.Update(false); map.Insert(false); });
            ManyToOne(x => x.FirstLinkedUser, map =>
            {
                map.Column("User1ID");
                // Saves of the link are carried on to the linked user as well; deletes are not.
                map.Cascade(Cascade.All.Exclude(Cascade.Remove));
            });
            ManyToOne(x => x.SecondLinkedUser, map =>
            {
                map.Column("User2ID");
                map.Cascade(Cascade.All.Exclude(Cascade.Remove));
            });
            Property("linkStatusId", map =>
            {
                map.Column("LinkStatusID");
                // The member is named by a string and reached through the field, so no public
                // property is needed.
                map.Access(Accessor.Field);
            });
            SqlInsert("exec [Ncc].[usp_User_User_Link_Create] @p0, @p1, @p2, @p3");
            // The @p numbers are NHibernate's positional parameters, given here in the order the
            // procedure expects, so changing the order of the mapped members changes which value
            // each placeholder receives.
            SqlUpdate("exec [Ncc].[usp_User_User_Link_Update]  @p3, @p2, @p4, @p0, @p1");
            SqlDelete("exec [Ncc].[usp_User_User_Link_Delete] ?");
        }
    }
}
