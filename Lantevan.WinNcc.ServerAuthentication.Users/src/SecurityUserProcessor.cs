using System;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using Unity.Resolution;
using Lantevan.WinNcc.ServerAuthentication.Properties;

namespace Lantevan.WinNcc.ServerAuthentication
{
    /// <summary>
    /// Класс предоставляет функционал для работы с пользователями ncc.
    /// </summary>
    public sealed class SecurityUserProcessor : ISecurityUserProcessor
    {
        private readonly IUserSessionManager sessionManager;

        /// <summary>
        /// Инициализирует объект "Обработчик пользователей ncc"
        /// </summary>
        /// <param name="sessionManager">Менеджер пользовательских сессий.</param>
        public SecurityUserProcessor(IUserSessionManager sessionManager)
        {
            this.sessionManager = sessionManager;
        }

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
        public bool ChangePassword(string login, byte[] oldPassword, byte[] newPassword)
        {
            // All account changes share the session manager's lock, so a delete and its session
            // removal cannot interleave with a password change or a session check.
            lock (sessionManager.SyncObject)
            {
                // Each call resolves its own repository and disposes it on exit, so no entity or
                // pending change outlives the call.
                using (IEntityRepository db = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    //Поиск запрошенного пользователя
                    SystemUser user = db.GetSystemUserByLogin(login);
                    if (user == null)
                    {
                        throw new ApplicationException(Resources.CannotFindTheUserWithSpecifiedId);
                    }

                    //обновляем пароль
                    bool result = user.SetPassword(newPassword, oldPassword);

                    //если он был успешно обновлен, сохраняем изменения в базе
                    if (result)
                    {
                        // Nothing is saved when the old password is rejected, so a false result
                        // leaves the stored account unchanged.
                        db.Save();
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Создает пользователя с указанными параметрами в базе
        /// </summary>
        /// <param name="userLogin">Логин</param>
        /// <param name="password">Пароль</param>
        /// <param name="description">Описание</param>
        public void CreateSystemUser(string userLogin, byte[] password, string description)
        {
            lock (sessionManager.SyncObject)
            {
                using (IEntityRepository db = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    //создаем пользователя и добавляем его в базу
                    SystemUserFactory factory = ServiceLocator.Current.Resolve<SystemUserFactory>(new DependencyOverride<IEntityRepository>(db));
                    // The factory is handed this method's repository, and the flag is cleared so
                    // the user is created against that repository; the Add and Save below then
                    // commit it in one place.
                    factory.IsOwnRepository = false;
                    SystemUser user = factory.Create(userLogin, password, description);
                    db.Add(user);
                    db.Save();
                }
            }
        }

        /// <summary>
        /// Удаляет пользователя с указанным именем, если такого пользователя нет, выбрасываем исключение.
        /// Если у пользователя имеется активная сессия, она завершается.
        /// </summary>
        /// <param name="loginName">Имя пользователя</param>
        public void DeleteSystemUser(string loginName)
        {
            lock (sessionManager.SyncObject)
            {
                using (IEntityRepository db = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    //Поиск запрошенного пользователя
                    SystemUser user = db.GetSystemUserByLogin(loginName);
                    if (user == null)
                    {
                        throw new ApplicationException(Resources.CannotFindTheUserWithSpecifiedId);
                    }

                    //поиск других пользователей (кроме удаляемого)
                    var allUsers = db.GetAll<SystemUser>().ToList();
                    // The query loads every account, the one being deleted included, and the check
                    // asks whether any other login remains. With a single account left it throws,
                    // so the console can never lose its last administrator.
                    if (!allUsers.Any(i => i.Login != loginName))
                    {
                        throw new BusinessRuleException(Resources.ImpossibleToDeleteOfLastUser);
                    }
                    //удаляем пользователя из базы и сохраняем изменения
                    db.Delete(user);
                    // The session is removed only after the save succeeds; if the lookup, the
                    // last-user check or the save throws, the user keeps their session.
                    db.Save();
                }

                //уничтожаем сессию пользователя
                sessionManager.RemoveUsersSession(loginName);
            }
        }

        /// <summary>
        /// Возвращает параметры системного пользователя Ncc.
        /// </summary>
        /// <param name="userName">Имя пользователя Windows</param>
        /// <returns>Объект SystemUser, описывающий параметры запрошенного системного пользователя Ncc.</returns>
        public SystemUser GetSystemUser(string userName)
        {
            // Unlike the other methods this read takes no lock, and it returns null rather than
            // throwing when the login is unknown.
            using (IEntityRepository db = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                return db.GetSystemUserByLogin(userName);
            }
        }

        /// <summary>
        /// Обновляет данные системного пользователя Ncc в базе - в настоящий момент только описание
        /// </summary>
        /// <param name="userId">Идентификатор пользователя Ncc</param>
        /// <param name="description">Описание пользователя</param>
        public void UpdateSystemUser(int userId, string description)
        {
            lock (sessionManager.SyncObject)
            {
                using (IEntityRepository db = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    //поиск запрошенного пользователя
                    SystemUser user = db.GetById<SystemUser>(userId);
                    if (user == null)
                    {
                        throw new ApplicationException(Resources.CannotFindTheUserWithSpecifiedId);
                    }

                    // Only the description is changed; login and password are left as stored.
                    user.Description = description;

                    db.Save();
                }
            }
        }

        /// <summary>
        /// Проверяет, открыта ли переданная клиентом сессия, та ли это сессия и не перезагружался ли сервер
        /// </summary>
        /// <param name="sessionId">Идентификатор клиенсткой сессии</param>
        /// <param name="serverSessionId">Идентификатор серверной сессии</param>
        /// <param name="userName">Имя пользователя</param>
        /// <returns>
        /// <para><see cref="AuthenticationResult.AuthenticationSucceeded"/>, если сессия существует и соответствует серверной сессии.</para>
        /// <para><see cref="AuthenticationResult.UsersSessionInvalid"/>, если сессия не имеется.</para>
        /// <para><see cref="AuthenticationResult.ServerSessionAbort"/>, если в ходе проверки выяснится, что был перезапуск приложения, создастся новая сессия с такимя же параметрами</para>
        /// </returns>
        public AuthenticationResult ValidateSystemUserSession(Guid sessionId, Guid serverSessionId, string userName = null)
        {
            lock (sessionManager.SyncObject)
            {
                // An unknown client session is rejected before the restart check, so a stale
                // session never gets a new-session result.
                if (!sessionManager.SessionExists(sessionId))
                {
                    return AuthenticationResult.UsersSessionInvalid;
                }

                // A server session id that differs from the client's copy means the server
                // restarted after the client logged in.
                bool newSessionCreated = serverSessionId != sessionManager.GetServerSessionId();
                if (userName != null)
                {
                    // The manager maps a user name to that user's current session, if any.
                    Guid? userSessionId = sessionManager[userName];
                    if (!userSessionId.HasValue)
                    {
                        // The user has no session of their own, so the passed session is accepted
                        // without being tied to the user; without a restart the
                        // NewSessionCreatedExceptUser result reports that.
                        return newSessionCreated ? AuthenticationResult.ServerSessionAbort : AuthenticationResult.NewSessionCreatedExceptUser;
                    }

                    // The user's session is a different one than the client sent, so the client
                    // session is treated as not existing.
                    if (userSessionId.Value != sessionId)
                    {
                        return AuthenticationResult.UsersSessionInvalid;
                    }
                }

                if (newSessionCreated)
                {
                    // After a restart the user's previous session is dropped. When userName is
                    // null, null is passed on.
                    sessionManager.RemoveUsersSession(userName);
                }

                // Both the restart case and the normal case get here only once the session exists
                // and, if a user was named, belongs to that user.
                return newSessionCreated ? AuthenticationResult.ServerSessionAbort : AuthenticationResult.AuthenticationSucceeded;
            }
        }
    }
}
