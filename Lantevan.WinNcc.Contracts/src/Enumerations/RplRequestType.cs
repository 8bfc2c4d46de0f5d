using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{

    /// тип заказа
	[DataContract]
	public enum RplRequestType: int
	{
		/// создание пользователя и узла
        [EnumMember]
        CreateUserAndNode =0,
		/// обновление
        [EnumMember]
        Update=1,
		/// добавку пользователя
        [EnumMember]
        AddUser=2,
		/// удаление
        [EnumMember]
        Delete=3,
		/// отказ
        [EnumMember]
        Rejection=4
	}
}
