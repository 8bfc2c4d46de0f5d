namespace Lantevan.WinNcc.Tests.KcaIntegration
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm.Connections;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Server;
    using Lantevan.WinNcc.KcaInteraction;
    using Lantevan.WinNcc.KcaIntegration;
    using Lantevan.WinNcc.ServiceLocation;
    using Unity;
    using Xunit;

    public class OutcomingMessageTests
    {
        [Fact]
        public void MessageForKcaIsStoredAsXmlTextAndReadBack()
        {
            // Message is kept as XML text. Setting it stores the text, reading it parses the text
            // again, and setting null clears it.
            var message = OutcomingMessage.CreateOutcomingMessage(1, 42, DateTime.Now);
            var document = new XmlDocument();
            document.LoadXml("<event node=\"1A2B0001\"><role>KC</role></event>");

            message.Message = document;
            message.ActionType = KcaDomainEventType.Modified;
            message.EntityType = DomainModel.Coordinator;

            Assert.Equal("KC", message.Message.SelectSingleNode("/event/role").InnerText);
            Assert.Equal(KcaDomainEventType.Modified, message.ActionType);
            Assert.Equal(DomainModel.Coordinator, message.EntityType);
            message.Message = null;
            Assert.Null(message.Message);
        }

        /// <summary>
        /// 3 has no member in either enumeration. entityTypeId needs 3L because reflection's
        /// SetValue does not widen a boxed int to a long.
        /// </summary>
        [Theory]
        [InlineData("actionTypeId", 3)]
        [InlineData("entityTypeId", 3L)]
        public void StoredCodesWithoutEnumMemberAreRefused(string column, object value)
        {
            var message = OutcomingMessage.CreateOutcomingMessage(1, 42, DateTime.Now);
            typeof(OutcomingMessage).GetProperty(column, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(message, value);

            // The exception comes from the getter that converts the stored code.
            Assert.Throws<ArgumentOutOfRangeException>(() => column == "actionTypeId" ? (object)message.ActionType : message.EntityType);
        }

        /// <summary>
        /// The server's publisher with MessageWriter subscribed, as KeyInfoMonitoringService subscribes it at the start; the
        /// message is read back through KcaInteractionContext (tests/App.config) and removed.
        /// </summary>
        [Fact]
        public void ObjectEventRaisedOnTheServerIsWrittenAsAMessageForTheKca()
        {
            const int objectId = 240024;
            // Registered in the shared locator so that code resolving a ConnectionFactory reaches
            // the test database.
            ServiceLocator.Current.RegisterInstance(new ConnectionFactory(TestDatabase.ConnectionString));
            MessageWriter.Subscribe(SingletonEventPublisher.Instance);
            // The finally block unsubscribes so the static publisher does not keep writing
            // messages during other tests. A delegate to the same static method compares equal, so
            // -= removes the one Subscribe added.
            try
            {
                SingletonEventPublisher.Instance.RaiseEvents(Guid.Empty, Guid.Empty, new ObjectEventData(objectId, DomainModel.Coordinator, DomainEventType.Deleted));
            }
            finally
            {
                SingletonEventPublisher.Instance.EventsOccured -= (EventHandler<VipNetEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<VipNetEventArgs>),
                    typeof(MessageWriter).GetMethod("OnEventsOccured", BindingFlags.NonPublic | BindingFlags.Static));
            }

            using (var context = new KcaInteractionContext())
            {
                // Rows are deleted and saved before the assertions, so a failed assertion leaves
                // no row behind.
                var messages = context.OutcomingMessage.Where(m => m.ObjectId == objectId).ToList();
                messages.ForEach(context.DeleteObject);
                context.SaveChanges();

                OutcomingMessage message = Assert.Single(messages);
                // DomainEventType.Deleted must arrive as KcaDomainEventType.Deleted.
                Assert.Equal(new object[] { DomainModel.Coordinator, KcaDomainEventType.Deleted }, new object[] { message.EntityType, message.ActionType });
            }
        }
    }
}
