namespace Lantevan.WinNcc.Tests.Edm
{
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Reflection;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Connections;
    using Lantevan.WinNcc.Edm.NetworkStatistic;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.ServerDependencies;
    using Lantevan.WinNcc.ServiceLocation;
    using Stubs.SqlServer;
    using Unity;
    using Xunit;

    /// <summary>
    /// The procedures and SQL of EntityRepository.NetworkNodes, .NodesWithTasksNetworks, .NotLinkedOwnSimpleDtos,
    /// .TemplatesUserLinks, .UsersWorkstationsChecks and .ChecksSavesQueryHelpers and NetworkStatisticsRepository on the
    /// database (connection string WinNccContext of the tests' App.config), on rows these tests make (ids 960000..969999,
    /// an own network 96001 and a trusted network 96002) and remove at the end.
    /// </summary>
    public sealed class EntityRepositoryNodeAndUserProceduresTests : IClassFixture<EntityRepositoryNodeAndUserProceduresTests.Rows>
    {
        // Own network: coordinators C1 (number 1), C2 (number 2); workstations W1 on C1 (1/1), W2 on C2 (2/1);
        // endpoint E1 on C1 (1/2); users U1 Alice (on W1), U2 Bob (on W2 and C1); division D1.
        // Trusted network: workstation TW with user TU Trudy. The own gate coordinator for it is C2.
        private const int OwnNet = 960001, TrustedNet = 960002, C1 = 960011, W1 = 960012, C2 = 960013, W2 = 960014,
            E1 = 960015, TW = 960021, U1 = 960031, U2 = 960032, TU = 960033, D1 = 960041;

        private readonly Rows rows;

        /// <summary>
        /// xUnit builds Rows once for the class and disposes it after the last test. The tests
        /// share these rows and must not depend on their order.
        /// </summary>
        public EntityRepositoryNodeAndUserProceduresTests(Rows rows)
        {
            this.rows = rows;
        }

        [Fact]
        public void DtosAreLoadedFromAnIdListEachKindOnce()
        {
            using (var unitOfWork = new UnitOfWork())
            {
                var repository = new EntityRepository(unitOfWork);
                // C1 and W1 appear twice, and a coordinator id is in the user list. Each query
                // takes only ids of its own kind and returns each once.
                var ids = new[] { C1, W1, E1, U1, C1, W1 };

                var coordinator = Assert.IsType<CoordinatorDto>(Assert.Single(repository.GetSimpleCoordinatorDtoByIdList(ids)));
                var workstation = Assert.IsType<WorkstationDto>(Assert.Single(repository.GetSimpleWorkstationDtoByIdList(ids)));
                var endpoint = Assert.IsType<EndpointDto>(Assert.Single(repository.GetSimpleEndpointDtoByIdList(ids)));
                // The list starts with U2, yet the names come back Alice then Bob.
                var users = repository.GetSimpleUserDtoByIdList(new[] { U2, U1, C1, U1 }).ToList();

                // The name is 'node' plus the id, and summarykeyinfostateid 2 in the rows reads as
                // ReadyToSend.
                Assert.Equal(new object[] { C1, "node960011", 1, OwnNet }, new object[] { coordinator.Id, coordinator.Name, coordinator.NumberInsideNetwork, coordinator.NetworkId });
                Assert.Equal(new object[] { W1, C1, 1, 1, SummaryKeyInfoState.ReadyToSend }, new object[] { workstation.Id, workstation.CoordinatorId, workstation.CoordinatorNumber, workstation.NumberOnCoordinator, workstation.SummaryKeyInfoState });
                Assert.Equal(new object[] { E1, C1, 2 }, new object[] { endpoint.Id, endpoint.CoordinatorId, endpoint.NumberOnCoordinator });
                Assert.Equal(new[] { "Alice", "Bob" }, users.Select(u => u.Name));

                // Nodes with registered users: coordinators first, then workstations (the ids of other networks aside).
                var registered = repository.GetNetworkNodesWithRegistredUsers().Where(n => n.NetworkId == OwnNet).ToList();
                // W2 is included because Bob is registered on it; C2 and E1 carry nobody.
                Assert.Equal(new[] { C1, W1, W2 }, registered.Select(n => n.Id));
                Assert.IsType<CoordinatorDto>(registered[0]);
            }
        }

