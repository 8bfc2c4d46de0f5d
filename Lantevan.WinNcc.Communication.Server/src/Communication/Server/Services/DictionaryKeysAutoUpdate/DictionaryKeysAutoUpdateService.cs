using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.DictionaryAutoUpdate;
using Lantevan.WinNcc.ServerAuthentication;
using Lantevan.WinNcc.ServiceLocation;

using Unity;

namespace Lantevan.WinNcc.Communication.Server.Services.DictionaryKeysAutoUpdate
{
    /// <summary>
    /// Служба автоматического создания и рассылки справочников и ключей узлам собственной сети.
    /// </summary>
    public sealed class DictionaryKeysAutoUpdateService : IDisposable
    {
        #region Константы

        /// <summary>
        /// Период проверки наличия узлов, которым требуются справочники, мс.
        /// </summary>
        private const int PollPeriod = 60000;

        #endregion

        #region Поля

        private readonly object syncObject = new object();
        private readonly object updateSyncObject = new object();
        private DictionaryKeysAutoUpdateServiceSettings settings;
        private DictionaryCreator creator;
        private DictionarySender sender;
        private Timer timer;

        #endregion

        #region Методы

        /// <summary>
        /// Запустить службу.
        /// </summary>
        /// <param name="settings">Настройки автоматического обновления.</param>
        /// <param name="creator">Объект создания справочников.</param>
        /// <param name="sender">Объект рассылки справочников и ключей.</param>
        public void Start(DictionaryKeysAutoUpdateServiceSettings settings, DictionaryCreator creator, DictionarySender sender)
        {
            lock (syncObject)
            {
                // A second Start while the timer exists is ignored, along with its arguments.
                if (timer != null)
                {
                    return;
                }

                // Stored before the Off check. Because the timer stays null in Off mode, a later
                // Start is not ignored and replaces these values.
                this.settings = settings;
                this.creator = creator;
                this.sender = sender;

                if (settings.AutoUpdateMode == AutoUpdateMode.Off)
                {
                    WinNccLogger.WriteInformation("Автоматическое обновление справочников и ключей выключено.", WinNccCategory.Dictionary);
                    return;
                }

                // The first pass comes after one PollPeriod (60 s), then one every 60 s. Callbacks
                // run on the thread pool and may overlap, which Update guards against.
                timer = new Timer(state => this.Update(), null, PollPeriod, PollPeriod);
            }
        }

        /// <summary>
        /// Остановить службу.
        /// </summary>
        public void Stop()
        {
            lock (syncObject)
            {
                if (timer != null)
                {
                    // Disposing the timer does not wait for a callback that is already running.
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        public void Dispose()
        {
            this.Stop();
        }

        /// <summary>
        /// Создать справочники узлам, которым они требуются, и разослать им справочники и ключи.
        /// </summary>
        public void Update()
        {
            // Проходы не накладываются: пока идет предыдущий, следующий пропускается.
            if (!Monitor.TryEnter(updateSyncObject))
            {
                return;
            }

            try
            {
                // Not covered by the inner catch. An exception here leaves Update after the outer
                // finally releases the lock.
                var nodeIds = creator.GetNodeIds(settings.AutoUpdateMode);
                if (!nodeIds.Any())
                {
                    return;
                }

                var serverStateService = ServiceLocator.Current.Resolve<IServerStateService>();
                // If the block cannot be taken, this pass does nothing and the next tick tries
                // again.
                if (!serverStateService.EnableComplexBlock(
                        Resources.OperationTimeoutExceedOperationWillBeCanceled,
                        UserSessionManager.AutoUpdateDictionariesSession,
                        Guid.Empty,
                        InternalLockState.DictionaryCreation,
                        false))
                {
                    return;
                }

                // Stays null when nothing was created or when creation threw.
                Task sending = null;
                try
                {
                    var createdIds = creator.CreateDictionaries(nodeIds, settings.DictionaryCreationTimeout);
                    if (createdIds.Any())
                    {
                        sending = sender.SendDictionaries(createdIds);
                        // Wait only stops waiting; the send keeps running past the timeout. A
                        // faulted send makes Wait throw, and the catch below logs it.
                        if (!sending.Wait(settings.SendDictionariesTimeout))
                        {
                            WinNccLogger.WriteWarning("Рассылка справочников и ключей не завершилась за отведенное время.", WinNccCategory.Dictionary);
                        }
                    }
                }
                catch (Exception exception)
                {
                    WinNccLogger.WriteError(exception, WinNccCategory.Dictionary);
                }
                finally
                {
                    // Блокировка снимается только после окончания рассылки.
                    if (sending == null || sending.IsCompleted)
                    {
                        serverStateService.ClearComplexBlock();
                    }
                    else
                    {
                        // The block is cleared when the send ends. That may be after Update has
                        // returned and released its lock, so the next pass can find the block
                        // still held.
                        sending.ContinueWith(task => serverStateService.ClearComplexBlock());
                    }
                }
            }
            finally
            {
                Monitor.Exit(updateSyncObject);
            }
        }

        #endregion
    }
}
