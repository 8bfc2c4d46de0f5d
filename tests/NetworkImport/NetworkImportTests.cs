using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using Lantevan.WinNcc.Communication.Server.NetworkImportManager;
using Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Journals;
using Lantevan.WinNcc.NetworkExport;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using Xunit;

namespace Lantevan.WinNcc.Tests.NetworkImport
{
    /// <summary>
    /// Trusted-network import checks and analysis, and building of export files, without a database.
    /// The import of network 10 (000A) has a coordinator 000A0001 (gateway), the NCC 000A0002 and a
    /// workstation 000A0003, one user on each node.
    /// </summary>
    public class NetworkImportTests
    {
        private static readonly Encoding ImportEncoding = EncodingHelper.GetInternetworkInfoEncoding();

        private static readonly Dictionary<ImportFileType, string[]> ConsistentImport = new Dictionary<ImportFileType, string[]>
        {
            [ImportFileType.NetworkNode] = new[] { "Coord 1 S 0000000A00010000 000A0001", "Ncc 1 A 0000000A00010002 000A0002", "Ws 1 A 0000000A00010003 000A0003" },
            [ImportFileType.UserList] = new[] { "000A0101 000A0201 000A0001 1 1", "000A0102 000A0202 000A0002 1 1", "000A0103 000A0203 000A0003 1 1" },
            [ImportFileType.Aboname] = new[] { "000A0101 Admin", "000A0102 Operator", "000A0103 Clerk" },
            [ImportFileType.BanClir] = new[] { "0017 000A0001 0", "0004 000A0002 0", "0001 000A0003 0" },
            [ImportFileType.Gateway] = new[] { "N 10", "S 1", "L 1", "E 0" },
        };

        [Fact]
        public void ConsistentImportPassesVerification()
        {
            var verifier = CreateVerifier();
            var files = Files(ConsistentImport);

            Assert.False(verifier.HasConflictData(files));
            Assert.Empty(verifier.VerifyInconsistentData(files, 10));
        }

        [Fact]
        public void UserWithoutNameIsReportedWithTheNodeOnlyHeUses()
        {
            var errors = CreateVerifier().VerifyInconsistentData(Files(ConsistentImport, ImportFileType.Aboname, "000A0101 Admin", "000A0102 Operator"), 10).ToList();

            Assert.Equal(2, errors.Count);
            Assert.Contains(errors, e => e.ErrorType == ImportErrorType.InconsistentUserInfo && e.ObjectType == DomainModel.User && e.ObjectData["InnerNetworkIdentifier"] == "000A0103");
            Assert.Contains(errors, e => e.ErrorType == ImportErrorType.InconsistentNodeInfo && e.ObjectData["InnerNetworkIdentifier"] == "000A0003" && e.ObjectData["Name"] == "Ws");
        }

        [Fact]
        public void ErrorsOfTheNccNodeAndItsUserAreNotReported()
        {
            Assert.Empty(CreateVerifier().VerifyInconsistentData(Files(ConsistentImport, ImportFileType.Aboname, "000A0101 Admin", "000A0103 Clerk"), 10));
        }

        [Theory]
        [InlineData(ImportFileType.BanClir, new[] { "0017 000A0001 0", "0001 000A0003 0" })] // no node with the NCC task
        [InlineData(ImportFileType.Gateway, new[] { "N 10", "L 5" })] // gateway is not among the nodes
        [InlineData(ImportFileType.NetworkNode, new string[0])] // empty node list
        public void ConflictingImportIsRefused(ImportFileType fileType, string[] lines)
        {
            Assert.True(CreateVerifier().HasConflictData(Files(ConsistentImport, fileType, lines)));
        }

        [Fact]
        public void ConflictingFirstImportMarksItsEnvelopeAsError()
        {
            var content = new ImportContent { NetworkNumber = 10, EnvelopeName = "0A0B0C0D.ctl", ImportFiles = Files(ConsistentImport, ImportFileType.NetworkNode) };
            var ncc = new Coordinator();
            var ownNetwork = new Network { Number = 20 };
            var repository = Fake<IEntityRepository>(call => call.MethodName == "GetImportContent" ? content
                : call.MethodName == "GetNodeWithNccTask" ? ncc : call.MethodName == "GetOwnNetwork" ? (object)ownNetwork : null);
            var marked = new List<object>();
            var logger = Fake<IEnvelopeLogger>(call => { marked.Add(call.MethodName + ":" + call.Args[1]); return null; });

            using (var analyzer = new ImportAnalyzer(repository, new ImportVerifier(repository, logger), logger))
            {
                analyzer.Analyze(10);
            }

            Assert.Equal(new[] { "UpdateEnvelopeStatus:" + EnvelopeEventStatus.ErrorData }, marked);
        }

