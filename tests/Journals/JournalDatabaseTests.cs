namespace Lantevan.WinNcc.Tests.Journals
{
    using System;
    using System.Configuration;
    using System.Linq;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Journal;
    using Lantevan.WinNcc.Edm.Helpers;
    using Lantevan.WinNcc.Edm.Journals;
    using Lantevan.WinNcc.Edm.Repositories;
    using Xunit;

    /// <summary>
    /// The action journal in the database of tests/App.config (Lantevan.WinNcc.Hosting/DB/Sql/create-database.sh), through
    /// the journal's EF model; each test removes what it wrote and puts the journal's code back.
    /// </summary>
    public class JournalDatabaseTests
    {
        /// <summary>
        /// A fixed time in the past; the cleaning test measures the record's age from it.
        /// </summary>
        private static readonly DateTime Time = new DateTime(2001, 2, 3, 4, 5, 6);

        [Fact]
        public void ActionRecordIsWrittenReadBackAndCountedInTheJournalCode()
        {
            var context = Context();
            using (var journal = new JournalRepository(context))
            {
                // The journal's code before the write; the finally block puts it back.
                byte[] code = journal.GetTotalRecordCount().Sign;
                ActionRecord record = Write(journal);
                try
                {
                    // A second context reads from the database rather than from the first
                    // context's loaded entities.
                    using (var other = new JournalRepository(Context()))
                    {
                        ActionRecord read = other.GetAllActionRecords().Single(r => r.Id == record.Id);
                        Assert.Equal(new object[] { "admin", "Node 1", Time, AuditEventType.CoordinatorAddition, AuditEventState.Success },
                            new object[] { read.AccountName, read.SourceName, read.EventTime, read.AuditEventType, read.AuditEventState });
                        Assert.True(read.CheckSign());
                        Participant participant = Assert.Single(other.GetParticipants(record.Id));
                        Assert.Equal("User 1", participant.Name);
                        Assert.True(participant.CheckSign());
                        // The journal's code moved on with the record and agrees with the codes of all records and
                        // participants as the database lists them.
                        Assert.NotEqual(code, other.GetTotalRecordCount().Sign);
                        Assert.Contains(record.Sign, other.GetAllActionRecordsImitos());
                        Assert.True(new JournalImitoHelper(other).CheckAndCorrectInvalidRecords());
                    }
                }
                finally
                {
                    // The participants are copied to a list first, because deleting them changes
                    // the record's collection. They are deleted before their record.
                    foreach (Participant participant in record.Participant.ToList())
                    {
                        journal.Delete(participant);
                    }

                    journal.Delete(record);
                    journal.Save();
                    context.UpdateCurrentRecordCount(code);
                }

                // The journal has its code row already, so none is made; the code is back where it was.
                context.CreateCurrentRecordCount(new byte[8]);
                CurrentRecordCount count = Assert.Single(context.CurrentRecordCount.ToList());
                // Reloads the row that the context already holds, so the check sees the database's
                // value.
                journal.Refresh(new[] { count });
                Assert.Equal(code, count.Sign);
            }
        }

        [Fact]
        public void CleaningTheAuditJournalRemovesOnlyRecordsOlderThanTheDaysKept()
        {
            var context = Context();
            using (var journal = new JournalRepository(context))
            {
                byte[] code = journal.GetTotalRecordCount().Sign;
                int id = Write(journal).Id;
                // Whole days since Time. At an age of 8000 days, keeping 8001 days leaves the
                // record and keeping 7999 removes it.
                int days = (DateTime.Now - Time).Days;
                try
                {
                    journal.CleanAuditLogs(days + 1);
                    Assert.Contains(journal.GetAllActionRecords(), r => r.Id == id);

                    journal.CleanAuditLogs(days - 1);
                    using (var other = new JournalRepository(Context()))
                    {
                        Assert.DoesNotContain(other.GetAllActionRecords(), r => r.Id == id);
                        Assert.DoesNotContain(context.GetRecordsAndParticipantsSigns(), s => s.EventId == id);
                    }
                }
                finally
                {
                    // Runs even when an assert fails. It also clears any other record older than
                    // the same limit.
                    context.ClearActionRecords(days - 1);
                    context.UpdateCurrentRecordCount(code);
                }
            }
        }

        private static JournalDataContext Context()
        {
            return new JournalDataContext(TestDatabase.Setting("JournalDataContext"));
        }

        private static ActionRecord Write(JournalRepository journal)
        {
            ActionRecord record = journal.CreateActionRecord("admin", "Node 1", "000100020003", DomainModel.Coordinator,
                AuditEventType.CoordinatorAddition, AuditEventState.Success, Time,
                new[] { new ParticipantAuditData("User 1", "7", 1, DomainModel.User) });
            Assert.NotEqual(0, record.Id);
            return record;
        }
    }
}
