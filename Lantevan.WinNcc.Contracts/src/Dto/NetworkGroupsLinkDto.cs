/*
 * Data contract linking two network groups by id, tagged with the NetworkGroupsLink domain type.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
	[DataContract(Namespace = "http://winncc.example")]
	[DtoDomainType(DomainType = DomainModel.NetworkGroupsLink)]
	public class NetworkGroupsLinkDto : BaseDto
	{
		/// <summary>
		/// Nothing here enforces distinct or ordered group ids.
		/// </summary>
		[DataMember]
		public int FirstNetworkGroupId { get; set; }

		[DataMember]
		public int SecondNetworkGroupId { get; set; }
	}
}
