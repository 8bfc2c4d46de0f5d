/*
 * Maps the UserKeyInfo entity to the [Kca].[UserKeyInfo] table with NHibernate mapping-by-code,
 * keyed by the UserID column, and stores KeyInfo as a binary blob.
 */
using System;
using System.Linq.Expressions;
using NHibernate;
using NHibernate.Mapping.ByCode;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
	public class UserKeyInfoMap : DomainObjectMap<UserKeyInfo>
	{
		public UserKeyInfoMap()
		{
			Table("[Kca].[UserKeyInfo]");
			Id(x => x.Id, map => map.Column("UserID"));
			Property(x => x.Date, map =>
			{
				map.Column("DateFormKeyInfo");
				// Update(false) keeps the column out of UPDATE statements, so the value is written
				// only on insert; the next two properties follow the same rule.
				map.Update(false);
			});
			Property(x => x.FirstPersonalKeyNumberInReserveSet, map =>
			{
				map.Column("FirstPersonalKeyNumberInReserveSet");
				map.Update(false);
			});
			Property(x => x.CurrentPersonalKeyVariant, map =>
			{
				map.Column("CurrentPersonalKeyVariant");
				map.Update(false);
			});
			Property(x => x.KeyInfo, map => map.Type(NHibernateUtil.BinaryBlob));
		}
	}
}
