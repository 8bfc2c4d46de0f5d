/*
 * Maps PreviousCoordinator as one row per network node, keyed by NetworkNodeID, holding the node's
 * former coordinator numbers and the envelope and update columns.
 */
namespace Lantevan.WinNcc.Edm
{
	using global::NHibernate.Mapping.ByCode;
	using global::NHibernate.Mapping.ByCode.Conformist;

	public class PreviousCoordinatorMap : EntityKeyObjectMap<PreviousCoordinator>
	{
		public PreviousCoordinatorMap()
		{
			Table("Ncc.PreviousCoordinator");

			// Assigned in code; this column is also the NetworkNode reference below, so the id
			// must equal that node's id.
			Id(x => x.Id, map =>
			{
				map.Column("NetworkNodeID");
				map.Generator(Generators.Assigned);
			});

			Property(x => x.PreviousCoordinatorNumber, map =>
			{
				map.NotNullable(true);
			});

			Property(x => x.PreviousNumberOnCoordinator, map =>
			{
				map.NotNullable(true);
			});

			Property(x => x.NewCoordinatorDictionaryEnvelopeName);

			Property(x => x.NewCoordinatorEnvelopeSendTime);

			Property(x => x.NewCoordinatorUpdated);

			Property(x => x.NetworkNodeDictionaryEnvelopeName);

			Property(x => x.NetworkNodeUpdated);

			ManyToOne(x => x.NetworkNode, map =>
			{
				map.Column("NetworkNodeID");
				map.NotNullable(false);
				map.Unique(true);
				// Insert and update are turned off because the id already writes NetworkNodeID,
				// and a second writable mapping would repeat the column in the SQL.
				map.Insert(false);
				map.Update(false);
			});
		}
	}
}
