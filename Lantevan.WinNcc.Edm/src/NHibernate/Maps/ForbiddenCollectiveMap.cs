/*
 * Maps ForbiddenCollective, taking its table name from GetAssignedIdTableName and its id through
 * AssignedIdMapper, and adds three required columns; the ChangeStamp version mapping comes from
 * DomainObjectMap.
 */
using Lantevan.WinNcc.Edm.NHibernate.Maps;

using NHibernate.Mapping.ByCode;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    public class ForbiddenCollectiveMap : DomainObjectMap<ForbiddenCollective>
    {
        #region Constructors

        public ForbiddenCollectiveMap()
        {
            Table(GetAssignedIdTableName());

            Id(x => x.Id, AssignedIdMapper);

            Property(
                x => x.InnerNetworkIdentifier,
                map =>
                {
                    // NotNullable(true) marks each column NOT NULL in the mapping, and the int and
                    // bool properties can never hold null anyway.
                    map.NotNullable(true);
                });

            Property(
                x => x.CollectiveTypeIdentifier,
                map =>
                    {
                        map.NotNullable(true);
                    });

            Property(
                x => x.Enabled,
                map =>
                    {
                        map.NotNullable(true);
                    });
        }

        #endregion
    }
}