        [Fact]
        public void LinkListsArePagedOneBasedAndFilteredByNetworkAndName()
        {
            using (var unitOfWork = new UnitOfWork())
            {
                var repository = new EntityRepository(unitOfWork);
                var none = new int[0];

                // W1's links by the linked node's name: C1, W2, TW.
                var page1 = repository.GetNetworkNodesLinksByFilter(W1, none, string.Empty, 1, 2).ToList();
                var page2 = repository.GetNetworkNodesLinksByFilter(W1, none, string.Empty, 2, 2).ToList();
                Assert.Equal(new[] { C1, W2 }, page1.Select(l => l.LinkedNetworkNodeId));
                Assert.Equal(NetworkNodeType.Coordinator, page1[0].LinkedNodeType);
                // Link 960103 has linkflags 1, which reads as ClientToCoordinator.
                Assert.Equal(TechnicalLinkReasons.ClientToCoordinator, page1[0].TechnicalLinkReasons);
                Assert.Equal(new[] { TW }, page2.Select(l => l.LinkedNetworkNodeId));
                // A network list keeps links into those networks only, and a null name sets no
                // filter. The filter "960021" picks TW out of the three.
                Assert.Equal(new[] { C1, W2 }, repository.GetNetworkNodesLinksByFilter(W1, new[] { OwnNet }, null, 1, 10).Select(l => l.LinkedNetworkNodeId));
                Assert.Equal(new[] { TW }, repository.GetNetworkNodesLinksByFilter(W1, none, "960021", 1, 10).Select(l => l.LinkedNetworkNodeId));

                // U1's links: Bob, then Trudy.
                Assert.Equal(U2, Assert.Single(repository.GetUserLinksByFilter(U1, none, string.Empty, 1, 1)).SecondLinkedUser);
                Assert.Equal(TU, Assert.Single(repository.GetUserLinksByFilter(U1, none, string.Empty, 2, 1)).SecondLinkedUser);
                Assert.Equal(TU, Assert.Single(repository.GetUserLinksByFilter(U1, new[] { TrustedNet }, string.Empty, 1, 10)).SecondLinkedUser);

                // Bob is linked with Alice only: of the two networks, Trudy is left; a name filter that matches nobody gives nothing.
                var notLinked = Assert.Single(repository.GetNotLinkedUsersByFilter(U2, new[] { OwnNet, TrustedNet }, string.Empty, 1, 10));
                // The 9 comes from Trudy's linkablenetworkobject row.
                Assert.Equal(new object[] { TU, "Trudy", TrustedNet, 9 }, new object[] { notLinked.Id, notLinked.Name, notLinked.NetworkId, notLinked.CollectiveTypeIdentifier });
                Assert.Empty(repository.GetNotLinkedUsersByFilter(U2, new[] { OwnNet, TrustedNet }, "zzz", 1, 10));
            }
        }

        [Fact]
        public void NodesQueriedByOneKindAreOfThatKindOnly()
        {
            using (var unitOfWork = new UnitOfWork())
            {
                var repository = new EntityRepository(unitOfWork);
                var query = new Lantevan.WinNcc.Contracts.QueryObjects.QueryObject(DomainModel.Workstation);
                query.Filters["Network.Id"] = OwnNet;

                // The filter key is a property path. The query keeps its target type after
                // running.
                Assert.Equal(new[] { W1, W2 }, repository.GetNetworkNodesByQuery(query).Select(n => n.Id).OrderBy(id => id));
                Assert.Equal(DomainModel.Workstation, query.TargetType);
            }
        }

