/*
 * Maps UserAlias to its table with NHibernate code mapping: a required Name and a User reference
 * stored in column UserID.
 */
using NHibernate.Mapping.ByCode;

namespace Lantevan.WinNcc.Edm
{
    public class UserAliasMap: DomainObjectMap<UserAlias>
    {
        public UserAliasMap(): base()
        {
            this.Table(GetAssignedIdTableName());
            this.Id(x => x.Id, AssignedIdMapper);
            this.Property(x => x.Name, map => map.NotNullable(true));

            this.ManyToOne(x => x.User, map => map.Column("UserID"));
        }
    }
}
