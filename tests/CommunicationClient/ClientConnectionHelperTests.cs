namespace Lantevan.WinNcc.Tests.CommunicationClient
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Lantevan.WinNcc.Communication.Client;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Interfaces;
    using Lantevan.WinNcc.ServiceLocation;
    using Unity;
    using Xunit;

    public class ClientConnectionHelperTests
    {
        /// <summary>Служба соединения сервера, возвращающая заданную версию.</summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        public class ConnectionService : IConnectionService
        {
            public Version Version;

            public int GetCultureLCID()
            {
                return 1049;
            }

            public Version GetServerAssemblyVersion()
            {
                return Version;
            }
        }

        [ServiceContract]
        public interface IAnyRequest
        {
            /// <summary>
            /// Action and ReplyAction "*" route every incoming message to Process, whatever
            /// operation of IConnectionService the client calls.
            /// </summary>
            [OperationContract(Action = "*", ReplyAction = "*")]
            Message Process(Message request);
        }

        /// <summary>
        /// Служба, отвечающая на любой запрос ошибкой с заданным кодом (служба Mono передаёт
        /// клиенту вместо кода брошенного FaultException внутреннюю ошибку).
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        public class FaultingService : IAnyRequest
        {
            public string FaultCode;

            public Message Process(Message request)
            {
                // The fault code is the text passed in by the test, e.g. the enum name
                // "UsersSessionExists". The client-side mapping to TestConnectionResult is keyed
                // on that code.
                return Message.CreateMessage(request.Version, MessageFault.CreateFault(new FaultCode(FaultCode), "Отказ"), null);
            }
        }

        /// <summary>Настройки клиента, указывающие на службу теста.</summary>
        public class Configurator : IClientConfigurator
        {
            public static EndpointAddress Address;

            public bool UseAuthenthication
            {
                get { return false; }
            }

            public IDictionary<string, Binding> Bindings
            {
                get { return new Dictionary<string, Binding>(); }
            }

            /// <summary>
            /// The key is ignored, so every service the client resolves points at the single host
            /// of the current test.
            /// </summary>
            public EndpointAddress GetEndpoint(string key, bool isCreateDnsIdentity = true)
            {
                return Address;
            }
        }

        /// <summary>Менеджер запросов без окон.</summary>
        public class RequestManager : IRequestManager
        {
            /// <summary>
            /// Static and shared by all tests, so callers compare a before/after difference rather
            /// than an absolute value.
            /// </summary>
            public static int ClosedDialogs;

            public void AddRequest(Guid requestId) { }
            public void RemoveRequest(Guid requestId) { }
            public void BreakRequest(Guid requestId) { }
            public void UpdateWaitingDialog() { }
            public void CloseWaitingDialog() { ClosedDialogs++; }
            public void ShowSessionAbortError() { }
        }

        /// <summary>Клиент службы соединения, работающий через BaseClient.</summary>
        public class VersionClient : BaseClient<IConnectionService>
        {
            public VersionClient(string uri)
                : base(new NetTcpBinding(SecurityMode.None), new EndpointAddress(uri), "user")
            {
            }

            public Version GetServerAssemblyVersion()
            {
                return Run(service => service.GetServerAssemblyVersion());
            }
        }

        static ClientConnectionHelperTests()
        {
            // Runs once before any test, so the helper resolves these instances from the locator.
            // Configurator.Address is then set per test.
            ServiceLocator.Current.RegisterInstance<IClientConfigurator>(new Configurator());
            ServiceLocator.Current.RegisterInstance<IRequestManager>(new RequestManager());
        }

        [Theory]
        [InlineData(null, false, TestConnectionResult.Success)]
        [InlineData(null, true, TestConnectionResult.IncorrectBuildVersion)]
        [InlineData(AuthenticationResult.UsersSessionExists, false, TestConnectionResult.UsersSesionExists)]
        [InlineData(AuthenticationResult.AuthenticationFailed, false, TestConnectionResult.SecurityException)]
        public void TestConnectionReportsTheServersAnswer(AuthenticationResult? fault, bool otherVersion, TestConnectionResult expected)
        {
            // Binding port 0 makes the system pick a free port. The listener is stopped again at
            // once so that the service host can bind that port; this only reserves a number, so
            // another process could take it in between.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var uri = "net.tcp://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/ConnectionService";
            listener.Stop();
            Configurator.Address = new EndpointAddress(uri);
            // Version 1.0 differs from the client assembly version. That mismatch is what makes
            // TestConnection report IncorrectBuildVersion.
            var version = otherVersion ? new Version(1, 0) : typeof(ClientConnectionHelper).Assembly.GetName().Version;

            using (var host = fault == null ? new ServiceHost(new ConnectionService { Version = version }) : new ServiceHost(new FaultingService { FaultCode = fault.ToString() }))
            {
                host.AddServiceEndpoint(fault == null ? typeof(IConnectionService) : typeof(IAnyRequest), new NetTcpBinding(SecurityMode.None), uri);
                host.Open();
                var helper = new ClientConnectionHelper();

                Assert.Equal(expected, helper.TestConnection());
                // ServerVersion is expected only when the server answered normally; after a fault
                // it stays null.
                Assert.Equal(fault == null ? version : null, helper.ServerVersion);
            }
        }

        [Fact]
        public void SavedHostReplacesTheHostOfTheServiceAddresses()
        {
            var fileName = Path.Combine(ApplicationCatalogConstants.ClientDataCatalog, "EndpointsSettings.config");
            Directory.CreateDirectory(ApplicationCatalogConstants.ClientDataCatalog);
            // The existing settings file is kept and restored in finally, so the test leaves the
            // client data catalog as it found it.
            var previous = File.Exists(fileName) ? File.ReadAllText(fileName) : null;
            File.WriteAllText(fileName, "<configuration><appSettings><add key=\"DataService\" value=\"net.tcp://old:8001/DataService\" /></appSettings></configuration>");
            try
            {
                new ClientConnectionHelper().SaveSettings("newhost");

                // Only the host is replaced; the port 8001 and the path /DataService must survive.
                Assert.Contains("net.tcp://newhost:8001/DataService", File.ReadAllText(fileName));
            }
            finally
            {
                if (previous == null) File.Delete(fileName); else File.WriteAllText(fileName, previous);
            }
        }

        [Fact]
        public void WaitingDialogClosesWhenTheRequestFails()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var uri = "net.tcp://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/ConnectionService";
            listener.Stop();

            using (var host = new ServiceHost(new FaultingService { FaultCode = "Failed" }))
            {
                host.AddServiceEndpoint(typeof(IAnyRequest), new NetTcpBinding(SecurityMode.None), uri);
                host.Open();
                // Read before the call so that exactly one CloseWaitingDialog call is attributed
                // to the failed request.
                var closed = RequestManager.ClosedDialogs;

                Assert.ThrowsAny<Exception>(() => new VersionClient(uri).GetServerAssemblyVersion());
                Assert.Equal(closed + 1, RequestManager.ClosedDialogs);
            }
        }
    }
}
