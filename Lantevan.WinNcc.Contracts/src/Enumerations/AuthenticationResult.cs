using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// Результат аутентификации
	[DataContract(Namespace = "http://winncc.lantevan.ru")]
	public enum AuthenticationResult : int
	{
		/// Вход в систему произведен успешно
		[EnumMember] 
		AuthenticationSucceeded = 0,
		/// У пользователя уже есть активная сессия
		[EnumMember] 
		UsersSessionExists = 1,
		/// Вход в систему не выполнен
		[EnumMember] 
		AuthenticationFailed = 2,
		/// Номер сессии отменен сервером
		[EnumMember]
		ServerSessionAbort = 3,
		/// Номер сессии неверный
		[EnumMember]
		UsersSessionInvalid=4,
		/// <summary>
		/// Учетная запись пользователя не найдена.
		/// </summary>
		[EnumMember]
		UserNotFound = 5,

		/// <summary>
		/// Версия сборки клиента не совпадает с версией сервера.
		/// </summary>
		[EnumMember]
		InvalidBuildVersion = 6,
		/// <summary>
		/// Сессия существует, но не принадлежит указанному пользователю.
		/// </summary>
		[EnumMember]
		NewSessionCreatedExceptUser = 7
	}
}
