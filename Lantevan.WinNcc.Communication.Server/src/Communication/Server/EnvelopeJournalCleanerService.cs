using System;

using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.ServiceLocation;

using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
    /// <summary>
    /// Реализует функционал службы, выполняющей чистку журнала конвертов.
    /// Удаляет записи, срок хранения которых истек.
    /// </summary>
    public class EnvelopeJournalCleanerService : JournalCleanerService
    {
        /// <summary>
        /// Hour 0 with a 60000 ms poll: cleaning runs once a day, in the hour starting at midnight.
        /// </summary>
        public EnvelopeJournalCleanerService()
            : base(0, 60000, 50000)
        {
        }

        /// <summary>
        /// Очистить журнал конвертов.
        /// </summary>
        protected override void Clean()
        {
            var journalSettings = settingsManager
                .LoadSettings(SettingsType.Journal) as JournalOptionsSection;

            if (journalSettings == null)
            {
                WinNccLogger.WriteError("Не найдены настройки для журналов.", "Infrastructure");
                return;
            }

            // The block is taken before the try, so ClearServerBlock in finally runs only after a
            // block was granted.
            EnableServerBlock();
            try
            {
                using (IJournalRepository repository = ServiceLocator.Current.Resolve<IJournalRepository>())
                {
                    // The cutoff drops the time of day; with 30 storage days it is midnight 30
                    // days before today.
                    repository.ClearEnvelopeJournal(DateTime.Now.Date.AddDays(-journalSettings.CountDaysStorageForEnvelopes));
                }
            }
            finally
            {
                ServerStateService.ClearServerBlock();
            }
        }

        /// <summary>
        /// Заблокировать на клиентах все операции связанные с доступом к базе.
        /// </summary>
        private void EnableServerBlock()
        {
            // Calls again until the block is granted; Clean does not proceed without it.
            while (!ServerStateService.EnableServerBlock(Properties.Resources.WaitingTimeoutForOperationOfClearingEnvelopeJournalsExceed, Guid.Empty, Guid.Empty, false, 300000))
            {
            }
        }
    }
}
