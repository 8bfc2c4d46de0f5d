namespace Lantevan.WinNcc.Tests.Journals
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Journals;
    using Lantevan.WinNcc.Edm.Repositories;
    using Lantevan.WinNcc.Envelopes;
    using Lantevan.WinNcc.Journals;
    using Lantevan.WinNcc.Journals.AuditLogging;
    using Lantevan.WinNcc.ServerAuthentication;
    using Xunit;

    /// <summary>
    /// Envelope and audit journaling against repository fakes; the journal fake records every call
    /// in the order made.
    /// </summary>
    public class JournalsTests
    {
        /// <summary>
        /// Every call to the journal fake, in order. The tests read the Add arguments and count the
        /// Save calls.
        /// </summary>
        private readonly List<IMethodCallMessage> calls = new List<IMethodCallMessage>();

        [Fact]
        public void EnvelopeIsJournaledWithItsContentAndOneEventPerRecipient()
        {
            var recordType = EnvelopeRecordType.CreateEnvelopeRecordType((int)EnvelopeType.DirectoriesKeysInformation, "Keys", string.Empty);
            var journal = Journal(call => call.MethodName == "GetEnvelopeRecordType" ? recordType : null);
            // The two recipients must give two events, one per recipient, each named by its
            // transport name.
            var envelope = new EnvelopeInformation("0001a2b3.env", new[] { Recipient("000100020003", "t1"), Recipient("00010004000A", "t2") });

            new EnvelopeLogger(journal, Fake<IEntityRepository>.Create(call => null)).CreateEnvelopeRecord(
                envelope, EnvelopeType.DirectoriesKeysInformation, EnvelopeEventStatus.Sent,
                new[] { new FileContainer("keys.dat", new MemoryStream(new byte[] { 1, 2, 3 })) }, new Dictionary<string, object>());

            // Add is expected in this order: the record, its content, then the events.
            var added = calls.Where(c => c.MethodName == "Add").Select(c => c.Args[0]).ToList();
            var record = Assert.IsType<EnvelopeRecord>(added[0]);
            Assert.Equal(new object[] { "0001a2b3.env", recordType }, new object[] { record.EnvelopeName, record.EnvelopeRecordType });
            var content = Assert.IsType<EnvelopeRecordContent>(added[1]);
            Assert.Equal(new byte[] { 1, 2, 3 }, content.Content);
            Assert.Same(record, content.EnvelopeRecord);
            // Skip(2) assumes exactly one content was added, because one file was passed.
            var events = added.Skip(2).Cast<EnvelopeRecordEvent>().ToList();
            Assert.Equal(new[] { "t1", "t2" }, events.Select(e => e.TransportName));
            Assert.All(events, e => Assert.Equal(EnvelopeEventStatus.Sent, e.EnvelopeEventStatus));
            // A recipient the main database does not know is journaled from its address: network, coordinator, node.
            var node = events[1].networkNodeRecord;
            // "00010004000A" read as 0001, 0004 and 000A gives network 1, coordinator 4 and node
            // 10.
            Assert.Equal(new[] { 1, 4, 10 }, new[] { node.NetworkNumber, node.CoordinatorNumber, node.NumberOnCoordinator });
            // The record, the content and all events go out in a single Save.
            Assert.Single(calls, c => c.MethodName == "Save");
        }

        /// <summary>
        /// Both cases use the short address "0001". In "existing", the repository also returns a
        /// record with the same envelope name. Neither case may reach Save.
        /// </summary>
        [Theory]
        [InlineData("existing")]
        [InlineData("bad address")]
        public void EnvelopeAlreadyJournaledOrUnreadableIsNotSaved(string fault)
        {
            var recordType = EnvelopeRecordType.CreateEnvelopeRecordType(1, "Keys", string.Empty);
            var existing = new EnvelopeRecord(recordType, "0001a2b3.env");
            var journal = Journal(call => call.MethodName == "GetEnvelopeRecordType" ? recordType
                : call.MethodName == "GetEnvelopeRecord" && fault == "existing" ? existing : null);
            var envelope = new EnvelopeInformation("0001a2b3.env", new[] { Recipient("0001", "t1") });

            new EnvelopeLogger(journal, Fake<IEntityRepository>.Create(call => null)).CreateEnvelopeRecord(
                envelope, EnvelopeType.DirectoriesKeysInformation, EnvelopeEventStatus.Sent, null, null);

            // Only Save is checked; Add calls are allowed.
            Assert.DoesNotContain(calls, c => c.MethodName == "Save");
        }

        /// <summary>
        /// GetEnvelopeRecord returns null, so no request record exists for "0001a2b3.env". The
        /// receipt's event must point at the receipt's own record.
        /// </summary>
        [Fact]
        public void ReceiptForARequestTheJournalDoesNotHoldIsJournaledOnItsOwnRecord()
        {
            var recordType = EnvelopeRecordType.CreateEnvelopeRecordType((int)EnvelopeType.Receipt, "Receipt", string.Empty);
            var journal = Journal(call => call.MethodName == "GetEnvelopeRecordType" ? recordType : null);
            var envelope = new EnvelopeInformation("0001a2b4.env", new[] { Recipient("000100020003", "0001a2b3.env") });

            new EnvelopeLogger(journal, Fake<IEntityRepository>.Create(call => null)).CreateEnvelopeRecord(
                envelope, EnvelopeType.Receipt, EnvelopeEventStatus.Delivered, null, new Dictionary<string, object>(), "0001a2b3.env");

            var added = calls.Where(c => c.MethodName == "Add").Select(c => c.Args[0]).ToList();
            var record = Assert.IsType<EnvelopeRecord>(added[0]);
            // After the record, exactly one event is added, and its request record is that same
            // record.
            Assert.Same(record, Assert.IsType<EnvelopeRecordEvent>(Assert.Single(added.Skip(1))).RequestEnvelopeRecord);
            Assert.Single(calls, c => c.MethodName == "Save");
        }

        /// <summary>
        /// KcaModifyData maps to AuditEventType.None, and no record may be created for it.
        /// </summary>
        [Theory]
        [InlineData(BlockOperationType.BackupingStarted, AuditEventType.BackupBegin, AuditEventState.Start)]
        [InlineData(BlockOperationType.RestoringCompleted, AuditEventType.RectoreEnd, AuditEventState.Success)]
        [InlineData(BlockOperationType.KcaModifyData, AuditEventType.None, AuditEventState.Success)]
        public void BackupAndRestoreBlocksAreJournaledAsSystemEventsOfTheOwnNetwork(BlockOperationType block, AuditEventType expected, AuditEventState state)
        {
            var time = new DateTime(2024, 5, 6, 7, 8, 9);

            new AuditEventsLogger(new UserSessionManager(), Journal(call => null)).CreateRecord(block, time);

            var records = calls.Where(c => c.MethodName == "CreateActionRecord").ToList();
            if (expected == AuditEventType.None)
            {
                Assert.Empty(records);
                return;
            }

            // The first seven arguments are the account, the object name, the address (null here),
            // the domain, the event type, the state and the time passed in.
            Assert.Equal(
                new object[] { AuditEventsLoggerConsts.SystemEventName, AuditEventsLoggerConsts.OwnNetworkDescription, null, DomainModel.Network, expected, state, time },
                Assert.Single(records).Args.Take(7).ToArray());
        }

        /// <summary>
        /// A record is signed with the session's user name, but a BackupBegin record is signed with
        /// the object name it was given.
        /// </summary>
        [Fact]
        public void RecordIsSignedByTheSessionUserButABackupRecordByItsSource()
        {
            var sessions = new UserSessionManager();
            var session = Guid.NewGuid();
            sessions.TryAddUserSession("admin", session);
            var logger = new AuditEventsLogger(sessions, Journal(call => null));

            logger.CreateRecord(session, "Координатор 1", "00010002", DomainModel.Coordinator, AuditEventType.NetworkNodeNameChange);
            logger.CreateRecord(session, "Резервное копирование", null, DomainModel.Network, AuditEventType.BackupBegin, AuditEventState.Fault);

            var accounts = calls.Where(c => c.MethodName == "CreateActionRecord").Select(c => c.Args[0]);
            // The second record's account is the object name, not "admin".
            Assert.Equal(new[] { "admin", "Резервное копирование" }, accounts);
        }

        private static EnvelopePrivateHeader Recipient(string address, string transportName)
        {
            return new EnvelopePrivateHeader { NetworkAdress = address, TransportEnvelopeName = transportName };
        }

        /// <summary>
        /// Wraps the answer so every call is logged in calls before it is answered.
        /// </summary>
        private IJournalRepository Journal(Func<IMethodCallMessage, object> answer)
        {
            return Fake<IJournalRepository>.Create(call =>
            {
                calls.Add(call);
                return answer(call);
            });
        }

        /// <summary>
        /// A transparent proxy of interface T. Each call is passed to the answer, and its result
        /// becomes the return value.
        /// </summary>
        private sealed class Fake<T> : RealProxy
        {
            private readonly Func<IMethodCallMessage, object> answer;

            private Fake(Func<IMethodCallMessage, object> answer)
                : base(typeof(T))
            {
                this.answer = answer;
            }

            public static T Create(Func<IMethodCallMessage, object> answer)
            {
                return (T)new Fake<T>(answer).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // The proxy returns no out arguments. The answer must give a value of the member's
                // return type, or null for void members.
                return new ReturnMessage(answer(call), null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
