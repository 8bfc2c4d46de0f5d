/*
 * Maps DnsAddress as a subclass in its base table; rows whose discriminator holds DNS load as
 * DnsAddress, with an optional DnsSegmentID reference.
 */
using Lantevan.WinNcc.Contracts;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
	public class DnsAddressMap : SubclassMapping<DnsAddress>
	{
		public DnsAddressMap()
		{
			DiscriminatorValue("DNS");

			this.ManyToOne(x => x.DnsSegment, 
						   map =>
						   {
							   map.Column("DnsSegmentID");
							   map.NotNullable(false);
						   });
		}
	}
}
