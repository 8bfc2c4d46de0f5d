namespace Lantevan.WinNcc.Tests.KcaNotification
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Interfaces;
    using Lantevan.WinNcc.Contracts.Settings;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.KcaNotification;
    using Lantevan.WinNcc.Workflow;
    using Lantevan.WinNcc.Wrappers;
    using Unity;
    using Xunit;

    public class KcaNotificationTests
    {
        /// <summary>
        /// Calls to all fakes land in one list, so order is checked across fakes.
        /// </summary>
        private readonly List<IMethodCallMessage> calls = new List<IMethodCallMessage>();

        [Theory]
        [InlineData(InformationType.NodeKey, typeof(NodeKeyKcaEventProcessor))]
        [InlineData(InformationType.Kc2On, typeof(Kc2OnEventProcessor))]
        [InlineData(InformationType.RplRequest, typeof(RplRequestKcaEventProcessor))]
        [InlineData(InformationType.BackupStarted, null)]
        public void EventFromKeyCentreGetsTheProcessorRegisteredForItsType(InformationType type, Type expected)
        {
            // The processors' dependencies are registered as fakes that return null for every
            // call.
            var container = new UnityContainer();
            container.RegisterInstance(Fake<ISettingsManager>(call => null));
            container.RegisterInstance(Fake<IEnvelopeWrapper>(call => null));
            container.RegisterInstance(Fake<IServerStateService>(call => null));

            var processor = new KcaEventProcessorFactory(container).Create(type);

            Assert.Equal(expected, processor?.GetType());
        }

        /// <summary>
        /// Saving happens only when the flag was false, but the flag ends true either way.
        /// </summary>
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void Kc2OnSavesTheSecuritySettingsOnlyWhenTheFlagChangesAndConsumesTheEvent(bool kc2, bool saved)
        {
            var settings = new SecuritySettingsSection { KC2 = kc2 };
            var manager = Fake<ISettingsManager>(call => call.MethodName == "LoadSettings" ? settings : null);
            var repository = Fake<IEntityRepository>(call => null);
            var kcaEvent = new KcaToNcc();

            new Kc2OnEventProcessor(manager, new ResetDictionaryProcessor(Fake<IServerStateService>(call => null))).ProcessEvent(kcaEvent, repository);

            Assert.True(settings.KC2);
            Assert.Equal(saved, calls.Any(c => c.MethodName == "SaveSettings"));
            // The event is deleted and then saved, in that order, whether or not the settings were
            // saved.
            Assert.Equal(new[] { "Delete", "Save" }, calls.Where(c => c.MethodName == "Delete" || c.MethodName == "Save").Select(c => c.MethodName));
            Assert.Same(kcaEvent, calls.First(c => c.MethodName == "Delete").Args[0]);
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
    }
}
