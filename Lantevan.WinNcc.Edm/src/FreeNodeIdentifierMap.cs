/*
 * Maps FreeNodeIdentifier to the table named by GetAssignedIdTableName, with Id set through
 * AssignedIdMapper and all three data properties non-nullable.
 */
using Network = Lantevan.WinNcc.Contracts;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm
{
    public class FreeNodeIdentifierMap : DomainObjectMap<FreeNodeIdentifier>
    {
        public FreeNodeIdentifierMap()
        {
            Table(GetAssignedIdTableName());
            Id(x => x.Id, AssignedIdMapper);
            Property(x => x.InnerNetworkId, map =>
            {
                // The property is stored under the column name InnerNetworkIdentifier, not under
                // its own name.
                map.Column(colmap => colmap.Name("InnerNetworkIdentifier"));
                map.NotNullable(true);
            });
            Property(x => x.Variant, map =>
            {
                map.NotNullable(true);
            });
            Property(x => x.MarkForDelete, map =>
            {
                map.NotNullable(true);
            });
        }
    }
}
