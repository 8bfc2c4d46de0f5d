namespace Lantevan.WinNcc.Tests.Journals
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Text;
    using Lantevan.WinNcc.Communication.Server;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Interfaces;
    using Lantevan.WinNcc.Contracts.Journal;
    using Lantevan.WinNcc.Contracts.Metadata;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Pipelines;
    using Lantevan.WinNcc.Server;
    using Lantevan.WinNcc.ServerAuthentication;
    using Lantevan.WinNcc.ServerDependencies;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Tests.Directories;
    using Stubs.SqlServer;
    using Unity;
    using Xunit;

    /// <summary>
    /// The journals of 05_journal.sql as the administrator client gets them from DataService, in a container that
    /// ServiceLocatorManager fills as at the server's start (a child of the process-wide one, dropped afterwards).
    /// </summary>
    public sealed class JournalDefinitionsTests : IClassFixture<JournalDefinitionsTests.Server>
    {
        private const string Login = "journaltest-admin";

        private static readonly byte[] Password = Encoding.UTF8.GetBytes("Journal-Test-1");

        private readonly DataService service = new DataService();

        [Fact]
        public void AfterALoginTheJournalOfTheLoginGroupHoldsItsRecord()
        {
            ServiceLocator.Current.Resolve<ISecurityUserProcessor>().CreateSystemUser(Login, (byte[])Password.Clone(), null);
            var session = Guid.NewGuid();
            using (Incoming(session))
            {
                new AuthenficationService().Login(Login, (byte[])Password.Clone());
            }

            ServiceLocator.Current.Resolve<IUserSessionManager>().RemoveUsersSession(session);
            var journal = Assert.Single(service.GetAuditJournals(), j => j.AuditEventGroups.SequenceEqual(new[] { AuditEventGroup.LoginOrLogout }));
            Assert.Equal(11, service.GetAuditJournals().Count());
            // As the client asks: the event types of the journal's groups.
            var request = new JournalRequest(journal.Id, JournalCategory.Audit);
            request.FilterProperties.Add("EventType", new AuditEventTypesMetadata { Value = JournalHelper.GetAuditEventTypes(AuditEventGroup.LoginOrLogout).ToArray() });
            var rows = service.GetJournalData(request).FilteredJournalRows;

            var row = Assert.Single(rows, r => (string)r.Properties["AccountName"].GetValue() == Login);
            Assert.Equal(new object[] { AuditEventType.Login, AuditEventState.Success, Login },
                new[] { row.Properties["EventType"].GetValue(), row.Properties["EventState"].GetValue(), row.Properties["SourceName"].GetValue() });
        }

        [Fact]
        public void EachEnvelopeJournalGivesAnEmptyPageWhileItHasNoRecords()
        {
            var journals = service.GetEnvelopeJournals().ToList();

            Assert.Equal(11, journals.Count);
            foreach (var journal in journals)
            {
                var data = service.GetJournalData(new JournalRequest(journal.Id, JournalCategory.Envelope));
                Assert.Empty(data.FilteredJournalRows);
                Assert.False(data.ExistJournalRows);
            }
        }

        /// <summary>
        /// The operation context of a call that carries the client's session, as AuthenficationService reads it.
        /// </summary>
        private static IDisposable Incoming(Guid session)
        {
            var context = new OperationContext(Fake.Of<IContextChannel>((call, args) => null));
            var message = Message.CreateMessage(MessageVersion.Soap12WSAddressing10, "Login");
            message.Headers.Add(MessageHeader.CreateHeader("SessionId", "lantevan", session));
            // Mono keeps the incoming message of a context in an internal property.
            typeof(OperationContext).GetProperty("IncomingMessage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(context, message);
            return new OperationContextScope(context);
        }

        private static object Exec(string sql, object value = null)
        {
            using (var connection = new SqlConnection(TestDatabase.ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                if (value != null)
                {
                    command.Parameters.AddWithValue("@value", value);
                }

                connection.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// The server's container; afterwards the tests' own again, the user and the rows of its login go, and the
        /// journal's code is put back.
        /// </summary>
        public sealed class Server : IDisposable
        {
            private static readonly PropertyInfo Current = typeof(ServiceLocator).GetProperty("Current");

            private readonly IUnityContainer container = ServiceLocator.Current;

            private readonly byte[] journalSign = (byte[])Exec("select sign from journal.currentrecordcount order by id limit 1");

            public Server()
            {
                Remove();
                TestDatabase.InitializeSessions();
                Current.SetValue(null, container.CreateChildContainer());
                // As WinNccServerController: its state service (here answering nothing), then the server's dependencies
                // from both connection strings in the Entity Framework form of its configuration.
                ServiceLocator.Current.RegisterInstance(Fake.Of<IServerStateService>((call, args) => null));
                ServiceLocatorManager.Initialize(new ConnectionBuilder(TestDatabase.ConnectionString).EntityConnectionString, TestDatabase.Setting("JournalDataContext"));
            }

            public void Dispose()
            {
                Current.SetValue(null, container);
                // The session factory with the tests' listener again (the server's listens to the server's container).
                TestDatabase.InitializeSessions();
                Remove();
                Exec("update journal.currentrecordcount set sign = @value", journalSign);
            }

            private static void Remove()
            {
                Exec("delete from aux.systemuser where login = @value", Login);
                Exec("delete from journal.actionrecord where accountname = @value or sourcename = @value", Login);
            }
        }
    }
}
