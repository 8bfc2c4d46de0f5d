using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// Тип узла сети
	[DataContract(Namespace = "http://winncc.lantevan.ru")]
	public enum NetworkNodeType:int
	{
		/// Неизвестный тип узла
		[EnumMember]
		Unknown=0,
		/// Координатор
		[EnumMember]
		Coordinator=1,
		/// Рабочая станция
		[EnumMember]
		Workstation=2,
		/// Произвольный
		[EnumMember]
		Any=3,
		/// ViPNet Endpoint
		[EnumMember]
		Endpoint=4
	}
}
