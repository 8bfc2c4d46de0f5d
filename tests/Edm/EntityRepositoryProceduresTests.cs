namespace Lantevan.WinNcc.Tests.Edm
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Reflection;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Connections;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.ServerDependencies;
    using Lantevan.WinNcc.ServiceLocation;
    using NHibernate;
    using Unity;
    using Unity.Lifetime;
    using Xunit;

    /// <summary>
    /// The procedures that EntityRepository.cs, .AmountsAppliedTasksCoordinators, .DefaultNamesDnsEntities and
    /// .LinksExportsNetworkGroups call, through EntityRepository on the database (tests/App.config's WinNccContext).
    /// Each test makes its rows in a transaction that is rolled back.
    /// </summary>
    public class EntityRepositoryProceduresTests : IDisposable
    {
        /// <summary>
        /// These ids must match the two network rows inserted in the constructor.
        /// </summary>
        private const int Own = 900001, Trusted = 900002;

        private readonly ISession session;
        private readonly ITransaction transaction;
        private readonly EntityRepository repository;

        public EntityRepositoryProceduresTests()
        {
            TestDatabase.InitializeSessions();
            session = SessionFactory.OpenSession();
            // The transaction is begun before the repository is built, so every repository call
            // and every Exec runs inside it.
            transaction = session.BeginTransaction();
            repository = new EntityRepository(new UnitOfWork(session));

            Exec("insert into ncc.network (id, name, isownnetwork, exportversion, number, softwaretype) values "
                 + "(900001, 'repo own', true, 0, 64001, 'Win'), (900002, 'repo trusted', false, 0, 64002, 'Win')");
        }

        public void Dispose()
        {
            // Nothing on this session is ever committed, so this rollback removes every row the
            // test made.
            transaction.Rollback();
            session.Dispose();
        }

        [Fact]
        public void UserRegistrationConflictIsFoundForAUserOnNoNodeAndClearedWithTheOthers()
        {
            var node = Node(900021, Own, "repo node", "workstation");
            var registered = User(900011, Own, "repo registered");
            var unregistered = User(900012, Own, "repo unregistered");
            var beingDeleted = User(900013, Own, "repo deleted");
            Collective(900031, node, registered);

            repository.ClearConflicts();
            // beingDeleted is passed in as excluded, so only unregistered, which has no collective
            // on a node, gets a conflict.
            repository.CreateUserRegistrationConflict(new[] { beingDeleted });

            Assert.Equal(new[] { (int)ConflictTypeNumber.UserWithNoNode }, ConflictTypes(unregistered));
            Assert.Empty(ConflictTypes(registered));
            Assert.Empty(ConflictTypes(beingDeleted));

            repository.ClearConflicts();
            Assert.Empty(ConflictTypes(unregistered));
        }

        [Fact]
        public void DefaultNameTakesTheNumberAfterTheLargestOne()
        {
            Node(900021, Own, "repoУзел-1", "workstation");
            Node(900022, Own, "repoУзел-3", "coordinator");
            Node(900023, Own, "repoУзел-x", "workstation");
            Node(900024, Trusted, "repoУзел-9", "workstation");

            // The trusted network's -9 and the non-numeric -x are ignored, while the coordinator's
            // -3 counts, so the next number is 4. A prefix with no match starts at 1.
            Assert.Equal("repoУзел-4", repository.GetDefaultNameForNetworkNode("repoУзел", "-"));
            Assert.Equal("repoГруппа-1", repository.GetDefaultNameForNetworkNode("repoГруппа", "-"));
        }

        [Fact]
        public void LinkedUsersGiveTheLinkedCollectivesOfANodeAndTheNodePairsStillToLink()
        {
            var a = Node(900021, Own, "repo a", "workstation");
            var b = Node(900022, Own, "repo b", "workstation");
            var first = User(900011, Own, "repo first");
            var second = User(900012, Own, "repo second");
            Collective(900031, a, first);
            Collective(900032, b, second);
            Exec("insert into ncc.user_user_link (id, user1id, user2id, linkstatusid) values (900041, 900011, 900012, 0)");

            var linked = repository.GetLinkedCollectivesByNetworkNodeId(a).Single();
            Assert.Equal(new[] { first, a, second, b },
                new[] { linked.FirstLinkableNetworkObjectID, linked.FirstNetworkNodeID, linked.SecondLinkableNetworkObjectID, linked.SecondNetworkNodeID });
            var pair = repository.GetNetworkNodeIDsForLinking(first, second).Single();
            Assert.Equal(new[] { a, b }, new[] { pair.FirstNetworkNodeId, pair.SecondNetworkNodeId });

            // The link is stored as (b, a), the reverse of the pair asked for, and it still counts
            // as existing, so no pair is left to link.
            Exec("insert into ncc.networknode_networknode (id, networknode1id, networknode2id, linkflags, linkstatusid) values (900051, 900022, 900021, 0, 0)");
            Assert.Empty(repository.GetNetworkNodeIDsForLinking(first, second));
            // Node c has no collective, so it has no linked collectives.
            Assert.Empty(repository.GetLinkedCollectivesByNetworkNodeId(Node(900023, Own, "repo c", "workstation")));
        }

        [Fact]
        public void LinksBetweenTwoNetworksAreCountedByKindOfNode()
        {
            var ownCoordinator = Node(900021, Own, "repo c1", "coordinator");
            var ownWorkstation = Node(900022, Own, "repo w1", "workstation");
            var trustedCoordinator = Node(900023, Trusted, "repo c2", "coordinator");
            var trustedWorkstation = Node(900024, Trusted, "repo w2", "workstation");
            NodeLink(900051, ownCoordinator, trustedCoordinator);
            NodeLink(900052, trustedWorkstation, ownWorkstation);
            NodeLink(900053, ownCoordinator, trustedWorkstation);
            NodeLink(900054, ownCoordinator, ownWorkstation);

            Assert.Equal(1, repository.GetAmountOfCoordinatorLinksWithCoordinatorsInOtherNetwork(Own, Trusted));
            Assert.Equal(1, repository.GetAmountOfWorkstationLinksWithWorkstationsInOtherNetwork(Trusted, Own));
            // Links 900051, 900052 and 900053 cross the two networks. Link 900054 stays inside the
            // own network and is not counted.
            Assert.Equal(3, repository.GetAmountOfNodeLinksWithNodesInOtherNetwork(Own, Trusted));
            // ownCoordinator has two cross-network links but appears once.
            Assert.Equal(new[] { ownCoordinator },
                repository.GetCoordinatorsLinkedWithNodesInOtherNetwork(Own, Trusted).Select(x => x.Id));
        }

        [Fact]
        public void RegistrationsInAnAppliedTaskAreCountedPerTaskAndNetwork()
        {
            var a = Node(900021, Own, "repo a", "workstation");
            var b = Node(900022, Own, "repo b", "coordinator");
            // The id comes from the database, so the link rows below use the returned value rather
            // than a fixed id.
            var task = session.CreateSQLQuery(
                "insert into ncc.appliedtask (code, maxversion) values (64001, '4.2') returning id").UniqueResult<int>();
            Exec("insert into ncc.networknode_appliedtask (id, appliedtaskid, networknodeid) values "
                 + $"(900061, {task}, {a}), (900062, {task}, {b})");
            // The test expects group 23 to come back as AppliedTaskGroup.Basic for code 64001.
            Exec("insert into ncc.appliedtaskgroup_appliedtask (appliedtaskgroupid, code) values (23, 64001)");

            var statistics = repository.GetAppliedTasksLicenseCountForNetwork(Own)[task];
            Assert.Equal(2, statistics.MaxInstallations);
            Assert.Equal("4.2", statistics.LicenseObjectAttributes.MaxVersion);
            Assert.False(repository.GetAppliedTasksLicenseCountForNetwork(Trusted).ContainsKey(task));
            Assert.Equal(2, repository.GetCountOfAllNodesRegisteredInAppliedTask()[task]);
            Assert.Equal(2, repository.GetCountOfNodesRegisteredInAppliedTask(task));
            Assert.Equal(2, repository.GetCountOfRegistrationInTask(task));
            Assert.Equal(1, repository.GetCoordinatorsCountExceptRoles(new[] { a, b }, new[] { 1 }));
            // Node b holds applied task 64001. Excluding that code leaves no coordinator, while
            // the unrelated code 1 leaves b counted.
            Assert.Equal(0, repository.GetCoordinatorsCountExceptRoles(new[] { a, b }, new[] { 64001 }));
            Assert.Equal(new[] { AppliedTaskGroup.Basic }, repository.GetAppliedTaskGroupByAppliedTaskCode(64001));
        }

        [Fact]
        public void NumbersInANameMaskAndOnACoordinatorAreTheLargestTaken()
        {
            Node(900021, Own, "repoA%7-x", "workstation");
            Node(900022, Own, "repoA%12-x", "workstation");
            Node(900023, Own, "repoB%99-x", "workstation");
            Node(900024, Own, "repoA%x-x", "workstation");
            var coordinator = Node(900025, Own, "repo c", "coordinator");
            Exec("update ncc.workstation set coordinatorid = 900025, numberoncoordinator = 5 where id = 900021");
            Exec("update ncc.workstation set coordinatorid = 900025, numberoncoordinator = 3 where id = 900022");

            // Numbers are compared as numbers, so 12 beats 7. A text compare would pick 7.
            // Non-numeric "x" and the repoB prefix are left out.
            Assert.Equal(12, repository.GetMaxNumberForNetworkNodeNameMask("repoA%", "-x"));
            Assert.Equal(0, repository.GetMaxNumberForNetworkNodeNameMask("repoC%", "-x"));
            Assert.Equal(5, repository.GetMaxNumberOnCoordinator(coordinator));
            // A coordinator with no workstations gives 0.
            Assert.Equal(0, repository.GetMaxNumberOnCoordinator(Node(900026, Own, "repo c2", "coordinator")));
        }

        [Fact]
        public void EnvelopeIsFoundByItsTransportNameOrElseByItsName()
        {
            // GetEnvelopeByTransportName reads on a connection of its own, so these rows are committed and removed.
            const string Cleanup = "delete from ncc.networknode_envelope where id = 900071; delete from ncc.envelope where id in (900072, 900073)";
            Committed("insert into ncc.envelope (id, name, sentdate, contenttypeid) values "
                      + "(900072, 'repoenv1', now(), 1), (900073, 'repoenv2', now(), 2); "
                      + "insert into ncc.networknode_envelope (id, networknodeid, envelopeid, transportenvelopename) values (900071, 900021, 900072, 'repoenv2')");
            try
            {
                // Envelope 900073 is also named repoenv2, so getting 900072 shows that the
                // transport name is matched before the name.
                Assert.Equal(900072, repository.GetEnvelopeByTransportName("repoenv2").Id);
                Assert.Equal("repoenv1", repository.GetEnvelopeByTransportName("repoenv1").Name);
                Assert.Null(repository.GetEnvelopeByTransportName("reponone"));
            }
            finally
            {
                // This runs in finally so that a failing assert still removes the committed rows.
                Committed(Cleanup);
            }
        }

        [Fact]
        public void NccAddressIsTheOwnWorkstationWithTheNccTask()
        {
            Exec("update ncc.network set number = 26 where id = 900001");
            var workstation = Node(900021, Own, "repo ncc", "workstation");
            Exec("update ncc.workstation set coordinatornumber = 1, numberoncoordinator = 5 where id = 900021");
            var task = session.CreateSQLQuery("insert into ncc.appliedtask (code) values (4) returning id").UniqueResult<int>();
            Exec($"insert into ncc.networknode_appliedtask (id, appliedtaskid, networknodeid) values (900061, {task}, {workstation})");

            // The expected address is the network number, the coordinator number and the number on
            // the coordinator, each as four hex digits: 26 is 001A, then 0001 and 0005.
            Assert.Equal("001A00010005", repository.GetNetworAddressOfNccInOwnNetwork());
        }

        /// <summary>
        /// Rows go in parent-first: networkobject, linkablenetworkobject, networknode, then the
        /// kind table. Any kind other than "coordinator" makes a workstation. The inner identifier
        /// is the id mod 10000, so 900021 gives 21. The name is put into the SQL as it stands, so
        /// it must not hold a single quote.
        /// </summary>
        private int Node(int id, int network, string name, string kind)
        {
            Exec($"insert into ncc.networkobject (id, networkid) values ({id}, {network})");
            Exec($"insert into ncc.linkablenetworkobject (id, collectivetypeidentifier) values ({id}, 0)");
            Exec("insert into ncc.networknode (id, innernetworkidentifier, dictionarystatus, distributivestatus, ison, keysetstatus, "
                 + "laststatechange, name, summarykeyinfostateid, dnsresolvingid, previousdictionarystatus, usedns, usemftp, usesmtp, caupdatestatus) "
                 + $"values ({id}, {id % 10000}, 0, 0, true, 0, now(), '{name}', 0, 0, 0, false, false, false, 0)");
            Exec(kind == "coordinator"
                ? $"insert into ncc.coordinator (id, tunnelscount) values ({id}, 0)"
                : $"insert into ncc.workstation (id, coordinatornumber, numberoncoordinator) values ({id}, 0, 0)");
            return id;
        }

        /// <summary>
        /// Users follow the same parent-first order as Node, with the same inner identifier rule.
        /// </summary>
        private int User(int id, int network, string name)
        {
            Exec($"insert into ncc.networkobject (id, networkid) values ({id}, {network})");
            Exec($"insert into ncc.linkablenetworkobject (id, collectivetypeidentifier) values ({id}, 0)");
            Exec("insert into ncc.user (id, registrationpointadministratorauthority, innernetworkidentifier, issuecertificate, keydiskstatusid, name) "
                 + $"values ({id}, false, {id % 10000}, false, 0, '{name}')");
            return id;
        }

        private void Collective(int id, int node, int linkable)
        {
            Exec($"insert into ncc.collective (id, networknodeid, ison, linkablenetworkobjectid) values ({id}, {node}, true, {linkable})");
        }

        private void NodeLink(int id, int first, int second)
        {
            Exec($"insert into ncc.networknode_networknode (id, networknode1id, networknode2id, linkflags, linkstatusid) values ({id}, {first}, {second}, 0, 0)");
        }

        private IList<int> ConflictTypes(int networkObjectId)
        {
            return session.CreateSQLQuery(
                    "select c.conflicttypeid from ncc.conflict c join ncc.conflictparticipant p on p.conflictid = c.id "
                    + $"where p.networkobjectid = {networkObjectId}")
                .List<int>();
        }

        private void Exec(string sql)
        {
            session.CreateSQLQuery(sql).ExecuteUpdate();
        }

        private static void Committed(string sql)
        {
            using (var other = SessionFactory.OpenSession())
            using (var tx = other.BeginTransaction())
            {
                other.CreateSQLQuery(sql).ExecuteUpdate();
                tx.Commit();
            }
        }
    }
}
