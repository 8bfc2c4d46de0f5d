using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// тип конверта
	[DataContract(Namespace = "http://winncc.lantevan.ru")]
	public enum EnvelopeType : int
	{
		/// словари и ключи
		[EnumMember] [ResourceDescription("DictionariesAndKeys")]
		DirectoriesKeysInformation = 1,
		/// исходящий конверт сетевой информации
		[ResourceDescription("OutgoingNetworkExport")][EnumMember]
		Export = 2,
		/// входящий конверт сетевой информации
		[ResourceDescription("IncomingNetworkInformation")][EnumMember]
		Import = 3,
		/// обновление
		[ResourceDescription("SoftwareUpdate")][EnumMember]
		SoftwareUpdate = 4,
		/// ответ центра регистрации
		[ResourceDescription("RegCenterRequests")][EnumMember]
		Rpl = 5,
		/// запрос на публикацию сертификата
		[EnumMember][ResourceDescription("CertificateRequest")]
		Certificate = 6,
		/// квитанция
		[EnumMember][ResourceDescription("ReceiptEnvelope")]
		Receipt = 7,
		/// список отозванных сертификатов
		[ResourceDescription("CertificateRevocationList")][EnumMember]
		Crl = 8
	}
}
