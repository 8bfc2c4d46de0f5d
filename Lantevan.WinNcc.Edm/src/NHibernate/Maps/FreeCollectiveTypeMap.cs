/*
 * Maps FreeCollectiveType to the table EntityIdGenerator names for it, with a required
 * CollectiveTypeIdentifier column.
 */
using NHibernate.Driver;
using NHibernate.Mapping.ByCode;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    public class FreeCollectiveTypeMap : EntityKeyObjectMap<FreeCollectiveType>
    {
        public FreeCollectiveTypeMap()
            : base()
        {
            Table(GetAssignedIdTableName());

            // Maps the id as assigned, because the constructor sets Id itself and the database
            // generates none.
            Id(x => x.Id, AssignedIdMapper);

            Property(x => x.CollectiveTypeIdentifier, map =>
            {
                map.NotNullable(true);
            });
        }
    }
}
