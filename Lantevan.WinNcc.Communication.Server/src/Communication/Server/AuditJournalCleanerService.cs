/*
 * Checks the audit journal's integrity and cleans old audit records while client database access
 * is blocked. Clean loads the journal settings and takes the server block. It then validates and
 * corrects records through JournalImitoHelper, and raises an integrity event with audit records
 * when that check fails. After that it cleans audit logs by the configured storage days and
 * recomputes the journal's total imito. Every audit record goes through one repository and is
 * persisted by its Save calls, and the finally always releases the server block.
 */
using System;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.Helpers;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;

using Unity;

namespace Lantevan.WinNcc.Communication.Server
{    
    /// <summary>
    /// Реализует функционал службы, выполняющей чистку журнала аудита.
    /// Проверяет целостность журнала и выполняет его чистку.
    /// </summary>
    public class AuditJournalCleanerService : JournalCleanerService
    {
        public AuditJournalCleanerService()
            : base(0, 60000, 50000)
        {
        }

        /// <summary>
        /// Очистить журналы.
        /// </summary>
        protected override void Clean()
        {
            var journalSettings = settingsManager
                .LoadSettings(SettingsType.Journal) as JournalOptionsSection;

            // Returns before the server block is taken, so this path needs no ClearServerBlock,
            // and nothing is cleaned until the journal settings exist.
            if (journalSettings == null)
            {
                WinNccLogger.WriteError("Не найдены настройки для журналов.", "Infrastructure");
                return;
            }

            // Taken outside the try because EnableServerBlock returns only once the block is
            // granted; the finally then releases it on every later path, even if resolving the
            // repository throws.
            EnableServerBlock();
            try
            {
                using (IJournalRepository repository = ServiceLocator.Current.Resolve<IJournalRepository>())
                {
                    try
                    {
                        var imitoHelper = new JournalImitoHelper(repository);
                        // A false result means invalid records were found. The event is published
                        // with empty ids, and a failed IntegrityMonitor record is written followed
                        // by a successful IntegrityRestore record.
                        if (!imitoHelper.CheckAndCorrectInvalidRecords())
                        {
                            var events = new[]
                            {
                                new InformationData
                                {
                                    Message = Properties.Resources.DetectedUnauthorizedChangingOfJournalsSecurityEvents,
                                    MessageType = MessageType.AuditIntegrityError
                                }
                            };
                            SingletonEventPublisher.Instance.RaiseEvents(Guid.Empty, Guid.Empty, events);

                            LogAuditJournalManagementEvent(AuditEventType.IntegrityMonitor, repository, AuditEventState.Fault);
                            LogAuditJournalManagementEvent(AuditEventType.IntegrityRestore, repository, AuditEventState.Success);

                            WinNccLogger.WriteInformation(Properties.Resources.DetectedUnauthorizedChangingOfJournalsSecurityEvents, "Journal");
                        }
                        else
                        {
                            LogAuditJournalManagementEvent(AuditEventType.IntegrityMonitor, repository, AuditEventState.Success);
                        }

                        // Persists the integrity audit records before cleaning starts, so they are
                        // already saved if CleanAuditLogs throws.
                        repository.Save();

                        repository.CleanAuditLogs(journalSettings.CountDaysStorageForAudit);
                        // Runs after the cleanup and before the second Save, so the recalculation
                        // sees the journal as it stands after deletion.
                        RecalculateTotalImito(repository);

                        repository.Save();

                        LogAuditJournalManagementEvent(AuditEventType.AuditJournalClean, repository, AuditEventState.Success);
                    }
                    catch (Exception exception)
                    {
                        // Any failure here is logged and recorded as a failed AuditJournalClean;
                        // the exception does not leave Clean, and the finally still releases the
                        // block.
                        WinNccLogger.WriteError(exception, "AuditLogging");
                        LogAuditJournalManagementEvent(AuditEventType.AuditJournalClean, repository, AuditEventState.Fault);
                    }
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
            // Retries at once, with no pause, until the block is granted; Clean cannot continue
            // while the block is refused.
            while (!ServerStateService.EnableServerBlock(Properties.Resources.WaitingTimeoutForOperationOfClearingJournalsExceed, Guid.Empty, Guid.Empty, false, 300000))
            {
            }
        }

        /// <summary>
        /// Пересчитать общую имитовставку журнала.
        /// </summary>
        private void RecalculateTotalImito(IJournalRepository repository)
        {
            // Works through the caller's repository, and Clean calls Save right after this method
            // returns.
            var imitoHelper = new JournalImitoHelper(repository);
            imitoHelper.RecalculateTotalImito();
        }

        /// <summary>
        /// Записать в журнал аудита событие управления журналом.
        /// </summary>
        private void LogAuditJournalManagementEvent(AuditEventType auditEventType, IJournalRepository repository, AuditEventState eventState = AuditEventState.Success)
        {
            // Adds a system-level record with no domain model, timestamped in local time. It does
            // not save, so the record relies on a later repository.Save.
            repository.CreateActionRecord(
                AuditEventsLoggerConsts.SystemEventName,
                AuditEventsLoggerConsts.OwnNetworkDescription,
                null,
                DomainModel.None,
                auditEventType,
                eventState,
                DateTime.Now,
                null);
        }
    }
}
