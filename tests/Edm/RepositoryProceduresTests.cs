namespace Lantevan.WinNcc.Tests.Edm
{
    using System;
    using System.Runtime.Serialization;
    using System.Linq;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Journals;
    using Lantevan.WinNcc.Edm.NHibernate.Repositories;
    using Lantevan.WinNcc.Edm.Repositories;
    using Xunit;

    /// <summary>
    /// The procedures of UserRepository, NetworkNodeRepository, NetworkGroupRepository, DivisionRepository,
    /// TemplateRepository, EntityRepository.VersionsAndHelpers and JournalRepository, through those classes, on rows the
    /// tests make.
    /// </summary>
    public class RepositoryProceduresTests : IDisposable
    {
        private readonly EdmDatabase db = new EdmDatabase();

        public void Dispose()
        {
            db.Dispose();
        }

        [Fact]
        public void UserLinksBetweenNodesAndUsersLeftOnOneExportedNode()
        {
            int own = db.Network(true);
            int trusted = db.Network(false);
            int a = db.Coordinator(own, "A");
            int a2 = db.Coordinator(own, "A2");
            int b = db.Coordinator(trusted, "B");
            int u1 = db.User(own, "U1");
            int u3 = db.User(own, "U3");
            // U4 alone gets a third argument, and it is the own-network user left out of
            // GetUsersFromOwnNetworkWithoutCollectiveTypeIdentifier below.
            int u4 = db.User(own, "U4", 7);
            int u2 = db.User(trusted, "U2");
            int d = db.Division(trusted, "D");
            db.Register(u1, a);
            db.Register(u1, a2);
            db.Register(u3, a);
            db.Register(u2, b);
            db.Register(d, b);
            // Status 3 is the stored EnabledInTrustedNetwork. U3–U4 gets 0 and joins no node pair,
            // since U4 is registered nowhere.
            int link12 = UsersLink(u1, u2, 3);
            UsersLink(u3, u4, 0);
            // A user-division link U1–D with objectlinkstateid 1; D is registered on B, U1 on A
            // and A2.
            int linkD = db.Scalar("insert into ncc.user_division_link (id, userid, divisionid, objectlinkstateid) values ((select coalesce(max(id), 0) + 1 from ncc.user_division_link), @p0, @p1, 1) returning id", u1, d);
            // A, A2, U1 and U3 are exported to the trusted network; U2, D and B are not.
            foreach (int exported in new[] { a, a2, u1, u3 })
            {
                db.Exec("insert into ncc.exportedobject (networkobjectid, networkid) values (@p0, @p1)", exported, trusted);
            }

            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                var users = repository.UserRepository;
                NetworkNode nodeA = repository.GetById<Coordinator>(a), nodeA2 = repository.GetById<Coordinator>(a2), nodeB = repository.GetById<Coordinator>(b);

                // The link whose users sit one on each node, read by position, whichever node is given first.
                var link = Assert.Single(users.GetUserLinksBetweenTwoNodes(nodeA, nodeB));
                Assert.Equal(new[] { link12, u1, u2, 3 }, new[] { link.Id, link.FirstLinkedUser.Id, link.SecondLinkedUser.Id, (int)link.LinkStatus });
                Assert.NotNull(link.ChangeStamp);
                Assert.Equal(link12, Assert.Single(users.GetUserLinksBetweenTwoNodes(nodeB, nodeA)).Id);
                // No user link has one user on A and the other on A2, so this pair gives nothing.
                Assert.Empty(users.GetUserLinksBetweenTwoNodes(nodeA, nodeA2));

                // U1 is on A2 as well as A, so the division link is found from A2 too.
                var divisionLink = Assert.Single(users.GetUserDivisionLinksBetweenTwoNodes(nodeA2, nodeB));
                Assert.Equal(new[] { linkD, u1, d, 1 }, new[] { divisionLink.Id, divisionLink.User.Id, divisionLink.Division.Id, (int)divisionLink.LinkStatus });
                Assert.Equal(linkD, Assert.Single(users.GetUserDivisionLinksBetweenTwoNodes(nodeB, nodeA)).Id);

                // U1 is also on A2, which is exported too; U3 is on A alone.
                Assert.Equal(new[] { u3 }, users.GetUsersWithOneNetworkNodeInExport(a, trusted).Select(x => x.Id));
                var withoutCollectiveType = users.GetUsersFromOwnNetworkWithoutCollectiveTypeIdentifier().Select(x => x.Id).ToList();
                Assert.Contains(u1, withoutCollectiveType);
                Assert.DoesNotContain(u4, withoutCollectiveType);
                Assert.DoesNotContain(u2, withoutCollectiveType);
            }

            // With A2 no longer exported, U1's only exported node is A, so U1 joins U3; nothing is
            // exported to the own network.
            db.Exec("delete from ncc.exportedobject where networkobjectid = @p0", a2);
            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var users = new EntityRepository(unitOfWork).UserRepository;
                Assert.Equal(new[] { u1, u3 }, users.GetUsersWithOneNetworkNodeInExport(a, trusted).Select(x => x.Id).OrderBy(x => x));
                Assert.Empty(users.GetUsersWithOneNetworkNodeInExport(a, own));
            }
        }

        [Fact]
        public void LinkedNodesAndTheNodeLinksThatObjectLinksPropose()
        {
            int own = db.Network(true);
            int trusted = db.Network(false);
            int a = db.Coordinator(own, "A");
            int a2 = db.Coordinator(own, "A2");
            int c = db.Coordinator(own, "C");
            int b = db.Coordinator(trusted, "B");
            // C alone gets these statuses, and it is the only node returned when
            // ComponentsForUnAvailableNetworkNodeChanged is asked for.
            db.Exec("update ncc.networknode set dictionarystatus = 3, keysetstatus = 3 where id = @p0", c);
            foreach (int other in new[] { a2, c, b })
            {
                db.Exec("insert into ncc.networknode_networknode (id, networknode1id, networknode2id, linkstatusid, linkflags) values ((select coalesce(max(id), 0) + 1 from ncc.networknode_networknode), @p0, @p1, 0, 0)", a, other);
            }

            int u1 = db.User(own, "U1");
            int u3 = db.User(own, "U3");
            int u2 = db.User(trusted, "U2");
            db.Register(u1, a);
            db.Register(u3, a2);
            db.Register(u3, c);
            db.Register(u2, b);
            UsersLink(u1, u3, 0);
            UsersLink(u1, u2, 3);
            // U1's collective is not inserted here; it comes from the rows the db helpers made for
            // U1.
            int collective = db.Scalar("select id from ncc.collective where linkablenetworkobjectid = @p0", u1);

            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                var nodes = new NetworkNodeRepository(unitOfWork);

                // Own-network nodes linked with A, any dictionary status or the one asked for.
                Assert.Equal(new[] { a2, c }, nodes.GetNetworkNodesFromOwnNetworkLinkedWithNetworkNode(a, null).Select(x => x.Id).OrderBy(x => x));
                Assert.Equal(new[] { c }, nodes.GetNetworkNodesFromOwnNetworkLinkedWithNetworkNode(a, KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged).Select(x => x.Id));

                // Own-network nodes on which the objects linked with U1 (registered on A) are registered.
                Assert.Equal(new[] { a2, c }, nodes.GetNetworkNodesFromOwnNetworkOfCollectivesLinkedWithCollective(collective).Select(x => x.Id).OrderBy(x => x));
                Assert.Equal(new[] { c }, nodes.GetNetworkNodesFromOwnNetworkOfCollectivesLinkedWithCollective(collective, KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged).Select(x => x.Id));
                Assert.Empty(nodes.GetNetworkNodesFromOwnNetworkOfCollectivesLinkedWithCollective(collective, null, KeyInformationStatus.FilledIn));

                // U1 registered on A: a node link to each node of a linked object, with that object link's status;
                // the registration removed: nothing else joins A and B, so no link is needed.
                var proposed = nodes.GetProposedNetworkNodeLinkStatusesForUserNodeRelation(u1, a);
                // U1 is linked with U3 (status 0, on A2 and C) and with U2 (status 3, on B),
                // giving A2:0, C:0 and B:3. Each pair is read from whichever end is not A.
                Assert.Equal(new[] { a2 + ":0", b + ":3", c + ":0" }.OrderBy(x => x), proposed.Select(x => (x.FirstNetworkNode.Id == a ? x.SecondNetworkNode.Id : x.FirstNetworkNode.Id) + ":" + (int)x.LinkStatus).OrderBy(x => x));
                var removed = nodes.GetProposedNetworkNodeLinkStatusesForUserNodeRelation(u1, a, true).Single(x => x.FirstNetworkNode.Id == b || x.SecondNetworkNode.Id == b);
                Assert.Equal(LinkStatus.NotSet, removed.LinkStatus);

                // A new link U3-U2: the node pairs (A2, B) and (C, B), with the proposed status.
                var possible = repository.GetPossibleNetworkNodeLinksForProposedUsersLink(u3, u2, LinkStatus.EnabledInTrustedNetwork).ToList();
                Assert.Equal(new[] { a2, c }, possible.Select(x => x.FirstNetworkNode.Id == b ? x.SecondNetworkNode.Id : x.FirstNetworkNode.Id).OrderBy(x => x));
                Assert.All(possible, x => Assert.Equal(LinkStatus.EnabledInTrustedNetwork, x.LinkStatus));
            }
        }

        [Fact]
        public void DefaultGroupTemplateNamesDivisionLinksWorkstationsForUpdateAndEnvelopeJournal()
        {
            int own = db.Network(true);
            int trusted = db.Network(false);
            int other = db.Network(true);
            db.NetworkGroup(own, 9);
            // Of the two own-network groups, the one made with 0 is returned as default; a network
            // with no group gives null.
            int all = db.NetworkGroup(own, 0);
            int u1 = db.User(own, "U1");
            int coordinator = db.Coordinator(own, "A");
            int w1 = db.Workstation(own, "W1", coordinator);
            int w2 = db.Workstation(own, "W2", coordinator);
            int w3 = db.Workstation(own, "W3", coordinator);
            int w4 = db.Workstation(trusted, "W4", coordinator);
            int ipLir = db.AppliedTask((int)AppliedTaskNumber.IPLir);
            int communicator = db.AppliedTask((int)AppliedTaskNumber.Communicator);
            // W1 has IPLir; W2 has IPLir and Communicator; W4 has IPLir but sits in the trusted
            // network; W3 has no task.
            foreach (var registration in new[] { new[] { w1, ipLir }, new[] { w2, ipLir }, new[] { w2, communicator }, new[] { w4, ipLir } })
            {
                db.Exec("insert into ncc.networknode_appliedtask (id, networknodeid, appliedtaskid) values ((select coalesce(max(id), 0) + 1 from ncc.networknode_appliedtask), @p0, @p1)", registration[0], registration[1]);
            }

            // Made by plain SQL, so the finally block removes it even when an assertion fails.
            int template = db.Scalar("insert into ncc.templatecontainer (id, name, nodetype, templatecontent) values ((select coalesce(max(id), 0) + 1 from ncc.templatecontainer), 'repository template', 0, '') returning id");
            try
            {
                using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
                {
                    Assert.Equal(all, new NetworkGroupRepository(unitOfWork).GetDefaultNetworkGroup(own).Id);
                    Assert.Null(new NetworkGroupRepository(unitOfWork).GetDefaultNetworkGroup(other));

                    var templates = new TemplateRepository(unitOfWork);
                    // The count leaves out the id passed: with the template's own id it is 0, with
                    // 0 it is 1.
                    Assert.Equal(0, templates.GetAmountOfTemplatesByNameProc("repository template", template));
                    Assert.Equal(1, templates.GetAmountOfTemplatesByNameProc("repository template", 0));

                    Assert.Empty(new DivisionRepository(unitOfWork).GetUserLinksWithDivisionsInTrustedNetwork(u1, trusted));

                    // Own-network workstations with any of the type's tasks, or with all of them.
                    var repository = new EntityRepository(unitOfWork);
                    var withIpLir = repository.GetNetworkNodesForSoftwareUpdate(SoftwareUpdateType.ClientWithoutReverseFW).Select(x => x.Id).ToList();
                    // Other workstations in the database can match too, so only ids from W1 to W4
                    // are compared.
                    Assert.Equal(new[] { w1, w2 }, withIpLir.Where(x => x >= w1 && x <= w4));
                    // ConnectForWindows asks for both tasks, so of W1 to W4 only W2 qualifies, and
                    // it comes back as a WorkstationDto.
                    var withBoth = repository.GetNetworkNodesForSoftwareUpdate(SoftwareUpdateType.ConnectForWindows).ToList();
                    var w2Dto = Assert.Single(withBoth.Where(x => x.Id >= w1 && x.Id <= w4));
                    Assert.Equal(w2, w2Dto.Id);
                    Assert.Equal("W2", w2Dto.Name);
                    Assert.IsType<WorkstationDto>(w2Dto);
                }
            }
            finally
            {
                db.Exec("delete from ncc.templatecontainer where id = @p0", template);
            }

            // The envelope journal keeps what is newer than the date.
            int type = db.Scalar("select min(id) from journal.enveloperecordtype");
            int old = db.Scalar("insert into journal.enveloperecord (enveloperecordtypeid, envelopename, recorddate, properties) values (@p0, 'envelope.old', now() - interval '10 days', '') returning id", type);
            int recent = db.Scalar("insert into journal.enveloperecord (enveloperecordtypeid, envelopename, recorddate, properties) values (@p0, 'envelope.new', now(), '') returning id", type);
            try
            {
                // ClearEnvelopeJournal opens its own connection from the "JournalDataContext" entry and leaves the
                // context alone, so the context is not started (that needs the journal model's EF provider).
                var journal = new JournalRepository((JournalDataContext)FormatterServices.GetUninitializedObject(typeof(JournalDataContext)));
                // The cutoff is one day back: the record ten days old is deleted, and the one made
                // now is kept.
                journal.ClearEnvelopeJournal(DateTime.Now.AddDays(-1));
                Assert.Equal(0, db.Scalar("select count(*) from journal.enveloperecord where id = @p0", old));
                Assert.Equal(1, db.Scalar("select count(*) from journal.enveloperecord where id = @p0", recent));
            }
            finally
            {
                db.Exec("delete from journal.enveloperecord where id in (@p0, @p1)", old, recent);
            }
        }

        private int UsersLink(int user1, int user2, int status)
        {
            // Ids are given explicitly as the current maximum plus one; status is written as the
            // raw linkstatusid.
            return db.Scalar("insert into ncc.user_user_link (id, user1id, user2id, linkstatusid) values ((select coalesce(max(id), 0) + 1 from ncc.user_user_link), @p0, @p1, @p2) returning id", user1, user2, status);
        }
    }
}
