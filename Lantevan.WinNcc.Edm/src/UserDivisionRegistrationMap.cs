/*
 * Maps UserDivisionRegistration with NHibernate code mapping: a required IsOpen flag and required
 * Division and User references, read and written through fields, with inserts done by a stored
 * procedure.
 */
using Lantevan.WinNcc.Edm;
using NHibernate.Mapping.ByCode;

namespace Lantevan.WinNcc.Edm
{
    public class UserDivisionRegistrationMap : DomainObjectMap<UserDivisionRegistration>
    {
        public UserDivisionRegistrationMap()
        {
            this.Table(GetAssignedIdTableName());
            this.Id(x => x.Id, AssignedIdMapper);
            this.Property(x => x.IsOpen, map => map.NotNullable(true));

            this.ManyToOne(x => x.Division, map =>
            {
                map.Column("DivisionID");
                map.Access(Accessor.Field);
                map.NotNullable(true);
            });

            this.ManyToOne(x => x.User, map =>
            {
                map.Column("UserID");
                map.Access(Accessor.Field);
                map.NotNullable(true);
            });

            // Placeholders bind by position, so reordering the mapped members changes which value
            // each procedure argument gets.
            this.SqlInsert("exec [Ncc].[usp_User_Division_Registration_Create] @p2, @p1, @p0, @p3");
        }
    }
}
