/*
 * Base chain for network objects. NetworkObjectDto adds a description and a network id to named
 * objects, LinkableNetworkObjectDto adds an optional collective type identifier, and
 * LinkableObjectWithIdentifierDto adds an optional inner network identifier exposed through
 * IDtoWithInnerNetworkIdentifier.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
	[DataContract(Namespace = "http://winncc.example")]
	[DtoValidationOptions(DomainModel.NetworkObject)]
	[DtoDomainType(DomainType = DomainModel.NetworkObject)]
	public class NetworkObjectDto : NamedDto
	{
		/// <summary>
		/// Static readonly rather than const, so callers read the value at run time instead of
		/// compiling it in.
		/// </summary>
		public static readonly int MaxQuantityOfNetworkObjects = 65535;

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public int NetworkId { get; set; }
	}

	[DataContract(Namespace = "http://winncc.example")]
	[DtoDomainType(DomainType = DomainModel.LinkableNetworkObject)]
	public abstract class LinkableNetworkObjectDto : NetworkObjectDto
	{
		[DataMember]
		public int? CollectiveTypeIdentifier { get; set; }
	}

	[DataContract(Namespace = "http://winncc.example")]
	public abstract class LinkableObjectWithIdentifierDto : LinkableNetworkObjectDto, IDtoWithInnerNetworkIdentifier
	{
		[DataMember]
		public int? InnerNetworkIdentifier { get; set; }
	}
}
