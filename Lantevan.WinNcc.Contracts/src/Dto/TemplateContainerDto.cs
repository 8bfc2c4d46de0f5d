/*
 * Named template with a description, content, node type and validity and copy flags, plus DNS and
 * WINS server lists.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Dto
{
	[DataContract(Namespace = "http://winncc.example")]
	[DtoDomainType(DomainType = DomainModel.TemplateContainer)]
	public class TemplateContainerDto : NamedDto
	{
		public TemplateContainerDto()
		{
			DnsServers = new List<DnsWinsServerDto>();
			WinsServers = new List<DnsWinsServerDto>();
		}

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public bool IsValid { get; set; }

		[DataMember]
		public bool NeedsCopy { get; set; }

		[DataMember]
		public TemplateNodeType NodeType { get; set; }

		[DataMember]
		public string TemplateContent { get; set; }

		/// <summary>
		/// Both lists are created only by the constructor; a deserialized instance has null here if
		/// the payload omits them.
		/// </summary>
		[DataMember]
		public List<DnsWinsServerDto> DnsServers { get; set; }

		[DataMember]
		public List<DnsWinsServerDto> WinsServers { get; set; }
	}
}
