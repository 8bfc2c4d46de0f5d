namespace Lantevan.WinNcc.Tests.Journals
{
    using System;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Common.Contracts;
    using Lantevan.WinNcc.Journals.AuditLogging;
    using Xunit;

    /// <summary>
    /// Checks which audit record AuditEventsManager builds from domain events, with a repository
    /// that answers nothing.
    /// </summary>
    public class AuditHandlersTests
    {
        [Theory]
        [InlineData(DomainEventType.Added, AuditEventType.CoordinatorAddition)]
        [InlineData(DomainEventType.Modified, AuditEventType.NetworkNodeNameChange)]
        public void NodeChangeFindsItsHandlerAndGivesTheAuditRecord(DomainEventType change, AuditEventType expected)
        {
            // With Number 1 and inner identifier 2, the source identifier is expected as 00010002.
            // For Modified the name differs from the previous one.
            var nodeEvent = With(new ObjectEventData(5, DomainModel.Coordinator, change), "Координатор 1", "Коорд", 2);

            var record = Assert.Single(new AuditEventsManager().GetActionRecord(5, DomainModel.Coordinator, Guid.NewGuid(), new[] { nodeEvent }, NoRepository()));

            Assert.Equal(new object[] { expected, "Координатор 1", "00010002", DomainModel.Coordinator },
                new object[] { record.EventType, record.SourceName, record.SourceIdentifier, record.SourceType });
            // A node's own change has no participants.
            Assert.Empty(record.Participants);
        }

        [Fact]
        public void UnchangedWorkstationFallsBackToItsNewCoordinatorAsTheMainEvent()
        {
            // The workstation's own event changes no audited property, so its handler gives nothing and the
            // coordinator association registered for the workstation's coordinator change is used instead.
            var events = new DomainEventData[]
            {
                With(new AssociationEventData(3, DomainModel.Coordinator, DomainEventType.Added, AssociationType.CoordinatorWithWorkstation), "Координатор 3", "Координатор 3", 3),
                With(new ObjectEventData(7, DomainModel.Workstation, DomainEventType.Modified), "Клиент 7", "Клиент 7", 7),
            };

            var record = Assert.Single(new AuditEventsManager().GetActionRecord(7, DomainModel.Workstation, Guid.NewGuid(), events, NoRepository()));

            Assert.Equal(new object[] { AuditEventType.WorkstationsCoordinatorChange, "Клиент 7", "00010007", DomainModel.Workstation },
                new object[] { record.EventType, record.SourceName, record.SourceIdentifier, record.SourceType });
            var participant = Assert.Single(record.Participants);
            Assert.Equal(new object[] { "Координатор 3", "00010003", DomainModel.Coordinator },
                new object[] { participant.Name, participant.Identifier, participant.ObjectType });
        }

        /// <summary>
        /// Sets Name (with a previous value), plus Number and InnerNetworkIdentifier, whose old and
        /// new values are the same, on the event's own object.
        /// </summary>
        private static DomainEventData With(DomainEventData eventData, string name, string previousName, int innerIdentifier)
        {
            var inner = innerIdentifier.ToString();
            eventData.SetAdditionalProperties(new[]
            {
                new AdditionalEventProperties(eventData.ObjectId, eventData.EntityType, new[]
                {
                    new PropertyWrapper("Name", name, previousName),
                    new PropertyWrapper("Number", "1", "1"),
                    new PropertyWrapper("InnerNetworkIdentifier", inner, inner),
                }),
            });
            return eventData;
        }

        /// <summary>
        /// Every repository call answers null, so whatever the records hold comes from the events'
        /// properties.
        /// </summary>
        private static IEntityRepository NoRepository()
        {
            return (IEntityRepository)new EmptyRepository().GetTransparentProxy();
        }

        private sealed class EmptyRepository : RealProxy
        {
            public EmptyRepository()
                : base(typeof(IEntityRepository))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
