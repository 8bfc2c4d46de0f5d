using System;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.ServerAuthentication
{
    /// <summary>
    /// Operations on console administrator accounts. Every method except GetSystemUser runs under
    /// the session manager's sync object, and DeleteSystemUser refuses to remove the last remaining
    /// account. ValidateSystemUserSession compares the client's copy of the server session id with
    /// the current one to detect a server restart; a mismatch yields NewSessionCreated and drops
    /// the user's old session. When userName is given, a session held by that user under a
    /// different id is reported as not existing.
    /// </summary>
    public interface ISecurityUserProcessor
    {
        /// <summary>
        /// Изменяет пароль пользователя.
        /// </summary>
        /// <param name="login">Логин пользователя.</param>
        /// <param name="oldPassword">Старый пароль пользлователя.</param>
        /// <param name="newPassword">Новый пароль.</param>
        /// <returns>
        /// <para>true - пароль изменён.</para>
        /// <para>false - старый пароль не верен, смена пароля запрещена.</para>
        /// </returns>
        bool ChangePassword(string login, byte[] oldPassword, byte[] newPassword);

        /// <summary>
        /// Создает пользователя с указанными параметрами в базе
        /// </summary>
        /// <param name="userLogin">Логин</param>
        /// <param name="password">Пароль</param>
        /// <param name="description">Описание</param>
        void CreateSystemUser(string userLogin, byte[] password, string description);

        /// <summary>
        /// Удаляет пользователя с указанным именем, если такого пользователя нет, выбрасываем исключение.
        /// Если у пользователя имеется активная сессия, она завершается.
        /// </summary>
        /// <param name="loginName">Имя пользователя</param>
        void DeleteSystemUser(string loginName);

        /// <summary>
        /// Возвращает параметры системного пользователя Ncc.
        /// </summary>
        /// <param name="userName">Имя пользователя Windows</param>
        /// <returns>Объект SystemUser, описывающий параметры запрошенного системного пользователя Ncc.</returns>
        SystemUser GetSystemUser(string userName);

        /// <summary>
        /// Обновляет данные системного пользователя Ncc в базе - в настоящий момент только описание
        /// </summary>
        /// <param name="userId">Идентификатор пользователя Ncc</param>
        /// <param name="description">Описание пользователя</param>
        void UpdateSystemUser(int userId, string description);
        
        /// <summary>
        /// Проверяет, открыта ли переданная клиентом сессия, та ли это сессия и не перезагружался ли сервер
        /// </summary>
        /// <param name="sessionId">Идентификатор клиенсткой сессии</param>
        /// <param name="serverSessionId">Идентификатор серверной сессии</param>
        /// <param name="userName">Имя пользователя</param>
        /// <returns>
        /// <para><see cref="AuthenticationResult.Success"/>, если сессия существует и соответствует серверной сессии.</para>
        /// <para><see cref="AuthenticationResult.SessionDoesNotExist"/>, если сессия не имеется.</para>
        /// <para><see cref="AuthenticationResult.NewSessionCreated"/>, если в ходе проверки выяснится, что был перезапуск приложения, создастся новая сессия с такимя же параметрами.</para>
        /// <para><see cref="AuthenticationResult.NewSessionCreatedExceptUser"/>, если перезапуска приложения не было, а у пользователя владельца переданной сессии не было открытой сессии.</para>
        /// </returns>
        AuthenticationResult ValidateSystemUserSession(Guid sessionId, Guid serverSessionId, string userName = null);
    }
}
