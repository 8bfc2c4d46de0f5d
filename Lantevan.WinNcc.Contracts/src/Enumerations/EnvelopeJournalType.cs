namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// типы операций обмена для составления отчетов
	public enum EnvelopeJournalType
	{
		/// неизвестный
		Unknown = 0,
		/// отправка словарей и государственных ключей
		SendDictionariesAndKeys = 1,
		/// отправка словарей
		SendDictionaries = 2,
		/// отправка ключей узлов
		SendNodeKeys = 3,
		/// отправка ключей пользователей
		SendUserKeys = 4,
		/// отправка обновления ПО
		SendSoftUpdates = 5,
		/// отправка сетевой информации
		SendNetworkInformation = 6,
		/// получение сетевой информации
		ReceiveNetworkInformation = 7,
		/// публикация сертификата
		RequestForCertificatePublishing = 8,
		/// запрос из центра регистрации
		RequestFromRegistrationCenter = 9,
		/// все конверты, связанные с отображаемым узлом.
		AllEnvelopesForNode = 10,
	}
}