        [Fact]
        public void CountsAreTakenByNetworkAndNamesCheckedLeavingTheObjectItselfOut()
        {
            using (var unitOfWork = new UnitOfWork())
            {
                var repository = new EntityRepository(unitOfWork);

                var counts = repository.GetNetworkObjectsCount(OwnNet);
                // From the rows: C1 and C2, W1 and W2, E1, Alice and Bob, div, and no groups. TW
                // is the trusted network's only workstation.
                Assert.Equal(new[] { 2, 2, 1, 2, 1, 0 }, new[] { counts.CoordinatorsCount, counts.WorkstationsCount, counts.EndpointCount, counts.UsersCount, counts.DivisionsCount, counts.NetworkGroupsCount });
                Assert.Equal(1, repository.GetNetworkObjectsCount(TrustedNet).WorkstationsCount);
                // These are the three collectives in the own network (960201 to 960203). Trudy's,
                // on TW, is in the trusted one.
                Assert.Equal(3, repository.GetUsersRegistrationsOnNodesCount(OwnNet));

                // The second argument is an id left out of the check, so W1's own name does not
                // count against it and 0 leaves nothing out. Names are looked up in the given
                // network only.
                Assert.True(repository.SuchNetworkNodeOrNetworkGroupExists("node960012", 0, OwnNet));
                Assert.False(repository.SuchNetworkNodeOrNetworkGroupExists("node960012", W1, OwnNet));
                Assert.False(repository.SuchNetworkNodeOrNetworkGroupExists("node960012", 0, TrustedNet));
                Assert.True(repository.SuchUserNameOrDivisionNameExists("div", 0, OwnNet));
                Assert.False(repository.SuchUserNameOrDivisionNameExists("Alice", U1, OwnNet));
            }
        }

        [Fact]
        public void TrustedNetworkLinksAreThoseWithObjectsOfThatNetwork()
        {
            using (var unitOfWork = new UnitOfWork())
            {
                var repository = new EntityRepository(unitOfWork);

                Assert.Equal(new[] { TW }, repository.GetNetworkNodeLinksWithNetworkNodesInTrustedNetwork(TrustedNet, W1).Select(n => n.Id));
                Assert.Empty(repository.GetNetworkNodeLinksWithNetworkNodesInTrustedNetwork(TrustedNet, W2));
                var link = Assert.Single(repository.GetNetwrokNodesLinksWithTrustedNetwork(W1, TrustedNet));
                // Link 960102 joins W1 (as networknode1id) and TW.
                Assert.Equal(new[] { 960102, W1, TW }, new[] { link.Id, link.FirstNetworkNode.Id, link.SecondNetworkNode.Id });

                var userLink = Assert.Single(repository.GetUsersLinkedWithUserInOtherNetwork(U1, TrustedNet));
                // linkstatusid 4 on 960302 reads as EnabledInOwnNetwork.
                Assert.Equal(new object[] { U1, TU, LinkStatus.EnabledInOwnNetwork, 960302 }, new object[] { userLink.FirstLinkedUser, userLink.SecondLinkedUser, userLink.LinkStatus, userLink.Id });
                Assert.Equal(new[] { W1 }, repository.GetWorkstationsLinkedWithNodesInOtherNetwork(OwnNet, TrustedNet).Select(w => w.Id));
                // Both users are linked with div, which is in the own network. Asked about the
                // trusted network, the query returns nothing.
                Assert.Equal(new[] { U1, U2 }, repository.GetUsersLinkedWithDivisionsInOtherNetwork(OwnNet, OwnNet).Select(u => u.Id));
                Assert.Empty(repository.GetUsersLinkedWithDivisionsInOtherNetwork(OwnNet, TrustedNet));

                // W1 and Alice are exported to the trusted network: W1 carries her alone, so it goes with her.
                Assert.Equal(new[] { TrustedNet }, repository.GetNetworksForChangeStatusForCurrentObject(W1).Select(n => n.Id));
                Assert.Equal(new[] { W1 }, repository.GetNetworkNodesWithOneUserInExport(U1, TrustedNet).Select(n => n.Id));
                // Bob is not exported, so no node is returned for him.
                Assert.Empty(repository.GetNetworkNodesWithOneUserInExport(U2, TrustedNet));
            }
        }

        [Fact]
        public void ConflictChecksGiveTheCoordinatorsThatShouldBeLinked()
        {
            using (var unitOfWork = new UnitOfWork())
            {
                var repository = new EntityRepository(unitOfWork);
                var pair = new CoordinatorIDsForConflict { Coordinator1ID = C1, Coordinator2ID = C2 };

                // W1 (on C1) and W2 (on C2) are linked; W2 is linked with C1; C1 is linked with TW and C2 is the gate: C1-C2 missing.
                Assert.Contains(pair, repository.GetNotLinkedCoordinatorsWithLinkedNodesConflicts());
                Assert.Contains(pair, repository.GetNotLinkedCoordinatorsForLinkedWorkstationAndCoordinatorConflicts());
                Assert.Contains(pair, repository.GetNotLinkedCoordinatorAndGatewayForLinkBetweenOwnWorkstationAndTrustedNode());
                Assert.Contains(pair, repository.GetNotLinkedCoordinatorAndGatewayForLinkBetweenOwnCoordinatorAndTrustedWorkstation());
            }
        }

