namespace Lantevan.WinNcc.Tests.Edm
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Reflection;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Connections;
    using Lantevan.WinNcc.Edm.EventDataManagement;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.ServerDependencies;
    using Lantevan.WinNcc.ServiceLocation;
    using Stubs.SqlServer;
    using Unity;

    /// <summary>
    /// The main database of tests/App.config ("WinNccContext") set up as the server sets it up (NHibernate's
    /// session factory, the id generator), and a small network written with plain rows, removed at Dispose.
    /// </summary>
    public sealed class EdmDatabase : IDisposable
    {
        /// <summary>
        /// Static and set by every constructor. StartIdGenerator reads it, so an instance must be
        /// built first.
        /// </summary>
        private static ConnectionFactory connectionFactory;

        private readonly List<int> objects = new List<int>();

        private readonly List<int> networks = new List<int>();

        private readonly List<int> tasks = new List<int>();

        private int nextObjectId;

        private int nextNetworkId;

        public EdmDatabase()
        {
            connectionFactory = TestDatabase.InitializeSessions();

            // Ids start well past the largest in use so these rows collide with none. With a
            // largest object id of 4200, the first object gets 5200 and the next 5201. Networks
            // start 100 past theirs.
            nextObjectId = Scalar("select coalesce(max(id), 0) + 1000 from ncc.networkobject");
            nextNetworkId = Scalar("select coalesce(max(id), 0) + 100 from ncc.network");
        }

        /// <summary>Restarts the server's id generator (registered as ServiceLocatorManager does) past the rows written.</summary>
        public static void StartIdGenerator()
        {
            EntityIdGenerator.Initialize(connectionFactory);
        }

        public int Network(bool own)
        {
            int id = nextNetworkId++;
            // The name and number are made from the id, e.g. network 350 is named 'net350' with
            // number 350.
            Exec("insert into ncc.network (id, isownnetwork, exportversion, name, number, softwaretype) values (@p0, @p1, 0, 'net' || @p0, @p0, 'Winncc')", id, own);
            networks.Add(id);
            return id;
        }

        public int Coordinator(int networkId, string name)
        {
            int id = Node(networkId, name);
            Exec("insert into ncc.coordinator (id, isgateway, tunnelscount) values (@p0, false, 0)", id);
            return id;
        }

        public int Workstation(int networkId, string name, int coordinatorId)
        {
            int id = Node(networkId, name);
            // Numbers are fixed: every workstation is 1/1 and every endpoint 1/2, whichever
            // coordinator is given.
            Exec("insert into ncc.workstation (id, coordinatorid, coordinatornumber, numberoncoordinator) values (@p0, @p1, 1, 1)", id, coordinatorId);
            return id;
        }

        public int Endpoint(int networkId, string name, int coordinatorId)
        {
            int id = Node(networkId, name);
            Exec("insert into ncc.endpoint (id, coordinatorid, coordinatornumber, numberoncoordinator) values (@p0, @p1, 1, 2)", id, coordinatorId);
            return id;
        }

        /// <summary>An applied task of the given code (the table has no rows of its own at start); removed at Dispose.</summary>
        public int AppliedTask(int code)
        {
            // Unlike objects, a task's id is given by the database and read back through
            // returning.
            int id = Scalar("insert into ncc.appliedtask (code, priority) values (@p0, 0) returning id", code);
            tasks.Add(id);
            return id;
        }

        public int User(int networkId, string name, int collectiveType = 0)
        {
            int id = Linkable(networkId, collectiveType);
            // The inner identifier is the id modulo 1000, e.g. 5203 gives 203, so ids 1000 apart
            // share it.
            Exec("insert into ncc.user (id, registrationpointadministratorauthority, innernetworkidentifier, issuecertificate, keydiskstatusid, name) values (@p0, true, @p0 % 1000, false, 0, @p1)", id, name);
            return id;
        }

        public int Division(int networkId, string name)
        {
            int id = Linkable(networkId, 0);
            Exec("insert into ncc.division (id, name) values (@p0, @p1)", id, name);
            return id;
        }

        public int NetworkGroup(int networkId, int innerIdentifier)
        {
            int id = Object(networkId);
            Exec("insert into ncc.networkgroup (id, innernetworkidentifier, name) values (@p0, @p1, 'group' || @p0)", id, innerIdentifier);
            return id;
        }

        /// <summary>Registers an object on a node (a collective row).</summary>
        public void Register(int objectId, int nodeId)
        {
            // The collective id is taken as the largest plus one within the statement. Collective
            // rows are not tracked; Dispose removes them by node or object id.
            Exec("insert into ncc.collective (id, ison, networknodeid, linkablenetworkobjectid) values ((select coalesce(max(id), 0) + 1 from ncc.collective), true, @p0, @p1)", nodeId, objectId);
        }

        public int Scalar(string sql, params object[] values)
        {
            using (var connection = connectionFactory.Create())
            using (var command = Command(connection, sql, values))
            {
                // A query that returns no row gives null, which converts to 0.
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        public void Exec(string sql, params object[] values)
        {
            using (var connection = connectionFactory.Create())
            using (var command = Command(connection, sql, values))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Dependent rows go first and networks last, since objects refer to their network. The
        /// links of each object are removed whichever side of the link it is on.
        /// </summary>
        public void Dispose()
        {
            foreach (int id in objects)
            {
                Exec("delete from ncc.networknode_networknode where networknode1id = @p0 or networknode2id = @p0", id);
                Exec("delete from ncc.user_user_link where user1id = @p0 or user2id = @p0", id);
                Exec("delete from ncc.user_division_link where userid = @p0 or divisionid = @p0", id);
                Exec("delete from ncc.user_division_registration where userid = @p0 or divisionid = @p0", id);
                Exec("delete from ncc.collective where networknodeid = @p0 or linkablenetworkobjectid = @p0", id);
                Exec("delete from ncc.networknode_appliedtask where networknodeid = @p0", id);
                Exec("delete from ncc.networkobject where id = @p0", id);
            }

            foreach (int id in tasks)
            {
                Exec("delete from ncc.networknode_appliedtask where appliedtaskid = @p0", id);
                Exec("delete from ncc.appliedtask where id = @p0", id);
            }

            foreach (int id in networks)
            {
                Exec("delete from ncc.gateway where networkid = @p0", id);
                Exec("delete from ncc.network where id = @p0", id);
            }
        }

        private static SqlCommand Command(SqlConnection connection, string sql, object[] values)
        {
            connection.Open();
            var command = new SqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                // The parameter type follows the value's type, so a bool binds as boolean.
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }

            return command;
        }

        /// <summary>
        /// Every object row written here goes through this method, so every object id lands in the
        /// list Dispose works through.
        /// </summary>
        private int Object(int networkId)
        {
            int id = nextObjectId++;
            Exec("insert into ncc.networkobject (id, networkid) values (@p0, @p1)", id, networkId);
            objects.Add(id);
            return id;
        }

        private int Linkable(int networkId, int collectiveType)
        {
            int id = Object(networkId);
            Exec("insert into ncc.linkablenetworkobject (id, collectivetypeidentifier) values (@p0, @p1)", id, collectiveType);
            return id;
        }

        /// <summary>
        /// A node is three rows under one id (object, linkable object, node). Callers add the row
        /// of its kind.
        /// </summary>
        private int Node(int networkId, string name)
        {
            int id = Linkable(networkId, 0);
            Exec(
                "insert into ncc.networknode (id, innernetworkidentifier, dictionarystatus, distributivestatus, ison, keysetstatus, laststatechange, name, " +
                "summarykeyinfostateid, dnsresolvingid, previousdictionarystatus, usedns, usemftp, usesmtp, caupdatestatus) " +
                "values (@p0, @p0 % 1000, 0, 0, true, 0, now(), @p1, 0, 0, 0, false, false, false, 0)",
                id,
                name);
            return id;
        }
    }
}
