namespace Lantevan.WinNcc.Tests.Edm
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Threading;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.FirewallSettings;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Exceptions;
    using Xunit;

    /// <summary>
    /// Правила сущностей, на которых держатся операции с объектами сети и связями: имена, сети, типы коллективов, связи узлов.
    /// </summary>
    public class EntitiesTests
    {
        static EntitiesTests()
        {
            EntityIdGenerator.Register<NetworkObject>("[Ncc].[NetworkObject]");
            EntityIdGenerator.Register<Network>("[Ncc].[Network]");
            EntityIdGenerator.Register<NetworkNodesLink>("[Ncc].[NetworkNode_NetworkNode]");
        }

        [Fact]
        public void NamesADivisionWhenTheNameIsFreeInItsNetwork()
        {
            var network = new Network { IsOwnNetwork = true };
            var division = new Division(network);
            var asked = new List<object[]>();
            var repository = FakeRepository.Create(("SuchUserNameOrDivisionNameExists", a => { asked.Add(a); return false; }));

            division.SetName("Бухгалтерия", repository);

            Assert.Equal("Бухгалтерия", division.Name);
            Assert.Equal(new object[] { "Бухгалтерия", division.Id, network.Id }, asked[0]);
        }

        [Theory]
        [InlineData("")]
        [InlineData("   ")]
        [InlineData("a*b")]
        [InlineData("path/name")]
        [InlineData("one&two")]
        [InlineData("123456789012345678901234567890123456789012345678901")]
        public void RefusesEmptyTooLongOrIllegalNames(string name)
        {
            var division = new Division(new Network());

            Assert.Throws<BusinessRuleException>(() => division.SetName(name, null));
            Assert.Null(division.Name);
        }

        [Fact]
        public void RefusesANameTakenInTheNetwork()
        {
            var division = new Division(new Network());
            var repository = FakeRepository.Create(("SuchUserNameOrDivisionNameExists", a => true));

            Assert.Throws<NameNotUniqueException>(() => division.SetName("Склад", repository));
        }

        [Fact]
        public void UserNamesMayBeLongerAndAreTrimmed()
        {
            var user = new User(new Network());
            var repository = FakeRepository.Create(("SuchUserNameOrDivisionNameExists", a => false));
            var longName = new string('я', User.MaxUserNameLength);

            user.SetName("  " + longName + " ", repository);

            Assert.Equal(longName, user.Name);
            Assert.Throws<BusinessRuleException>(() => user.SetName(longName + "я", repository));
        }

        [Fact]
        public void AnObjectCannotMoveToAnotherNetwork()
        {
            var first = new Network();
            var second = new Network();
            var division = new Division();

            division.AddToNetwork(first);

            Assert.Same(first, division.Network);
            Assert.Throws<BusinessRuleException>(() => division.AddToNetwork(second));
            Assert.Same(first, division.Network);
        }

        [Fact]
        public void CollectiveTypeIdentifierMustBeIssued()
        {
            var user = new User(new Network());

            user.SetCollectiveTypeIdentifier(12);
            Assert.Equal(12, user.CollectiveTypeIdentifier);

            Assert.Throws<BusinessRuleException>(() => user.SetCollectiveTypeIdentifier(null));
            Assert.Throws<BusinessRuleException>(() => user.SetCollectiveTypeIdentifier(-1));
            Assert.Equal(12, user.CollectiveTypeIdentifier);
        }

        [Fact]
        public void LinkKeepsItsNodesInIdOrder()
        {
            var network = new Network { IsOwnNetwork = true };
            var first = Node(network);
            var second = Node(network);

            var link = new NetworkNodesLink(LinkStatus.NotSet, second, first);

            Assert.Same(first, link.FirstNetworkNode);
            Assert.Same(second, link.SecondNetworkNode);
            Assert.True(link.IsOwnNetworkLink);
            Assert.False(link.HasTechnicalLinkReason);
        }

        [Fact]
        public void LinkToTheCoordinatorStaysEnabledWhileItsReasonLasts()
        {
            var network = new Network { IsOwnNetwork = true };
            var link = new NetworkNodesLink(LinkStatus.DisabledInOwnNetwork, Node(network), Node(network), TechnicalLinkReasons.ClientToCoordinator);

            Assert.Equal(LinkStatus.Enabled, link.LinkStatus);
            Assert.False(link.CanChangeStatus(LinkStatus.DisabledInOwnNetwork));

            link.SetLinkStatus(LinkStatus.DisabledInOwnNetwork, false);
            Assert.Equal(LinkStatus.Enabled, link.LinkStatus);

            link.RemoveReasonForTechnicalLink(TechnicalLinkReasons.ClientToCoordinator);
            Assert.False(link.HasTechnicalLinkReason);
            Assert.True(link.CanChangeStatus(LinkStatus.DisabledInOwnNetwork));
        }

        [Fact]
        public void AnEnabledLinkCannotGoBackToAOneSidedProposal()
        {
            var network = new Network { IsOwnNetwork = true };
            var link = new NetworkNodesLink(LinkStatus.Enabled, Node(network), Node(network));

            Assert.False(link.CanChangeStatus(LinkStatus.EnabledInOwnNetwork));
            Assert.False(link.CanChangeStatus(LinkStatus.EnabledInTrustedNetwork));
            Assert.True(link.CanChangeStatus(LinkStatus.NotSet));
        }

        [Fact]
        public void TunnelRangeHoldsOrderedAddressesAndFindsThoseInside()
        {
            var factory = new TunnelIPRangeFactory();
            var node = new Workstation();

            var range = factory.Create(node, "10.0.0.1", "10.0.1.20");

            Assert.Equal("10.0.0.1-10.0.1.20", range.ToString());
            Assert.True(range.IsInRange("10.0.0.200"));
            Assert.False(range.IsInRange("10.0.1.21"));
            Assert.True(factory.Create(node, "192.168.1.1").IsInRange("192.168.1.1"));
            Assert.Throws<ArgumentException>(() => factory.Create(node, "10.0.0.9", "10.0.0.1"));
            Assert.Throws<ArgumentException>(() => factory.Create(node, "10.0.0", "10.0.0.5"));
            Assert.Throws<ArgumentException>(() => new OwnIPAddress("10.0.0.300"));
        }

        [Theory]
        [InlineData(NodeType.Workstation, FirewallType.RequestOnIPServer)]
        [InlineData(NodeType.Workstation, FirewallType.StaticNAT)]
        [InlineData(NodeType.Workstation, FirewallType.DynamicNAT)]
        [InlineData(NodeType.Workstation, FirewallType.Coordinator)]
        public void FirewallSettingsOfAWorkstationAreCheckedByTheirValidator(NodeType nodeType, FirewallType firewallType)
        {
            var workstation = new Workstation();
            var settings = FirewallSettingsFactory.CreateWithoutTcpTunnel(nodeType, firewallType, false);

            Assert.False(FirewallSettingValidation.Validate(settings, workstation, null).HasErrors());

            settings.UseTcpTunnel = true;
            Assert.True(FirewallSettingValidation.Validate(settings, workstation, null).HasErrors());
            settings.UseTcpTunnel = false;
            Assert.True(FirewallSettingValidation.Validate(settings, new Coordinator(), null).HasErrors());
        }

        [Fact]
        public void SystemUserChecksumFollowsItsPasswordHash()
        {
            var user = new StoredSystemUser();
            user.SetPasswordHash(new byte[] { 1, 2, 3 });
            var imito = user.Imito;

            user.SetPasswordHash(new byte[] { 1, 2, 4 });

            Assert.NotEqual(imito, user.Imito);
        }

        [Fact]
        public void AnAdapterAddressIsGivenOnlyWithASpecificAdapter()
        {
            var settings = FirewallSettingsFactory.CreateWithoutTcpTunnel(NodeType.Workstation, FirewallType.StaticNAT, false);
            settings.AdapterIPAddressType = AdapterIPAddressType.IPAddress;
            settings.FirewallAdapterIPAddress = "10.0.0.1";

            Assert.False(FirewallSettingValidation.Validate(settings, new Workstation(), null).HasErrors());

            settings.AdapterIPAddressType = AdapterIPAddressType.SetOnNode;
            Assert.True(FirewallSettingValidation.Validate(settings, new Workstation(), null).HasErrors());
        }

        [Fact]
        public void TwoNodesOfAFullNetworkTakeTwoFreedIdentifiers()
        {
            var network = new Network { IsOwnNetwork = true, NetworkObjectIdentifier = ushort.MaxValue };
            var pool = new[] { new SlowFreeNodeIdentifier { InnerNetworkId = 7 }, new FreeNodeIdentifier { InnerNetworkId = 8 } };
            var provider = new InnerNetworkIdentifierProvider(FakeRepository.Create(("Query", a => pool.AsQueryable())));
            int other = 0;
            var thread = new Thread(() => other = provider.GetNextNetworkObjectIdentifier(network));

            thread.Start();
            int mine = provider.GetNextNetworkObjectIdentifier(network);
            thread.Join();

            Assert.Equal(new[] { 7, 8 }, new[] { mine, other }.OrderBy(x => x));
        }

        [Fact]
        public void ALinkBetweenTwoForeignNetworksExportsNothing()
        {
            var first = Node(new Network());
            var second = Node(new Network());

            new NetworkNodesLink(LinkStatus.Enabled, first, second).AddForeignLinkToExport(FakeRepository.Create());

            Assert.Empty(first.ExportedNetworks);
            Assert.Empty(second.ExportedNetworks);
        }

        [Fact]
        public void AStoredEnabledLinkToANodeWithNoNetworkChangesItsStatus()
        {
            var link = new StoredNetworkNodesLink(Node(new Network { IsOwnNetwork = true }), new Workstation());

            link.SetLinkStatus(LinkStatus.NotSet, false);

            Assert.Equal(LinkStatus.NotSet, link.LinkStatus);
        }

        private static Workstation Node(Network network)
        {
            var node = new Workstation();
            node.AddToNetwork(network);
            Assert.True(node.Id > 0);
            return node;
        }

        private sealed class StoredSystemUser : SystemUser
        {
            public void SetPasswordHash(byte[] hash)
            {
                Password = hash;
            }
        }

        private sealed class StoredNetworkNodesLink : NetworkNodesLink
        {
            public StoredNetworkNodesLink(NetworkNode first, NetworkNode second)
                : base(LinkStatus.Enabled, first, second)
            {
                ChangeStamp = new byte[8];
            }
        }

        /// <summary>
        /// Свободный идентификатор, чтение отметки которого ждёт второго читателя (до полусекунды).
        /// </summary>
        private sealed class SlowFreeNodeIdentifier : FreeNodeIdentifier
        {
            private readonly Barrier readers = new Barrier(2);

            public override bool MarkForDelete
            {
                get
                {
                    var marked = base.MarkForDelete;
                    readers.SignalAndWait(500);
                    return marked;
                }

                set { base.MarkForDelete = value; }
            }
        }

        /// <summary>
        /// Репозиторий-заглушка: отвечает только на названные методы, на остальные бросает исключение.
        /// </summary>
        private sealed class FakeRepository : RealProxy
        {
            private readonly IDictionary<string, Func<object[], object>> answers;

            private FakeRepository(IDictionary<string, Func<object[], object>> answers)
                : base(typeof(IEntityRepository))
            {
                this.answers = answers;
            }

            public static IEntityRepository Create(params (string Method, Func<object[], object> Answer)[] answers)
            {
                var map = new Dictionary<string, Func<object[], object>>();
                foreach (var answer in answers)
                {
                    map[answer.Method] = answer.Answer;
                }

                return (IEntityRepository)new FakeRepository(map).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (!answers.TryGetValue(call.MethodName, out var answer))
                {
                    return new ReturnMessage(new NotSupportedException(call.MethodName), call);
                }

                return new ReturnMessage(answer(call.Args), null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
