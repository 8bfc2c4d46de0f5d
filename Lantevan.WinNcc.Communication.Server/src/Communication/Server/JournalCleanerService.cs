using System;

using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
    /// <summary>
    /// Cleans the journal at most once per day, in the hour given by hourToRun. The default poll of
    /// 60000 ms checks about 60 times in that hour.
    /// </summary>
    public abstract class JournalCleanerService : MonitoringService
    {
        #region Поля

        /// <summary>
        /// Объект управления настройками
        /// </summary>
        protected ISettingsManager settingsManager;

        /// <summary>
        /// Час суток, в которое запускается задача
        /// </summary>
        private readonly int hourToRun;

        /// <summary>
        /// Флаг разрешения очистки в текущем часу
        /// </summary>
        private bool shouldClean = true;

        /// <summary>
        /// Объект для блокировки метода
        /// </summary>
        private object lockObject = new object();

        #endregion

        #region Конструкторы

        /// <summary>
        /// Создает новый экземпляр класса <see cref="JournalCleanerService"/>.
        /// </summary>
        /// <param name="hourToRun">Час запуска задачи</param>
        /// <param name="pollPeriod">Период опроса</param>
        /// <param name="terminationTimeout">Тайм-аут завершения.</param>
        protected JournalCleanerService(int hourToRun = 0, int pollPeriod = 60000, int terminationTimeout = DefaultTerminationTimeout + 40000)
            : base(pollPeriod, terminationTimeout)
        {
            // The hour is compared with DateTime.Now.Hour, so only values from 0 to 23 can ever
            // match.
            if (hourToRun < 0 || hourToRun > 23)
                throw new ArgumentException("Wrong hour");

            this.hourToRun = hourToRun;
            settingsManager = ServiceLocator.Current.Resolve<ISettingsManager>();
        }

        #endregion

        #region Методы

        protected override void OnMonitoring()
        {
            lock (lockObject)
            {
                DateTime now = DateTime.Now;
                var currentHour = now.Hour;
                // если сейчас не час запуска, то разрешим запускать на
                // следующем проходе
                if (currentHour != hourToRun)
                {
                    // Leaving the target hour re-enables cleaning for the next time that hour
                    // comes round.
                    if (!shouldClean)
                        shouldClean = true;
                    return;
                }

                // Если возможность очистки заблокирована, выходим
                if (!shouldClean)
                    return;

                try
                {
                    // The flag is cleared before Clean runs, so a failing clean is not retried
                    // within the same hour. It is retried the next day.
                    shouldClean = false;

                    Clean();
                }
                catch (Exception exception)
                {
                    WinNccLogger.WriteError(exception, WinNccCategory.Journal);
                }
            }
        }

        /// <summary>
        /// Очистка журнала
        /// </summary>
        protected abstract void Clean();

        #endregion
    }
}
