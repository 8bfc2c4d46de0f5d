namespace Lantevan.WinNcc.Tests.EventHandlingClient
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.EventHandling.Client;
    using Lantevan.WinNcc.EventHandling.Common;
    using Xunit;

    public class EventHandlingClientTests
    {
        [Fact]
        public void NotificationEventsAreRaisedAsTheirEventArgs()
        {
            var source = new EventPublisher();
            var provider = new SpecificEventProvider(source);
            ObjectChangedEventArgs objectChanged = null;
            AssociationEventArgs association = null;
            MessageRecievedEventArgs message = null;
            WorkProgressChangedEventArgs progress = null;
            BlockOperationEventArgs block = null;
            provider.ObjectChanged += (s, e) => objectChanged = e;
            provider.AssociationChanged += (s, e) => association = e;
            provider.MessageRecieved += (s, e) => message = e;
            provider.ProgressChanged += (s, e) => progress = e;
            provider.BlockOperationOccured += (s, e) => block = e;
            Guid sessionId = Guid.NewGuid(), requestId = Guid.NewGuid();

            // One package holds one event of each kind, and each must come out through its own
            // provider event.
            source.RaiseEvents(sessionId, requestId, new BaseEventData[]
            {
                new ObjectEventData(5, DomainModel.Coordinator, DomainEventType.Modified),
                new AssociationEventData(7, DomainModel.User, DomainEventType.AssociationChanged, AssociationType.UserWithDivision),
                new InformationData { Message = "Лицензия истекает", MessageType = MessageType.License },
                new ProgressChangedEventData(LongRunningOperationType.DictionariesCreation, "Шаг", WorkState.ProgressChanged, 3, 10, 30),
                new BlockOperationEventData { BlockOperationType = BlockOperationType.Started }
            });

            // Session and request ids are copied from the package into every event's arguments.
            Assert.Equal(new object[] { 5, DomainModel.Coordinator, DomainEventType.Modified, sessionId, requestId },
                new object[] { objectChanged.ObjectId, objectChanged.EntityType, objectChanged.EventType, objectChanged.SessionId, objectChanged.RequestId });
            Assert.Equal(AssociationType.UserWithDivision, association.AssociationType);
            Assert.Equal(7, association.ObjectId);
            Assert.Equal("Лицензия истекает", message.Message);
            Assert.Equal(MessageType.License, message.MessageType);
            // Index and total come back as uint: 3 and 10.
            Assert.Equal(new object[] { LongRunningOperationType.DictionariesCreation, 3u, 10u, "Шаг" },
                new object[] { progress.OperationType, progress.CurrentIndex, progress.TotalCount, progress.Message });
            Assert.Equal(BlockOperationType.Started, block.BlockOperationType);
            Assert.Equal(requestId, block.RequestId);
        }

        [Fact]
        public void AFailingSubscriberDoesNotReachTheEventSource()
        {
            var source = new EventPublisher();
            var provider = new SpecificEventProvider(source);
            // The test passes only if RaiseEvents returns normally, so the provider must keep the
            // subscriber's exception from the source.
            provider.ObjectChanged += (s, e) => { throw new InvalidOperationException(); };

            source.RaiseEvents(Guid.Empty, Guid.Empty, new BaseEventData[] { new ObjectEventData(1, DomainModel.User, DomainEventType.Added) });
        }

        [Fact]
        public void SubscriberRaisesTheCallbacksItReceivesEvenWhenTheServerIsUnreachable()
        {
            // This takes a free port and releases it at once, so nothing listens at the address.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var address = "net.tcp://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/NotificationService";
            listener.Stop();
            // A publisher must still be built when no service answers at the address.
            var publisher = new EventPublisherFactory(new NetTcpBinding(SecurityMode.None), new EndpointAddress(address), "admin").GetEventPublisher();
            ObjectChangedEventArgs received = null;
            new SpecificEventProvider(publisher).ObjectChanged += (s, e) => received = e;
            var package = new NotificationPackage { SessionId = Guid.NewGuid(), RequestId = Guid.NewGuid() };
            package.Add(new ObjectEventData(42, DomainModel.Workstation, DomainEventType.Deleted));

            // Так служба уведомлений вызывает подписчика по каналу обратного вызова.
            publisher.RaiseEvents(package);

            // The callback alone must raise ObjectChanged, with the package's session id.
            Assert.Equal(new object[] { 42, DomainEventType.Deleted, package.SessionId }, new object[] { received.ObjectId, received.EventType, received.SessionId });
            publisher.Dispose();
        }
    }
}