        [Fact]
        public void DeltaGivesAddedAndDeletedLines()
        {
            var previous = Content(Files(ConsistentImport), ImportFileType.Aboname);
            var current = Content(Files(ConsistentImport, ImportFileType.Aboname, "000A0101 Admin", "000A0102 Operator", "000A0103 Chief clerk"), ImportFileType.Aboname);

            var delta = new ImportDelta(ImportFileType.Aboname, previous, current);

            Assert.False(delta.AreFilesEquals());
            Assert.Equal("Chief clerk", delta.GetAddedLines().Single()["Name_Abn"]);
            Assert.Equal("Clerk", delta.GetDeletedLines().Single()["Name_Abn"]);
            Assert.Equal(3, delta.GetAllLinesForPreviousFile().Count());
            Assert.Empty(new ImportDelta(ImportFileType.Aboname, current, current).GetAddedLines());
        }

        [Fact]
        public void GroupRegistrationsOfNodesWithErrorsAreLeftOut()
        {
            var previous = Files(ConsistentImport, ImportFileType.NodeGrp, "000A0301 000A0002 A");
            var current = Files(ConsistentImport, ImportFileType.NodeGrp, "000A0301 000A0001 A", "000A0301 000A0003 A");
            var errors = new[] { new ImportErrorDescription(ImportErrorType.InconsistentNodeInfo, DomainModel.NetworkNode) { ObjectData = new Dictionary<string, string> { ["InnerNetworkIdentifier"] = "000A0003" } } };
            var cache = Fake<IImportOperationCache>(call => call.MethodName == "GetEntityObjectByInnerNetworkIdentifier" ? (object)IdOf((string)call.Args[0]) : null);

            var container = Fake<IImportDeltaContainer>(call => call.MethodName == "get_Item"
                ? new ImportDelta((ImportFileType)call.Args[0], Content(previous, (ImportFileType)call.Args[0]), Content(current, (ImportFileType)call.Args[0]))
                : null);

            var operations = new NetworkNodeNetworkGroupRegistrationAnalyzer(container, cache, errors, new ImportErrorDescription[0])
                .Analyze().ToList();

            Assert.Equal(new[] { OperationMode.CreateAssociation, OperationMode.DeleteAssociation }, operations.Select(o => o.OperationMode).ToArray());
            Assert.Equal(IdOf("000A0001"), operations[0].OperationData.Get("FirstObject"));
            Assert.Equal(IdOf("000A0301"), operations[0].OperationData.Get("SecondObject"));
            Assert.Equal(IdOf("000A0002"), operations[1].OperationData.Get("FirstObject"));
        }

        [Fact]
        public void ErrorsOfTheGatewayNodeAndItsUserAreNotReported()
        {
            var import = new Dictionary<ImportFileType, string[]>(ConsistentImport)
            {
                [ImportFileType.Aboname] = new[] { "000A0102 Operator", "000A0103 Clerk" },
                [ImportFileType.BanClir] = new[] { "0004 000A0002 0", "0001 000A0003 0" },
            };

            Assert.Empty(CreateVerifier().VerifyInconsistentData(Files(import), 10));
        }

        [Fact]
        public void UserLeavingAGroupThatBecomesADivisionIsUnregisteredFromTheNode()
        {
            var container = Container(Files(ConsistentImport), Files(ConsistentImport, ImportFileType.UserList, "000A0101 000A0201 000A0003 1 1", "000A0102 000A0202 000A0002 1 1", "000A0103 000A0201 000A0003 1 1"));
            var cache = Fake<IImportOperationCache>(call => call.MethodName == "GetEntityObjectByInnerNetworkIdentifier" || call.MethodName == "GetLinkableNetworkObjectByCollectiveTypeNumber" ? (object)IdOf((string)call.Args[0]) : null);

            var operations = new LinkableObjectRegistrationOnNodesAnalyzer(container, cache, new ImportErrorDescription[0], new ImportErrorDescription[0]).Analyze().ToList();

            Assert.Contains(operations, o => o.OperationMode == OperationMode.Delete && IdOf("000A0101").Equals(o.OperationData.Get("LinkableNetworkObject")) && IdOf("000A0001").Equals(o.OperationData.Get("NetworkNode")));
        }

