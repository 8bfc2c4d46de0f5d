namespace Lantevan.WinNcc.Tests.Directories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Text;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.FirewallSettings;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Directories;
    using Lantevan.WinNcc.Directories.Data;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Journals;
    using Lantevan.WinNcc.Edm.Repositories;
    using Lantevan.WinNcc.NativeInterop;
    using Lantevan.WinNcc.ServiceLocation;
    using Unity;
    using Xunit;

    /// <summary>
    /// Справочники узла: файлы, собранные из данных записей, и правила, на которых они держатся.
    /// </summary>
    public class DirectoriesTests
    {
        static DirectoriesTests()
        {
            EntityIds.Register();
        }

        [Fact]
        public void ChecksumListSignsTheNodesListedFilesAndThenItself()
        {
            var node = new Workstation { InnerNetworkIdentifier = 0x1A };
            var aps = new ApsTxtFile(new ApsBuilder()) { FileName = "APS001A.TXT" };
            aps.SetContent(Encoding.ASCII.GetBytes("00010010=HQ\r\n"));
            var apl = new AplTxtFile { FileName = "APL001A.TXT" };
            apl.SetContent(new byte[] { 1 });

            var crg = new ApnCrgFile(new AafRecord[] { aps, apl }, node);
            crg.Generate(node);

            string[] lines = Encoding.ASCII.GetString(crg.GetContent()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            string first = string.Format("APS001A.TXT={0:X8}", aps.GetImito());
            int own = BitConverter.ToInt32(HashProvider.CalculateImito(Encoding.ASCII.GetBytes(first + "\r\n")), 0);
            Assert.Equal(new[] { first, string.Format("APN001A.CRG={0:X8}", own) }, lines);
        }

        [Fact]
        public void CoordinatorWithStaticNatGetsItsAdapterRecordAndPublishesItsOtherAddresses()
        {
            var settings = (StaticNATSettings)FirewallSettingsFactory.Create(NodeType.Coordinator, FirewallType.StaticNAT);
            settings.IPAddresses.Add("203.0.113.5");
            settings.IPAddresses.Add("203.0.113.6");
            settings.UseFixedIP = true;
            settings.FixedIPAddress = "203.0.113.6";
            settings.AdapterIPAddressType = AdapterIPAddressType.IPAddress;
            settings.FirewallAdapterIPAddress = "10.0.0.1";
            var coordinator = Coordinator(1, settings);
            var workstation = new NetworkNodeData(2);

            var builder = IpLirRecordBuilderFactory.GetBuilders(DomainModel.Coordinator, FirewallType.StaticNAT).Single();

            Assert.Equal(new[] { "1A2B00010000 17 E:10.0.0.1-203.0.113.6:OUT:FIX" }, builder.GetRecords(coordinator, coordinator).Select(x => x.GetStringValue()));
            Assert.Equal(new[] { "1A2B00010000 17 203.0.113.5:OUT" }, builder.GetRecords(workstation, coordinator).Select(x => x.GetStringValue()));
        }

        [Fact]
        public void WorkstationStaticNatSettingWithoutRecordsOfItsOwnGetsStatAfterAnotherSetting()
        {
            var fixedSettings = (StaticNATSettings)FirewallSettingsFactory.Create(NodeType.Workstation, FirewallType.StaticNAT);
            fixedSettings.IPAddresses.Add("203.0.113.5");
            fixedSettings.UseFixedIP = true;
            fixedSettings.FixedIPAddress = "203.0.113.5";
            fixedSettings.ConfigurationType = ConfigurationType.K0;
            var plainSettings = (StaticNATSettings)FirewallSettingsFactory.Create(NodeType.Workstation, FirewallType.StaticNAT);
            plainSettings.ConfigurationType = ConfigurationType.K1;
            var workstation = new NetworkNodeData(2) { NetworkNumber = 0x1A2B, CoordinatorNumberInternal = 1, NumberOnCoordinator = 2 };
            workstation.FirewallSettings.Add(FirewallSettingsFactory.WriteToXml(fixedSettings));
            workstation.FirewallSettings.Add(FirewallSettingsFactory.WriteToXml(plainSettings));

            var builder = IpLirRecordBuilderFactory.GetBuilders(DomainModel.Workstation, FirewallType.StaticNAT).OfType<WorkstationStaticFirewallRecordBuilder>().Single();

            Assert.Equal(new[] { "1A2B00010002 17 K0:203.0.113.5:55777:FIX", "1A2B00010002 17 K1:STAT:55777" }, builder.GetRecords(workstation, workstation).Select(x => x.GetStringValue()));
        }

        [Theory]
        [InlineData(55777u, "1A2B00010000 17 DNS://gw.example:OUT")]
        [InlineData(5000u, "1A2B00010000 17 DNS://gw.example:5000")]
        public void CoordinatorDnsRecordWritesTheDefaultPortAsOut(uint port, string expected)
        {
            var settings = (StaticNATSettings)FirewallSettingsFactory.Create(NodeType.Coordinator, FirewallType.StaticNAT);
            settings.Port = port;
            var coordinator = Coordinator(1, settings);
            coordinator.UseDns = true;
            coordinator.DnsNames.Add("gw.example");

            var builder = IpLirRecordBuilderFactory.GetBuilders(DomainModel.Coordinator, null).OfType<CoordinatorDnsRecordBuilder>().Single();

            Assert.Equal(new[] { expected }, builder.GetRecords(coordinator, coordinator).Select(x => x.GetStringValue()));
        }

        [Fact]
        public void NodeMatrixListsEachNodeOnceInOrderAndSetsOneBitPerLink()
        {
            var builder = new NMatrixBuilder();
            var pairs = new List<NodeMatrixPairRecord> { new NodeMatrixPairRecord(2, 7, 1, 5), new NodeMatrixPairRecord(1, 5, 2, 7) };

            List<NodeMatrixRecord> nodes = builder.GetNMatrixNodeRecordsByPairs(pairs);
            var buffer = new byte[1];
            var indexes = nodes.Select((node, i) => new { node, i }).ToDictionary(x => x.node, x => x.i + 1);
            builder.FillOwnLinkedInfo(0, 0, buffer);
            builder.FillOwnLinkedInfo(1, 0, buffer);
            builder.FillNodeMatrixPairForNode(pairs, indexes, 0, buffer);

            Assert.Equal(new[] { "00010005", "00020007" }, nodes.Select(x => Encoding.ASCII.GetString(x.GetBytes())));
            Assert.Equal(0x80 | 0x40 | 0x20, buffer[0]);
        }

        [Fact]
        public void NodeMapSortsType2StationsAfterOthersAndAsEqualAmongThemselves()
        {
            var first = new NodeMapRecord { InnerNetworkId = 1, StationType = 2 };
            var second = new NodeMapRecord { InnerNetworkId = 2, StationType = 2 };

            Assert.Equal(0, NodeMapRecord.CompareMapData(first, second));
            Assert.Equal(-1, NodeMapRecord.CompareMapData(new NodeMapRecord { InnerNetworkId = 3, StationType = 1 }, first));
        }

        [Fact]
        public void NodeDictionariesWithBothTheMatrixAndTheNodeNamesAreRefused()
        {
            var matrix = new NMatrixDatFile(new NMatrixBuilder(), 1);
            matrix.SetContent(new byte[] { 1 });
            var names = new NodeNameDocFile();
            names.SetContent(new byte[] { 2 });
            var repository = Fake.Of<IEntityRepository>((call, args) => null);

            Assert.Throws<ArgumentException>(() => new DatabaseNodeInformationService(repository)
                .SaveDictionariesForNode(new Workstation(), new AafRecord[] { matrix, names }, repository));
        }

        private static NetworkNodeData Coordinator(int id, BaseFirewallSettings settings)
        {
            return new NetworkNodeData(id)
            {
                IsCoordinator = true,
                NetworkNumber = 0x1A2B,
                NumberInsideNetwork = 1,
                CoordinatorFirewallSettings = FirewallSettingsFactory.WriteToXml(settings)
            };
        }
    }

    /// <summary>
    /// Упаковка ключевой информации узла; идет отдельно от других тестов, так как подменяет журнальный репозиторий в локаторе служб.
    /// </summary>
    [Collection(nameof(KeyInformationPackerTests))]
    public class KeyInformationPackerTests
    {
        static KeyInformationPackerTests()
        {
            EntityIds.Register();
        }

        [Fact]
        public void KeySetIsPackedWithTheRevocationListsOfBothNetworks()
        {
            var node = new NumberedWorkstation(0x1A2B);
            var keys = new Dictionary<string, byte[]> { { "d_station/keys.bin", new byte[] { 7, 7 } } };
            byte[] keySet = PackedFiles(keys, DateTime.MinValue);
            var journal = ServiceLocator.Current.IsRegistered<IJournalRepository>() ? ServiceLocator.Current.Resolve<IJournalRepository>() : null;
            ServiceLocator.Current.RegisterInstance(Fake.Of<IJournalRepository>((call, args) =>
                call.MethodName == "GetKeyBinaryForNode" ? new NetworkNodeKeysBinary { Keys = keySet } : null));
            var repository = Fake.Of<IEntityRepository>((call, args) => call.MethodName == "GetById" ? new KeyInfo() : null);
            CrlContainer.Instance.P7sOwnNetwork = new byte[] { 1 };
            CrlContainer.Instance.P7sTrustedNetwork = new byte[] { 2 };
            try
            {
                var pack = new KeyInformationPacker().GetKeysForNode(node, repository, true, "kea1a2b");

                keys.Add("d_station/1A2B_trl.p7s", new byte[] { 1 });
                keys.Add("d_station/0000_trl.p7s", new byte[] { 2 });
                Assert.Equal(PackedFiles(keys, DateTime.Now.Date, 1), pack.Content);
                Assert.Equal(new DateTime(2024, 3, 5), pack.DateCreated);
                Assert.Equal("kea1a2b", pack.Name);
            }
            finally
            {
                CrlContainer.Instance.P7sOwnNetwork = null;
                CrlContainer.Instance.P7sTrustedNetwork = null;
                if (journal != null)
                {
                    ServiceLocator.Current.RegisterInstance(journal);
                }
            }
        }

        /// <summary>
        /// Пакет заглушки pack_ke: первые <paramref name="skip"/> файлов датированы <see cref="DateTime.MinValue"/>, остальные - <paramref name="time"/>.
        /// </summary>
        private static byte[] PackedFiles(Dictionary<string, byte[]> files, DateTime time, int skip = 0)
        {
            IntPtr handle = PackKe.PKEGlueOpenBuffer(new byte[0], 0);
            foreach (var file in files)
            {
                PackKe.PKEGlueAddFile(handle, file.Key, file.Value, file.Value.Length, 0, skip-- > 0 ? DateTime.MinValue : time);
            }
            int size;
            PackKe.PKEGlueSerializeToBuffer(handle, IntPtr.Zero, out size);
            var bytes = new byte[size];
            var pinned = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            PackKe.PKEGlueSerializeToBuffer(handle, pinned.AddrOfPinnedObject(), out size);
            pinned.Free();
            PackKe.PKEGlueCloseObject(handle);
            return bytes;
        }

        private sealed class NumberedWorkstation : Workstation
        {
            public NumberedWorkstation(int networkNumber)
            {
                NetworkNumber = networkNumber;
            }
        }

        private sealed class KeyInfo : NetworkNodeKeyInfo
        {
            public KeyInfo()
            {
                DateFormKeyInfo = new DateTime(2024, 3, 5);
            }
        }
    }

    [CollectionDefinition(nameof(KeyInformationPackerTests), DisableParallelization = true)]
    public class KeyInformationPackerCollection
    {
    }

    /// <summary>
    /// Счетчики идентификаторов сущностей, которые создают тесты справочников и оберток; регистрируются один раз.
    /// </summary>
    internal static class EntityIds
    {
        static EntityIds()
        {
            EntityIdGenerator.Register<NetworkObject>("[Ncc].[NetworkObject]");
            EntityIdGenerator.Register<Network>("[Ncc].[Network]");
            EntityIdGenerator.Register<Envelope>("[Ncc].[Envelope]");
            EntityIdGenerator.Register<NetworkNodeEnvelope>("[Ncc].[NetworkNode_Envelope]");
        }

        public static void Register()
        {
        }
    }

    /// <summary>
    /// Заглушка интерфейса: на каждый вызов отвечает данная функция (она же может задать out-параметры в args);
    /// null для метода, возвращающего значение, дает значение по умолчанию.
    /// </summary>
    internal sealed class Fake : RealProxy
    {
        private readonly Func<IMethodCallMessage, object[], object> answer;

        private Fake(Type type, Func<IMethodCallMessage, object[], object> answer)
            : base(type)
        {
            this.answer = answer;
        }

        public static T Of<T>(Func<IMethodCallMessage, object[], object> answer)
        {
            return (T)new Fake(typeof(T), answer).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            object[] args = call.Args;
            object result = answer(call, args);
            var returnType = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
            if (result == null && returnType.IsValueType && returnType != typeof(void))
            {
                result = Activator.CreateInstance(returnType);
            }
            return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
        }
    }
}
