namespace Lantevan.WinNcc.Server
{
    using System;
    using System.Configuration;
    using System.Data.EntityClient;
    using System.Linq;
    using System.ServiceModel;

    using Lantevan.WinNcc.Communication.Server.Properties;
    using Lantevan.WinNcc.Contracts.DataContracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Helpers;
    using Lantevan.WinNcc.Contracts.Interfaces;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Server;
    using Lantevan.WinNcc.Exceptions;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Workflow;

    using Unity;

    /// <summary>
    /// WCF служба, сообщающая пользователям о том, насколько мы заняты блокировками, выполнением лицензии,
    /// всех конвертаций и т.п.
    /// </summary>
    [ServiceBehavior(
        MaxItemsInObjectGraph = Int32.MaxValue,
        UseSynchronizationContext = false,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        ConfigurationName = "ServerStateService",
        InstanceContextMode = InstanceContextMode.Single)]
    [ServiceErrorBehavior]
    public class ServerStateService : IServerStateService
    {
        /// <summary>
        /// Обертка для работы с блокировками.
        /// </summary>
        private readonly ServerLockWrapper serverLockWrapper;

        /// <summary>
        /// Переменная для отправки события о глобальной блокировке сервера.
        /// </summary>
        private BlockOperationNotifier blockOperationNotifier;

        /// <summary>
        /// Переменная для отправки события прогресса конвертации сетей (и всех смежных процессов, например, обновление лицензирования).
        /// </summary>
        private OperationProgressNotifier convertationNotifier;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerStateService"/> class.
        /// </summary>
        public ServerStateService()
        {
            // The journal connection string is read once when the single service instance is
            // created; a missing "JournalDataContext" entry makes construction fail.
            this.serverLockWrapper = new ServerLockWrapper(this.GetSqlJournalConnection());
        }

        /// <summary>
        /// Отменяет операцию.
        /// </summary>
        /// <param name="request">Идентификатор отменяемой операции.</param>
        public void CancelOperation(CancelRequest request)
        {
            var cancellationManager = ServiceLocator.Current.Resolve<ICancellationManager>();
            cancellationManager.Cancel(request.OperationRequestId);
        }

        /// <summary>
        /// Проверка возможности выполнения запрошенной операции на стороне сервера
        /// Реализация работы.
        /// </summary>
        /// <param name="baseRequest">Базовый запрос.</param>
        /// <returns>Информация о том какие типы операций запрешены.</returns>
        public ServerStatusDto CheckServerStatus(BaseRequest baseRequest)
        {
            /* Во время конфигурирования серверов (кроме базового сервера) запрещаем подключаться к ним службам клиентской части
             * Нужно для недопущения изменений состояния серверов в неподходящие моменты. */

            return new ServerStatusDto { BlockOperationType = BlockOperationNotifier.ServerStatus };
        }

        /// <summary>
        /// Снятие БД и локальной блокировок.
        /// </summary>
        public void ClearComplexBlock()
        {
            // Each clearing step catches and logs its own errors, so the following steps and the
            // FreeLock notification still run.
            this.ClearDbBlock();
            this.ResetServerLock();
            this.NotifyBlockOperationCompleted();
        }

        /// <summary>
        /// Снятие БД блокировки.
        /// </summary>
        public void ClearDbBlock()
        {
            try
            {
                // Failures are logged, not rethrown, so a caller clearing locks is never
                // interrupted by this step.
                this.serverLockWrapper.ResetDbLock();
            }
            catch (Exception exception)
            {
                WinNccLogger.WriteError(exception, "Infrastructure");
            }
        }

        /// <summary>
        /// Снятие локальной блокировки.
        /// </summary>
        public void ClearServerBlock()
        {
            this.ResetServerLock();
            this.NotifyBlockOperationCompleted();
        }