        [Fact]
        public void RegistrationsDecideTheNodesAndUsersReturned()
        {
            using (var unitOfWork = new UnitOfWork())
            {
                var repository = new EntityRepository(unitOfWork);

                Assert.Equal(new[] { U1, U2 }, repository.GetUserDtosRegistredOnNetworkNodes(new[] { W1, W2 }.ToList()).Select(u => u.Id));
                Assert.True(repository.HasNodeRegisteredUser(W1));
                Assert.False(repository.HasNodeRegisteredUser(E1));
                // Bob is the only user on C1 (collective 960203). Alice is on no coordinator.
                Assert.Equal(new[] { C1 }, repository.IsUserLastOnCoordinator(U2));
                Assert.Empty(repository.IsUserLastOnCoordinator(U1));
                Assert.Equal(new[] { W1 }, repository.GetWorkstationIdsByUserForRplDelete(U1));
                // Of W1 and W2, only W2 has none of the given users.
                Assert.Equal(new[] { W2 }, repository.GetNetworkNodesWhithoutCurrentUsers(new[] { U1 }.ToList(), new[] { W1, W2 }.ToList()));

                var templated = Assert.Single(repository.GetTemplatedUsersToLink(U2, U1));
                // Trudy is linked with Alice (status 4) but not with Bob, so she alone comes back,
                // with that link's status.
                Assert.Equal(new[] { TU, (int)LinkStatus.EnabledInOwnNetwork, TrustedNet, OwnNet }, new[] { templated.UserId, templated.LinkStatusId, templated.NetworkId, templated.OwnUserNetworkId });

                // Alice joins a node: the nodes of the users linked with her (Bob on W2 and C1) get new key information.
                Assert.Equal(new[] { C1, W2 }, repository.GetNetworkNodesForKeyInfoStateUpdateWhenCollectiveIsCreated(W1, U1).Select(n => n.Id).OrderBy(x => x));
                Assert.Equal(new[] { C1, W2 }, repository.GetNetworkNodesFromOwnNetworkLinkedWithNetworkNode(W1, null).Select(n => n.Id).OrderBy(x => x));
                // Null sets no status filter. With Sent, none of these nodes qualifies.
                Assert.Empty(repository.GetNetworkNodesFromOwnNetworkLinkedWithNetworkNode(W1, KeyInformationStatus.Sent));
            }
        }

        [Fact]
        public void SoftwareUpdateListsFollowTheTasksTheNodesHold()
        {
            using (var unitOfWork = new UnitOfWork())
            {
                var repository = new EntityRepository(unitOfWork);

                // W1 holds IPLir and Communicator, W2 IPLir only: any of IPLir/BusinessMail, or all of IPLir/Communicator.
                Assert.Equal(new[] { W1, W2 }, repository.GetNetworkNodesForSoftwareUpdate(SoftwareUpdateType.ClientWithReverseFW).Select(n => n.Id).Where(id => id >= 960000));
                Assert.Equal(new[] { W1 }, repository.GetNetworkNodesForSoftwareUpdate(SoftwareUpdateType.ConnectForWindows).Select(n => n.Id).Where(id => id >= 960000));
                Assert.IsType<WorkstationDto>(repository.GetNetworkNodesForSoftwareUpdate(SoftwareUpdateType.ConnectForWindows).First(n => n.Id == W1));
            }
        }

        [Fact]
        public void NodesHoldingATaskOfTheNotManagedGroupAreNotForThePolicyManager()
        {
            using (var unitOfWork = new UnitOfWork())
            {
                var repository = new EntityRepository(unitOfWork);

                // W1 holds task 96101 of group NotManaged (7); W2 holds none of that group.
                Assert.True(repository.IsNetworkNodeRegisteredInAppliedTaskGroup(W1, (int)AppliedTaskGroup.NotManaged));
                Assert.False(repository.IsNetworkNodeRegisteredInAppliedTaskGroup(W2, (int)AppliedTaskGroup.NotManaged));
                var managed = repository.GetNetworkNodesForPolicyManagerManagedNetworkNodesList().ToList();
                Assert.Contains(W2, managed);
                Assert.DoesNotContain(W1, managed);
                Assert.DoesNotContain(TW, managed);
                // -1 marks a node that is not under the policy manager.
                Assert.Equal(-1, repository.ValidatePolicyManageNetworkNode(W1));
                Assert.NotEqual(-1, repository.ValidatePolicyManageNetworkNode(W2));
                // COUNT(*) read as SQL Server's int.
                Assert.True(repository.GetPolicyManagerNetworkNodesCount() >= 0);
            }
        }

