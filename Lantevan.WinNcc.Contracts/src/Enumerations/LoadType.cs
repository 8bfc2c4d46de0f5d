using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// Тип операции, выполняемой при подготовке данных для отправки.
	[DataContract(Namespace = "http://winncc.lantevan.ru")]
	public enum LoadType:int
	{
		/// Загрузка FTP
		[EnumMember]
		MFTP=1,
		/// Загрузка узла пользователя
		[EnumMember]
		User=2,
		/// Первоначальная загрузка данных доверенной сети
		[EnumMember]
		InitialImport=3

	}
}