        /// <summary>
        /// Снятие блокировки сервера для конвертации.
        /// </summary>
        public void ClearServerBlockForConvertation()
        {
            // Unlike the enabling counterpart, this sends a FreeLock notification, because it
            // delegates to ClearServerBlock.
            this.ClearServerBlock();
        }

        /// <summary>
        /// Метод вычленяющий данные о состоянии блокировок системы
        ///  и при надобности ставящий как серверную блокировку, так и блокировку БД.
        /// </summary>
        /// <param name="blockMessage">Текст, отображаемый пользователю при неудачной попытке установить запрошенную блокировку.</param>
        /// <param name="sessionId">Идентификатор сессии, которая попыталась выполнить блокировку.</param>
        /// <param name="requestId">Идентификатор запроса, в рамках которого попытались выполнить блокировку.</param>
        /// <param name="lockState">Состояние блокировки.</param>
        /// <param name="shouldNotifyClient">Признак того, что надо обязательно уведомить клиента по его запросу о том, что блокировка не установлена.</param>
        /// <param name="timeOut">Заданный таймаут неудачной попытки установления блокировки.</param>
        /// <returns>Признак того, что блокировки установлены.</returns>
        public bool EnableComplexBlock(
            string blockMessage, 
            Guid sessionId, 
            Guid requestId, 
            InternalLockState lockState = InternalLockState.NccModifyData, 
            bool shouldNotifyClient = true, 
            int timeOut = 60000)
        {
            // The database lock is taken first; if it fails, nothing has been acquired and nothing
            // needs undoing.
            if (!this.serverLockWrapper.TrySetDbLock(lockState))
            {
                NotifyBlockFailed(blockMessage, sessionId, requestId, shouldNotifyClient);
                return false;
            }

            // If the server lock cannot be obtained within the timeout, the database lock already
            // taken is released so that no half-set lock is left.
            if (!this.serverLockWrapper.TrySetServerLock(timeOut))
            {
                this.ClearDbBlock();
                NotifyBlockFailed(blockMessage, sessionId, requestId, shouldNotifyClient);
                return false;
            }

            // Clients are told about the block only after both locks are held.
            NotifyBlockStarted(sessionId, requestId);
            return true;
        }

