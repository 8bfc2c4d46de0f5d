namespace Lantevan.WinNcc.Tests.Workflow
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.DataContracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Exceptions;
    using Lantevan.WinNcc.Contracts.FirewallSettings;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Contracts.Templates;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Factories;
    using Lantevan.WinNcc.Edm.NHibernate;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Workflow.ConflictManagement;
    using Lantevan.WinNcc.Workflow.ImportChangesVisualization;
    using Lantevan.WinNcc.Workflow.InitialNetworkDeployment;
    using Lantevan.WinNcc.Workflow.IpLirConverter;
    using Lantevan.WinNcc.Workflow.OperationHandlers;
    using Lantevan.WinNcc.Workflow.Templates;
    using Unity;
    using Xunit;

    /// <summary>
    /// Правила процессов ЦУС, работающие без базы данных: шаблоны, конфликты, имена при развёртывании сети, разбор ip.lir, срок лицензии.
    /// </summary>
    public class WorkflowTests
    {
        static WorkflowTests()
        {
            Identifiers<NetworkObject>("[Ncc].[NetworkObject]");
            Identifiers<Network>("[Ncc].[Network]");
            Identifiers<DnsWinsAddress>("[Ncc].[DnsWinsAddress]");
            Identifiers<FirewallSettings>("[Ncc].[FirewallSettings]");
        }

        [Fact]
        public void TemplateSectionsBecomeOperationsThatAllHaveExecutors()
        {
            var network = new Network { IsOwnNetwork = true };
            var nodes = new[] { Node(network), Node(network) };
            var template = new Template(TemplateNodeType.Workstation);
            var name = (NameSection)Template.CreateSection(TemplateSectionType.Name);
            name.MaskPrefix = "PC-";
            name.MaskPostfix = "";
            template.AddSection(name);
            template.AddSection(Template.CreateSection(TemplateSectionType.DnsServers));
            template.AddSection(Template.CreateSection(TemplateSectionType.WinsServers));
            var container = new TemplateContainer();
            container.SetTemplate(template);
            container.SetDnsServers(new[] { new DnsAddress(nodes[0], "10.0.0.53") });
            container.SetWinsServers(new[] { new WinsAddress(nodes[0], "10.0.0.54") });
            var repository = Fake.Repository(
                ("GetMaxNumberForNetworkNodeNameMask", a => 7),
                ("GetById", a => nodes.Single(n => n.Id == (int)a[0])));
            var converter = new TemplateConverter(repository);

            var operations = converter.Convert(converter.GetTemplateToOperationsConverters(container), nodes).ToList();

            Assert.Equal(new[] { "PC-8", "PC-9" }, operations.Where(o => o.OperationData.Contains("Name")).Select(o => o.OperationData.Get("Name")));
            var executors = OperationsHelper.GetOperationsExecutors();
            var ids = operations.Select(o => o.Id).ToList();
            foreach (var operation in operations.Where(o => o.OperationMode != OperationMode.Retrieve))
            {
                Assert.True(executors.ContainsKey(Tuple.Create(operation.OperationMode, operation.ObjectType, operation.Tag)), operation.ToString());
                // Ссылки на другие операции (их идентификаторы и списки) ведут только внутрь контейнера.
                foreach (var parameter in operation.OperationData)
                {
                    var references = parameter.Value is IEnumerable<OperationBase> list ? list.Select(o => (object)o.Id) : new[] { parameter.Value };
                    Assert.All(references.OfType<Guid>(), id => Assert.Contains(id, ids));
                }
            }

            Assert.Equal(2, operations.Count(o => o.Tag == "DnsServers"));
            Assert.Equal(2, operations.Count(o => o.Tag == "WinsServers"));
        }

        [Theory]
        [InlineData("1-2", true)]
        [InlineData("1-2,2-3", false)]
        public void AnOwnNetworkSplitIntoUnlinkedCoordinatorGroupsIsAConflict(string channels, bool fragmented)
        {
            var saved = new List<Conflict>();
            var asked = new List<object>();
            var repository = Fake.Repository(
                ("GetObjectIdsByQuery", a => new[] { 1, 2, 3 }),
                ("GetOwnInterserverChaneles", a => channels.Split(',').Select(c => new IntegerPair { FirstValue = c[0] - '0', SecondValue = c[2] - '0' }).ToList()),
                ("GetById", a => { asked.Add(a[0]); return new WholeNetworkConflictType(); }),
                ("Save", a => { saved.AddRange(a.OfType<Conflict>()); return null; }));

            new Fragmentation().Run(repository);

            Assert.Equal(fragmented, saved.Any());
            if (fragmented)
            {
                Assert.Equal((int)ConflictTypeNumber.UnlinkedSegments, asked.Single());
                var groups = SerializerHelper.DataContractSerializer.Deserialize<List<List<int>>>(saved.Single().Properties);
                Assert.Equal(new[] { "1,2", "3" }, groups.Select(g => string.Join(",", g.OrderBy(x => x))).OrderBy(x => x));
            }
        }

        [Theory]
        [InlineData(-1, ConflictTypeNumber.LicenseExpired, null)]
        [InlineData(5, ConflictTypeNumber.LicenseExpireIsComming, "5")]
        [InlineData(40, ConflictTypeNumber.Unknown, null)]
        public void OwnLicenceExpiryRaisesItsConflict(int daysLeft, ConflictTypeNumber expected, string properties)
        {
            var saved = new List<Conflict>();
            var asked = new List<object>();
            var licence = new ExpiringLicence(DateTime.Now.Date.AddDays(daysLeft));
            var repository = Fake.Repository(
                ("GetOwnLicense", a => licence),
                ("GetById", a => { asked.Add(a[0]); return new WholeNetworkConflictType(); }),
                ("Save", a => { saved.AddRange(a.OfType<Conflict>()); return null; }));

            new ExpiredRun().Run(repository);
            new ExpiringRun().Run(repository);

            Assert.Equal(expected == ConflictTypeNumber.Unknown ? new object[0] : new object[] { (int)expected }, asked);
            Assert.Equal(properties, saved.Select(c => c.Properties).SingleOrDefault());
        }

        [Fact]
        public void DeployedNodesAreNamedByTheMaskWithZeroPaddedNumbers()
        {
            var request = new InitialNetworkDeploymentRequest
            {
                CoordinatorNameMask = "Коорд " + MaskNameResolver.NumberMask,
                WorkstationNameMask = "АРМ " + MaskNameResolver.NumberMask + " ЦУС",
                NumberOfCoordinators = 12,
                NumberOfWorkstationsBehindCoordinator = 150,
            };

            var coordinator = MaskNameResolver.ResolveCoordName(request.CoordinatorNameMask, 3, request.NumberOfCoordinators);

            Assert.Equal("Коорд 03", coordinator);
            Assert.Equal("АРМ 03-007 ЦУС", MaskNameResolver.ResolveWorkstationName(request, coordinator, 7));
        }

        [Fact]
        public void IpLirStaticRecordsBecomeTheWorkstationsStaticNatSettings()
        {
            var workstation = Node(new Network { IsOwnNetwork = true });
            var parser = new IplirStatWorkstation(typeof(IplirStatWorkstation).GetCustomAttributes<IpLirRecordAttribute>(false).Select(a => a.Pattern));
            var errors = new List<string>();
            parser.ConvertorErrorMessageGenerated += (s, e) => errors.Add(e.ToString());

            parser.Parse(new[] { "STAT:5000", "010.000.000.001:OUT:FIX", "NOPROXY" }, workstation, Fake.Repository());

            Assert.True(errors.Count == 0, string.Join("; ", errors));
            var settings = (StaticNATSettings)workstation.Settings.Single().Settings;
            Assert.Equal(ConfigurationType.Any, settings.ConfigurationType);
            Assert.Equal(5000u, settings.Port);
            Assert.Equal(new[] { "10.0.0.1" }, settings.IPAddresses);
            Assert.True(settings.UseFixedIP);
            Assert.Equal("10.0.0.1", settings.FixedIPAddress);
        }

        [Theory]
        [InlineData("DNS://ns.example.org")]
        [InlineData("10.0.0.1:5000")]
        public void IpLirStaticRecordOfACoordinatorWithDynamicNatIsSkippedWithAWarning(string record)
        {
            var repository = Fake.Repository(("GetByIdList", a => new List<NetworkNode>()));
            var coordinator = new Coordinator();
            coordinator.AddToNetwork(new Network { IsOwnNetwork = true });
            coordinator.SetCoordinatorFirewallSettings(new FirewallSettings(), repository);
            coordinator.SetFirewallSettings(FirewallSettingsFactory.CreateWithoutTcpTunnel(NodeType.Coordinator, FirewallType.DynamicNAT, true), repository);
            var parser = new CoordinatorFirewallSettingsConverter(typeof(CoordinatorFirewallSettingsConverter).GetCustomAttributes<IpLirRecordAttribute>(false).Select(a => a.Pattern));
            var errors = new List<string>();
            var warnings = new List<string>();
            parser.ConvertorErrorMessageGenerated += (s, e) => errors.Add(e.ToString());
            parser.ConvertorMessageGenerated += (s, e) => { if (e.MessageType == ConverterMessageType.Warning) warnings.Add(e.ToString()); };

            parser.Parse(new[] { record }, coordinator, repository);

            Assert.True(errors.Count == 0, string.Join("; ", errors));
            Assert.Single(warnings);
            Assert.Equal(FirewallType.DynamicNAT, coordinator.CoordinatorFirewallSettings.Settings.FirewallType);
        }

        [Fact]
        public void ATerminalLineRepeatingAKeyInAnotherCaseIsReturnedUnhandled()
        {
            var line = "mode=manual MODE=auto";

            var unhandled = new WebProxyTermialSettingsHandler().Handle(new[] { line }, Node(new Network { IsOwnNetwork = true }), Fake.Repository());

            Assert.Equal(new[] { line }, unhandled);
        }

        [Fact]
        public void ASoftwareTypeChangeForAnUnstoredNetworkLeavesTheOtherImportNotices()
        {
            var update = new OperationBase(DomainModel.Network, OperationMode.Update);
            update.OperationData.Add("Id", 5);
            update.OperationData.Add("CrlFiles", true);
            update.OperationData.Add("SoftwareType", "Windows");

            // Сети с таким идентификатором в базе нет: подменный репозиторий возвращает null.
            var messages = new ImportChangesProcessor(Fake.Repository()).Process(new OperationContainerBase(new IOperation[] { update }), 1, true);

            Assert.Equal(DomainModel.CertificateFile, Assert.Single(messages).FirstModel);
        }

        [Fact]
        public void AWorkstationMovedToACoordinatorOfTheSameImportKeepsItsRenameNotice()
        {
            var workstation = Node(new Network { IsOwnNetwork = true });
            workstation.Name = "АРМ 1";
            // Координатор создаётся тем же импортом, в базе его ещё нет.
            var coordinator = new OperationBase(DomainModel.Coordinator, OperationMode.Create);
            coordinator.OperationData.Add("Name", "Коорд 2");
            var update = new OperationBase(DomainModel.Workstation, OperationMode.Update);
            update.OperationData.Add("Id", 7);
            update.OperationData.Add("Name", "АРМ 2");
            update.OperationData.Add("Coordinator", coordinator.Id);
            update.OperationData.Add("NumberOnCoordinator", 3);
            var repository = Fake.Repository(("GetById", a => (int)a[0] == 7 ? workstation : null));

            var messages = new ImportChangesProcessor(repository).Process(new OperationContainerBase(new IOperation[] { coordinator, update }), 1, true);

            Assert.Equal("Имя АРМ 1 изменено на АРМ 2.", Assert.Single(messages, m => m.FirstModel == DomainModel.Workstation).FirstMessage);
        }

        [Fact]
        public void AddingARoleWhoseTaskIsARetrieveOperationNamesTheNodeWhoseRolesChange()
        {
            var workstation = Node(new Network { IsOwnNetwork = true });
            workstation.Name = "АРМ 1";
            // Так импорт ссылается на прикладную задачу из базы: операцией получения с её идентификатором.
            var task = new OperationBase(DomainModel.AppliedTask, OperationMode.Retrieve);
            task.OperationData.Add("Id", 3);
            var registration = new OperationBase(DomainModel.AppliedTaskRegistration, OperationMode.Create);
            registration.OperationData.Add("AppliedTask", task.Id);
            registration.OperationData.Add("NetworkNode", 7);
            var repository = Fake.Repository(("GetById", a => (int)a[0] == 7 ? workstation : null));

            var messages = new ImportChangesProcessor(repository).Process(new OperationContainerBase(new IOperation[] { task, registration }), 1, true);

            Assert.Equal("Изменен состав ролей на узле АРМ 1.", Assert.Single(messages).FirstMessage);
        }

        [Fact]
        public void ChangingRoleParametersWhoseTaskIsARetrieveOperationLeavesTheAnalysisWhole()
        {
            var workstation = Node(new Network { IsOwnNetwork = true });
            workstation.Name = "АРМ 1";
            var task = new OperationBase(DomainModel.AppliedTask, OperationMode.Retrieve);
            task.OperationData.Add("Id", 3);
            var registration = new OperationBase(DomainModel.AppliedTaskRegistration, OperationMode.Update);
            registration.OperationData.Add("AppliedTask", task.Id);
            registration.OperationData.Add("NetworkNode", 7);
            var rename = new OperationBase(DomainModel.Workstation, OperationMode.Update);
            rename.OperationData.Add("Id", 7);
            rename.OperationData.Add("Name", "АРМ 2");
            var repository = Fake.Repository(("GetById", a => (int)a[0] == 7 ? workstation : null));

            var messages = new ImportChangesProcessor(repository).Process(new OperationContainerBase(new IOperation[] { task, registration, rename }), 1, true);

            Assert.Equal("Имя АРМ 1 изменено на АРМ 2.", Assert.Single(messages).FirstMessage);
        }

        [Fact]
        public void RegisteringAUserOnANodeFindsItsExecutor()
        {
            // Так собирает операцию сервер для RPL-запросов нового узла и добавления абонента.
            var operation = new OperationFactory().CreateOperation(DomainModel.Collective, OperationMode.Create);
            operation.OperationData.Add("LinkableNetworkObject", Guid.NewGuid());
            operation.OperationData.Add("NetworkNode", Guid.NewGuid());
            // Подменный репозиторий живёт в дочернем контейнере, чтобы не менять регистрации для других тестов.
            var locator = typeof(ServiceLocator).GetProperty(nameof(ServiceLocator.Current));
            var container = ServiceLocator.Current;
            var repositoryUsed = false;
            locator.SetValue(null, container.CreateChildContainer().RegisterInstance(Fake.Repository(("Dispose", a => { repositoryUsed = true; return null; }))));
            try
            {
                // Исполнитель найден (операция выполняется в своём репозитории) и останавливается на отсутствии в кэше созданных абонента и узла.
                Assert.Throws<OperationContainerProcessingException>(() => new OperationContainerHandler().ProcessSequenceOfOperations(new[] { operation }));
                Assert.True(repositoryUsed);
            }
            finally
            {
                locator.SetValue(null, container);
            }
        }

        [Fact]
        public void UpdatingANodeLinkThatDoesNotExistChangesNothing()
        {
            // Так импорт запрещает связь своего узла с доверенным, не проверяя, что связь уже есть.
            var network = new Network { IsOwnNetwork = true };
            var nodes = new[] { Node(network), Node(network) };
            var keys = new[] { Guid.NewGuid(), Guid.NewGuid() };
            var operation = new OperationFactory().CreateOperation(DomainModel.NetworkNodesLink, OperationMode.Update);
            operation.OperationData.Add("FirstNetworkNode", keys[0]);
            operation.OperationData.Add("SecondNetworkNode", keys[1]);
            operation.OperationData.Add("LinkStatus", LinkStatus.DisabledInTrustedNetwork);
            var cache = Fake.Of<IOperationContainerHandlerCache>(("Get", a => new OperationResult(Array.IndexOf(keys, (Guid)a[0]), typeof(Workstation))));
            // GetNetworkNodeLink не назван: связи между узлами нет.
            var repository = Fake.Repository(("GetById", a => nodes[(int)a[0]]));

            Assert.Null(new UpdateNetworkNodeLinkOperationExecutor().Execute(operation, cache, repository));
        }

        [Fact]
        public void AFailedSaveOfANodeLinkReachesTheLinkerForItsRetry()
        {
            var network = new Network { IsOwnNetwork = true };
            var nodes = new[] { Node(network), Node(network) };
            // Сохранение связи не удаётся, как при ошибке базы данных во время параллельного связывания.
            var repository = Fake.Repository(
                ("GetById", a => nodes[(int)a[0]]),
                ("Save", a => throw new InvalidOperationException("deadlock")));
            var linkerType = typeof(InitialNetworkDeployer).Assembly.GetType("Lantevan.WinNcc.Workflow.InitialNetworkDeployment.WorkstationsLinker.AllWorkstationsToAllNodesLinker");
            var linker = Activator.CreateInstance(linkerType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { false }, null);
            var link = linkerType.GetMethod("LinkWorkstationToNodeAndLinkUsers", BindingFlags.Instance | BindingFlags.NonPublic);

            var error = Assert.Throws<TargetInvocationException>(() => link.Invoke(linker, new object[] { 0, 1, -1, repository }));

            Assert.IsType<InvalidOperationException>(error.InnerException);
        }

        /// <summary>
        /// Регистрирует счётчик идентификаторов, не сбрасывая уже заведённый другими тестами.
        /// </summary>
        private static void Identifiers<T>(string table)
            where T : EntityKeyObject
        {
            try
            {
                EntityIdGenerator.NextId<T>();
            }
            catch (KeyNotFoundException)
            {
                EntityIdGenerator.Register<T>(table);
            }
        }

        private static Workstation Node(Network network)
        {
            var node = new Workstation();
            node.AddToNetwork(network);
            return node;
        }

        private sealed class WholeNetworkConflictType : ConflictType
        {
            public WholeNetworkConflictType()
            {
                IsForAllNetwork = true;
            }
        }

        private sealed class ExpiringLicence : License
        {
            private readonly DateTime expiration;

            public ExpiringLicence(DateTime expiration)
            {
                this.expiration = expiration;
            }

            public override DateTime? GetExpireDateTime() => expiration;
        }

        private sealed class Fragmentation : NetworkFragmentationConflictHandler
        {
            public void Run(IEntityRepository repository) => CheckConflicts(repository, new ConflictFactory(repository, Fake.Of<ILicenseContainer>()));
        }

        private sealed class ExpiredRun : LicenseExpiredConflictHandler
        {
            public void Run(IEntityRepository repository) => CheckConflicts(repository, new ConflictFactory(repository, Fake.Of<ILicenseContainer>()));
        }

        private sealed class ExpiringRun : LicenseExpireIsComingConflictHandler
        {
            public void Run(IEntityRepository repository) => CheckConflicts(repository, new ConflictFactory(repository, Fake.Of<ILicenseContainer>()));
        }

        /// <summary>
        /// Заглушка интерфейса (репозитория, контейнера лицензий): отвечает на названные методы, на остальные возвращает значение по умолчанию (пустую последовательность).
        /// </summary>
        private sealed class Fake : RealProxy
        {
            private readonly IDictionary<string, Func<object[], object>> answers;

            private Fake(Type type, IDictionary<string, Func<object[], object>> answers)
                : base(type)
            {
                this.answers = answers;
            }

            public static IEntityRepository Repository(params (string Method, Func<object[], object> Answer)[] answers) => Of<IEntityRepository>(answers);

            public static T Of<T>(params (string Method, Func<object[], object> Answer)[] answers)
            {
                return (T)new Fake(typeof(T), answers.ToDictionary(a => a.Method, a => a.Answer)).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var returnType = ((MethodInfo)call.MethodBase).ReturnType;
                object result = answers.TryGetValue(call.MethodName, out var answer)
                    ? answer(call.Args)
                    : returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType)
                    : returnType.IsGenericType && returnType.IsInterface && typeof(IEnumerable).IsAssignableFrom(returnType) ? Array.CreateInstance(returnType.GetGenericArguments()[0], 0).AsQueryable() : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
