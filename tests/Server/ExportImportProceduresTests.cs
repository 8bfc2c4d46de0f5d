namespace Lantevan.WinNcc.Tests.Server
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using Lantevan.WinNcc.Communication.Server.NetworkImportManager;
    using Lantevan.WinNcc.Communication.Server.NetworkImportManager.DbStateChache;
    using Lantevan.WinNcc.Communication.Server.Pipelines;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Connections;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.NetworkExport;
    using Lantevan.WinNcc.ServiceLocation;
    using Stubs.SqlServer;
    using Unity;
    using Xunit;

    /// <summary>
    /// The export to a trusted network, the import read-back and the conflicts, through the program's classes on
    /// the database (tests/App.config, WinNccContext), on two small networks the test makes and removes:
    /// own network 0x0FA1 (coordinator 1 "Coord A", user 0x21 "User A" on it, both exported to the trusted
    /// network) and trusted network 0x0FA2 (coordinator 1 "Coord B", user 5 "User B" on it), the users linked
    /// and the coordinators linked.
    /// </summary>
    public class ExportImportProceduresTests : IDisposable
    {
        /// <summary>
        /// These ids are the two network rows the constructor inserts. Their network numbers are
        /// 4001 (0x0FA1) and 4002 (0x0FA2), which make the first four hex digits of every
        /// identifier below.
        /// </summary>
        private const int OwnId = 9101, TrustedId = 9102;

        private static readonly string Db = TestDatabase.ConnectionString;

        public ExportImportProceduresTests()
        {
            ServiceLocator.Current.RegisterInstance(new ConnectionFactory(Db));
            // Rows left by a run that stopped before Dispose have the same ids, so they are
            // deleted first and the inserts below don't hit duplicates.
            Remove();
            // Each row is inserted after the rows its ids point to, and Remove deletes in the
            // opposite order. Coordinator 9111 has 5 tunnels and main collective 9131. The user
            // link 9141 is stored with the trusted user first, and the node link 9151 with the
            // trusted coordinator first.
            Exec(@"
insert into ncc.network (id, isownnetwork, exportversion, name, number, softwaretype) values
    (9101, true, 0, 'Own', 4001, 'test'), (9102, false, 0, 'Trusted', 4002, 'test');
insert into ncc.networkobject (id, networkid) values (9111, 9101), (9121, 9101), (9112, 9102), (9122, 9102);
insert into ncc.linkablenetworkobject (id, collectivetypeidentifier) values (9111, 0), (9121, 33), (9112, 0), (9122, 5);
insert into ncc.networknode (id, innernetworkidentifier, dictionarystatus, distributivestatus, ison, keysetstatus, laststatechange,
    name, summarykeyinfostateid, dnsresolvingid, previousdictionarystatus, usedns, usemftp, usesmtp, caupdatestatus) values
    (9111, 1, 0, 0, true, 0, now(), 'Coord A', 0, 0, 0, false, false, false, 0),
    (9112, 1, 0, 0, true, 0, now(), 'Coord B', 0, 0, 0, false, false, false, 0);
insert into ncc.coordinator (id, numberinsidenetwork, tunnelscount) values (9111, 1, 5), (9112, 1, 0);
insert into ncc.user (id, registrationpointadministratorauthority, innernetworkidentifier, issuecertificate, keydiskstatusid, name) values
    (9121, false, 33, false, 0, 'User A'), (9122, false, 5, false, 0, 'User B');
insert into ncc.collective (id, networknodeid, ison, linkablenetworkobjectid) values (9131, 9111, true, 9121), (9132, 9112, true, 9122);
insert into ncc.usermaincollective (userid, collectiveid) values (9121, 9131);
insert into ncc.exportedobject (networkobjectid, networkid) values (9111, 9102), (9121, 9102);
insert into ncc.user_user_link (id, user1id, user2id, linkstatusid) values (9141, 9122, 9121, 0);
insert into ncc.networknode_networknode (id, networknode1id, networknode2id, linkflags, linkstatusid) values (9151, 9112, 9111, 0, 3);");
        }

        public void Dispose()
        {
            Remove();
        }

        [Fact]
        public void ExportFilesDescribeTheExportedNodesUsersAndLinks()
        {
            // The columns are name padded to 50, "on", type, 8-byte address and identifier, as the
            // staging table below names them. 0FA10001 is network 0x0FA1 (4001) followed by node
            // 1.
            Assert.Equal(new[] { "Coord A".PadRight(50) + " 1 S 00000FA100010000 0FA10001" }, Export("NN{0}.TXT"));
            Assert.Equal(new[] { "0FA10021 User A" }, Export("AN{0}.TXT"));
            // User A's number 33 is 0x21, so its identifier is 0FA10021. It is followed by the
            // identifier of the coordinator it sits on.
            Assert.Equal(new[] { "User A".PadRight(50) + " 0FA10021 0FA10001 S" }, Export("UN{0}.TXT"));
            // The row shows the user twice, then its coordinator, then main = 1 because of the
            // usermaincollective row.
            Assert.Equal(new[] { "0FA10021 0FA10021 0FA10001 1 1" }, Export("UL{0}.TXT"));
            // The 5 is tunnelscount of coordinator 9111.
            Assert.Equal(new[] { "0FA100010 5" }, Export("TU{0}.TXT"));
            // Enabled: allowed, nothing denied; denied once the own network disables the link.
            Assert.Equal(new[] { "0FA10021 0FA20005" }, Export("UC{0}.TXT"));
            Assert.Empty(Export("DC{0}.TXT"));
            // Status 2 changes which file the link goes to. Dispose deletes link 9141 by id, so
            // the change does not outlive the test.
            Exec("update ncc.user_user_link set linkstatusid = 2 where id = 9141");
            Assert.Empty(Export("UC{0}.TXT"));
            Assert.Equal(new[] { "0FA10021 0FA20005" }, Export("DC{0}.TXT"));
            // No gateway, no group, no alias: the files are empty.
            Assert.Empty(Export("GT{0}.WAY"));
            Assert.Empty(Export("AL{0}.TXT"));
        }

        [Fact]
        public void ExportedFilesLoadIntoTheStagingTablesAndTheImportReadsTheDatabaseState()
        {
            // ToDictionary throws if two loader attributes share a prefix.
            var loaders = typeof(DataLoaderFromImportFiles).GetCustomAttributes(typeof(LoadInformationAttribute), false)
                .Cast<LoadInformationAttribute>().ToDictionary(a => a.FilePrefix);
            try
            {
                foreach (var prefix in new[] { "NN", "UL", "TU" })
                {
                    var attribute = loaders[prefix];
                    var bytes = ExportBytes(prefix + "{0}.TXT");
                    // The import loader parses the bytes the export just wrote with its own
                    // pattern, so any format change on either side fails here.
                    new DataLoaderFromImportFiles(attribute.RegexPatternString, attribute.DestinationTableName, attribute.IsFileNecessary)
                        .Convert(new SqlConnection(Db), new MemoryStream(bytes));
                }

                Assert.Equal(new[] { "Coord A|1|S|00000FA100010000|0FA10001" }, Rows("select name, \"on\", type, n_address_8, ident_2 from import.nodename"));
                Assert.Equal(new[] { "0FA10021|0FA10021|0FA10001|1|1" }, Rows("select id_abn, id_ug, id_no, main, open from import.userlist"));
                Assert.Equal(new[] { "0FA10001|5" }, Rows("select id_no, count from import.tunnel"));
            }
            finally
            {
                // Runs in finally so the staging tables are cleaned even when an assertion above
                // fails.
                Exec("select import.cleanimporttables()");
            }

            using (var loader = new ImportDataLoader(Db))
            {
                // The database may hold other nodes, so only the two test nodes are kept.
                var nodes = loader.GetNetworkNodesForImport(TrustedId).Where(n => n.Id == 9111 || n.Id == 9112).OrderBy(n => n.Id).ToList();
                Assert.Equal(new[] { 4001, 4002 }, nodes.Select(n => n.NetworkNumber));
                Assert.All(nodes, n => Assert.Equal(DomainModel.Coordinator, n.Type));
                Assert.Equal(new int?[] { 5, 0 }, nodes.Select(n => n.TunnelCount));
                // The network number sits in the high 16 bits and the node number in the low 16:
                // 4001 << 16 | 1 = 0x0FA10001.
                Assert.Equal(0x0FA10001, nodes[0].InnerNetworkIdentifierHashCode);

                var users = loader.GetLinkableNetworkObjectsForImport(TrustedId).Where(u => u.Id == 9121 || u.Id == 9122).OrderBy(u => u.Id).ToList();
                // 4001 << 16 | 33 = 0x0FA10021 and 4002 << 16 | 5 = 0x0FA20005.
                Assert.Equal(new[] { 0x0FA10021, 0x0FA20005 }, users.Select(u => u.CollectiveTypeIdentifierHashCode));
                Assert.All(users, u => Assert.Equal(DomainModel.User, u.Type));

                // Links come smaller id first, whatever order the database holds them in.
                var links = loader.GetLinksForImport(TrustedId);
                // Status 0 in the row reads as Enabled and status 3 as EnabledInTrustedNetwork.
                Assert.Equal(LinkStatus.Enabled, links[new LinkDbCacheObject { FirstId = 9121, SecondId = 9122 }].LinkStatus);
                Assert.Equal(LinkStatus.EnabledInTrustedNetwork, links[new LinkDbCacheObject { FirstId = 9111, SecondId = 9112 }].LinkStatus);

                // Only collectives touching the trusted network: its user on its coordinator.
                var collectives = loader.GetCollectivesForImport(TrustedId).Keys.Where(k => k.FirstId > 9100 && k.FirstId < 9200).ToList();
                // Own collective 9131 is missing, and the key is user id then node id.
                Assert.Equal(new[] { "9122-9112" }, collectives.Select(k => k.FirstId + "-" + k.SecondId));
                // No task registration was inserted for coordinator 9112.
                Assert.Empty(loader.GetApplicationTaskRegistrationsForImport(TrustedId).Keys.Where(k => k.FirstId == 9112));
            }
        }

        [Fact]
        public void ConflictsAreLoadedWithTheirParticipants()
        {
            // Conflict 9161 has type 8, properties and one participant. Conflict 9162 has type 9,
            // null properties and none.
            Exec(@"insert into ncc.conflict (id, conflicttypeid, properties) values (9161, 8, 'p1'), (9162, 9, null);
                   insert into ncc.conflictparticipant (conflictid, networkobjectid) values (9161, 9111);");

            var conflicts = GetConflicts().Where(c => c.Id == 9161 || c.Id == 9162).OrderBy(c => c.Id).ToList();

            Assert.Equal(2, conflicts.Count);
            var participant = Assert.Single(conflicts[0].Participants);
            Assert.Equal(9111, participant.Id);
            Assert.Equal(DomainModel.Coordinator, participant.DomainModel);
            // The participant identifier has the same hex form as in the export files.
            Assert.Equal("0FA10001", participant.InnerNetworkIdentifier);
            Assert.Equal("Coord A", participant.Name);
            Assert.Equal("p1", conflicts[0].Properties);
            Assert.Equal(ConflictSeverity.Error, conflicts[0].ConflictType.ConflictSeverity);
            // A conflict for the whole network has no participants.
            Assert.True(conflicts[1].ConflictType.IsForAllNetwork);
            Assert.Empty(conflicts[1].Participants);
        }

        /// <summary>
        /// The sessions are set up before the unit of work is made. ToList runs the query while the
        /// unit of work is still open.
        /// </summary>
        private static IEnumerable<Lantevan.WinNcc.Contracts.Dto.ConflictDto> GetConflicts()
        {
            TestDatabase.InitializeSessions();
            using (var unitOfWork = new UnitOfWork(new EventsCache()))
            {
                return new ConflictsLoader(new EntityRepository(unitOfWork)).GetConflicts().ToList();
            }
        }

        private static string[] Export(string fileName)
        {
            // The text is decoded with the export's own encoding, so non-ASCII names compare as
            // written.
            var text = ExportEncoding().GetString(ExportBytes(fileName));
            // Both line endings are accepted. Empty entries are dropped, so an empty file gives an
            // empty array and a trailing newline adds no entry.
            return text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static byte[] ExportBytes(string fileName)
        {
            // The file name must match an attribute's template exactly, "{0}" included. Single
            // throws when none or more than one does.
            var attribute = typeof(TrustedNetworkExportCreator).GetCustomAttributes(typeof(NetworkExportAttribute), false)
                .Cast<NetworkExportAttribute>().Single(a => a.FileName == fileName);
            var creator = new TrustedNetworkExportCreator(OwnId, TrustedId, attribute.StoredProcedureName, attribute.StringFormat, string.Empty);
            // The template is filled with the own network number, so "NN{0}.TXT" becomes
            // "NN4001.TXT". Exactly one container is expected.
            var container = creator.CreateExportData(string.Format(fileName, 4001)).Single();
            Assert.Equal(string.Format(fileName, 4001), container.Name);
            // The cast throws if the creator hands back any other stream type.
            return ((MemoryStream)container.Content).ToArray();
        }

        private static System.Text.Encoding ExportEncoding()
        {
            return EncodingHelper.GetInternetworkInfoEncoding();
        }

        /// <summary>
        /// Deleting rows that aren't there is no error, so this runs both before and after each
        /// test. It also removes the conflicts that only one test inserts.
        /// </summary>
        private static void Remove()
        {
            Exec(@"
delete from ncc.conflictparticipant where conflictid in (9161, 9162);
delete from ncc.conflict where id in (9161, 9162);
delete from ncc.networknode_networknode where id = 9151;
delete from ncc.user_user_link where id = 9141;
delete from ncc.exportedobject where networkobjectid in (9111, 9121);
delete from ncc.usermaincollective where userid = 9121;
delete from ncc.collective where id in (9131, 9132);
delete from ncc.user where id in (9121, 9122);
delete from ncc.coordinator where id in (9111, 9112);
delete from ncc.networknode where id in (9111, 9112);
delete from ncc.linkablenetworkobject where id in (9111, 9112, 9121, 9122);
delete from ncc.networkobject where id in (9111, 9112, 9121, 9122);
delete from ncc.network where id in (9101, 9102);");
        }

        private static void Exec(string sql)
        {
            using (var connection = new SqlConnection(Db))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Each row becomes its columns' text joined by "|". A null column gives an empty string,
        /// as DBNull's text is empty.
        /// </summary>
        private static string[] Rows(string sql)
        {
            var rows = new List<string>();
            using (var connection = new SqlConnection(Db))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i).ToString())));
                    }
                }
            }

            return rows.ToArray();
        }
    }
}
