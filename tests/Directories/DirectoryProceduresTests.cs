namespace Lantevan.WinNcc.Tests.Directories
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using Lantevan.WinNcc.Directories;
    using Lantevan.WinNcc.Directories.DataFormation;
    using Lantevan.WinNcc.Directories.Files;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.ServiceLocation;
    using Stubs.SqlServer;
    using Unity;
    using Unity.Injection;
    using Xunit;

    /// <summary>
    /// The directory builders' procedures on the database (tests/App.config's WinNccContext), on a small network the
    /// test writes (committed, as the builders read on their own connections) and removes afterwards.
    /// </summary>
    public class DirectoryProceduresTests : IDisposable
    {
        /// <summary>
        /// These ids are repeated as literals in the SQL of the constructor and of Remove, so a
        /// change here has to be made there as well.
        /// </summary>
        private const int Net = 880001, C1 = 880101, W1 = 880102, C2 = 880103, U1 = 880201, U2 = 880202;

        private static readonly string ConnectionString =
            TestDatabase.ConnectionString;

        public DirectoryProceduresTests()
        {
            // Builders resolve SqlConnection through the service locator; this registration points
            // them at the test database.
            ServiceLocator.Current.RegisterType<SqlConnection>(new InjectionConstructor(ConnectionString));
            // This clears rows left by an earlier run that never reached Dispose; without it the
            // inserts below fail on the fixed ids.
            Remove();
            // Parents are inserted before the rows that reference them. W1 is a workstation on C1
            // with MFTP on, and C1 is linked with both W1 and C2. U1's main collective is on W1,
            // while U2's collective on C1 is off.
            Exec(
                "insert into ncc.network (id, isownnetwork, exportversion, name, number, softwaretype) values (880001, true, 0, 'dir', 7701, 'Win')",
                "insert into ncc.networkobject (id, networkid) values (880101, 880001), (880102, 880001), (880103, 880001), (880201, 880001), (880202, 880001)",
                "insert into ncc.linkablenetworkobject (id, collectivetypeidentifier) values (880101, 1), (880102, 2), (880103, 3), (880201, 17), (880202, 18)",
                "insert into ncc.networknode (id, innernetworkidentifier, dictionarystatus, distributivestatus, ison, keysetstatus, laststatechange, name, "
                + "summarykeyinfostateid, dnsresolvingid, previousdictionarystatus, usedns, usemftp, usesmtp, caupdatestatus, mftpaddress) values "
                + "(880101, 257, 0, 0, true, 0, now(), 'Dir C1', 0, 0, 0, false, false, false, 0, null), "
                + "(880102, 258, 0, 0, true, 0, now(), 'Dir W1', 0, 0, 0, false, true, false, 0, '10.9.9.9'), "
                + "(880103, 259, 0, 0, true, 0, now(), 'Dir C2', 0, 0, 0, false, false, false, 0, null)",
                "insert into ncc.coordinator (id, numberinsidenetwork, tunnelscount) values (880101, 1, 4), (880103, 2, 0)",
                "insert into ncc.workstation (id, coordinatorid, coordinatornumber, numberoncoordinator) values (880102, 880101, 1, 2)",
                "insert into ncc.user (id, registrationpointadministratorauthority, innernetworkidentifier, issuecertificate, keydiskstatusid, name) values "
                + "(880201, false, 513, false, 0, 'Dir User'), (880202, false, 514, false, 0, 'Dir Peer')",
                "insert into ncc.collective (id, networknodeid, ison, linkablenetworkobjectid) values (880401, 880102, true, 880201), (880402, 880101, false, 880202)",
                "insert into ncc.usermaincollective (userid, collectiveid) values (880201, 880401)",
                "insert into ncc.user_user_link (id, user1id, user2id) values (880501, 880201, 880202)",
                "insert into ncc.useralias (id, name, userid) values (880601, 'diralias', 880201)",
                "insert into ncc.networknode_networknode (id, networknode1id, networknode2id, linkflags) values (880301, 880101, 880102, 0), (880302, 880101, 880103, 0)",
                "insert into ncc.interserverchannel (coordinator1id, coordinator2id) values (880101, 880103)",
                "insert into ncc.dnssegment (id, name) values (880701, 'dir segment')",
                "insert into ncc.dnswinsaddress (id, type, ipaddress, networknodeid, dnssegmentid) values (880801, 'DNS', '10.0.0.53', 880101, 880701)",
                "insert into ncc.networknodednsserver (networknodeid, addressid, ordernumber) values (880102, 880801, 1)",
                "insert into ncc.dnszone (id, dnssegmentid, name) values (880901, 880701, 'dir.local')",
                "insert into ncc.appliedtask (id, code, name) values (880951, 73, 'ViPNet Terminal'), (880952, 1262, 'Chat and file exchange')",
                "insert into ncc.networknode_appliedtask (id, appliedtaskid, networknodeid) values (880961, 880951, 880102), (880962, 880952, 880102)",
                "insert into ncc.ownipaddress (id, networknodeid, value) values (880971, 880101, '192.168.0.1')",
                "insert into ncc.dnsname (id, networknodeid, value) values (880981, 880101, 'c1.dir.local')",
                "insert into ncc.tunneliprange (id, networknodeid, ipleft, ipright) values (880991, 880101, '10.1.0.1', null)");
        }

        /// <summary>
        /// xUnit creates one instance per test, so the network is written and removed around every
        /// test.
        /// </summary>
        public void Dispose()
        {
            Remove();
        }

        [Fact]
        public void PerNodeTextFilesCarryTheNodesUsersAliasesLinksAndDnsServers()
        {
            var w1 = Node(new Workstation { InnerNetworkIdentifier = 258 }, W1);
            var targets = new[] { C1, W1, C2 };

            var apsBuilder = new ApsBuilder();
            apsBuilder.InitializeCommonData(targets);
            var aps = Build(new ApsTxtFile(apsBuilder), w1);
            Assert.Equal("APS0102.TXT", aps.Item1);
            Assert.Contains("diralias", aps.Item2);

            var apaBuilder = new ApaBuilder();
            apaBuilder.InitializeCommonData(targets);
            var apa = Build(new ApaTxtFile(apaBuilder), w1);
            Assert.Contains("Dir User", apa.Item2);
            Assert.Contains("Dir Peer", apa.Item2); // registered on C1, which W1 is linked with
            var c2Apa = Build(new ApaTxtFile(apaBuilder), Node(new Coordinator { InnerNetworkIdentifier = 259 }, C2)).Item2;
            Assert.Contains("Dir Peer", c2Apa);
            Assert.DoesNotContain("Dir User", c2Apa); // W1 is not linked with C2

            var apuBuilder = new ApuBuilder();
            apuBuilder.InitializeCommonData(targets);
            Assert.Contains("Dir User", Build(new ApuTxtFile(apuBuilder), w1).Item2);

            var apcBuilder = new ApcBuilder();
            apcBuilder.InitializeCommonData(targets);
            var link = Assert.Single(apcBuilder.FillApcForNetworkNode(W1));
            // 17 and 18 are the collectivetypeidentifier values inserted for U1 and U2, and 7701
            // is the network number at both ends.
            Assert.Equal(new[] { 17, 18, 7701, 7701 }, new[] { link.IndColIdLeft, link.IndColIdRight, link.NetworkIdLeft, link.NetworkIdRight });
            // For C1, only the records with U1 on the left are checked.
            Assert.Empty(apcBuilder.FillApcForNetworkNode(C1).Where(x => x.IndColIdLeft == 17));
            Assert.NotEmpty(Build(new ApcTxtFile(apcBuilder), w1).Item2);

            var dnsBuilder = new DnsBuilder();
            dnsBuilder.InitializeCommonData(targets);
            var dns = Build(new DnsTxtFile(dnsBuilder), w1);
            Assert.Contains("10.0.0.53", dns.Item2);
            Assert.Contains("dir.local", dns.Item2);
            // The DNS address row belongs to C1, but only W1 has it as a DNS server, so C1 gets no
            // records.
            Assert.Empty(dnsBuilder.GetDnsWinsRecords(C1));

            var extNetBuilder = new ExtNetBuilder();
            extNetBuilder.InitializeCommonData(targets);
            // C1's file carries the MFTP address of W1, which is linked with C1 and has MFTP on.
            Assert.Contains("10.9.9.9", Build(new ExtNetTxtFile(extNetBuilder), Node(new Coordinator { InnerNetworkIdentifier = 257 }, C1)).Item2);
            Assert.Empty(extNetBuilder.FillExtNet(W1)); // W1's only link is C1, which uses no mail transport
        }

        [Fact]
        public void NetworkWideFilesListTheNodesTheirMapsMatrixAndTunnels()
        {
            var names = new NodeNameDocFile();
            names.GenerateForAllNodes();
            var lines = Text(names).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // C1 is a coordinator and W1 a workstation; their lines carry S and A respectively.
            Assert.Contains(lines, x => x.StartsWith("Dir C1 ") && x.Contains(" S "));
            Assert.Contains(lines, x => x.StartsWith("Dir W1 ") && x.Contains(" A "));

            var nodeMap = new NodeMapBuilder();
            // The rows are sorted by id because the procedure's row order is not asserted.
            var map = nodeMap.FillNodeMap(C1).OrderBy(x => x.Id).ToList();
            Assert.Equal(new[] { C1, W1, C2 }, map.Select(x => x.Id));
            // The value is 1 for the two coordinators and 0 for the workstation.
            Assert.Equal(new short[] { 1, 0, 1 }, map.Select(x => x.StationType));
            // A coordinator's coordinator is itself, and W1's is C1.
            Assert.Equal(new[] { C1, C1, C2 }, map.Select(x => x.CoordinatorId));
            Assert.Equal(2, nodeMap.GetCountIntCoordinator(Net));

            var channel = Assert.Single(new NodeMapExtBuilder().FillNodeMapExt(), x => x.Id1 == C1);
            // 1 and 2 are the numberinsidenetwork values of C1 and C2.
            Assert.Equal(new[] { C2, 1, 2 }, new[] { channel.Id2, channel.NumberCoordinatorInsideNetwork1, channel.NumberCoordinatorInsideNetwork2 });

            var tunnels = new NodeTunBuilder().FillNodeMap(W1);
            var tunnel = Assert.Single(tunnels);
            // W1's only tunnel record is its coordinator C1, with inner identifier 257, network
            // number 7701 and tunnelscount 4.
            Assert.Equal(new[] { C1, 257, 7701, 4 }, new[] { tunnel.Id, tunnel.InsideNetworkId, tunnel.NetworkId, tunnel.Tunnels });

            var matrix = new NMatrixBuilder();
            var pairs = matrix.GetNodeMatrixPairRecordsByNetwork(Net);
            // There is one pair per inserted networknode_networknode row.
            Assert.Equal(2, pairs.Count);
            Assert.Single(matrix.GetNodeMatrixPairForNode(W1)); // W1 sees only its own link
            Assert.Contains(matrix.GetNodeMatrixRecordsForAllNodes(), x => x.NetworkNumber == 7701 && x.InnerNetworkIdentifier == 259);
        }

        [Fact]
        public void ProceduresWithSeveralResultSetsAreReadInTheirOrder()
        {
            var api = new ApiBuilder(null);
            // This is registered before InitializeCommonData. LoadSettings returns null for every
            // settings type.
            ServiceLocator.Current.RegisterInstance<Lantevan.WinNcc.Contracts.Settings.ISettingsManager>(new NoSettings());
            api.InitializeCommonData(new[] { C1, W1 });
            var file = Build(new ApiTxtFile(api), Node(new Workstation { InnerNetworkIdentifier = 258 }, W1));
            Assert.Contains("[Communication]\r\nChat=false", file.Item2); // W1 has the chat role, without its properties
            Assert.DoesNotContain("[Communication]", Build(new ApiTxtFile(api), Node(new Coordinator { InnerNetworkIdentifier = 257 }, C1)).Item2);

            var sets = new ResultSets();
            var ipLir = sets.Read("[Ncc].[usp_GetNodeDataForIpLir]", "@NodeList", W1);
            // The sets below are addressed by position, so a set added or moved in the procedure
            // shifts these indices.
            Assert.Equal(9, ipLir.Count);
            Assert.Equal(new[] { W1, C1 }.OrderBy(x => x), ipLir[0].Select(x => (int)x["ID"]).OrderBy(x => x)); // W1 brings its coordinator
            Assert.True((bool)ipLir[0].Single(x => (int)x["ID"] == W1)["IsRegisteredInVipNetTerminalRole"]);
            Assert.Equal(C1, (int)ipLir[2].Single()["ID"]);
            Assert.Equal(C1, (int)ipLir[3].Single()["CoordinatorID"]);
            Assert.Empty(ipLir[4]);
            Assert.Equal("192.168.0.1", ipLir[5].Single()["Value"]);
            // A NULL column comes back as DBNull.Value because rows are copied with GetValue.
            Assert.Equal(DBNull.Value, ipLir[6].Single()["IPRight"]);
            Assert.Equal("c1.dir.local", ipLir[7].Single()["Value"]);

            // A null parameter name opens the procedure without parameters.
            var apn = sets.Read("[Dictionary].[usp_FillAuxiliaryTablesForApnDictionary]", null);
            Assert.Equal(4, apn.Count);
            var role = Assert.Single(apn[0], x => (int)x["NodeId"] == W1 && (int)x["TaskCode"] == 73);
            Assert.Equal(new object[] { "Dir W1", 73, 1, 2, true }, new[] { role["NodeName"], role["TaskCode"], role["NumberInsideNetwork"], role["NumberOnCoordinator"], role["IsOwnNetwork"] });
            // C1 is linked with W1 and C2 in networknode_networknode.
            Assert.Equal(new[] { W1, C2 }, sets.Read("[Dictionary].[usp_GetLinkedNetworkNodesForApn]", "@NodeList", C1)[0].Select(x => (int)x["NodeID2"]).OrderBy(x => x));

            // C1 is passed as well but has no applied tasks, so every row is W1's.
            var drametec = sets.Read("Ncc.usp_GetDrametecData", "@NodeList", W1, C1)[0];
            // This is not sorted, so the test also fixes the procedure's row order.
            Assert.Equal(new[] { 73, 1262 }, drametec.Select(x => (int)x["AppliedTaskCode"]));
            Assert.All(drametec, x => Assert.Equal(W1, (int)x["NodeId"]));
        }

        /// <summary>
        /// Id has a non-public setter on EntityKeyObject, so it is set by reflection; the same
        /// instance is returned.
        /// </summary>
        private static NetworkNode Node(NetworkNode node, int id)
        {
            typeof(EntityKeyObject).GetProperty("Id").GetSetMethod(true).Invoke(node, new object[] { id });
            return node;
        }

        /// <summary>
        /// Generate must run before FileName and GetContent are read.
        /// </summary>
        private static Tuple<string, string> Build(AafRecord file, NetworkNode node)
        {
            file.Generate(node);
            return Tuple.Create(file.FileName, Text(file));
        }

        /// <summary>
        /// Code page 28591 is ISO-8859-1, which maps every byte to one character, so no byte of the
        /// file is lost or replaced before the substring checks.
        /// </summary>
        private static string Text(AafRecord file)
        {
            return Encoding.GetEncoding(28591).GetString(file.GetContent());
        }

        /// <summary>
        /// Each statement runs on its own command without a transaction, so each one commits by
        /// itself. If one throws, the statements before it stay in the database.
        /// </summary>
        private static void Exec(params string[] statements)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                foreach (var sql in statements)
                {
                    using (var command = new SqlCommand(sql, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Referencing rows are deleted before the rows they point to, with the network objects and
        /// then the network last. A delete that matches nothing succeeds, so this works both before
        /// the rows exist and after a run that stopped partway.
        /// </summary>
        private static void Remove()
        {
            Exec(
                "delete from ncc.networknode_appliedtask where id in (880961, 880962)",
                "delete from ncc.appliedtask where id in (880951, 880952)",
                "delete from ncc.networknodednsserver where networknodeid = 880102 and addressid = 880801",
                "delete from ncc.dnswinsaddress where id = 880801",
                "delete from ncc.dnszone where id = 880901",
                "delete from ncc.dnssegment where id = 880701",
                "delete from ncc.ownipaddress where id = 880971",
                "delete from ncc.dnsname where id = 880981",
                "delete from ncc.tunneliprange where id = 880991",
                "delete from ncc.interserverchannel where coordinator1id = 880101",
                "delete from ncc.networknode_networknode where id in (880301, 880302)",
                "delete from ncc.useralias where id = 880601",
                "delete from ncc.user_user_link where id = 880501",
                "delete from ncc.usermaincollective where userid = 880201",
                "delete from ncc.collective where id in (880401, 880402)",
                "delete from ncc.networkobject where networkid = 880001",
                "delete from ncc.network where id = 880001");
        }

        /// <summary>Reads every result set of a procedure through DictionaryBuilderBase's reader.</summary>
        private sealed class ResultSets : DictionaryBuilderBase
        {
            /// <summary>
            /// When parameterName is null, nodeIds are ignored. The result holds one list per
            /// result set and one dictionary per row.
            /// </summary>
            public List<List<Dictionary<string, object>>> Read(string procedure, string parameterName, params int[] nodeIds)
            {
                var result = new List<List<Dictionary<string, object>>>();
                var reader = parameterName == null ? new Reader(procedure) : CreateReader(procedure, nodeIds, parameterName);
                using (reader)
                {
                    // This depends on the private field named "reader" inside Reader. If that
                    // field is renamed, GetField returns null and this line throws.
                    var inner = (SqlDataReader)typeof(Reader).GetField("reader", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(reader);
                    // The do-while reads the first set before it calls NextResult. An empty set
                    // still adds an empty list, so every set keeps its position in the procedure
                    // and indices such as ipLir[4] stay valid.
                    do
                    {
                        var rows = new List<Dictionary<string, object>>();
                        while (inner.Read())
                        {
                            // Rows are keyed by column name, so a set with two columns of the same
                            // name makes ToDictionary throw.
                            rows.Add(Enumerable.Range(0, inner.FieldCount).ToDictionary(inner.GetName, inner.GetValue));
                        }

                        result.Add(rows);
                    }
                    while (inner.NextResult());
                }

                return result;
            }
        }

        /// <summary>
        /// LoadSettings returns null and SaveSettings discards the section.
        /// </summary>
        private sealed class NoSettings : Lantevan.WinNcc.Contracts.Settings.ISettingsManager
        {
            public Lantevan.WinNcc.Contracts.Settings.SettingsSection LoadSettings(Lantevan.WinNcc.Contracts.Settings.SettingsType settingsType)
            {
                return null;
            }

            public void SaveSettings(Lantevan.WinNcc.Contracts.Settings.SettingsSection section)
            {
            }
        }
    }
}
