/*
 * Maps InstallationDate onto table Aux.InstallationDate and makes Mac, Salt and Date non-nullable,
 * so a row cannot be saved without any part CheckMac needs.
 */
using Lantevan.WinNcc.Edm;
using NHibernate;
using NHibernate.Mapping.ByCode;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    public class InstallationDateMap : EntityKeyObjectMap<InstallationDate>
    {
	    public InstallationDateMap()
	    {
		    Table(@"Aux.InstallationDate");

			Property(x => x.Mac, map =>
				{
					map.NotNullable(true);
				});

			Property(x => x.Salt, map =>
				{
					map.NotNullable(true);
				});

			Property(x => x.Date, map =>
				{
					map.NotNullable(true);
				});

	    }
    }
}
