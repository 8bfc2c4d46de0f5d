/*
 * Pairs a suggested name with a coordinator for a proposed network node.
 */
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Dto
{
	[DataContract(Namespace = "http://winncc.example")]
	public class ProposedNetworkNodeParamsDto
	{
		[DataMember]
		public CoordinatorDto Coordinator { get; set; }

		[DataMember]
		public string Name { get; set; }
	}
}
