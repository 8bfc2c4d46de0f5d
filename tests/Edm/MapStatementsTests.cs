namespace Lantevan.WinNcc.Tests.Edm
{
    using System;
    using System.Reflection;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm;
    using NHibernate;
    using Xunit;

    /// <summary>
    /// The NHibernate maps' procedure statements (usp_*_Create/_Update/_Delete/_Delete2) on the database, through
    /// the program's UnitOfWork and EntityRepository: NHibernate checks each reports one row.
    /// </summary>
    public class MapStatementsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test has its own EdmDatabase,
        /// released in Dispose once that test ends.
        /// </summary>
        private readonly EdmDatabase db = new EdmDatabase();

        public void Dispose()
        {
            db.Dispose();
        }

        [Fact]
        public void NodeWithItsLinksIsSavedChangedAndDeleted()
        {
            int network = db.Network(true);
            int a = db.Coordinator(network, "A");
            int b = db.Coordinator(network, "B");
            int w = db.Workstation(network, "W", a);
            // Started after the rows made directly through db and before any unit of work saves a
            // new entity; each test here that saves new entities does the same.
            EdmDatabase.StartIdGenerator();

            int linkAb, linkAw;
            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                var first = repository.GetById<Coordinator>(a);
                // B is passed before A, yet the row written has networknode1id = A and
                // networknode2id = B, as checked below.
                var ab = new NetworkNodesLink(LinkStatus.EnabledInOwnNetwork, repository.GetById<Coordinator>(b), first, TechnicalLinkReasons.FirewallSettings);
                var aw = new NetworkNodesLink(LinkStatus.Enabled, first, repository.GetById<Workstation>(w));
                repository.Add(ab);
                repository.Add(aw);
                repository.Save();
                linkAb = ab.Id;
                linkAw = aw.Id;
            }

            // EnabledInOwnNetwork is stored as linkstatusid 4 and Enabled as 0; linkflags holds
            // the TechnicalLinkReasons value as an int.
            Assert.Equal(1, db.Scalar("select count(*) from ncc.networknode_networknode where id = @p0 and networknode1id = @p1 and networknode2id = @p2 and linkstatusid = 4 and linkflags = @p3", linkAb, a, b, (int)TechnicalLinkReasons.FirewallSettings));
            Assert.Equal(1, db.Scalar("select count(*) from ncc.networknode_networknode where id = @p0 and networknode1id = @p1 and networknode2id = @p2 and linkstatusid = 0", linkAw, a, w));

            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                var link = repository.GetById<NetworkNodesLink>(linkAb);
                link.TechnicalLinkReasons = TechnicalLinkReasons.None;
                // Only the parameterless Save writes to the database: in the stale-stamp case
                // below, the failure comes from it, not from Save(link).
                repository.Save(link);
                repository.Save();
            }

            Assert.Equal(0, db.Scalar("select linkflags from ncc.networknode_networknode where id = @p0", linkAb));

            // Another writer changed the row since it was read: the update finds no row with the old stamp.
            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                var link = repository.GetById<NetworkNodesLink>(linkAb);
                // The value is unchanged, yet this statement alone makes the stamp read above out
                // of date.
                db.Exec("update ncc.networknode_networknode set linkflags = linkflags where id = @p0", linkAb);
                link.TechnicalLinkReasons = TechnicalLinkReasons.FirewallSettings;
                repository.Save(link);
                // Record.Exception keeps the failure inside the block, so the unit of work is
                // still disposed.
                Assert.IsType<StaleObjectStateException>(Record.Exception(() => repository.Save()));
            }

            // The workstation goes with its link (its collection cascades) and every level of its row.
            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                var workstation = repository.GetById<Workstation>(w);
                repository.Delete(repository.GetById<NetworkNodesLink>(linkAw));
                repository.Delete(workstation);
                repository.Save();
            }

            Assert.Equal(0, db.Scalar("select count(*) from ncc.networknode_networknode where id = @p0", linkAw));
            Assert.Equal(0, db.Scalar("select count(*) from ncc.networkobject where id = @p0", w));
            // Only the workstation's link goes; the link between A and B, which does not touch W,
            // stays.
            Assert.Equal(1, db.Scalar("select count(*) from ncc.networknode_networknode where id = @p0", linkAb));
        }

        [Fact]
        public void UserAndDivisionLinksRegistrationsAndCollectivesAreSavedChangedAndDeleted()
        {
            int own = db.Network(true);
            int trusted = db.Network(false);
            int a = db.Coordinator(own, "A");
            int b = db.Coordinator(trusted, "B");
            int u1 = db.User(own, "U1");
            int u2 = db.User(trusted, "U2");
            int d = db.Division(trusted, "D");
            db.Register(u1, a);
            db.Register(u2, b);
            EdmDatabase.StartIdGenerator();

            int usersLink, divisionLink, registration, collective;
            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                var user1 = repository.GetById<User>(u1);
                var user2 = repository.GetById<User>(u2);
                var division = repository.GetById<Division>(d);
                // User2 is passed first, yet the row has user1id = U1 and user2id = U2;
                // EnabledInTrustedNetwork is stored as 3.
                var link = new UsersLink(user2, user1, repository, LinkStatus.EnabledInTrustedNetwork);
                var userDivisionLink = new UserDivisionLink(LinkStatus.DisabledInTrustedNetwork, user1, division);
                var userDivisionRegistration = new UserDivisionRegistration(true, user2, division);
                // CollectiveFactory also recalculates key information through the procedures of
                // EntityRepository.NetworkNodes; the collective alone is made with its own constructor.
                var divisionOnNode = (Collective)Activator.CreateInstance(
                    typeof(Collective), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { division, repository.GetById<Coordinator>(b), false }, null);
                repository.Add(link);
                repository.Add(userDivisionLink);
                repository.Add(userDivisionRegistration);
                repository.Add(divisionOnNode);
                repository.Save();
                usersLink = link.Id;
                divisionLink = userDivisionLink.Id;
                registration = userDivisionRegistration.Id;
                collective = divisionOnNode.Id;
            }

            Assert.Equal(1, db.Scalar("select count(*) from ncc.user_user_link where id = @p0 and user1id = @p1 and user2id = @p2 and linkstatusid = 3", usersLink, u1, u2));
            // DisabledInTrustedNetwork is stored as objectlinkstateid 1, and the true passed to
            // UserDivisionRegistration as isopen.
            Assert.Equal(1, db.Scalar("select count(*) from ncc.user_division_link where id = @p0 and userid = @p1 and divisionid = @p2 and objectlinkstateid = 1", divisionLink, u1, d));
            Assert.Equal(1, db.Scalar("select count(*) from ncc.user_division_registration where id = @p0 and userid = @p1 and divisionid = @p2 and isopen", registration, u2, d));
            Assert.Equal(1, db.Scalar("select count(*) from ncc.collective where id = @p0 and networknodeid = @p1 and linkablenetworkobjectid = @p2 and not ison", collective, b, d));

            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                // No Save(entity) call is made here: changes to entities loaded in this unit of
                // work reach the database through Save alone.
                repository.GetById<UsersLink>(usersLink).LinkStatus = LinkStatus.Enabled;
                repository.GetById<UserDivisionLink>(divisionLink).LinkStatus = LinkStatus.EnabledInOwnNetwork;
                repository.Save();
            }

            Assert.Equal(0, db.Scalar("select linkstatusid from ncc.user_user_link where id = @p0", usersLink));
            Assert.Equal(4, db.Scalar("select objectlinkstateid from ncc.user_division_link where id = @p0", divisionLink));

            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                repository.Delete(repository.GetById<UsersLink>(usersLink));
                repository.Delete(repository.GetById<UserDivisionLink>(divisionLink));
                repository.Delete(repository.GetById<Collective>(collective));
                repository.Save();
            }

            Assert.Equal(0, db.Scalar("select count(*) from ncc.user_user_link where id = @p0", usersLink));
            Assert.Equal(0, db.Scalar("select count(*) from ncc.user_division_link where id = @p0", divisionLink));
            Assert.Equal(0, db.Scalar("select count(*) from ncc.collective where id = @p0", collective));

            // A user, a division and a network group go level by level (User/Division/NetworkGroup, then the parents).
            int group = db.NetworkGroup(own, 5);
            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                // The registration that points at D is deleted in the same unit of work as D.
                repository.Delete(repository.GetById<UserDivisionRegistration>(registration));
                repository.Delete(repository.GetById<Division>(d));
                repository.Delete(repository.GetById<NetworkGroup>(group));
                repository.Save();
            }

            Assert.Equal(0, db.Scalar("select count(*) from ncc.networkobject where id in (@p0, @p1)", d, group));
            Assert.Equal(0, db.Scalar("select count(*) from ncc.linkablenetworkobject where id = @p0", d));
        }

        [Fact]
        public void DeletingAUserLinkLeavesBothUsers()
        {
            int u1 = db.User(db.Network(true), "U1");
            int u2 = db.User(db.Network(false), "U2");
            EdmDatabase.StartIdGenerator();

            int usersLink;
            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                var link = new UsersLink(repository.GetById<User>(u2), repository.GetById<User>(u1), repository, LinkStatus.EnabledInTrustedNetwork);
                repository.Add(link);
                repository.Save();
                usersLink = link.Id;
            }

            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                repository.Delete(repository.GetById<UsersLink>(usersLink));
                repository.Save();
            }

            Assert.Equal(0, db.Scalar("select count(*) from ncc.user_user_link where id = @p0", usersLink));
            Assert.Equal(2, db.Scalar("select count(*) from ncc.user where id in (@p0, @p1)", u1, u2));
        }

        [Fact]
        public void GatewayChannelsTaskRegistrationsAndCoordinatorsGoThroughTheirStatements()
        {
            int own = db.Network(true);
            int trusted = db.Network(false);
            int a = db.Coordinator(own, "A");
            int b = db.Coordinator(own, "B");
            int t = db.Coordinator(trusted, "T");
            int e = db.Endpoint(own, "E", a);
            int task = db.AppliedTask((int)AppliedTaskNumber.Ncc);
            EdmDatabase.StartIdGenerator();

            int registration;
            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                var first = repository.GetById<Coordinator>(a);
                // The gateway is keyed by its network: it is read back below with
                // GetById<Gateway>(trusted), and its row is found by networkid.
                var gateway = new Gateway(repository.GetById<Network>(trusted)) { OwnGateCoordinator = first };
                // Entries of A's InterserverChannels1 are stored with A as coordinator2id and the
                // other coordinator as coordinator1id.
                first.InterserverChannels1.Add(repository.GetById<Coordinator>(b));
                first.InterserverChannels1.Add(repository.GetById<Coordinator>(t));
                // No permission level is set, so the row keeps permissionlevel null.
                var taskRegistration = new AppliedTaskRegistration { NetworkNode = repository.GetById<Coordinator>(b) };
                taskRegistration.SetAppliedTask(repository.GetById<AppliedTask>(task));
                repository.Add(gateway);
                repository.Add(taskRegistration);
                repository.Save();
                registration = taskRegistration.Id;
            }

            Assert.Equal(1, db.Scalar("select count(*) from ncc.gateway where networkid = @p0 and owngatecoordinatorid = @p1 and trustedgatecoordinatorid is null", trusted, a));
            Assert.Equal(2, db.Scalar("select count(*) from ncc.interserverchannel where coordinator2id = @p0 and coordinator1id in (@p1, @p2)", a, b, t));
            Assert.Equal(1, db.Scalar("select count(*) from ncc.networknode_appliedtask where id = @p0 and networknodeid = @p1 and appliedtaskid = @p2 and permissionlevel is null", registration, b, task));

            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                repository.GetById<Gateway>(trusted).TrustedGateCoordinator = repository.GetById<Coordinator>(t);
                var first = repository.GetById<Coordinator>(a);
                // Removing B from the collection deletes that channel row, leaving only the A–T
                // row, which Scalar reads as a single value.
                first.InterserverChannels1.Remove(repository.GetById<Coordinator>(b));
                repository.Save();
            }

            Assert.Equal(1, db.Scalar("select count(*) from ncc.gateway where networkid = @p0 and owngatecoordinatorid = @p1 and trustedgatecoordinatorid = @p2", trusted, a, t));
            Assert.Equal(t, db.Scalar("select coordinator1id from ncc.interserverchannel where coordinator2id = @p0", a));

            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                // The gateway naming T as trusted gate coordinator is deleted in the same unit of
                // work as T.
                repository.Delete(repository.GetById<Gateway>(trusted));
                repository.Delete(repository.GetById<Endpoint>(e));
                repository.Delete(repository.GetById<Coordinator>(t));
                repository.Save();
            }

            Assert.Equal(0, db.Scalar("select count(*) from ncc.gateway where networkid = @p0", trusted));
            Assert.Equal(0, db.Scalar("select count(*) from ncc.networkobject where id in (@p0, @p1)", e, t));
            // Endpoint and coordinator leave the networknode level too, not only networkobject.
            Assert.Equal(0, db.Scalar("select count(*) from ncc.networknode where id in (@p0, @p1)", e, t));
        }
    }
}
