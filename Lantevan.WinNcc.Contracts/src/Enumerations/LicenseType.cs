using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
	///Типы лицензий NCC.
	[DataContract(Namespace = "http://winncc.lantevan.ru")]
	public enum LicenseType : int
	{
		/// Общая лицензия, имеющаяся в системе до начала операций по созданию локальной лицензии. Название дано из описания SSIR_ESM_1.1.(RU).Data_Structures.2.doc раздел 10. Нумерация значений в файле также взята из него.
		[EnumMember]
		General = 1,
		/// Локальная лицензия головного сегмента
		[EnumMember]
		OwnMain = 2,
		/// Локальная лицензия подчиненного сегмента
		[EnumMember]
		Dependent = 3,
		/// Собственная простая лицензия (не используется в вертикальных системах)
		[EnumMember]
		OwnSimple = 4		
	}
}