        [Fact]
        public void PortedStatementsKeepTheirRules()
        {
            using (var unitOfWork = new UnitOfWork())
            {
                var repository = new EntityRepository(unitOfWork);

                // The previous coordinator's numbering wins over the current one; else coordinator (n/0) or client (n/m).
                Assert.Equal(W2, repository.GetNetworkNodeInfo(96001, 1, 5).NetworkNodeId);
                Assert.Equal(C1, repository.GetNetworkNodeInfo(96001, 1, 0).NetworkNodeId);
                Assert.Equal(W1, repository.GetNetworkNodeInfo(96001, 1, 1).NetworkNodeId);
                Assert.Null(repository.GetNetworkNodeInfo(96001, 7, 7));

                // The channel row stores C1 then C2. Asked the other way round, it is still found.
                Assert.True(repository.InterserverChannelExists(C2, C1));
                Assert.False(repository.InterserverChannelExists(C1, E1));
                // The first argument is an alias id left out of the check. With 960601, the
                // alias's own id, the name is unique; with 0 it is taken.
                Assert.False(repository.IsUserAliasUniqueInNetwork(0, "alice-alias"));
                Assert.True(repository.IsUserAliasUniqueInNetwork(960601, "alice-alias"));

                // TW's Trudy is linked with Alice (W1) but with nobody on W2.
                Assert.False(repository.HasNoUserLinksWithAnyOfTrustedNodes(W1, new[] { TW }));
                // A repeated id gives the same answer as a single one.
                Assert.True(repository.HasNoUserLinksWithAnyOfTrustedNodes(W2, new[] { TW, TW }));

                // The only test that changes the shared rows. No other test reads dictionary
                // state, so test order still does not matter.
                var before = repository.GetNetworkNodeIdsForResetDictionaries(NetworkNodeType.Coordinator, NetworkNodeType.Workstation);
                Assert.Equal(NetworkNodeType.Coordinator, before[C1]);
                Assert.Equal(NetworkNodeType.Workstation, before[W1]);
                Assert.Equal(NetworkNodeType.Coordinator, before[C2]);
                repository.RemoveAllDictionariesForNode(E1);
                repository.ResetDictionaries(new[] { C2 });
                // After the reset, C2 drops out of the list while E1 stays in it as an endpoint.
                var after = repository.GetNetworkNodeIdsForResetDictionaries(NetworkNodeType.Any);
                Assert.False(after.ContainsKey(C2));
                Assert.Equal(NetworkNodeType.Workstation, after[W1]);
                Assert.Equal(NetworkNodeType.Endpoint, after[E1]);
            }
        }

        [Fact]
        public void StatisticsReadTheOwnNetworkAsWritten()
        {
            using (var unitOfWork = new UnitOfWork())
            {
                var statistics = new NetworkStatisticsRepository(unitOfWork);

                var coordinator = statistics.GetAllCoordinatorsInOwnNetworkForStatistic().Single(c => c.Id == C1);
                // NetworkNumber is the network's number, 96001, not its id.
                Assert.Equal(new object[] { "node960011", 96001, DomainModel.Coordinator }, new object[] { coordinator.Name, coordinator.NetworkNumber, coordinator.DomainModel });
                Assert.Equal(DomainModel.Endpoint, statistics.GetAllEndpointsInOwnNetworkForStatistic().Single(e => e.Id == E1).DomainModel);
                Assert.DoesNotContain(statistics.GetAllWorkstationsInOwnNetworkForStatistic(), w => w.Id == TW);
                Assert.Equal(new[] { U1, U2 }, statistics.GetAllUsersInOwnNetworkForStatistic().Select(u => u.Id).Where(id => id >= 960000).OrderBy(x => x));
                var division = statistics.GetAllDivisionsInOwnNetworkForStatistic().Single(d => d.Id == D1);
                Assert.Equal(new[] { U1, U2 }, division.LinkedUserIds.OrderBy(x => x));

                var c1 = new NetworkNodeInfo { Id = C1 };
                var alice = new UserInfo { Id = U1 };
                // C1's links are 960103 to 960105.
                Assert.Equal(new[] { W1, W2, TW }, statistics.GetLinkedNodeIdsForStatistic(c1).OrderBy(x => x));
                Assert.Equal(new[] { U2, TU }, statistics.GetLinkedUserIdsForStatistic(alice).OrderBy(x => x));
                Assert.Equal(new[] { D1 }, statistics.GetLinkedDivisionIdsForStatistic(alice));
                Assert.Equal(new[] { U2 }, statistics.GetRegisteredUserIdsForStatistic(c1));
                Assert.Equal(new[] { E1 }, statistics.GetEndpointIdsOnCoordinatorForStatistic(c1));
                Assert.Equal(new[] { W1 }, statistics.GetWorkstationIdsOnCoordinatorForStatistic(c1));
                // Code 101 is task 960502, whose maxversion is '4.5'.
                var task = statistics.GetNodeAppliedTasksForStatistic(new NetworkNodeInfo { Id = W1 }).Single(t => t.Code == 101);
                Assert.Equal("4.5", task.MaxVersion);
                Assert.Equal(new[] { "10.0.0.1-10.0.0.9" }, statistics.GetNodeTunnelsForStatistic(c1).Select(t => t.LeftIP + "-" + t.RightIP));
            }
        }

