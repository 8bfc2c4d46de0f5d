namespace Lantevan.WinNcc.Tests.Edm
{
    using System;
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
            EdmDatabase.StartIdGenerator();

            int linkAb, linkAw;
            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                var first = repository.GetById<Coordinator>(a);
                var ab = new NetworkNodesLink(LinkStatus.EnabledInOwnNetwork, repository.GetById<Coordinator>(b), first, TechnicalLinkReasons.FirewallSettings);
                var aw = new NetworkNodesLink(LinkStatus.Enabled, first, repository.GetById<Workstation>(w));
                repository.Add(ab);
                repository.Add(aw);
                repository.Save();
                linkAb = ab.Id;
                linkAw = aw.Id;
            }

            Assert.Equal(1, db.Scalar("select count(*) from ncc.networknode_networknode where id = @p0 and networknode1id = @p1 and networknode2id = @p2 and linkstatusid = 4 and linkflags = @p3", linkAb, a, b, (int)TechnicalLinkReasons.FirewallSettings));
            Assert.Equal(1, db.Scalar("select count(*) from ncc.networknode_networknode where id = @p0 and networknode1id = @p1 and networknode2id = @p2 and linkstatusid = 0", linkAw, a, w));

            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                var link = repository.GetById<NetworkNodesLink>(linkAb);
                link.TechnicalLinkReasons = TechnicalLinkReasons.None;
                repository.Save(link);
                repository.Save();
            }

            Assert.Equal(0, db.Scalar("select linkflags from ncc.networknode_networknode where id = @p0", linkAb));

            // Another writer changed the row since it was read: the update finds no row with the old stamp.
            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                var link = repository.GetById<NetworkNodesLink>(linkAb);
                db.Exec("update ncc.networknode_networknode set linkflags = linkflags where id = @p0", linkAb);
                link.TechnicalLinkReasons = TechnicalLinkReasons.FirewallSettings;
                repository.Save(link);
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
            Assert.Equal(1, db.Scalar("select count(*) from ncc.networknode_networknode where id = @p0", linkAb));
        }
    }
}
