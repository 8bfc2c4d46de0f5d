namespace Lantevan.WinNcc.Tests.EventHandlingServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.ServiceModel;
    using System.Threading;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm.Repositories;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Server;
    using Lantevan.WinNcc.Journals.AuditLogging;
    using Lantevan.WinNcc.ServerAuthentication;
    using Lantevan.WinNcc.ServiceLocation;
    using Unity;
    using Xunit;

    public class EventHandlingServerTests
    {
        /// <summary>
        /// All tests share this list, and the proxy may be called on another thread, so every
        /// access holds its lock.
        /// </summary>
        private static readonly List<IMethodCallMessage> JournalCalls = new List<IMethodCallMessage>();

        /// <summary>
        /// These are registered once on the process-wide locator, before any test of this class
        /// runs.
        /// </summary>
        static EventHandlingServerTests()
        {
            ServiceLocator.Current.RegisterInstance<IUserSessionManager>(new UserSessionManager());
            ServiceLocator.Current.RegisterInstance(JournalFake.Create());
            ServiceLocator.Current.RegisterType<IAuditEventsLogger, AuditEventsLogger>();
        }

        [Fact]
        public void SubscribedClientReceivesPublishedEventsGroupedByObjectTypeAndChange()
        {
            var address = "net.tcp://127.0.0.1:" + FreePort() + "/NotificationService";
            var binding = new NetTcpBinding(SecurityMode.None);
            // The host serves the same singleton publisher the test raises events on.
            var host = new NotificationServiceHost(SingletonEventPublisher.Instance);
            host.AddServiceEndpoint(typeof(INotificationService), binding, address);
            host.Open();
            // The client's own subscriber (EventHandling.Client) needs a callback dispatcher Mono does not give, so a plain
            // duplex channel with the same callback contract stands for it.
            var subscriber = new Listener();
            var factory = new DuplexChannelFactory<INotificationService>(new InstanceContext(subscriber), binding, address);
            var received = new List<VipNetEventArgs>();
            var got = new ManualResetEventSlim();
            // The callback comes on a service thread. The lock guards the list, and the event
            // wakes the wait below.
            subscriber.EventsOccured += (sender, args) => { lock (received) received.Add(args); got.Set(); };
            Guid session = Guid.NewGuid(), request = Guid.NewGuid();
            try
            {
                factory.CreateChannel().Subscribe();
                // Subscribe is one-way: publish until the server has the subscriber on its list.
                for (var i = 0; i < 50 && !got.IsSet; i++)
                {
                    SingletonEventPublisher.Instance.RaiseEvents(session, request, new BaseEventData[]
                    {
                        new ObjectEventData(1, DomainModel.Coordinator, DomainEventType.Modified),
                        new ObjectEventData(2, DomainModel.Coordinator, DomainEventType.Modified),
                        new ObjectEventData(3, DomainModel.User, DomainEventType.Added),
                    });
                    // There are 50 tries of 200 ms, so about 10 seconds at most before giving up.
                    got.Wait(200);
                }
            }
            finally
            {
                // Abort rather than Close, so teardown does not throw on a faulted channel.
                factory.Abort();
                host.Close();
            }

            VipNetEventArgs args0;
            // Several tries may have delivered, so only the first package is checked.
            lock (received) args0 = received.First();
            Assert.Equal(new[] { session, request }, new[] { args0.SessionId, args0.RequestId });
            // Events with the same entity type and change are merged: ids 1 and 2, both
            // Coordinator Modified, become one group.
            var groups = args0.EventsData.Cast<CompositeObjectEventData>().ToList();
            Assert.Equal(new[] { 1, 2 }, groups[0].ObjectIdentifiers);
            Assert.Equal(new object[] { DomainModel.Coordinator, DomainEventType.Modified }, new object[] { groups[0].EntityType, groups[0].EventType });
            Assert.Equal(new object[] { DomainModel.User, DomainEventType.Added, 3 }, new object[] { groups[1].EntityType, groups[1].EventType, groups[1].ObjectIdentifiers.Single() });
        }

        [Fact]
        public void PublishedBlockOperationIsJournaledOnce()
        {
            var time = new DateTime(2024, 1, 2, 3, 4, 5);
            // Earlier calls are cleared so Single sees only this publish.
            lock (JournalCalls) JournalCalls.Clear();

            SingletonEventPublisher.Instance.RaiseEvents(Guid.Empty, Guid.Empty, new BlockOperationEventData { BlockOperationType = BlockOperationType.BackupingCompleted, UpdateDateTime = time });

            IMethodCallMessage record;
            lock (JournalCalls) record = Assert.Single(JournalCalls, c => c.MethodName == "CreateActionRecord");
            // The arguments are taken by position in CreateActionRecord's parameter list: event
            // type at 4, time at 6. BackupingCompleted is journaled as BackupEnd.
            Assert.Equal(new object[] { AuditEventType.BackupEnd, time }, new[] { record.Args[4], record.Args[6] });
        }

        [Fact]
        public void OnlyInformationAndErrorMessagesGoToClients()
        {
            // A License message type is refused for messages to clients.
            Assert.Throws<ArgumentException>(() => SingletonEventPublisher.SendErrorMessageToClient(Guid.Empty, Guid.Empty, "text", MessageType.License));
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The callbacks must not wait for a synchronization context or for one another while the
        /// test thread blocks in got.Wait.
        /// </summary>
        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
        private sealed class Listener : EventPublisher
        {
        }

        private sealed class JournalFake : RealProxy
        {
            private JournalFake()
                : base(typeof(IJournalRepository))
            {
            }

            public static IJournalRepository Create()
            {
                return (IJournalRepository)new JournalFake().GetTransparentProxy();
            }

            /// <summary>
            /// Every call is recorded and answered with a null return value and no out arguments.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                lock (JournalCalls) JournalCalls.Add(call);
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
