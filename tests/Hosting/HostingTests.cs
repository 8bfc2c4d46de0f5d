namespace Lantevan.WinNcc.Tests.Hosting
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Text;
    using System.Threading;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Interfaces;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Hosting;
    using Lantevan.WinNcc.ServerAuthentication;
    using Lantevan.WinNcc.ServiceLocation;
    using Stubs.SqlServer;
    using Unity;
    using Xunit;

    /// <summary>
    /// The server started by its WinNccServerController (in an application domain of its own, as in its own process:
    /// its start fills the process-wide service locator) and called over net.tcp on loopback with the bindings that
    /// its ServiceConfigurator builds, at the addresses of the configuration.
    /// </summary>
    public sealed class HostingTests : IClassFixture<HostingTests.Running>
    {
        /// <summary>
        /// All logins share the "hostingtest-" prefix, which the fixture's clean-up deletes by
        /// pattern.
        /// </summary>
        private const string Admin = "hostingtest-admin", User = "hostingtest-user", FirstUser = "hostingtest-first";

        /// <summary>
        /// Every call gets its own copy of these bytes, so nothing a call does to its array reaches
        /// later calls or tests.
        /// </summary>
        private static readonly byte[] Password = Encoding.UTF8.GetBytes("Hosting-Test-1");

        private readonly Running running;

        private readonly Server server;

        /// <summary>
        /// xUnit hands the same fixture, and so the same running server and channels, to every test
        /// of the class.
        /// </summary>
        public HostingTests(Running running)
        {
            this.running = running;
            server = running.Server;
        }

        [Fact]
        public void SystemUserCreatedInASessionLogsInAndIsServedInItsSession()
        {
            server.CreateFirstUser(Admin, Password);
            var adminSession = Guid.NewGuid();
            // A login carries an empty server session and returns the server's session, which
            // later calls send.
            var serverSession = Call<IAuthenficationService, Guid>("AuthenficationService_tcp", adminSession, Guid.Empty, s => s.Login(Admin, (byte[])Password.Clone()));

            Call<IAuthenficationService, bool>("AuthenficationService_tcp", adminSession, serverSession,
                s => { s.CreateSystemUser(new SystemUserRequest { Login = User, NewPassword = (byte[])Password.Clone() }); return true; });
            var userSession = Guid.NewGuid();
            // The user just created may not log in at once, so its login is retried. Both users
            // are expected to get the same server session.
            Assert.Equal(serverSession, Retry(() => Call<IAuthenficationService, Guid>("AuthenficationService_tcp", userSession, Guid.Empty, s => s.Login(User, (byte[])Password.Clone()))));

            Call<IDataService, string>("DataService_tcp", userSession, serverSession, s => s.GetNetworAddressOfNccInOwnNetwork());
            Assert.True(Call<IAuthenficationService, bool>("AuthenficationService_tcp", userSession, serverSession, s => s.EnsureCurrentUserExists()));
        }

        [Fact]
        public void DataCallWithoutSessionOrAfterLogoutEndsInTheInvokersFault()
        {
            const string login = "hostingtest-logout";
            server.CreateFirstUser(login, Password);
            var session = Guid.NewGuid();
            var serverSession = Call<IAuthenficationService, Guid>("AuthenficationService_tcp", session, Guid.Empty, s => s.Login(login, (byte[])Password.Clone()));
            // The session headers still go with the logout, so the server can tell which session
            // ends.
            Call<IAuthenficationService, bool>("AuthenficationService_tcp", session, serverSession, s => { s.Logout(new SystemUserRequest()); return true; });

            // Both without any session and with the session that has just ended.
            foreach (var headers in new[] { Tuple.Create(Guid.Empty, Guid.Empty), Tuple.Create(session, serverSession) })
            {
                var fault = Assert.ThrowsAny<FaultException>(() => Call<IDataService, object>("DataService_tcp", headers.Item1, headers.Item2, s => s.GetOwnNetwork()));
                // The fault code's name is the name of the AuthenticationResult value.
                Assert.Equal(AuthenticationResult.UsersSessionInvalid.ToString(), fault.Code.Name);
            }
        }

        [Fact]
        public void SystemUserChangesItsPasswordInItsSession()
        {
            const string login = "hostingtest-password";
            server.CreateFirstUser(login, Password);
            var session = Guid.NewGuid();
            var serverSession = Call<IAuthenficationService, Guid>("AuthenficationService_tcp", session, Guid.Empty, s => s.Login(login, (byte[])Password.Clone()));

            Assert.True(Call<IAuthenficationService, bool>("AuthenficationService_tcp", session, serverSession,
                s => s.ChangePassword(new SystemUserRequest { Login = login, OldPassword = (byte[])Password.Clone(), NewPassword = Encoding.UTF8.GetBytes("Hosting-Test-2") })));
        }

        [Fact]
        public void FirstSystemUserOfTheToolLogsInAndIsAskedToChangeThePassword()
        {
            var session = Guid.NewGuid();
            // FirstUser was made by the tool before the server started.
            var serverSession = Call<IAuthenficationService, Guid>("AuthenficationService_tcp", session, Guid.Empty, s => s.Login(FirstUser, (byte[])Password.Clone()));
            var query = new QueryObject(DomainModel.SystemUser, false, false);
            query.Filters["Login"] = FirstUser;

            var user = Call<IDataService, SystemUserDto>("DataService_tcp", session, serverSession, s => s.GetEntityObjectsByQuery(new RetrieveRequest(query)).OfType<SystemUserDto>().Single());

            Assert.True(user.ShouldChangePasswordAfterAuthorisation);
        }

        [Fact]
        public void ServerStateAnswersOnTheLocalEndpointWithoutASession()
        {
            // An address ending in "_local" goes over the named-pipe binding, not net.tcp.
            Assert.NotNull(Call<IServerStateService, object>("ServerStateService_local", Guid.Empty, Guid.Empty, s => s.CheckServerStatus(new BaseRequest())));
        }

        /// <summary>
        /// Up to 51 attempts, 100 ms apart. When i reaches 50 the filter no longer matches, so that
        /// fault is thrown to the caller. Any other exception is thrown at once.
        /// </summary>
        private static T Retry<T>(Func<T> call)
        {
            for (var i = 0; ; i++)
            {
                try
                {
                    return call();
                }
                catch (FaultException) when (i < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Gives null when the result is not a string or when there is no row. The delete and
        /// update statements are run through it too.
        /// </summary>
        private static string Scalar(string sql)
        {
            using (var connection = new SqlConnection(TestDatabase.ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar() as string;
            }
        }

        /// <summary>
        /// The headers are added inside the scope, so they go only with the call made within it.
        /// </summary>
        private TResult Call<TService, TResult>(string address, Guid session, Guid serverSession, Func<TService, TResult> call)
        {
            var channel = running.Channel<TService>(address);
            using (new OperationContextScope((IContextChannel)channel))
            {
                OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("SessionId", "lantevan", session));
                OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("ServerSessionId", "lantevan", serverSession));
                return call(channel);
            }
        }

        /// <summary>
        /// One server for the class: under Mono a second application domain of the process no longer reads its
        /// configuration file.
        /// </summary>
        public sealed class Running : IDisposable
        {
            private readonly ServiceConfigurator configurator = new ServiceConfigurator();

            private readonly Dictionary<string, IClientChannel> channels = new Dictionary<string, IClientChannel>();

            private readonly string journalSign;

            public Running()
            {
                // Leftovers of an earlier run are removed before the tool creates the first user.
                Scalar("delete from aux.systemuser where login like 'hostingtest-%'");
                // The first system user, made as the README's setup makes it: by tools/CreateSystemUser before the start.
                var tool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../tools/CreateSystemUser/bin/Debug/net48/CreateSystemUser.exe");
                using (var process = Process.Start(new ProcessStartInfo("mono", "\"" + tool + "\" " + FirstUser + " " + Encoding.UTF8.GetString(Password)) { UseShellExecute = false }))
                {
                    process.WaitForExit();
                }

                // The logins write journal records, which change this code. It is kept as hex and
                // written back in Dispose. It stays null when there is no code row.
                journalSign = Scalar("select encode(sign, 'hex') from journal.currentrecordcount order by id limit 1");
                var setup = AppDomain.CurrentDomain.SetupInformation;
                var domain = AppDomain.CreateDomain("server", null, new AppDomainSetup { ApplicationBase = setup.ApplicationBase, ConfigurationFile = System.IO.Path.Combine(setup.ApplicationBase, "Lantevan.WinNcc.Hosting.exe.config") });
                // Server derives from MarshalByRefObject, so this is a proxy and its methods run
                // in the server's domain.
                Server = (Server)domain.CreateInstanceAndUnwrap(typeof(Server).Assembly.FullName, typeof(Server).FullName);
                Server.Start();
            }

            public Server Server { get; }

            /// <summary>
            /// The class's channel to an address, kept open as a client keeps its channels (a new one where it failed): a
            /// listener of Mono's net.tcp may lose a connection that comes while an earlier one of it closes. A call that
            /// gets no answer fails after seconds.
            /// </summary>
            public TService Channel<TService>(string address)
            {
                IClientChannel channel;
                // A new channel is made only when there is none for the address or the old one has
                // faulted.
                if (!channels.TryGetValue(address, out channel) || channel.State == CommunicationState.Faulted)
                {
                    var binding = configurator.Bindings[address.EndsWith("_local") ? "NetNamedPipeBinding_INetworkManagementService" : "NetTcpBinding_INetworkManagementService"];
                    // These timeouts are set on the configurator's binding object, so they apply
                    // to every channel later made from it.
                    binding.SendTimeout = binding.ReceiveTimeout = TimeSpan.FromSeconds(10);
                    channels[address] = channel = (IClientChannel)new ChannelFactory<TService>(binding, configurator.GetAdress(address)).CreateChannel();
                }

                return (TService)channel;
            }

            public void Dispose()
            {
                // Abort does not wait for the server, which is stopped next.
                foreach (var channel in channels.Values)
                {
                    channel.Abort();
                }

                Server.Stop();
                // The calls leave their transaction as this thread's ambient one (NoAmbientTransaction): the clean-up runs outside it.
                new NoAmbientTransactionAttribute().Before(null);
                // This runs before the users are deleted, because it finds the rows through the
                // users' ids.
                Scalar("delete from kca.outcomingmessage where entitytypeid = " + (long)DomainModel.SystemUser + " and objectid in (select id from aux.systemuser where login like 'hostingtest-%')");
                Scalar("delete from aux.systemuser where login like 'hostingtest-%'");
                Scalar("delete from journal.actionrecord where accountname like 'hostingtest-%' or sourcename like 'hostingtest-%'");
                if (journalSign != null)
                {
                    Scalar("update journal.currentrecordcount set sign = decode('" + journalSign + "', 'hex')");
                }
            }
        }

        /// <summary>
        /// The server program in its application domain.
        /// </summary>
        public sealed class Server : MarshalByRefObject
        {
            private WinNccServerController controller;

            public void Start()
            {
                // Registered in the server domain's own locator before the controller starts.
                ServiceLocator.Current.RegisterInstance<IServiceConfigurator>(new ServiceConfigurator());
                controller = new WinNccServerController();
                controller.Start();
            }

            /// <summary>
            /// A fresh database has no system user, and creating one through the service takes a session.
            /// </summary>
            public void CreateFirstUser(string login, byte[] password)
            {
                ServiceLocator.Current.Resolve<ISecurityUserProcessor>().CreateSystemUser(login, password, null);
            }

            public void Stop()
            {
                controller.Stop();
            }
        }
    }
}
