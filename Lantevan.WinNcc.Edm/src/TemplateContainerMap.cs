/*
 * Maps TemplateContainer: an assigned id, a unique required name, a CLOB template body, a node
 * type stored as an integer, and ordered lists of DNS and WINS servers. Each list is a
 * many-to-many through its own link table, keyed by TemplateId and kept in order by OrderNumber.
 */
namespace Lantevan.WinNcc.Edm
{
	using global::NHibernate.Mapping.ByCode;
	using Lantevan.WinNcc.Edm.NHibernate;
	using Lantevan.WinNcc.Contracts.Enumerations;
	using global::NHibernate.Mapping.ByCode.Conformist;

	using NhibernateUtil = global::NHibernate.NHibernateUtil;
	using Type = System.Type;

	public class TemplateContainerMap : DomainObjectMap<TemplateContainer>
	{
		public TemplateContainerMap()
		{
			this.Table(GetAssignedIdTableName());

			this.Id(x => x.Id, AssignedIdMapper);
			this.List<DnsAddress>(x => x.DnsServers, colmap =>
			{
				colmap.Table("Ncc.TemplateDnsServer");
				colmap.Key(key => key.Column("TemplateId"));
				// Persisting the template also persists addresses newly added to the list; the
				// cascade does not cover deletes.
				colmap.Cascade(Cascade.Persist);
				colmap.Index(mapper => mapper.Column("OrderNumber"));
				colmap.Access(Accessor.Field);
			}, map =>
			{
				map.ManyToMany(x =>
				{
					x.Class(typeof(DnsAddress));
					x.Column("AddressId");
					// Only address rows whose Type is 'DNS' load into this list, even if the link
					// table points at other addresses.
					x.Where("Type='DNS'");
				});
			});

			this.List<WinsAddress>(x => x.WinsServers, colmap =>
			{
				colmap.Table("Ncc.TemplateWinsServer");
				colmap.Key(key => key.Column("TemplateId"));
				colmap.Cascade(Cascade.Persist);
				colmap.Index(mapper => mapper.Column("OrderNumber"));
				colmap.Access(Accessor.Field);
			}, map =>
			{
				map.ManyToMany(x =>
				{
					x.Class(typeof(WinsAddress));
					x.Column("AddressId");
					// The same filter for WINS, so each list keeps to its own address kind.
					x.Where("Type='WINS'");
				});
			});

			this.Property(x => x.Name, map =>
			{
				map.NotNullable(true);
				map.Unique(true);
			});

			this.Property(x => x.Description);

			this.Property(x => x.TemplateContent, map =>
			{
				map.NotNullable(true);
				map.Type(NhibernateUtil.StringClob);
			});

			this.Property(x => x.NodeType, map =>
			{
				// Stored as an Int32 column and read and written through the backing field.
				map.Type(NhibernateUtil.Int32);
				map.Access(Accessor.Field);
				map.NotNullable(true);
			});
		}
	}
}
