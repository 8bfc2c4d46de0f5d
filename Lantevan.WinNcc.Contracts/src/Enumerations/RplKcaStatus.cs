using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// статус обработки запроса
	[DataContract(Namespace = "http://winncc.lantevan.ru")]
	public enum RplKcaStatus: int
	{
		 /// заказ создан
		[EnumMember]
		Created =0,
		 /// обработан
		[EnumMember]
		Processed =1,
		 /// отклонен
		[EnumMember]
		Rejected=2

	}
}
