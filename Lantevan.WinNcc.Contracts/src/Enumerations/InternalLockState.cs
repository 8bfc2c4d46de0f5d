using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// Состояние блокирующходся серисов ЦУС. Из-за ведения разработки в разных языках при переходе с С++ на С# код переделывался.
	/// Полученные значения символьны. Для того, чтобы сохранить ссотвествие с последующими версиями, в полученном массиве был
	/// произведён поиск предусмотренных в C++ значений.
	[DataContract(Namespace = "http://winncc.lantevan.ru")]
	public enum InternalLockState : int
	{
		/// Нет блокировки.
		[ResourceDescription("NoLock")]
		[EnumMember]
		None = 0,
		/// Создание резервной копии
		[ResourceDescription("BackupOperation")]
		[EnumMember]
		Backuping= 1,
		/// Восстановление системы из резервной копии.
		[EnumMember][ResourceDescription("RestoreOperation")]
		Restoring=2,
		/// удаление данные из БД KCA на префиксе 
		[EnumMember][ResourceDescription("KcaDataChangeOperation")]
		KcaModifyData=3,
		/// отправка данных одного узла менеджера зарегистрированных узлов, на котором отсутствует БД сети
		[ResourceDescription("NccNetworkCreationOperation")][EnumMember]
		NetworkCreation=4,
		/// отправка данных одного узла менеджера зарегистрированных узлов, на котором имеется  БД сети
		[EnumMember][ResourceDescription("NccDictionaryCreationOperation")]
		DictionaryCreation=5,
		/// обмен сетевой информацией
		[ResourceDescription("NetworkExchangeOperation")][EnumMember]
		NetworkExchange=6,
		/// модификация данных в NCC
		[EnumMember][ResourceDescription("NetworkModificationInNcc")]
		NccModifyData=7,
        /// обновление структуры таблиц БД
        [EnumMember][ResourceDescription("DatabaseStructureUpdate")]
        UpdateDataStructure=8
	}
}
