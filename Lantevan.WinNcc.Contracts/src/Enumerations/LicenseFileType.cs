using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// тип обрабатываемых лицензий. Название типа соответствует
	/// расширенияю редактируемых лицензий как по документации, так и файлов с лицензиями.
	public enum LicenseFileType
	{
		/// Создание/редактирование пользовательских лицензий
		[EnumMember]
		Reg = 1,
		/// Создание/редактирование дочерних лицензий
		[EnumMember]
		Re = 2
	}
}
