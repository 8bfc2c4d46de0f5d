namespace Lantevan.WinNcc.Tests.KcaIntegration
{
    using System;
    using System.Reflection;
    using System.Xml;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.KcaIntegration;
    using Xunit;

    public class OutcomingMessageTests
    {
        [Fact]
        public void MessageForKcaIsStoredAsXmlTextAndReadBack()
        {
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

        [Theory]
        [InlineData("actionTypeId", 3)]
        [InlineData("entityTypeId", 3L)]
        public void StoredCodesWithoutEnumMemberAreRefused(string column, object value)
        {
            var message = OutcomingMessage.CreateOutcomingMessage(1, 42, DateTime.Now);
            typeof(OutcomingMessage).GetProperty(column, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(message, value);

            Assert.Throws<ArgumentOutOfRangeException>(() => column == "actionTypeId" ? (object)message.ActionType : message.EntityType);
        }
    }
}
