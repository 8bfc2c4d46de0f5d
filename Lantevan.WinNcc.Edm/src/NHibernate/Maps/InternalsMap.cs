/*
 * Maps Internals onto table [Aux].[Internals] and makes DatabaseVersion, Comment and
 * UpdateDateTime non-nullable columns named after their properties.
 */
using NHibernate;
using NHibernate.Mapping.ByCode;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
	/// <summary>
	///     Маппинг для внутренних свойств системы
	/// </summary>
	public class InternalsMap : EntityKeyObjectMap<Internals>
	{
		public InternalsMap()
		{
			Table("[Aux].[Internals]");

			Property(x => x.DatabaseVersion, m => m.NotNullable(true));
			Property(x => x.Comment, m => m.NotNullable(true));
			Property(x => x.UpdateDateTime, m => m.NotNullable(true));
		}
	}
}