        /// <summary>The rows of the tests: written once for the class, removed after it.</summary>
        public sealed class Rows : IDisposable
        {
            /// <summary>
            /// Fixed ids let the tests name each row. TW has no coordinator, and every linkable
            /// object has its own collectivetypeidentifier, 1 to 10.
            /// </summary>
            private const string Insert = @"
insert into ncc.network (id, changestamp, isownnetwork, exportversion, name, number, softwaretype) values
 (960001, '\x00', true, 1, 'own 96001', 96001, 'x'), (960002, '\x00', false, 1, 'trusted 96002', 96002, 'x');
insert into ncc.networkobject (id, changestamp, networkid, description) values
 (960011,'\x00',960001,'c1'),(960012,'\x00',960001,'w1'),(960013,'\x00',960001,'c2'),(960014,'\x00',960001,'w2'),
 (960021,'\x00',960002,'tw'),(960015,'\x00',960001,'e1'),(960031,'\x00',960001,'u1'),(960032,'\x00',960001,'u2'),
 (960033,'\x00',960002,'tu'),(960041,'\x00',960001,'d1');
insert into ncc.linkablenetworkobject (id, collectivetypeidentifier) values
 (960011,1),(960012,2),(960013,3),(960014,4),(960021,5),(960015,6),(960031,7),(960032,8),(960033,9),(960041,10);
insert into ncc.networknode (id, innernetworkidentifier, dictionarystatus, distributivestatus, ison, keysetstatus, laststatechange,
 name, summarykeyinfostateid, dnsresolvingid, previousdictionarystatus, usedns, usemftp, usesmtp, caupdatestatus)
 select id, id, 1, 0, true, 0, now(), 'node' || id, 2, 0, 0, false, false, false, 0
 from (values (960011), (960012), (960013), (960014), (960021), (960015)) v (id);
insert into ncc.coordinator (id, numberinsidenetwork) values (960011, 1), (960013, 2);
insert into ncc.workstation (id, coordinatorid, coordinatornumber, numberoncoordinator) values
 (960012, 960011, 1, 1), (960014, 960013, 2, 1), (960021, null, 5, 1);
insert into ncc.endpoint (id, coordinatorid, coordinatornumber, numberoncoordinator) values (960015, 960011, 1, 2);
insert into ncc.user (id, registrationpointadministratorauthority, innernetworkidentifier, issuecertificate, keydiskstatusid, name) values
 (960031, false, 1, false, 0, 'Alice'), (960032, false, 2, false, 0, 'Bob'), (960033, false, 3, false, 0, 'Trudy');
insert into ncc.division (id, name) values (960041, 'div');
insert into ncc.networknode_networknode (id, changestamp, networknode1id, networknode2id, linkstatusid, linkflags) values
 (960101,'\x00',960012,960014,0,0), (960102,'\x00',960012,960021,0,0), (960103,'\x00',960011,960012,0,1),
 (960104,'\x00',960011,960014,0,0), (960105,'\x00',960011,960021,0,0);
insert into ncc.collective (id, changestamp, networknodeid, ison, linkablenetworkobjectid) values
 (960201,'\x00',960012,true,960031), (960202,'\x00',960014,true,960032), (960203,'\x00',960011,true,960032),
 (960204,'\x00',960021,true,960033);
insert into ncc.user_user_link (id, changestamp, user1id, user2id, linkstatusid) values
 (960301,'\x00',960031,960032,0), (960302,'\x00',960031,960033,4);
insert into ncc.user_division_link (id, changestamp, userid, divisionid) values (960311,'\x00',960031,960041), (960312,'\x00',960032,960041);
insert into ncc.gateway (networkid, changestamp, owngatecoordinatorid) values (960002, '\x00', 960013);
insert into ncc.exportedobject (networkobjectid, networkid) values (960012, 960002), (960031, 960002);
insert into ncc.previouscoordinator (networknodeid, previouscoordinatornumber, previousnumberoncoordinator) values (960014, 1, 5);
insert into ncc.interserverchannel (coordinator1id, coordinator2id) values (960011, 960013);
insert into ncc.useralias (id, changestamp, name, userid) values (960601, '\x00', 'alice-alias', 960031);
insert into ncc.dictionary (id, changestamp, networknodeid, time) values (960701, '\x00', 960013, now());
insert into ncc.appliedtask (id, changestamp, code, maxversion) values (960501, '\x00', 23, '4.0'), (960502, '\x00', 101, '4.5'), (960503, '\x00', 96101, null);
insert into ncc.networknode_appliedtask (id, changestamp, appliedtaskid, networknodeid) values
 (960511, '\x00', 960501, 960012), (960512, '\x00', 960502, 960012), (960513, '\x00', 960501, 960014),
 (960514, '\x00', 960503, 960012);
insert into ncc.appliedtaskgroup_appliedtask (appliedtaskgroupid, code) values (7, 96101);
insert into ncc.tunneliprange (id, changestamp, ipleft, ipright, networknodeid) values (960801, '\x00', '10.0.0.1', '10.0.0.9', 960011);
";

