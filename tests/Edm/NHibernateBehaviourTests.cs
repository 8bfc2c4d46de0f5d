namespace Lantevan.WinNcc.Tests.Edm
{
    using System;
    using System.Linq;
    using Lantevan.WinNcc.Edm;
    using Xunit;

    /// <summary>
    /// What the data layer needs of NHibernate, on the database through the program's EntityRepository: the LINQ query of
    /// GetDnsServers, and a new link (assigned id) that reaches the database by cascade from its node.
    /// </summary>
    public class NHibernateBehaviourTests : IDisposable
    {
        private readonly EdmDatabase db = new EdmDatabase();

        /// <summary>
        /// Set only by the DNS test; Dispose deletes the address rows that test inserted by plain
        /// SQL, before releasing the database.
        /// </summary>
        private int node;

        public void Dispose()
        {
            db.Exec("delete from ncc.dnswinsaddress where networknodeid = @p0", node);
            db.Dispose();
        }

        [Fact]
        public void DnsServersOfTheNetworkAreFoundLeavingOutTheExcludedAddresses()
        {
            int network = db.Network(true);
            node = db.Coordinator(network, "DnsHost");
            // The table takes explicit ids, so the two rows get the next free id and the one after
            // it.
            int kept = db.Scalar("select coalesce(max(id), 0) + 1 from ncc.dnswinsaddress");
            db.Exec("insert into ncc.dnswinsaddress (id, type, ipaddress, networknodeid) values (@p0, 'DNS', '127.0.0.53', @p1), (@p0 + 1, 'DNS', '127.0.0.54', @p1)", kept, node);

            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                // kept + 1 is excluded, so of the two DNS rows on the node only kept is returned.
                var servers = new EntityRepository(unitOfWork).GetDnsServers(null, new[] { network }, new[] { kept + 1 }).ToList();

                Assert.Equal(new[] { kept }, servers.Select(x => x.Id));
                Assert.Equal("127.0.0.53", servers[0].IpAddress);
            }
        }

        [Fact]
        public void ALinkMadeBetweenTwoSavedNodesIsSaved()
        {
            int network = db.Network(true);
            int a = db.Coordinator(network, "A");
            int b = db.Coordinator(network, "B");
            EdmDatabase.StartIdGenerator();

            int link;
            using (var unitOfWork = UnitOfWork.CreateWithoutEvents())
            {
                var repository = new EntityRepository(unitOfWork);
                // The link is never added to the repository: its id exists before Save, and its
                // row comes only by cascade from A.
                link = repository.GetById<Coordinator>(a).CreateLinkWithNetworkNode(repository.GetById<Coordinator>(b), repository).Id;
                repository.Save();
            }

            Assert.Equal(1, db.Scalar("select count(*) from ncc.networknode_networknode where id = @p0 and networknode1id = @p1 and networknode2id = @p2", link, a, b));
        }
    }
}
