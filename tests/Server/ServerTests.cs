namespace Lantevan.WinNcc.Tests.Server
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Dispatcher;
    using Lantevan.WinNcc.Communication.Server;
    using Lantevan.WinNcc.Communication.Server.Controllers;
    using Lantevan.WinNcc.Communication.Server.Pipelines;
    using Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager;
    using Lantevan.WinNcc.Communication.Server.Services.DictionaryKeysAutoUpdate;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.DataContracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Interfaces;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Contracts.Settings;
    using Lantevan.WinNcc.Core.DictionaryAutoUpdate;
    using Lantevan.WinNcc.Core.Logging;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Repositories;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Common.EventData;
    using Lantevan.WinNcc.Server;
    using Lantevan.WinNcc.ServerAuthentication;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Wrappers;
    using Stubs.SqlServer;
    using Unity;
    using Xunit;

    [Collection(nameof(ServerTests))]
    public class ServerTests : IDisposable
    {
        private readonly List<IMethodCallMessage> calls = new List<IMethodCallMessage>();

        // ServiceLocator is process-wide: what other test classes registered is put back after each test.
        private readonly List<Action> restore = new List<Action>();

        [Theory]
        [InlineData(typeof(ModifyNetworkNodeRequest), typeof(NetworkNodeModificationController))]
        [InlineData(typeof(ModifyObjectRequest), typeof(ModifyObjectController<ModifyObjectRequest>))]
        [InlineData(typeof(CreateDictionariesRequest), typeof(CreateDictionariesController))]
        [InlineData(typeof(DictionaryRequest), typeof(SendDictionariesController))]
        [InlineData(typeof(NetworkRemovalRequest), typeof(RemoveTrustedNetworkController))]
        [InlineData(typeof(InitialNetworkDeploymentRequest), typeof(DeployInitialNetworkController))]
        [InlineData(typeof(CancelRequest), null)]
        public void EachRequestGoesToTheControllerOfItsType(Type requestType, Type controllerType)
        {
            Assert.Equal(controllerType, ModificationService.GetControllerType(requestType));
        }

        [Fact]
        public void TrustedNetworkRemovalDoesNotRunWhenTheServerBlockIsRefused()
        {
            Use(Fake<IRequestInfo>(call => call.MethodName == "get_RequestId" ? (object)Guid.Empty : null));
            var stateService = Fake<IServerStateService>(call => call.MethodName == "EnableServerBlock" ? (object)false : null);
            var request = new NetworkRemovalRequest();

            ModificationService.CreateController(request, stateService).Execute(Guid.NewGuid(), request);

            Assert.Equal(new[] { "set_RequestId", "EnableServerBlock" }, calls.Select(c => c.MethodName));
            Assert.Equal(request.RequestId, calls[0].Args[0]);
        }

        [Theory]
        [InlineData(InternalLockState.None, InternalLockState.Backuping, BlockOperationType.BackupingStarted)]
        [InlineData(InternalLockState.Restoring, InternalLockState.None, BlockOperationType.RestoringCompleted)]
        [InlineData(InternalLockState.KcaModifyData, InternalLockState.NccModifyData, BlockOperationType.KcaModifyCompleted)]
        [InlineData(InternalLockState.None, InternalLockState.DictionaryCreation, null)]
        [InlineData(InternalLockState.Backuping, InternalLockState.Backuping, null)]
        public void OutsideDatabaseLocksAreReportedToClients(InternalLockState previous, InternalLockState current, BlockOperationType? expected)
        {
            Assert.Equal(expected, BlockMonitoringService.GetBlockOperationType(previous, current));
        }

        [Fact]
        public void EnvelopeJournalKeepsTheConfiguredNumberOfDaysUnderServerBlock()
        {
            var settings = new JournalOptionsSection { CountDaysStorageForEnvelopes = 10 };
            Use(Fake<IServerStateService>(call => call.MethodName == "EnableServerBlock" ? (object)true : null));
            Use(Fake<ISettingsManager>(call => settings));
            Use(Fake<IJournalRepository>(call => null));

            new TestEnvelopeJournalCleaner().CleanNow();

            Assert.Equal(new[] { "LoadSettings", "EnableServerBlock", "ClearEnvelopeJournal", "Dispose", "ClearServerBlock" }, calls.Select(c => c.MethodName));
            Assert.Equal(DateTime.Today.AddDays(-10), calls.Single(c => c.MethodName == "ClearEnvelopeJournal").Args[0]);
        }

        [Fact]
        public void DiskFullIsReportedOnceAndOnlyBelowTheMinimum()
        {
            Use(Fake<IServerStateService>(call => null));
            var enough = new TestDiskMonitor(0);
            var full = new TestDiskMonitor(int.MaxValue);
            var reports = 0;
            enough.OnDiskFull += () => reports += 100;
            full.OnDiskFull += () => reports++;

            enough.Poll();
            full.Poll();
            full.Poll();

            Assert.Equal(1, reports);
        }

        [Fact]
        public void CrlsAreSentWhenNewOrChangedOnly()
        {
            var crl = new KcaCertificateFile(CertificateFileType.Crl) { FileName = "a.crl", Content = new byte[] { 1 } };
            var files = new[] { crl, new KcaCertificateFile(CertificateFileType.P7s) { FileName = "b.p7s", Content = new byte[] { 2 } } };
            var sent = new List<string>();
            Use(Fake<IServerStateService>(call => null));
            Use(Fake<IEntityRepository>(call => call.MethodName == "Query" ? files.AsQueryable() : null));
            Use(Fake<IEnvelopeWrapper>(call =>
            {
                if (call.MethodName == "CreateCrlEnvelope")
                {
                    sent.AddRange(((IList<FileContainer>)call.Args[0]).Select(f => f.Name + ":" + f.Content.ReadByte()));
                }

                return null;
            }));
            var monitor = new TestCrlMonitor();

            monitor.Poll();
            monitor.Poll();
            crl.Content = new byte[] { 3 };
            monitor.Poll();

            Assert.Equal(new[] { "a.crl:1", "a.crl:3" }, sent);
        }

        [Fact]
        public void PreviousCoordinatorsAreCleanedAfterAnHour()
        {
            Use(Fake<IServerStateService>(call => null));
            Use(Fake<IEntityRepository>(call => null));

            new TestCoordinatorCleaner().Poll();

            Assert.Equal(1, calls.Single(c => c.MethodName == "CleanPreviousCoordinators").Args[0]);
        }

        [Fact]
        public void SoftwareUpdateThatIsNotFoundReleasesTheServerBlock()
        {
            Use(Fake<IServerStateService>(call => call.MethodName == "EnableServerBlock" ? (object)true : null));
            Use(Fake<ILicenseContainer>(call => null));
            Use(Fake<IUserSessionManager>(call => null));
            Use(Fake<IEntityRepository>(call => null));

            Assert.ThrowsAny<Exception>(() => new NetworkInteractionService().SendSoftwareUpdates(new SendSoftwareUpdateRequest { SoftwareUpdateId = 1 }));

            Assert.Equal("ClearServerBlock", calls.Last().MethodName);
        }

        [Theory]
        [InlineData(true, new[] { "EnableComplexBlock", "Create:1,2", "Send:2", "ClearComplexBlock" })]
        [InlineData(false, new[] { "EnableComplexBlock" })]
        public void AutoUpdateCreatesAndSendsDictionariesUnderTheDictionaryLock(bool lockGranted, string[] expected)
        {
            var log = new List<string>();
            Use(Fake<IServerStateService>(call =>
            {
                log.Add(call.MethodName);
                return call.MethodName == "EnableComplexBlock" ? (object)lockGranted : null;
            }));
            var settings = new DictionaryKeysAutoUpdateServiceSettings();
            settings.SetMode("coordinators");
            using (var service = new DictionaryKeysAutoUpdateService())
            {
                service.Start(settings, new FakeCreator(log), new FakeSender(log));
                service.Update();
            }

            Assert.Equal(expected, log);
            Assert.Equal(InternalLockState.DictionaryCreation, calls.First(c => c.MethodName == "EnableComplexBlock").Args[3]);
        }

        [Fact]
        public void ClientsLearnTheServerVersionBeforeLogin()
        {
            var service = new ConnectionService();

            Assert.Equal(typeof(ConnectionService).Assembly.GetName().Version, service.GetServerAssemblyVersion());
            Assert.True(service.GetCultureLCID() > 0);
        }

        [Fact]
        public void OperationIsRefusedWhenTheDatabaseFailsDuringTheSessionCheck()
        {
            var busy = (Exception)typeof(SqlException).GetMethod("Create", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "timeout", -2 });
            var entityException = Type.GetType("System.Data.EntityException, System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
            Use(Fake<ISecurityUserProcessor>(call => { throw (Exception)Activator.CreateInstance(entityException, "busy", busy); }));
            var invoker = new AuthenticationOperationInvoker(Fake<IOperationInvoker>(call => null));
            var context = new OperationContext(Fake<IContextChannel>(call => null));
            var message = Message.CreateMessage(MessageVersion.Soap12WSAddressing10, "Upload");
            message.Headers.Add(MessageHeader.CreateHeader("SessionId", "lantevan", Guid.NewGuid()));
            message.Headers.Add(MessageHeader.CreateHeader("ServerSessionId", "lantevan", Guid.NewGuid()));
            typeof(OperationContext).GetProperty("IncomingMessage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(context, message);
            context.EndpointDispatcher = new EndpointDispatcher(new EndpointAddress("net.tcp://localhost/FileTransferService"), typeof(IFileTransferService).Name, "ns");
            typeof(EndpointDispatcher).GetProperty("ChannelDispatcher").SetValue(context.EndpointDispatcher, new ChannelDispatcher(Fake<IChannelListener>(call => null), "NetTcpBinding"));
            Exception refusal;
            using (new OperationContextScope(context))
            {
                object[] outputs;
                refusal = Assert.ThrowsAny<Exception>(() => invoker.Invoke(null, new object[0], out outputs));
            }

            Assert.Equal(AuthenticationResult.UsersSessionInvalid.ToString(), ((FaultException)(refusal.InnerException ?? refusal)).Code.Name);
            Assert.DoesNotContain(calls, c => c.MethodName == "Invoke");
        }

        [Fact]
        public void FailedUserDivisionUnlinkIsReportedToTheClient()
        {
            Use(Fake<IEntityRepository>(call => null));
            var request = new RemoveLinkBetweenUserAndDivisionRequest(new List<UserDto> { new UserDto { Id = 1 } }, new List<DivisionDto> { new DivisionDto { Id = 2 } }, true);

            var groups = (IList<EventsGroupData>)typeof(RemoveLinkBetweenUserAndDivisionController).GetMethod("ExecuteCore", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new RemoveLinkBetweenUserAndDivisionController(), new object[] { Guid.NewGuid(), request, new EventsCache() });

            Assert.Contains(groups.Single().EventsList, e => e is InformationData && ((InformationData)e).MessageType == MessageType.Error);
        }

        [Fact]
        public void RplUpdateWithoutUserOrNodeKeepsTheStoredNames()
        {
            var workstation = Entity(new Workstation { Name = "W1" }, 5);
            var user = Entity(new User { Name = "Ivanov" }, 6);
            var collective = (Collective)Activator.CreateInstance(typeof(Collective), true);
            typeof(Collective).GetProperty("NetworkNode").GetSetMethod(true).Invoke(collective, new object[] { workstation });
            ((IList<Collective>)typeof(LinkableNetworkObject).GetField("collectives", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(user)).Add(collective);
            var repository = Fake<IEntityRepository>(call =>
                call.MethodName == "GetEntityObjectsByQuery" ? new EntityKeyObject[] { ((QueryObject)call.Args[0]).TargetType == DomainModel.User ? (EntityKeyObject)user : workstation }
                : call.MethodName == "GetLinkedCollectivesByNetworkNodeId" ? new LinkedCollective[0] : null);
            var source = new RplRequestCollectionBasedSource(new[] { "ACTN=UPDATE", "PUID=001A00050", "USID=001A00060", "APPID=0003" });

            var result = new RplRequestParser().ProcessRequest(source, Entity(new Workstation(), 7), repository);

            Assert.DoesNotContain(result.OperationContainer, o => ((OperationBase)o).OperationMode == OperationMode.Update && ((OperationBase)o).OperationData.Contains("Name"));
        }

        public void Dispose()
        {
            restore.ForEach(action => action());
        }

        private static T Entity<T>(T entity, int id) where T : NetworkObject
        {
            typeof(EntityKeyObject).GetProperty("Id").GetSetMethod(true).Invoke(entity, new object[] { id });
            typeof(NetworkObject).GetProperty("NetworkNumber").GetSetMethod(true).Invoke(entity, new object[] { 0x1A });
            return entity;
        }

        private void Use<T>(T fake)
        {
            if (ServiceLocator.Current.IsRegistered<T>())
            {
                var previous = ServiceLocator.Current.Resolve<T>();
                restore.Add(() => ServiceLocator.Current.RegisterInstance(previous));
            }

            ServiceLocator.Current.RegisterInstance(fake);
        }

        private T Fake<T>(Func<IMethodCallMessage, object> answer)
        {
            return (T)new FakeProxy(typeof(T), call =>
            {
                calls.Add(call);
                return answer(call);
            }).GetTransparentProxy();
        }

        private sealed class FakeProxy : RealProxy
        {
            private readonly Func<IMethodCallMessage, object> answer;

            public FakeProxy(Type type, Func<IMethodCallMessage, object> answer)
                : base(type)
            {
                this.answer = answer;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return new ReturnMessage(answer(call), null, 0, call.LogicalCallContext, call);
            }
        }

        private sealed class TestEnvelopeJournalCleaner : EnvelopeJournalCleanerService
        {
            public void CleanNow() => Clean();
        }

        private sealed class TestDiskMonitor : DiskFreeSpaceMonitoringService
        {
            public TestDiskMonitor(int minimumFreeSpace) : base(60000, minimumFreeSpace) { }

            public void Poll() => OnMonitoring();
        }

        private sealed class TestCrlMonitor : CrlMonitoringService
        {
            public TestCrlMonitor() : base(null, 30000, 10000) { }

            public void Poll() => OnMonitoring();
        }

        private sealed class TestCoordinatorCleaner : PreviousCoordinatorCleanService
        {
            public TestCoordinatorCleaner() : base(3600000, 60000) { }

            public void Poll() => OnMonitoring();
        }

        private sealed class FakeCreator : DictionaryCreator
        {
            private readonly List<string> log;

            public FakeCreator(List<string> log) { this.log = log; }

            public override IList<int> GetNodeIds(AutoUpdateMode mode) => new List<int> { 1, 2 };

            public override IList<int> CreateDictionaries(IList<int> nodeIds, TimeSpan timeout)
            {
                log.Add("Create:" + string.Join(",", nodeIds));
                return new List<int> { 2 };
            }
        }

        private sealed class FakeSender : DictionarySender
        {
            private readonly List<string> log;

            public FakeSender(List<string> log) { this.log = log; }

            public override System.Threading.Tasks.Task SendDictionaries(IEnumerable<int> nodeIds)
            {
                log.Add("Send:" + string.Join(",", nodeIds));
                return System.Threading.Tasks.Task.FromResult(0);
            }
        }
    }
}