        /// <summary>
        /// Установка блокировки БД.
        /// </summary>
        /// <param name="blockMessage">Текст, отображаемый пользователю при неудачной попытке установить запрошенную блокировку.</param>
        /// <param name="sessionId">Идентификатор сессии, которая попыталась выполнить блокировку.</param>
        /// <param name="requestId">Идентификатор запроса, в рамках которого попытались выполнить блокировку.</param>
        /// <param name="lockState">Состояние блокировки.</param>
        /// <param name="shouldNotifyClient">Признак того, что надо обязательно уведомить клиента по его запросу о том, что блокировка не установлена.</param>
        /// <param name="timeOut">Заданный таймаут неудачной попытки установления блокировки.</param>
        /// <returns>Признак того, что блокировки установлены.</returns>
        public bool EnableDbBlock(
            string blockMessage, 
            Guid sessionId, 
            Guid requestId, 
            InternalLockState lockState = InternalLockState.NccModifyData, 
            bool shouldNotifyClient = true, 
            int timeOut = 60000)
        {
            // Only the database lock is set, and clients receive no block-started event on
            // success.
            if (!this.serverLockWrapper.TrySetDbLock(lockState))
            {
                NotifyBlockFailed(blockMessage, sessionId, requestId, shouldNotifyClient);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Установка серверной блокировки.
        /// </summary>
        /// <param name="blockMessage">Текст, отображаемый пользователю при неудачной попытке установить запрошенную блокировку.</param>
        /// <param name="sessionId">Идентификатор сессии, которая попыталась выполнить блокировку.</param>
        /// <param name="requestId">Идентификатор запроса, в рамках которого попытались выполнить блокировку.</param>
        /// <param name="shouldNotifyClient">Признак того, что надо обязательно уведомить клиента по его запросу о том, что блокировка не установлена.</param>
        /// <param name="timeOut">Заданный таймаут неудачной попытки установления блокировки.</param>
        /// <returns>Признак того, что блокировки установлены.</returns>
        public bool EnableServerBlock(
            string blockMessage, 
            Guid sessionId, 
            Guid requestId, 
            bool shouldNotifyClient = true, 
            int timeOut = 60000)
        {
            if (!this.serverLockWrapper.TrySetServerLock(timeOut))
            {
                NotifyBlockFailed(blockMessage, sessionId, requestId, shouldNotifyClient);
                return false;
            }
            
            NotifyBlockStarted(sessionId, requestId);
            return true;
        }

        /// <summary>
        /// Установка серверной блокировки для конвертации.
        /// </summary>
        /// <param name="blockMessage">Текст, отображаемый пользователю при неудачной попытке установить запрошенную блокировку.</param>
        /// <param name="sessionId">Идентификатор сессии, которая попыталась выполнить блокировку.</param>
        /// <param name="requestId">Идентификатор запроса, в рамках которого попытались выполнить блокировку.</param>
        /// <param name="shouldNotifyClient">Признак того, что надо обязательно уведомить клиента по его запросу о том, что блокировка не установлена.</param>
        /// <param name="timeOut">Заданный таймаут неудачной попытки установления блокировки.</param>
        /// <returns>Признак того, что блокировки установлены.</returns>
        public bool EnableServerBlockForConvertation(
            string blockMessage, 
            Guid sessionId, 
            Guid requestId, 
            bool shouldNotifyClient = true, 
            int timeOut = 60000)
        {
            // Unlike EnableServerBlock, success sends no block notification; conversion progress
            // goes through its own notifier.
            if (!this.serverLockWrapper.TrySetServerLock(timeOut))
            {
                NotifyBlockFailed(blockMessage, sessionId, requestId, shouldNotifyClient);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Завершение конвертации.
        /// </summary>
        public void NotifyAboutConvertationCompleted()
        {
            // Caches are reloaded before completion is reported, so clients reacting to the event
            // see converted data.
            this.RefreshLicenseContainer();
            this.RefreshNetworkContainer();

            // Null when conversion start was never signalled in this service instance; the caches
            // are still refreshed.
            if (this.convertationNotifier != null)
            {
                this.convertationNotifier.NotifyAboutOperationCompleted(true);
            }
        }

        /// <summary>
        /// Начало конвертации.
        /// </summary>
        /// <param name="sessionId">Id сессии пользователя инициировавшего конвертацию.</param>
        public void NotifyAboutConvertationStarted(Guid sessionId)
        {
            // Guid.Empty is passed as the request id because the conversion is not bound to one
            // client request. With a single instance and concurrent calls, a newer start replaces
            // the notifier that completion will use.
            this.convertationNotifier = new OperationProgressNotifier(
                SingletonEventPublisher.Instance, 
                ServiceLocator.Current.Resolve<IEventsCache>(), 
                sessionId, 
                Guid.Empty, 
                LongRunningOperationType.Convertation);

            this.convertationNotifier.NotifyAboutOperationStarted(1);
        }

        /// <summary>
        /// Сброс состояния блокировки.
        /// </summary>
        public void ResetDbLockState()
        {
            var currentState = this.serverLockWrapper.ReadCurrentState();
            // A database lock in the BlockAll or BlockBoth state is refused as an error instead of
            // being reset.
            if (new[] { InternalLockState.Backuping, InternalLockState.Restoring }.Contains(currentState.Item1))
            {
                string message = string.Format(Resources.ProgressOperation, EnumHelper.GetResourceDescription(currentState.Item1));

                var exc = new BusinessRuleException(message);
                WinNccLogger.WriteError(exc, "Reset Db Lock State");
                throw exc;
            }

            // Any other non-free state is logged as a warning and then cleared; FreeLock is left
            // untouched.
            if (currentState.Item1 != InternalLockState.None)
            {
                WinNccLogger.WriteWarning(string.Format(Resources.ResetDbLockStateOperationDescription, EnumHelper.GetResourceDescription(currentState.Item1)), "Reset Db Lock State");

                this.ClearDbBlock();
            }
        }

        /// <summary>
        /// Метод отправляет всем клиентам, которые подразумевают это, ошибку об облокированном сервере.
        /// </summary>
        /// <param name="blockMessage">Текст сообщения.</param>
        /// <param name="sessionId">Идентификатор сессии, которая попыталась выполнить блокировку.</param>
        /// <param name="requestId">Идентификатор запроса, в рамках которого попытались выполнить блокировку.</param>
        /// <param name="shouldNotifyClient">Признак того, что надо обязательно уведомить клиента по его запросу о том, что блокировка не установлена.</param>
        private static void NotifyBlockFailed(string blockMessage, Guid sessionId, Guid requestId, bool shouldNotifyClient)
        {
            // When the caller asks for no notification, a failed lock attempt is silent and is
            // seen only through the false return value.
            if (shouldNotifyClient)
            {
                SingletonEventPublisher.SendErrorMessageToClient(sessionId, requestId, blockMessage, MessageType.Warning);
            }
        }

        /// <summary>
        /// Возвращает строку подключения сохраненную в файлах конфигурации.
        /// </summary>
        /// <returns>Строка подключения</returns>
        private string GetSqlJournalConnection()
        {
            var connectionString = ConfigurationManager.ConnectionStrings["JournalDataContext"].ConnectionString;
            // The configured string is an Entity Framework connection string; only its provider
            // part, the plain ADO.NET connection string, is passed to the lock wrapper.
            var builder = new EntityConnectionStringBuilder(connectionString);
            return builder.ProviderConnectionString;
        }

        /// <summary>
        /// Оповещение об окончании блокировки.
        /// </summary>
        private void NotifyBlockOperationCompleted()
        {
            // Null until a block has started in this instance; clearing before then sends no
            // FreeLock event.
            if (this.blockOperationNotifier != null)
            {
                this.blockOperationNotifier.NotifyAboutBlockOperation(BlockOperationType.Completed);
            }
        }

        /// <summary>
        /// Оповещение о начале блокировки.
        /// </summary>
        /// <param name="sessionId">Id сессии инициирующей блокировку.</param>
        /// <param name="requestId">Идентификатор запроса, в рамках которого была попытка выполнить блокировку.</param>
        private void NotifyBlockStarted(Guid sessionId, Guid requestId)
        {
            // The notifier is replaced on each successful block, so FreeLock is reported against
            // the session and request that set the latest block.
            this.blockOperationNotifier = new BlockOperationNotifier(SingletonEventPublisher.Instance, sessionId, requestId);
            this.blockOperationNotifier.NotifyAboutBlockOperation(BlockOperationType.Started);
        }

        /// <summary>
        /// Обновление хранилища лицензирования.
        /// </summary>
        private void RefreshLicenseContainer()
        {
            var licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
            licenseContainer.Refresh();
        }

        /// <summary>
        /// Перезагружает дерево сетей НЦУ.
        /// </summary>
        private void RefreshNetworkContainer()
        {
            var nccNodeCache = ServiceLocator.Current.Resolve<NccNodeCache>();
            nccNodeCache.Refresh();
        }

        /// <summary>
        /// Метод, который снимает локальную блокировку Wcf.
        /// </summary>
        private void ResetServerLock()
        {
            try
            {
                // Errors are logged and swallowed so that clearing the locks still goes on to
                // notify clients.
                this.serverLockWrapper.ResetServerLock();
            }
            catch (Exception exception)
            {
                WinNccLogger.WriteError(exception, "Infrastructure");
            }
        }
    }
}