            /// <summary>
            /// Dependent tables go first, then the node kinds, then networkobject and network, so
            /// no row is deleted while another still refers to it. The group row is found by its
            /// code, 96101, and the rest by id or owner in 960000 to 969999.
            /// </summary>
            private const string Delete = @"
delete from ncc.tunneliprange where id between 960000 and 969999;
delete from ncc.appliedtaskgroup_appliedtask where code = 96101;
delete from ncc.networknode_appliedtask where id between 960000 and 969999;
delete from ncc.appliedtask where id between 960000 and 969999;
delete from ncc.dictionary where id between 960000 and 969999;
delete from ncc.useralias where id between 960000 and 969999;
delete from ncc.interserverchannel where coordinator1id between 960000 and 969999;
delete from ncc.previouscoordinator where networknodeid between 960000 and 969999;
delete from ncc.exportedobject where networkobjectid between 960000 and 969999;
delete from ncc.gateway where networkid between 960000 and 969999;
delete from ncc.user_division_link where id between 960000 and 969999;
delete from ncc.user_user_link where id between 960000 and 969999;
delete from ncc.collective where id between 960000 and 969999;
delete from ncc.networknode_networknode where id between 960000 and 969999;
delete from ncc.division where id between 960000 and 969999;
delete from ncc.user where id between 960000 and 969999;
delete from ncc.endpoint where id between 960000 and 969999;
delete from ncc.workstation where id between 960000 and 969999;
delete from ncc.coordinator where id between 960000 and 969999;
delete from ncc.networknode where id between 960000 and 969999;
delete from ncc.linkablenetworkobject where id between 960000 and 969999;
delete from ncc.networkobject where id between 960000 and 969999;
delete from ncc.network where id between 960000 and 969999;
";

            private readonly ConnectionFactory connectionFactory;

            public Rows()
            {
                connectionFactory = TestDatabase.InitializeSessions();

                // Deleting first clears rows left by a run that stopped before Dispose. Otherwise
                // the inserts would fail on existing ids.
                Execute(Delete);
                Execute(Insert);
            }

            public void Dispose()
            {
                Execute(Delete);
            }

            private void Execute(string sql)
            {
                using (var connection = connectionFactory.Create())
                using (var command = new SqlCommand(sql, connection))
                {
                    // Each script goes as one command that holds all its statements.
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
