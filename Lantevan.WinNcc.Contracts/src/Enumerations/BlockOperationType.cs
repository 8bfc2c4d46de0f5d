using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// Тип операции, ведущей к блокированию сервиса.
	[DataContract(Namespace = "http://winncc.lantevan.ru")]
	public enum BlockOperationType : int
	{		
		/// Нет операции.
		[EnumMember]
		None = 0,
		/// Операция заблокировала сервис.
		[EnumMember]
		Started = 1,
		/// Операция выполняется и в результате выполнения успешно завершится
		[EnumMember]
		InProgress = 2,
		/// резервное копирование запущено
		[EnumMember]
		BackupingStarted = 3,
		/// претановление запущено
		[EnumMember]
		RestoringStarted = 4,
		/// завершено
		[EnumMember]
		Completed = 5,
		/// резервное копирование завершено
		[EnumMember]
		BackupingCompleted = 6,
		/// восстановление завершено
		[EnumMember]
		RestoringCompleted = 7,
		/// удаление данных из БД Kca на префиксе запущено
		[EnumMember]
		KcaModifyData=8,
		/// Ошибка создания резерной копии.
		[EnumMember]
		BackupFailed=9,
		/// удаление данных из БД Kca на префиксе завершено
		[EnumMember]
		KcaModifyCompleted=10,
		/// импорт файла транзакций при восстановлении
		[EnumMember]
		ImportTransactionFile=11,
		/// установка обновлений из файла
		[EnumMember]
		InstallingUpdatesFromFile = 12,
		/// обновление программы
		[EnumMember]
		UpdatingApplication = 13,
		/// замена программы при обновлении
		[EnumMember]
		AppReplacingUpdating = 14,
		/// смена домена
		[EnumMember]
		ChangeDomain = 15,
		/// удаление неподтвержденных изменений
		[EnumMember]
		DeleteUncommitted = 16,
	}
}
