/*
 * Journal data context: it adds journal object sets and stored operations to the object context
 * operations and is disposable.
 */
namespace Lantevan.WinNcc.Edm
{
    using System;
    using System.Data.Entity.Core.Objects;

    using Lantevan.WinNcc.Edm.Journals;

    /// <summary>
    /// Контекст данных журналов.
    /// </summary>
    public interface IJournalDataContext : IObjectContext, IDisposable
    {
        ObjectSet<ActionJournal> ActionJournal { get; }

        ObjectSet<ActionRecord> ActionRecord { get; }

        ObjectSet<CurrentRecordCount> CurrentRecordCount { get; }

        /// <summary>
        /// The day count is nullable and the call returns an integer.
        /// </summary>
        int ClearActionRecords(int? countDays);

        /// <summary>
        /// Creation and update both take a signature as a byte array.
        /// </summary>
        int CreateCurrentRecordCount(byte[] sign);

        ObjectResult<AuditSignInfo> GetRecordsAndParticipantsSigns();

        int UpdateCurrentRecordCount(byte[] sign);
    }
}