        [Fact]
        public void DnsNameWithAGroupPrefixIsTakenWhole()
        {
            var container = Container(Files(ConsistentImport), Files(ConsistentImport, ImportFileType.IP, "000A00010000 17 K0:DNS://ns.example"));
            var cache = Fake<IImportOperationCache>(call => call.MethodName == "GetNetworkNodeByNetworkAddress" ? (object)IdOf("000A0001")
                : call.MethodName == "GetOperationById" ? new OperationBase(DomainModel.Coordinator, OperationMode.Update) : null);

            var operation = new IplirAnalyzer(container, cache, new ImportErrorDescription[0], new ImportErrorDescription[0]).Analyze().Single();

            Assert.Equal(new[] { "ns.example" }, (List<string>)operation.OperationData.Get("DnsNames"));
        }

        [Fact]
        public void VpnFileDescribesBothNetworks()
        {
            var networks = new Dictionary<int, Network>
            {
                [1] = new Network { Number = 10, MaxVer = 4, SoftwareType = "CUSTOM 4.X" },
                [2] = new Network { Number = 300, MaxVer = 3 },
            };
            ServiceLocator.Current.RegisterInstance(Fake<IEntityRepository>(call => call.MethodName == "GetById" ? networks[(int)call.Args[0]] : null));

            var file = new VpnFileCreator(1, 2, string.Empty, string.Empty, "export").CreateExportData(null).Single();
            var information = VpnFileInformation.CreateFromStream(file.Content);

            Assert.Equal("000A012C.vpn", file.Name);
            Assert.Equal(10, information.SourceNetworkNumber);
            Assert.Equal(300, information.TargetNetworkNumber);
            Assert.Equal(4, information.MaximumVersion);
            Assert.Equal(3, information.Version);
            Assert.Equal("CUSTOM 4.X", information.NetworkType);
            Assert.Equal("export", information.Comment);
        }

        private static Guid IdOf(string innerNetworkIdentifier)
        {
            return new Guid(int.Parse(innerNetworkIdentifier, System.Globalization.NumberStyles.HexNumber), 0, 0, new byte[8]);
        }

        private static List<ImportFile> Files(Dictionary<ImportFileType, string[]> import, ImportFileType? replaced = null, params string[] lines)
        {
            var files = new Dictionary<ImportFileType, string[]>(import);
            if (replaced.HasValue)
            {
                files[replaced.Value] = lines;
            }

            return files.Select(x => new ImportFile
            {
                Name = x.Key.ToString(),
                ImportFileType = x.Key,
                Content = ImportEncoding.GetBytes(string.Concat(x.Value.Select(line => line + "\r\n")))
            }).ToList();
        }

        private static IImportDeltaContainer Container(List<ImportFile> previous, List<ImportFile> current)
        {
            return Fake<IImportDeltaContainer>(call => call.MethodName == "get_Item"
                ? new ImportDelta((ImportFileType)call.Args[0], Content(previous, (ImportFileType)call.Args[0]), Content(current, (ImportFileType)call.Args[0]))
                : null);
        }

        private static byte[] Content(List<ImportFile> files, ImportFileType fileType)
        {
            return files.FirstOrDefault(x => x.ImportFileType == fileType)?.Content ?? new byte[0];
        }

        private static ImportVerifier CreateVerifier()
        {
            var ownNetwork = new Network { Number = 20 };
            return new ImportVerifier(Fake<IEntityRepository>(call => call.MethodName == "GetOwnNetwork" ? ownNetwork : null), Fake<IEnvelopeLogger>(call => null));
        }

        private static T Fake<T>(Func<IMethodCallMessage, object> answer)
        {
            return (T)new FakeProxy(typeof(T), answer).GetTransparentProxy();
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
