using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Timers;
using Lantevan.WinNcc.Core;
using SessionManager.Properties;

namespace Lantevan.WinNcc.ServerAuthentication
{
    /// <summary>
    /// Устанавливает и контролирует соответствие вошедших в систему пользователей идентификаторам их активнойх сессий. 
    /// </summary>
    public sealed class UserSessionManager : IUserSessionManager
    {
        // Идентификатор сессии сервера приложений (не меняется в течении времени работы сервера). С использованием идентификатора 
        // сессии сервера происходят внутренние соединения с сервером (не от имени пользователя).
        private static readonly Guid serverSessionId = Guid.NewGuid();

        //Идентификатор сессии для обращения RegPoint'а
        public static readonly Guid RegPointSession = new Guid("{70B94CCF-017B-4002-BDEA-18EC67886178}");

        //Идентификатор сессии для обращения теста автообновления справочников
        public static readonly Guid AutoUpdateDictionariesSession = new Guid("{F5CD528E-F6FF-434B-BD4A-EEEB68C90A5B}");

        private const int SessionTimeout = 1000 * 60 * 10; // 10 минут 
        private readonly ConcurrentDictionary<string, Tuple<Guid, DateTime>> sessions = new ConcurrentDictionary<string, Tuple<Guid, DateTime>>();

        private readonly object syncObject = new object();
        private readonly Timer timer;
        private DateTime lastCheckSessionsTime;

        public UserSessionManager()
        {
            lastCheckSessionsTime = DateTime.Now;
            timer = new Timer(SessionTimeout);
            timer.Elapsed += CheckSessions;
            timer.Start();
        }
        /// <summary>
        /// Объект, для синхронизации действий в методе ConfirmUserSession
        /// </summary>
        public object SyncObject
        {
            get { return syncObject; }
        }

        /// <summary>
        /// Возвращает идентификатор сессии пользователя по его Логину.
        /// </summary>
        /// <param name="loginName"> Пользоваетель. </param>
        public Guid? this[string loginName]
        {
            get
            {
                Tuple<Guid, DateTime> sessionIdTuple;
                return sessions.TryGetValue(loginName, out sessionIdTuple) ? sessionIdTuple.Item1 : null;
            }
        }

        /// <summary>
        /// Возвращает идентификатор сессии сервера приложений.
        /// Данная сессия будет активной в течении всего времени запуска сервера приложений.
        /// Уникальный для каждого запуска сервера приложений.
        /// </summary>
        public Guid GetServerSessionId()
        {
            return serverSessionId;
        }

        /// <summary>
        /// Возвращает логин пользователя по идентификатору его сессии. Возвращает null если пользователь не найден.
        /// </summary>
        public string GetUserLoginBySession(Guid sessionId)
        {
            if (sessionId == RegPointSession)
            {
                return Resources.regPoint;
            }

            if (sessionId == AutoUpdateDictionariesSession)
            {
                return Resources.systemEvent;
            }

            // Если нет ни одной с подходящим идентификатором
            if (sessions.All(i => i.Value.Item1 != sessionId))
                return null;

            var session = sessions.First(i => i.Value.Item1 == sessionId);

            return session.Key;
        }

        /// <summary>
        /// Возвращает признак того, что пользователь авторизаван на сервере приложений 
        /// (т.е. инициализирован с сервером приложений).
        /// </summary>
        public bool IsUserLoggedIn(string loginName)
        {
            return sessions.ContainsKey(loginName);
        }

        /// <summary>
        /// Удаляет сессию пользователя.
        /// </summary>
        /// <param name="loginName">Логин пользователя.</param>
        public void RemoveUsersSession(string loginName)
        {
            Tuple<Guid, DateTime> removedSession;
            sessions.TryRemove(loginName, out removedSession);
        }

        public void RemoveUsersSession(Guid sessionId)
        {
            var userLogin = GetUserLoginBySession(sessionId);
            if (string.IsNullOrWhiteSpace(userLogin))
                return;
            Tuple<Guid, DateTime> removedSession;
            sessions.TryRemove(userLogin, out removedSession);
        }

        /// <summary>
        /// Проверяет наличие сессии.
        /// </summary>
        /// <param name="sessionId">Сессия.</param>
        /// <returns>Если true – сессия есть в системе и принадлежит пользователю, иначе – false.</returns>
        public bool SessionExists(Guid sessionId)
        {
            return sessions.Values.Any(session => session.Item1 == sessionId);
        }

        /// <summary>
        /// Устанавливает пользователю идентификатор сессии. После этого вызова для пользователя 
        /// вернет данный идентификатор сессии из свойства IndexUserSession.
        /// Может вернуть true, если идентификатор сессии был установлен успешно.
        /// Может вернуть false, если сессия для пользователя уже была установлена. При этом 
        /// существующая сессия не изменяется.
        /// </summary>
        /// <param name="loginName">Логин пользователя</param>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <returns>Авторизация успешна, если true, иначе – false.</returns>
        public bool TryAddUserSession(string loginName, Guid sessionId)
        {
            return sessions.TryAdd(loginName, new Tuple<Guid, DateTime>(sessionId, DateTime.Now));
        }

        /// <summary>
        /// Обновляет время последней активности пользовательской сессии.
        /// </summary>
        /// <param name="loginName">Логин пользователя</param>
        public void UpdateUserSession(string loginName)
        {
            sessions[loginName] = new Tuple<Guid, DateTime>(sessions[loginName].Item1, DateTime.Now);
        }

        /// <summary>
        /// Проверяет наличие неактивных пользовательских сессий.
        /// </summary>
        private void CheckSessions(object sender, ElapsedEventArgs e)
        {
            try
            {
                timer.Enabled = false;
                // При первом выполнении данного метода будет обновлено время последнего обращения.
                // Это сделано для того, чтобы избежать ошибок, возникающих при длительной службы системных сессий 
                // Это упрощение, т.к. в теории может возникнуть ситуация, когда после первой проверки сессий,
                // часть из них (>10ые min) может быть удалена, но мы считаем, что это маловероятно.
                if (e.SignalTime - lastCheckSessionsTime > new TimeSpan(0, 0, 0, 0, SessionTimeout + 2000))
                {
                    WinNccLogger.WriteDebug(string.Format("Обновление пользовательских сессий. Время последнего обновления: {0}, текущее время: {1}", lastCheckSessionsTime.ToLongTimeString(), e.SignalTime.ToLongTimeString()), "Authentication");
                    foreach (var session in sessions)
                        UpdateUserSession(session.Key);
                }

                lastCheckSessionsTime = e.SignalTime;
                var currentSessions = sessions.ToArray();
                foreach (var session in currentSessions.Where(session => e.SignalTime - session.Value.Item2 > new TimeSpan(0, 0, 0, 0, SessionTimeout)))
                {
                    Tuple<Guid, DateTime> removedSession;
                    sessions.TryRemove(session.Key, out removedSession);
                    WinNccLogger.WriteWarning(string.Format("Удаление пользовательской сессии {2}. Время последнего обновления: {0}, текущее время: {1}", session.Value.Item2, e.SignalTime.ToLongTimeString(), session.Key), "Authentication");
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Authentication");
            }
            timer.Enabled = true;
        }
    }
}
