using System;

namespace Lantevan.WinNcc.ServerAuthentication
{
    /// <summary>
    /// Устанавливает и контролирует соответствие вошедших в систему пользователей идентификаторам их активнойх сессий. 
    /// </summary>
    public interface IUserSessionManager
    {
        /// <summary>
        /// Объект, для синхронизации действий в методе ConfirmUserSession
        /// </summary>
        object SyncObject { get; }

        /// <summary>
        /// Возвращает идентификатор сессии пользователя по его Логину.
        /// Если возвращено null, то пользователь не активен (не существует его идентификатора сессии).
        /// </summary>
        /// <param name="loginName"> Пользоваетель. </param>
        Guid? this[string loginName] { get; }

        /// <summary>
        /// Возвращает идентификатор сессии сервера приложений.
        /// Данная сессия будет активной в течении всего времени запуска сервера приложений.
        /// Уникальный для каждого запуска сервера приложений.
        /// </summary>
        Guid GetServerSessionId();

        /// <summary>
        /// Возвращает логин пользователя по идентификатору его сессии.
        /// Возвращает null если пользователь не найден.
        /// </summary>
        string GetUserLoginBySession(Guid sessionId);

        /// <summary>
        /// Возвращает признак того, что пользователь авторизаван на сервере приложений 
        /// (т.е. инициализирован с сервером приложений).
        /// </summary>
        bool IsUserLoggedIn(string loginName);

        /// <summary>
        /// Удаляет сессию пользователя.
        /// </summary>
        /// <param name="loginName">Логин пользователя.</param>
        void RemoveUsersSession(string loginName);

        /// <summary>
        /// Проверяет наличие сессии.
        /// </summary>
        /// <param name="sessionId">Сессия.</param>
        /// <returns>Если true – сессия есть, иначе – false.</returns>
        bool SessionExists(Guid sessionId);

        /// <summary>
        /// Устанавливает пользователю идентификатор сессии.
        /// После этого вызова для пользователя вернет данный идентификатор сессии из свойства IndexUserSession.
        /// Может вернуть true, если идентификатор сессии был установлен успешно.
        /// Может вернуть false, если сессия для пользователя уже была установлена. При этом 
        /// существующая сессия не изменяется.
        /// </summary>
        /// <param name="loginName">Логин пользователя</param>
        /// <param name="sessionId">Идентификатор сессии.</param>
        bool TryAddUserSession(string loginName, Guid sessionId);

        /// <summary>
        /// Обновляет время последней активности пользовательской сессии.
        /// </summary>
        /// <param name="loginName">Логин пользователя</param>
        void UpdateUserSession(string loginName);

        /// <summary>
        /// Удаляет сессию пользователя.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии пользователя.</param>
        void RemoveUsersSession(Guid sessionId);
    }
}
