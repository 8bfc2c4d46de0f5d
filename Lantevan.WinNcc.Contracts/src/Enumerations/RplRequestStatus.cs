using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// Типы обработки заказа
	[DataContract]
	public enum RplRequestStatus: int
	{
		 /// Заказ принят
        [EnumMember]
        Accepted =0
    }
}
