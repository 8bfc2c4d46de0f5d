namespace Lantevan.WinNcc.Tests.UICommon
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Settings;
    using Lantevan.WinNcc.Factories;
    using Lantevan.WinNcc.UICommon.Collections;
    using Lantevan.WinNcc.ModelContracts;
    using Lantevan.WinNcc.UICommon.Comparers;
    using Lantevan.WinNcc.UICommon.Settings;
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Unity;
    using Xunit;

    /// <summary>
    /// Правила моделей представления клиента, работающие без окон WPF и сервера (сервер заменён заглушкой).
    /// </summary>
    public class ViewModelsTests
    {
        /// <summary>
        /// These are static because the service fake is registered once for the whole run. Tests
        /// clear Calls or set their own Answers before relying on them.
        /// </summary>
        private static readonly List<Tuple<string, object[]>> Calls = new List<Tuple<string, object[]>>();

        private static readonly Dictionary<string, Func<object[], object>> Answers = new Dictionary<string, Func<object[], object>>();

        static ViewModelsTests()
        {
            // ModelsFactory.Container is shared, so this registration serves every view model
            // created in the run.
            ModelsFactory.Container.RegisterInstance<IClientService>(ServiceFake.Create());
        }

        [Fact]
        public void EditsThroughTheProxyReachTheObjectAndAreRecordedOnce()
        {
            var user = new UserDto { Id = 41, Name = "Ivanov" };
            BaseDto current = user;
            // The proxy reads through the delegate, so pointing current at another object only
            // takes effect after ClearValueCache.
            dynamic proxy = new DtoProxy(() => current);
            var changed = new List<string>();
            ((INotifyPropertyChanged)proxy).PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            Assert.Equal("Ivanov", (string)proxy.Name);
            proxy.Name = "Petrov";
            // Setting the same value twice must raise PropertyChanged once and record the name
            // once.
            proxy.Name = "Petrov";
            // The conversion gives back the wrapped object itself, not a copy.
            UserDto asDto = proxy;

            Assert.Equal("Petrov", user.Name);
            Assert.Same(user, asDto);
            Assert.Equal(new[] { "Name" }, changed);
            Assert.Equal(new[] { "Name" }, (IList<string>)proxy.ChangedProperties);

            current = new UserDto { Name = "Sidorov" };
            Assert.Equal("Petrov", (string)proxy.Name);
            proxy.ClearValueCache();
            Assert.Equal("Sidorov", (string)proxy.Name);
            // An unknown member fails in the dynamic binder instead of returning null.
            Assert.Throws<Microsoft.CSharp.RuntimeBinder.RuntimeBinderException>(() => proxy.NoSuchMember);
        }

        [Fact]
        public void GlobalSettingsComeFromTheServerAndKeepTheLoadedCopy()
        {
            Answers["LoadSettings"] = args => new ObjectOptionsSection();
            Calls.Clear();
            var manager = new SettingsManager();

            // The loaded section becomes ObjectOptionsSection. GetInitialSection keeps a separate
            // copy, so edits to the loaded section do not reach it.
            var section = manager.LoadSettings(SettingsType.ObjectOperations);
            manager.ObjectOptionsSection.CreateUserOnNetworkNode = !manager.ObjectOptionsSection.CreateUserOnNetworkNode;
            // The same instance goes to the server's SaveSettings, checked by reference below.
            manager.SaveSettings(section);

            Assert.Same(section, manager.ObjectOptionsSection);
            Assert.NotSame(section, manager.GetInitialSection(SettingsType.ObjectOperations));
            Assert.NotEqual(((ObjectOptionsSection)manager.GetInitialSection(SettingsType.ObjectOperations)).CreateUserOnNetworkNode, manager.ObjectOptionsSection.CreateUserOnNetworkNode);
            Assert.Same(section, Calls.Single(c => c.Item1 == "SaveSettings").Item2[0]);
            // A settings type that was never loaded gives null.
            Assert.Null(manager.GetSection(SettingsType.Journal));
        }

        [Fact]
        public void ServersAlreadyShownKeepTheirOrderAndAddressesSortAsNumbers()
        {
            var shown = new List<DnsWinsServerDto> { new DnsWinsServerDto { Id = 3, Name = "Zeta", Address = "10.0.0.3" } };
            var servers = new List<DnsWinsServerDto>
            {
                new DnsWinsServerDto { Id = 5, Name = "beta", Address = "10.0.0.10" },
                new DnsWinsServerDto { Id = 4, Name = "Beta", Address = "10.0.0.9" },
                new DnsWinsServerDto { Id = 3, Name = "Zeta", Address = "10.0.0.3" },
                new DnsWinsServerDto { Id = 2, Name = "Alpha", Address = "10.0.0.2" }
            };

            servers.Sort(new DnsWinsServerDtoComparer(ListSortDirection.Ascending, shown));

            Assert.Equal(new[] { 3, 2, 4, 5 }, servers.Select(s => s.Id));
            // IPv4 addresses compare by number, so 2 comes before 10. The IPv6 address follows
            // them, and a value that is not an address comes last.
            Assert.Equal(new[] { "10.0.0.2", "10.0.0.10", "fe80::1", "name" },
                new[] { "name", "10.0.0.10", "fe80::1", "10.0.0.2" }.OrderBy(a => a, new IpAddressComparer()));
        }

        [Fact]
        public void RangeCollectionTellsItsSubscribersOfEveryChange()
        {
            var collection = new ObservableRangeCollection<int>();
            var actions = new List<string>();
            collection.CollectionChanged += (s, e) => actions.Add(e.Action.ToString());

            collection.Add(1);
            // ReplaceRange raises one Reset instead of a Remove or Add per item.
            collection.ReplaceRange(new[] { 2, 3 });
            collection.Remove(2);

            Assert.Equal(new[] { "Add", "Reset", "Remove" }, actions);
        }

        [Fact]
        public void SoftwareUpdatesComeOnTheFirstPageOnly()
        {
            Answers["GetSoftwareUpdatesWithoutContent"] = args => new[] { new SoftwareUpdateDto { Id = 1, Name = "update" } };
            var loader = new GetSoftwareUpdateLoader();

            // Page 0 holds every update. Any later page gives null rather than an empty list.
            Assert.Single(loader.GetObjects(0, 50));
            Assert.Null(loader.GetObjects(1, 50));
        }

        /// <summary>
        /// Заглушка клиентского сервиса: запоминает вызовы и отвечает на названные методы.
        /// </summary>
        private sealed class ServiceFake : RealProxy
        {
            private ServiceFake()
                : base(typeof(IClientService))
            {
            }

            public static IClientService Create()
            {
                // Every IClientService call goes through Invoke, so no implementation of the
                // interface is needed.
                return (IClientService)new ServiceFake().GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var returnType = ((MethodInfo)call.MethodBase).ReturnType;
                Calls.Add(Tuple.Create(call.MethodName, call.Args));
                // Every call is recorded, answered or not. Unanswered calls return the default for
                // value types and null otherwise, collections included.
                object result = Answers.TryGetValue(call.MethodName, out var answer)
                    ? answer(call.Args)
                    : returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
